/*
 * Defines the tokens the HTML reader produces: an abstract Element whose Type property names the
 * kind, plus one small class per kind. Each class holds its text, name or character. Every
 * string-holding element rejects null in both its constructor and its setter, so its string is
 * never null. StartTag also owns an attribute collection and typed GetAttribute helpers. These
 * fall back to a caller-supplied default when an attribute is missing or has no value.
 */
using System;
using Obmevel.Utils;

namespace Obmevel.HTML
{
	#region 预定义

	/// <summary>
	/// 元素类型
	/// </summary>
	public enum ElementType
	{
		/// <summary>
		/// Each Element subclass returns exactly one of these members from Type.
		/// </summary>
		Content         = 0x01,         //内容
		WhiteSpace      = 0x02,         //空白
		StartTag        = 0x10,         //起始标记
		EndTag          = 0x20,         //结束标记
		Comment         = 0xFF,         //注释
		Instruction     = 0xFE,         //处理指令
		Declaration     = 0xFD          //声明
	}

	#endregion

	#region 抽象类

	/// <summary>
	/// 元素标记
	/// </summary>
	public abstract class Element
	{
		/// <summary>
		/// Each subclass returns a constant, so a caller can switch on it instead of testing the
		/// runtime type.
		/// </summary>
		public abstract ElementType Type
		{
			get;
		}
	}

	#endregion

	#region 元素

	/// <summary>
	/// 注释标记
	/// </summary>
	public class Comment : Element
	{
		#region 成员定义

		string _text;                   //注释文本

		#endregion

		#region 构造函数

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="text">注释文本</param>
		public Comment(string text)
		{
			// The text may be empty but never null. The reader passes the characters between
			// "<!--" and "-->".
			if (text == null)
				throw new ArgumentNullException("text");

			_text = text;
		}

		#endregion

		//元素类型
		public override ElementType Type
		{
			get
			{
				return ElementType.Comment;
			}
		}

		//注释文本
		public string Text
		{
			get
			{
				return _text;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException();
				_text = value;
			}
		}
	}

	/// <summary>
	/// 内容标记
	/// </summary>
	public class Content : Element
	{
		#region 成员定义

		/// <summary>
		/// Holds one run of non-whitespace characters, with '&amp;' escapes already decoded by the
		/// reader.
		/// </summary>
		string _text;       //内容文本

		#endregion

		#region 构造函数

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="text">内容文本</param>
		public Content(string text)
		{
			if (text == null)
				throw new ArgumentNullException("text");

			_text = text;
		}

		#endregion

		//元素类型
		public override ElementType Type
		{
			get
			{
				return ElementType.Content;
			}
		}

		//内容文本
		public string Text
		{
			get
			{
				return _text;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException();
				_text = value;
			}
		}
	}

	/// <summary>
	/// 声明标记
	/// </summary>
	public class Declaration : Element
	{
		#region 成员定义

		/// <summary>
		/// Holds the text between "&lt;!" and "&gt;", such as "DOCTYPE html".
		/// </summary>
		string _content;			//声明内容

		#endregion

		#region 构造函数

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="content">声明内容</param>
		public Declaration(string content)
		{
			if (content == null)
				throw new ArgumentNullException("content");

			_content = content;
		}

		#endregion

		//元素类型
		public override ElementType Type
		{
			get
			{
				return ElementType.Declaration;
			}
		}

		//声明内容
		public string Content
		{
			get
			{
				return _content;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException();
				_content = value;
			}
		}
	}

	/// <summary>
	/// 结束标记
	/// </summary>
	public class EndTag : Element
	{
		#region 成员定义

		/// <summary>
		/// Keeps the name exactly as written, with no case normalisation.
		/// </summary>
		string _name;				//标记名称

		#endregion

		#region 构造函数

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="name">标记名称</param>
		public EndTag(string name)
		{
			if (name == null)
				throw new ArgumentNullException("name");

			_name = name;
		}

		#endregion

		//元素类型
		public override ElementType Type
		{
			get
			{
				return ElementType.EndTag;
			}
		}

		//结束标记名称
		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException();
				_name = value;
			}
		}
	}

	/// <summary>
	/// 处理指令标记
	/// </summary>
	public class Instruction : Element
	{
		#region 成员定义

		/// <summary>
		/// Holds the text between "&lt;?" and the closing "?&gt;" or "&gt;".
		/// </summary>
		string _content;        //指令内容

		#endregion

		#region 构造函数

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="content">指令内容</param>
		public Instruction(string content)
		{
			if (content == null)
				throw new ArgumentNullException("content");

			_content = content;
		}

		#endregion

		//元素类型
		public override ElementType Type
		{
			get
			{
				return ElementType.Instruction;
			}
		}

		//处理指令内容
		public string Content
		{
			get
			{
				return _content;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException();
				_content = value;
			}
		}
	}

	/// <summary>
	/// 起始标记
	/// </summary>
	public class StartTag : Element
	{
		#region 成员定义

		string _name;                       //标记名称
		/// <summary>
		/// Created once in the constructor and exposed only through a getter, so Attributes never
		/// returns null. Callers add to it in place.
		/// </summary>
		AttributeCollection _attributes;    //标记属性集
		/// <summary>
		/// True when a '/' appeared anywhere inside the tag, as in "&lt;br/&gt;".
		/// </summary>
		bool _closed;                       //是否封闭(即拥有/标记)

		#endregion

		#region 构造函数

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="name">标记名称</param>
		public StartTag(string name)
		{
			if (name == null)
				throw new ArgumentNullException("name");

			_name = name;
			_attributes = new AttributeCollection();
		}

		#endregion

		//元素类型
		public override ElementType Type
		{
			get
			{
				return ElementType.StartTag;
			}
		}

		//标记名称
		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException();
				_name = value;
			}
		}

		//标记属性集
		public AttributeCollection Attributes
		{
			get
			{
				return _attributes;
			}
		}

		//是否封闭
		public bool Closed
		{
			get
			{
				return _closed;
			}
			set
			{
				_closed = value;
			}
		}

		#region GetAttribute

		/// <summary>
		/// 获取属性
		/// </summary>
		/// <param name="name">属性名称(大小写不敏感)</param>
		/// <param name="defaultValue">缺省值</param>
		/// <returns>属性值</returns>
		public string GetAttribute(string name, string defaultValue)
		{
			// GetItem throws on a null name and matches names case-insensitively.
			Attribute attr = _attributes.GetItem(name);
			if (attr != null)
			{
				string value = attr.Value;
				if (value != null)
					return value;
			}
			return defaultValue;
		}

		/// <summary>
		/// 获取属性
		/// </summary>
		/// <param name="name">属性名称(大小写不敏感)</param>
		/// <param name="defaultValue">缺省值</param>
		/// <returns>属性值</returns>
		public int GetAttribute(string name, int defaultValue)
		{
			Attribute attr = _attributes.GetItem(name);
			if (attr != null)
			{
				string value = attr.Value;
				int result;
				// TryParse makes malformed numbers such as "12px" fall back to the default instead
				// of throwing.
				if (value != null && int.TryParse(value, out result))
					return result;
			}
			return defaultValue;
		}

		/// <summary>
		/// 获取属性
		/// </summary>
		/// <param name="name">属性名称(大小写不敏感)</param>
		/// <param name="defaultValue">缺省值</param>
		/// <returns>属性值</returns>
		public float GetAttribute(string name, float defaultValue)
		{
			Attribute attr = _attributes.GetItem(name);
			if (attr != null)
			{
				string value = attr.Value;
				// Unlike the int overload, malformed text here throws from Convert.ToSingle rather
				// than returning the default.
				if (value != null)
					return Convert.ToSingle(value, Converter.NumberFormatInfo);
			}
			return defaultValue;
		}

		/// <summary>
		/// 获取属性
		/// </summary>
		/// <param name="name">属性名称(大小写不敏感)</param>
		/// <param name="defaultValue">缺省值</param>
		/// <returns>属性值</returns>
		public bool GetAttribute(string name, bool defaultValue)
		{
			Attribute attr = _attributes.GetItem(name);
			if (attr != null)
			{
				string value = attr.Value;
				// Convert.ToBoolean accepts only "true" or "false", in any letter case. Anything
				// else throws, including "1" or "checked".
				if (value != null)
					return Convert.ToBoolean(value);
			}
			return defaultValue;
		}

		/// <summary>
		/// 获取属性
		/// </summary>
		/// <param name="name">属性名称(大小写不敏感)</param>
		/// <param name="defaultValue">缺省值</param>
		/// <returns>属性值</returns>
		public Graphics.Color GetAttribute(string name, Graphics.Color defaultValue)
		{
			Attribute attr = _attributes.GetItem(name);
			if (attr != null)
			{
				string value = attr.Value;
				if (value != null)
				{
					// Named colors are tried first, with the value lower-cased, so "Red" finds
					// "red". Otherwise Color.Parse gets the original text. If both give null, the
					// default is returned.
					Graphics.Color c = Colors.GetColor(value.ToLower());
					if (c == null)
						c = Graphics.Color.Parse(value);
					if (c != null)
						return c;
				}
			}
			return defaultValue;
		}

		#endregion
	}

	/// <summary>
	/// 空白标记
	/// </summary>
	public class WhiteSpace : Element
	{
		#region 成员定义

		/// <summary>
		/// Holds one whitespace character exactly as read: a space, tab, CR or LF.
		/// </summary>
		char _ch;       //空白

		#endregion

		#region 构造函数

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="ch">空白</param>
		public WhiteSpace(char ch)
		{
			_ch = ch;
		}

		#endregion

		//元素类型
		public override ElementType Type
		{
			get
			{
				return ElementType.WhiteSpace;
			}
		}

		//空白
		public char Char
		{
			get
			{
				return _ch;
			}
			set
			{
				_ch = value;
			}
		}
	}

	#endregion
}
