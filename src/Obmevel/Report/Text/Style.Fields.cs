/*
 * Fields of two style hash keys. The short key holds only font and brush; the full key adds
 * variant, highlight and character and word spacing.
 */
using Obmevel.Graphics;

namespace Obmevel.Report.Text
{
	public partial class Style
	{
		public partial class ShortHashKey
		{
			private Font _font;
			private Brush _brush;
		}

		public partial class HashKey
		{
			private Font _font;
			private FontVariant _fontVariant;
			private Brush _brush;
			private Brush _highlight;
			private float _charSpacing;
			private float _wordSpacing;
		}
	}
}
