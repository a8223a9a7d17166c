namespace Obmevel.Utils
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;

	using Obmevel.Graphics;

	/// <summary>
	/// Converter contains converters of numbers, units and graphics values
	/// to strings and backward.
	/// </summary>
	public class Converter
	{
		private static NumberFormatInfo _nfi;
		private static DateTimeFormatInfo _dtfi;

		static Converter()
		{
			// en-US with user overrides off, so output uses "." and does not depend on the
			// machine's culture.
			_nfi = new CultureInfo("en-US", false).NumberFormat;
			_nfi.NumberDecimalSeparator = ".";

			_dtfi = new CultureInfo("en-US", false).DateTimeFormat;
			_dtfi.DateSeparator = "/";
			_dtfi.TimeSeparator = ":";
		}

		/// <summary>
		/// Gets default number format info.
		/// </summary>
		public static NumberFormatInfo NumberFormatInfo
		{
			get { return _nfi; }
		}

		/// <summary>
		/// Gets default date time format info.
		/// </summary>
		public static DateTimeFormatInfo DateTimeFormatInfo
		{
			get { return _dtfi; }
		}

		// --------------------------------------------------------------------

		/// <summary>
		/// Converts specified character to digit.
		/// <para>Accepts radix 8, 10 and 16.</para>
		/// </summary>
		///
		/// <param name="ch">Character to be converted.</param>
		/// <param name="radix">Digit system radix</param>
		///
		/// <returns>Digit value.</returns>
		public static int ToDigit(char ch, int radix)
		{
			int digit = 0;

			// In radix 16 a character outside 0-9, a-f, A-F gives 0; a radix other than 8, 10 or
			// 16 gives 0.
			switch (radix)
			{
				case 8:
					digit = ch - '0';
					break;

				case 10:
					digit = ch - '0';
					break;

				case 16:
					if ((ch >= '0') && (ch <= '9'))
					{
						digit = ch - '0';
					}
					else if ((ch >= 'a') && (ch <= 'f'))
					{
						digit = (ch - 'a') + 10;
					}
					else if ((ch >= 'A') && (ch <= 'F'))
					{
						digit = (ch - 'A') + 10;
					}
					break;

				default:
					break;
			}

			return digit;
		}

		/// <summary>
		/// Converts specified string to digit.
		/// <para>Accepts prefisex 0 (octal radix), 0x (hex radix) and '-'.</para>
		/// </summary>
		///
		/// <param name="s">Digit string to be converted.</param>
		///
		/// <returns>Digit value.</returns>
		///
		/// <exception cref="ArgumentNullException">s is null.</exception>
		public static int ToInt(string s)
		{
			if (s == null)
			{
				throw new ArgumentNullException("s");
			}

			// Examples: "017" gives 15, "0x1F" gives 31, "-42" gives -42, "" gives 0. Only a
			// lowercase x marks hex.
			int length = s.Length;
			if (length == 0)
			{
				return 0;
			}

			if (length == 1)
			{
				return Converter.ToDigit(s[0], 10);
			}

			int i = 0;
			int value = 0;

			// Sign
			bool nev = false;
			if (s[i] == '-')
			{
				if (length == 2)
				{
					return -Converter.ToDigit(s[1], 10);
				}

				nev = true;
				i++;
			}

			// Radix
			int radix = 10;
			// A leading 0 switches to octal; "0x" alone gives 0 since no digits follow.
			if (s[i] == '0')
			{
				radix = 8;
				i++;

				// Hex
				if (s[i] == 'x')
				{
					radix = 16;
					i++;
				}
			}

			while (i < length)
			{
				char c = s[i];

				value *= radix;
				value += Converter.ToDigit(c, radix);

				i++;
			}

			return (nev ? -value : value);
		}

		/// <summary>
		/// Converts byte value to hex representation.
		/// </summary>
		///
		/// <param name="b">Byte value.</param>
		///
		/// <returns>Hex string in upper case.</returns>
		public static string ToHex(byte b)
		{
			return new String
			(
				new char[]
				{
					Defs.HexDigits[b >> 4],
					Defs.HexDigits[b & 0x0f]
				},
				0, 2
			);
		}

		/// <summary>
		/// Converts integer value to hex representation.
		/// </summary>
		///
		/// <param name="value">Integer value.</param>
		///
		/// <returns>Hex string in upper case.</returns>
		public static string ToHex(int value)
		{
			if (value == 0)
			{
				return "0";
			}

			int length = 8; // sizeof(int)*2
			char[] chars = new char[length];
			int i = length - 1;
			// Negative values go through uint, so -1 gives "FFFFFFFF", not a minus sign.
			uint cur = (uint)value;
			int mask = 0xf;

			while (cur != 0)
			{
				int digit = (int)(cur & mask);
				chars[i--] = Defs.HexDigits[digit];
				cur >>= 4;
			}
			i++;

			return new String(chars, i, length - i);
		}

		/// <summary>
		/// Converts integer value to octal representation.
		/// </summary>
		///
		/// <param name="value">Integer value.</param>
		///
		/// <returns>Octal string.</returns>
		public static string ToOctal(int value)
		{
			if (value == 0)
			{
				return "0";
			}

			// An unsigned 32-bit value needs at most 11 octal digits.
			int length = 12; // sizeof(int)*8/2*3
			char[] chars = new char[length];
			int i = length - 1;
			uint cur = (uint)value;
			int mask = 0x7;

			while (cur != 0)
			{
				int digit = (int)(cur & mask);
				chars[i--] = Defs.HexDigits[digit];
				cur >>= 3;
			}
			i++;

			return new String(chars, i, length - i);
		}

		/// <summary>
		/// Converts integer value to binary representation.
		/// </summary>
		///
		/// <param name="value">Integer value.</param>
		///
		/// <returns>Binary string.</returns>
		public static string ToBin(int value)
		{
			if (value == 0)
			{
				return "0";
			}

			int length = 32; // sizeof(int)*8
			char[] chars = new char[length];
			int i = length - 1;
			uint cur = (uint)value;
			int mask = 0x1;

			while (cur != 0)
			{
				int digit = (int)(cur & mask);
				chars[i--] = Defs.HexDigits[digit];
				cur >>= 1;
			}
			i++;

			return new String(chars, i, length - i);
		}

		/// <summary>
		/// Converts specified integer value to string.
		/// </summary>
		///
		/// <param name="value">Integer value to be converted.</param>
		///
		/// <returns>String representation of value.</returns>
		public static string ToString(int value)
		{
			// Handled up front because negating int.MinValue overflows.
			if (value == int.MinValue)
			{
				return "-2147483648";
			}
			if (value == int.MaxValue)
			{
				return "2147483647";
			}
			if (value == 0)
			{
				return "0";
			}

			// Ten digits plus a sign fit; -45 fills "45" from the end, then '-' goes just before
			// it.
			int length = 12; // 2^32 max
			char[] chars = new char[length];

			bool minus = false;
			if (value < 0)
			{
				minus = true;
				value = -value;
			}

			int i = length - 1;
			while (value != 0)
			{
				int digit = value % 10;
				chars[i--] = Defs.Digits[digit];

				value /= 10;
			}

			if (minus)
			{
				chars[i] = '-';
			}
			else
			{
				i++;
			}

			// Finishing
			return new String(chars, i, length - i);
		}

		/// <summary>
		/// Converts specified float value to string with precision.
		/// </summary>
		///
		/// <param name="value">Float value to be converted.</param>
		/// <param name="precision">Required precition.</param>
		///
		/// <returns>String representation of value.</returns>
		public static string ToString(float value, int precision)
		{
			// Builds "0.###" for precision 3: at most that many decimals, trailing zeros dropped,
			// so 1.5f gives "1.5" and 2f gives "2".
			int length = precision + 2;
			char[] chars = new char[length];
			chars[0] = '0';
			chars[1] = '.';
			for (int i = 2; i < length; i++)
			{
				chars[i] = '#';
			}

			return value.ToString(new string(chars), _nfi);
		}

		public static string ToString(Obmevel.Graphics.Point[] points)
		{
			if (points == null)
			{
				throw new ArgumentNullException("points");
			}

			CharBuffer buf = new CharBuffer();
			int len = points.Length;
			foreach (Obmevel.Graphics.Point point in points)
			{
				// Unlike matrices and paths, coordinates here are not limited to three decimals.
				buf.Add(point.X.ToString(NumberFormatInfo));
				buf.Add(", ");
				buf.Add(point.Y.ToString(NumberFormatInfo));

				len--;
				if (len > 0)
				{
					buf.Add(' ');
				}
			}

			return buf.ToString();
		}

		public static string ToString(Matrix matrix)
		{
			if (matrix == null)
			{
				throw new ArgumentNullException("matrix");
			}

			return new CharBuffer
			{
				ToString(matrix.M11, 3), ", ", ToString(matrix.M12, 3), ", ",
				ToString(matrix.M21, 3), ", ", ToString(matrix.M22, 3), ", ",
				ToString(matrix.OffsetX, 3), ", ", ToString(matrix.OffsetY, 3)
			}
			.ToString();
		}

		public static string ToString(Path path)
		{
			if (path == null)
			{
				throw new ArgumentNullException("path");
			}

			CharBuffer buf = new CharBuffer();

			// In path markup "F 1" selects the nonzero fill rule; without it the default even-odd
			// rule applies.
			if (path.Mode == Path.FillMode.Winding)
			{
				buf.Add("F 1 ");
			}

			Path.CommandType prev = Path.CommandType.MoveTo;
			int len = path.Commands.Count;

			foreach (Path.ICommand cmd in path.Commands)
			{
				switch (cmd.Type)
				{
					case Path.CommandType.MoveTo:
						Path.MoveToCommand moveto = (Path.MoveToCommand)cmd;
						buf.Add("M ");
						buf.Add(ToString(moveto.X, 3)); buf.Add(", ");
						buf.Add(ToString(moveto.Y, 3));
						break;

					case Path.CommandType.LineTo:
						Path.LineToCommand lineto = (Path.LineToCommand)cmd;
						// The letter is written only when the command type changes, as the syntax
						// repeats the previous command for further coordinates.
						if (prev != Path.CommandType.LineTo)
						{
							buf.Add("L ");
						}
						buf.Add(ToString(lineto.X, 3)); buf.Add(", ");
						buf.Add(ToString(lineto.Y, 3));
						break;

					case Path.CommandType.CurveTo:
						Path.CurveToCommand curveto = (Path.CurveToCommand)cmd;
						if (prev != Path.CommandType.CurveTo)
						{
							buf.Add("C ");
						}
						buf.Add(ToString(curveto.X1, 3)); buf.Add(", ");
						buf.Add(ToString(curveto.Y1, 3)); buf.Add(" ");
						buf.Add(ToString(curveto.X2, 3)); buf.Add(", ");
						buf.Add(ToString(curveto.Y2, 3)); buf.Add(" ");
						buf.Add(ToString(curveto.X3, 3)); buf.Add(", ");
						buf.Add(ToString(curveto.Y3, 3));
						break;

					case Path.CommandType.ClosePath:
						buf.Add("Z");
						break;
				}

				len--;
				if (len > 0)
				{
					buf.Add(' ');
				}

				prev = cmd.Type;
			}

			return buf.ToString();
		}

		/// <summary>
		/// Converts number to its character representation: 1 -> a, 2 -> b, 27 -> aa.
		/// </summary>
		///
		/// <param name="number">Number to convert.</param>
		///
		/// <returns>Character string for number.</returns>
		public static string ToLetterNumber(int number)
		{
			string str = "";

			// Every letter is the same: 28 gives "bb", 53 gives "aaa".
			char ch = (char)('a' + (number - 1) % 26);
			str += ch;

			while (number > 26)
			{
				number -= 26;
				str += ch;
			}

			return str;
		}

		/// <summary>
		/// Converts number to its roman representation: 1 -> i, 2 -> ii, etc.
		/// </summary>
		///
		/// <param name="number">Number to convert, clamped to 1..5999.</param>
		///
		/// <returns>Roman string for number.</returns>
		public static string ToRomanNumber(int number)
		{
			string str = "";

			if (number < 1) number = 1;
			if (number > 5999) number = 5999;

			int digit;

			// For 1994 the thousands, hundreds, tens and units digits 1, 9, 9, 4 index the Defs
			// tables.
			digit = (number - number % 1000) / 1000; number %= 1000;
			str += Defs.RomanThousands[digit];

			digit = (number - number % 100) / 100; number %= 100;
			str += Defs.RomanHundreds[digit];

			digit = (number - number % 10) / 10;
			str += Defs.RomanTens[digit];

			digit = number % 10;
			str += Defs.RomanUnits[digit];

			return str;
		}

		// --------------------------------------------------------------------

		public static float ToPoints(string s)
		{
			if (s == null)
			{
				throw new ArgumentNullException("s");
			}

			// Suffixes are case-sensitive: pt, px (96 per inch), tw (20 per point), mm; a bare
			// number is points. "12px" gives 9, "10mm" about 28.35. A malformed number throws
			// FormatException.
			if (s.EndsWith("pt"))
			{
				s = s.Substring(0, s.Length - 2);
				s = s.Trim();
				return Convert.ToSingle(s, Converter.NumberFormatInfo);
			}
			else if (s.EndsWith("px"))
			{
				s = s.Substring(0, s.Length - 2);
				s = s.Trim();
				return PixelsToPoints(Convert.ToSingle(s, Converter.NumberFormatInfo));
			}
			else if (s.EndsWith("tw"))
			{
				s = s.Substring(0, s.Length - 2);
				s = s.Trim();
				return TwipsToPoints(Convert.ToSingle(s, Converter.NumberFormatInfo));
			}
			else if (s.EndsWith("mm"))
			{
				s = s.Substring(0, s.Length - 2);
				s = s.Trim();
				return MillimetersToPoints(Convert.ToSingle(s, Converter.NumberFormatInfo));
			}
			else
			{
				return Convert.ToSingle(s, Converter.NumberFormatInfo);
			}
		}

		public static float TwipsToPoints(float twips)
		{
			return twips / 20.0f;
		}

		public static float PointsToTwips(float points)
		{
			return points * 20.0f;
		}

		public static float PixelsToPoints(float pixels)
		{
			return (pixels / (96.0f)) * 72.0f;
		}

		public static float PointsToPixels(float points)
		{
			return (points / 72.0f) * 96.0f;
		}

		public static float MillimetersToPoints(float mm)
		{
			return (mm / 25.4f) * 72.0f;
		}

		public static float PointsToMillimeters(float points)
		{
			return (points / 72.0f)*25.4f;
		}

		public static string[] Split(string data)
		{
			if (data == null)
			{
				return null;
			}

			List<string> strs = new List<string>();

			CharBuffer buf = new CharBuffer();
			foreach (char c in data)
			{
				if (c == ',')
				{
					strs.Add(buf.ToString().Trim());
					buf.Clear();
				}
				else
				{
					buf.Add(c);
				}
			}

			// Empty input gives an empty array and a trailing comma adds no item, but inner empty
			// fields stay: "a,,b" gives "a", "", "b".
			if (buf.Count > 0)
			{
				strs.Add(buf.ToString().Trim());
			}

			return strs.ToArray();
		}
	}
}
