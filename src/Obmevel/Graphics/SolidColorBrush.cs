/*
 * Wraps a single Color, converts it to and from System.Drawing.SolidBrush, and caches the GDI+
 * brush until Color is set. GetHashKey supplies a key whose equality and hash depend only on the
 * colour, so two solid brushes of the same colour yield equal keys.
 */
using System;

namespace Obmevel.Graphics
{
	/// <summary>
	/// 表示纯色画刷。
	/// </summary>

	public partial class SolidColorBrush : DirectBrush
	{
		/// <summary>
		/// 使用颜色初始化一个纯色画刷实例。
		/// </summary>
		/// <param name="color">颜色。</param>

		public SolidColorBrush(Color color)
		{
			if(color == null) throw new ArgumentNullException("color");
			_color = color;
		}

		/// <summary>
		/// 使用 .NET 纯色画刷实例初始化一个本文档对象模型的纯色画刷实例。
		/// </summary>

		public SolidColorBrush(System.Drawing.SolidBrush brush)
		{
			if(brush == null) throw new ArgumentNullException("brush");
			_color = new Color(brush.Color);
			// The supplied GDI+ brush becomes the cache and is returned by ToNative until Color
			// changes.
			_nativeBrush = brush;
		}

		/// <summary>
		/// 获取画刷类型。
		/// </summary>

		public override BrushType Type
		{
			get { return BrushType.SolidColor; }
		}

		/// <summary>
		/// 获取或设置颜色。
		/// </summary>

		public Color Color
		{
			get { return _color; }
			set
			{
				if(value == null) throw new ArgumentNullException();
				_color = value;
				_nativeBrush = null;
			}
		}

		/// <summary>
		/// 将本文档对象模型的纯色画刷实例转换为 .NET 画刷实例。
		/// </summary>
		/// <returns> .NET 画刷实例。</returns>

		public override System.Drawing.Brush ToNative()
		{
			if(_nativeBrush != null) return _nativeBrush;
			_nativeBrush = new System.Drawing.SolidBrush(_color.ToNative());
			return _nativeBrush;
		}

		public override HashKey GetHashKey()
		{
			return new SolidColorHashKey(this, _color);
		}

		private partial class SolidColorHashKey : HashKey
		{
			public SolidColorHashKey(Brush brush, Color color) : base(brush)
			{
				if(color == null) throw new ArgumentNullException("color");
				_color = color;
			}

			public Color Color
			{
				get { return _color; }
			}

			public override int GetHashCode()
			{
				// Equal colours give equal ARGB values, which keeps the hash consistent with
				// Equals.
				return (int)_color.ToARGB();
			}

			public override bool Equals(object key)
			{
				if(key == null) return false;
				if(key == (object)this) return true;

				// Another solid key matches on colour alone, and any other key type falls back to
				// the base comparison.
				if(key is SolidColorHashKey)
				{
					SolidColorHashKey solidColorHashKey = (SolidColorHashKey)key;
					if(_color.Equals(solidColorHashKey.Color)) return true;
					else return false;
				}
				else return base.Equals(key);
			}
		}
	}
}
