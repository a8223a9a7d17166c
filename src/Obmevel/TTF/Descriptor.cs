using Obmevel.Graphics;

namespace Obmevel.TTF
{
	/// <summary>
	/// Font descriptor values of a TrueType font, in units of 1/1000 em
	/// (as PDF's /FontDescriptor wants them).
	/// </summary>
	internal class Descriptor
	{
		/// <summary>
		/// Integer metrics are in 1/1000 em. Font.Load copies the hhea descender with its sign, so
		/// FontDescent is negative for descenders below the baseline.
		/// </summary>
		private int _fontAscent;
		private int _fontDescent;
		private int _fontCapHeight;
		private int _fontStemVertical;
		private Rectangle _fontBBox;
		/// <summary>
		/// Degrees, taken from the post table.
		/// </summary>
		private float _fontItalicAngle;
		private ulong _fontFlags;

		public int FontAscent
		{
			get { return _fontAscent; }
			set { _fontAscent = value; }
		}
		public int FontDescent
		{
			get { return _fontDescent; }
			set { _fontDescent = value; }
		}
		public int FontCapHeight
		{
			get { return _fontCapHeight; }
			set { _fontCapHeight = value; }
		}
		public int FontStemVertical
		{
			get { return _fontStemVertical; }
			set { _fontStemVertical = value; }
		}
		public Rectangle FontBBox
		{
			get { return _fontBBox; }
			set { _fontBBox = value; }
		}
		public float FontItalicAngle
		{
			get { return _fontItalicAngle; }
			set { _fontItalicAngle = value; }
		}
		/// <summary>
		/// Flags as in the PDF Reference: FixedPitch 1, Serif 2, Symbolic 4, Nonsymbolic 32, Italic 64, ForceBold 0x40000.
		/// </summary>
		public ulong FontFlags
		{
			get { return _fontFlags; }
			set { _fontFlags = value; }
		}
	}
}
