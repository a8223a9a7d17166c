/*
 * Keeps attributes in list order plus a lower-cased name index for fast lookup.
 */
using System;
using System.Collections.Generic;

namespace Obmevel.HTML
{
	/// <summary>
	/// 属性描述集
	/// </summary>
	public class AttributeCollection : List<Attribute>
	{
		#region 成员定义

		Dictionary<string, Attribute> _hash;        //名称索引

		#endregion

		/// <summary>
		/// 获取指定名称的属性描述(大小写不敏感)
		/// </summary>
		/// <param name="name">属性名称</param>
		/// <returns>属性描述</returns>
		public Attribute GetItem(string name)
		{
			if (name == null)
				throw new ArgumentNullException("name");

			name = name.ToLower();

			// The index is built lazily. Attributes added after a build are not found until
			// UpdateItems runs again.
			if (_hash == null)
				UpdateItems();

			if (_hash.ContainsKey(name))
				return _hash[name];

			return null;
		}

		/// <summary>
		/// 更新属性描述名称集(加快搜索效率)
		/// </summary>
		public void UpdateItems()
		{
			_hash = new Dictionary<string, Attribute>(25);

			foreach (Attribute attr in this)
			{
				string name = attr.Name.ToLower();

				// When names repeat, the later attribute in the list wins.
				if (!_hash.ContainsKey(name))
					_hash.Add(name, attr);
				else
					_hash[name] = attr;
			}
		}
	}
}
