/*
 * Word unit whose text lives in a CharBuffer created by the constructor. The field is protected,
 * so MixedWord can swap in a buffer of its own.
 */
using Obmevel.Utils;

namespace Obmevel.Report.Text.Blocks
{
	//=================================================================================
	internal class Word: Unit
	{
		public Word(Style style, Hyperlink hyperlink): base(style, hyperlink)
		{
			_text= new CharBuffer();
		}

		//=========================================================================
		public override UnitType Type {
			get { return UnitType.Word; }
		}
		public CharBuffer Text {
			get { return _text; }
		}

		//=========================================================================
		protected CharBuffer _text;
	}
}
