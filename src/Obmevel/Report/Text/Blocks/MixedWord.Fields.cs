/*
 * Fields of a mixed word: a collection of bricks, each with its own style, hyperlink and text.
 */
using Obmevel.Utils;

namespace Obmevel.Report.Text.Blocks
{
	internal partial class MixedWord
	{
		private BrickCollection _bricks;

		public partial class Brick
		{
			private Style _style;
			private Hyperlink _hyperlink;
			private CharBuffer _text;
		}
	}
}
