/*
 * Reads a font record and builds a graphics font from it. The stored height is scaled by the
 * drawing state when the font is requested.
 */
namespace Obmevel.WMF
{
	using System;
	using Obmevel.Graphics;
	using Obmevel.Utils;

	internal class Font : Object
	{
		private CharBuffer _name;
		private short _height;
		private FontStyle _style;
		private byte _charset;
		private float _angle;

		public Font()
		{
			_name = new CharBuffer(35); // 32 + '\0'
			_style = FontStyle.Regular;
		}

		public override ObjectType Type
		{
			get { return ObjectType.Font; }
		}

		public string Name
		{
			get { return _name.ToString(); }
		}

		public short Height
		{
			get { return _height; }
		}

		public FontStyle Style
		{
			get { return _style; }
		}

		public byte Charset
		{
			get { return _charset; }
		}

		public float Angle
		{
			get { return _angle; }
		}

		public override void Load(Reader reader)
		{
			// The sign of the height is dropped. The next two bytes are skipped, and the following
			// value is divided by ten, so 900 gives an angle of 90.0.
			_height = Math.Abs(reader.ReadShort());
			reader.Stream.Position += 2;
			_angle = reader.ReadShort() / 10.0f;
			reader.Stream.Position += 2;

			_style = FontStyle.Regular;
			// A weight of 600 or more sets Bold. Each of the next three bytes, when nonzero, adds
			// Italic, Underline and Strikeout in that order.
			if (reader.ReadShort() >= 600)
			{
				_style |= FontStyle.Bold;
			}
			if (reader.ReadByte() > 0)
			{
				_style |= FontStyle.Italic;
			}
			if (reader.ReadByte() > 0)
			{
				_style |= FontStyle.Underline;
			}
			if (reader.ReadByte() > 0)
			{
				_style |= FontStyle.Strikeout;
			}

			_charset = (byte)(reader.ReadByte());
			reader.Stream.Position += 4; // OutPrecision .. Quality + PitchAndFamily

			_name.Clear();
			// At most 32 bytes are read. Reading stops at the first zero byte, and each byte
			// becomes one character.
			for (int i = 0; i < 32; i++)
			{
				int b = reader.ReadByte();
				if (b <= 0)
				{
					break;
				}
				_name.Add((char)b);
			}
		}

		public Obmevel.Graphics.Font GetFont(State state, IFontMapper fontMapper)
		{
			string name = _name.ToString().Trim();
			if (fontMapper != null)
			{
				name = fontMapper.MapFont(name);
			}
			if (name == "" || name == "Symbol" || name == "System")
			{
				name = "Arial";
			}

			// Worked example: height 200, ScaleY 100 and ExtentY 1000 give size 20. A result of
			// zero falls back to 12.
			float size = Math.Abs(_height * state.ScaleY / state.ExtentY);
			if (size <= 0)
			{
				size = 12.0f;
			}

			return new Obmevel.Graphics.Font(name, size, _style);
		}
	}
}
