/*
 * Word made of several bricks. Word's constructor creates a buffer, and the three-argument
 * constructor then replaces it with the given one, so that buffer is used as it is.
 */
using Obmevel.Utils;

namespace Obmevel.Report.Text.Blocks
{
	//=================================================================================
	internal partial class MixedWord: Word
	{
		public MixedWord(Style style, Hyperlink hyperlink): this(style, hyperlink, new CharBuffer())
		{
		}
		public MixedWord(Style style, Hyperlink hyperlink, CharBuffer text): base(style, hyperlink)
		{
			_text= text;
			_bricks= new BrickCollection();
		}

		//=========================================================================
		public override UnitType Type {
			get { return UnitType.MixedWord; }
		}
		public BrickCollection Bricks {
			get { return _bricks; }
		}
	}
}
