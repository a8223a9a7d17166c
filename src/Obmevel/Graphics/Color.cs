/*
 * Holds a mutable ARGB color as four bytes. It can be built from separate components, a packed
 * 32-bit value or a System.Drawing.Color, and turned back into any of these or hex text. Parse
 * reads "#" hex forms and "ARGB"/"RGB" decimal lists, and passes anything else to Colors.GetColor;
 * Name asks Colors.GetName for the reverse lookup.
 */
using System;
using Obmevel.Utils;

namespace Obmevel.Graphics
{
	public class Color
	{
		#region Constructors

		/// <summary>
		/// Alpha 255 with zero channels gives opaque black.
		/// </summary>
		public Color()
			: this(255, 0, 0, 0)
		{
		}

		public Color(byte r, byte g, byte b)
			: this(255, r, g, b)
		{
		}

		public Color(byte a, byte r, byte g, byte b)
		{
			_a = a;
			_r = r;
			_g = g;
			_b = b;
		}

		[CLSCompliant(false)]
		public Color(uint value)
		{
			// Alpha sits in the top byte, then red, green and blue; each cast keeps the low 8
			// bits, so 0x80FF0000 gives A=128, R=255, G=0, B=0.
			_a = (byte)(value >> 24);
			_r = (byte)(value >> 16);
			_g = (byte)(value >> 8);
			_b = (byte)value;
		}

		public Color(System.Drawing.Color color)
		{
			_a = color.A;
			_r = color.R;
			_g = color.G;
			_b = color.B;
		}

		#endregion

		#region Properties

		public byte A
		{
			get { return _a; }
			set { _a = value; }
		}

		public byte R
		{
			get { return _r; }
			set { _r = value; }
		}

		public byte G
		{
			get { return _g; }
			set { _g = value; }
		}

		public byte B
		{
			get { return _b; }
			set { _b = value; }
		}

		public string Name
		{
			get { return Colors.GetName(this); }
		}

		#endregion

		#region Public functions

		[CLSCompliant(false)]
		public uint ToARGB()
		{
			// Builds the same layout that the uint constructor reads, shifting one byte left
			// before OR-ing in the next channel.
			uint ret = _a;
			ret <<= 8;
			ret |= _r;
			ret <<= 8;
			ret |= _g;
			ret <<= 8;
			ret |= _b;
			return ret;
		}

		public string ToHex()
		{
			var sb = new CharBuffer();
			sb.Add('#');
			// Alpha is written only when the color is not fully opaque, so opaque colors get the
			// shorter form without alpha.
			if (_a != 255) sb.Add(Converter.ToHex(_a));
			sb.Add(Converter.ToHex(_r));
			sb.Add(Converter.ToHex(_g));
			sb.Add(Converter.ToHex(_b));
			return sb.ToString();
		}

		public bool Equals(Color color)
		{
			if (color == null) return false;
			// Without an operator overload, == here compares references, so this only short-cuts
			// comparing an instance with itself.
			if (color == this) return true;
			if (_a == color.A && _r == color.R && _g == color.G && _b == color.B) return true;
			return false;
		}

		public System.Drawing.Color ToNative()
		{
			return System.Drawing.Color.FromArgb(_a, _r, _g, _b);
		}

		public Color Clone()
		{
			return new Color(_a, _r, _g, _b);
		}

		public static Color Parse(string value)
		{
			if (value == null) return null;
			int len = value.Length;
			if (len == 0) return null;
			byte a, r, g, b;
			// Only lengths 4, 5, 7 and 9 are decoded; other lengths skip the switch and return
			// opaque black. Single digits are doubled, so "#f80" gives R=0xFF, G=0x88, B=0x00.
			if (value[0] == '#')
			{
				a = byte.MaxValue;
				r = g = b = 0;
				switch (len)
				{
					case 4:
						r = Convert.ToByte(value.Substring(1, 1), 16); r = (byte)(r | (r << 4));
						g = Convert.ToByte(value.Substring(2, 1), 16); g = (byte)(g | (g << 4));
						b = Convert.ToByte(value.Substring(3, 1), 16); b = (byte)(b | (b << 4));
						break;
					case 5:
						a = Convert.ToByte(value.Substring(1, 1), 16); a = (byte)(a | (a << 4));
						r = Convert.ToByte(value.Substring(2, 1), 16); r = (byte)(r | (r << 4));
						g = Convert.ToByte(value.Substring(3, 1), 16); g = (byte)(g | (g << 4));
						b = Convert.ToByte(value.Substring(4, 1), 16); b = (byte)(b | (b << 4));
						break;
					case 7:
						r = Convert.ToByte(value.Substring(1, 2), 16);
						g = Convert.ToByte(value.Substring(3, 2), 16);
						b = Convert.ToByte(value.Substring(5, 2), 16);
						break;
					case 9:
						a = Convert.ToByte(value.Substring(1, 2), 16);
						r = Convert.ToByte(value.Substring(3, 2), 16);
						g = Convert.ToByte(value.Substring(5, 2), 16);
						b = Convert.ToByte(value.Substring(7, 2), 16);
						break;
				}
				return new Color(a, r, g, b);
			}
			// component counts 0..3 for a, r, g, b; starting at 4 - component skips the "ARGB" or
			// "RGB" prefix.
			int component = -1;
			if (value.StartsWith("ARGB")) component = 0;
			else if (value.StartsWith("RGB")) component = 1;
			if (component != -1)
			{
				a = byte.MaxValue;
				r = g = b = 0;
				int number = 0;
				bool end = false;
				for (int i = 4 - component; i < len; ++i)
				{
					char c = value[i];
					// Digits build a decimal number, and the first non-digit after it stores the
					// number. "RGB(10,20,30)" sets r, g, then b at ')' and returns; a list with no
					// character after its last number falls through.
					if (char.IsNumber(c))
					{
						number = number * 10 + (byte)c - '0';
						end = true;
					}
					else if (end)
					{
						switch (component)
						{
							case 0: a = (byte)number; break;
							case 1: r = (byte)number; break;
							case 2: g = (byte)number; break;
							case 3:
								b = (byte)number;
								return new Color(a, r, g, b);
						}
						component++;
						number = 0;
						end = false;
					}
				}
			}
			return Colors.GetColor(value);
		}
		#endregion

		#region Fields

		private byte _a;
		private byte _r;
		private byte _g;
		private byte _b;

		#endregion
	}

	public class ColorCollection : System.Collections.Generic.List<Color>
	{
		public ColorCollection()
		{
		}
	}
}
