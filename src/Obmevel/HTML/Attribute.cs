using System;

namespace Obmevel.HTML
{
	/// <summary>
	/// 属性描述
	/// </summary>
	public class Attribute
	{
		#region 成员定义

		string _name;
		string _value;

		#endregion

		#region 构造函数

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="name">属性名称</param>
		public Attribute(string name)
			: this(name, null)
		{
		}

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="name">属性名称</param>
		/// <param name="value">属性值</param>
		public Attribute(string name, string value)
		{
			// The name must never be null, because AttributeCollection lowercases it. The value
			// may be null for an attribute given by name only.
			if (name == null)
				throw new ArgumentNullException("name");

			_name = name;
			_value = value;
		}

		#endregion

		//属性名称
		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				// Same rule as the constructor. A renamed attribute is found under its new name
				// only after AttributeCollection.UpdateItems runs.
				if (value == null)
					throw new ArgumentNullException();
				_name = value;
			}
		}

		//属性值
		public string Value
		{
			get
			{
				return _value;
			}
			set
			{
				_value = value;
			}
		}
	}
}
