namespace Obmevel.Utils
{
	using System;

	public static partial class Defs
	{
		/// <summary>
		/// Code of null character (0)
		/// </summary>
		public const byte Null = 0;

		/// <summary>
		/// Code of tabulation character (9)
		/// </summary>
		public const byte Tabulation = 9;

		/// <summary>
		/// Code of line feed character (10)
		/// </summary>
		public const byte LineFeed = 10;

		/// <summary>
		/// Code of form feed character (12)
		/// </summary>
		public const byte FormFeed = 12;

		/// <summary>
		/// Code of carriage return character (13)
		/// </summary>
		public const byte CarriageReturn = 13;

		/// <summary>
		/// Defines factor to convert degrees to radians.
		/// </summary>
		public const double RadianFactor = Math.PI / 180.0;

		/// <summary>
		/// Defines relative bold factor (relative to font Size)
		/// </summary>
		public const float BoldFactor = 1.15f;

		/// <summary>
		/// Defines relative italic factor (relative to font Size).
		/// </summary>
		public const float ItalicFactor = 0.35f;

		/// <summary>
		/// Indexed by digit value, so Digits[7] is '7'.
		/// </summary>
		public static char[] Digits = new char[]
		{
			'0', '1', '2', '3', '4', '5', '6', '7', '8', '9'
		};
		public static char[] OctalDigits = new char[]
		{
			'0', '1', '2', '3', '4', '5', '6', '7'
		};
		/// <summary>
		/// Upper case, indexed by nibble value, so HexDigits[11] is 'B'.
		/// </summary>
		public static char[] HexDigits = new char[]
		{
			'0', '1', '2', '3', '4', '5', '6', '7', '8', '9',
			'A', 'B', 'C', 'D', 'E', 'F'
		};
		/// <summary>
		/// The Roman tables are indexed by one decimal digit each and are lower case. The empty
		/// string stands for a zero digit, so 1994 gives "m" + "cm" + "xc" + "iv" = "mcmxciv".
		/// </summary>
		public static string[] RomanUnits = new string[]
		{
			"", "i", "ii", "iii", "iv", "v", "vi", "vii", "viii", "ix"
		};
		public static string[] RomanTens = new string[]
		{
			"", "x", "xx", "xxx", "xl", "l", "lx", "lxx", "lxxx", "xc"
		};
		public static string[] RomanHundreds = new string[]
		{
			"", "c", "cc", "ccc", "cd", "d", "dc", "dcc", "dccc", "cm"
		};
		/// <summary>
		/// Only goes up to 5, so a thousands digit above 5 falls outside this table.
		/// </summary>
		public static string[] RomanThousands = new string[]
		{
			"", "m", "mm", "mmm", "mmmm", "mmmmm"
		};
	}
}
