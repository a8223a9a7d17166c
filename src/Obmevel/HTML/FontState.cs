/*
 * Holds the font name, size and color for text. The default is Arial at size 12 in the black from
 * the Graphics color set. The constructor and setters keep the size positive and the color
 * non-null.
 */
using System;
using Obmevel.Graphics;

namespace Obmevel.HTML
{
	/// <summary>
	/// 文档字体状态
	/// </summary>
	public class FontState
	{
		#region 成员定义

		string _name;				//字体名称
		float _size;				//字号
		Graphics.Color _color;		//颜色

		#endregion

		#region 构造函数

		/// <summary>
		/// 构造函数
		/// </summary>
		public FontState()
			: this("Arial", 12, Graphics.Colors.Black)
		{
		}

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="name">字体名称</param>
		/// <param name="size">字号</param>
		/// <param name="color">颜色</param>
		public FontState(string name, float size, Color color)
		{
			// The size must be above zero, so 0 or a negative value throws. The name may be null.
			if (size <= 0)
				throw new ArgumentOutOfRangeException("size", "(0.0, ...]");
			if (color == null)
				throw new ArgumentNullException("color");

			_name = name;
			_size = size;
			_color = color;
		}

		#endregion

		//字体名称
		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}

		//字号
		public float Size
		{
			get
			{
				return _size;
			}
			set
			{
				if (value <= 0)
					throw new ArgumentOutOfRangeException(null, "(0.0, ...]");
				_size = value;
			}
		}

		//颜色
		public Color Color
		{
			get
			{
				return _color;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException();
				_color = value;
			}
		}
	}
}
