/*
 * Serves as a value key for a pen: colour, width, dash style, cap, join and miter limit. Two keys
 * with equal fields compare equal and produce the same hash, so identical pen settings can be
 * matched through hash-based lookups.
 */
using System;

namespace Obmevel.Graphics
{
	public partial class Pen
	{
		public partial class HashKey
		{
			/// <summary>
			/// The colour must be non-null and the width strictly positive; the miter limit is
			/// stored without any check.
			/// </summary>
			public HashKey(Color color,	float width, DashStyle style, LineCap cap, LineJoin join, float miterLimit)
			{
				if (color == null)
					throw new ArgumentNullException("color");

				if (width <= 0.0f)
					throw new ArgumentOutOfRangeException("width", "(0.0, ...]");

				_color = color;
				_width = width;
				_style = style;
				_cap = cap;
				_join = join;
				_miterLimit = miterLimit;
			}

			public Color Color
			{
				get { return _color; }
			}

			public float Width
			{
				get { return _width; }
			}

			public DashStyle Style
			{
				get { return _style; }
			}

			public LineCap Cap
			{
				get { return _cap; }
			}

			public LineJoin Join
			{
				get { return _join; }
			}

			public float MiterLimit
			{
				get { return _miterLimit; }
			}

			public override int GetHashCode()
			{
				// The colour contributes through its ARGB value cast to int, and the other fields
				// through their own hashes.
				return (int)_color.ToARGB() ^ _width.GetHashCode() ^
					_style.GetHashCode() ^ _cap.GetHashCode() ^ _join.GetHashCode() ^
					_miterLimit.GetHashCode();
			}

			public override bool Equals(object key)
			{
				if (key == null)
					return false;

				if (key == this)
					return true;

				if (key is HashKey)
				{
					HashKey k = (HashKey)key;

					// The floats are compared with ==, so the widths and miter limits must match
					// exactly; 1.0f and 1.0000001f make different keys.
					if (_color.Equals(k.Color) && (_width == k.Width) && (_style == k.Style) &&
						(_cap == k.Cap) && (_join == k.Join) && (_miterLimit == k.MiterLimit))
					{
						return true;
					}
				}

				return false;
			}
		}
	}
}
