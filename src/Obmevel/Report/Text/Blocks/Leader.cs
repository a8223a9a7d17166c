/*
 * Leader unit that repeats the character ch, whose single width is cw. FixedWidth is a separate
 * settable width that Reset copies into the block width.
 */
using System;

namespace Obmevel.Report.Text.Blocks
{
	//=================================================================================
	internal class Leader: Unit
	{
		public Leader(Style style, Hyperlink hyperlink, char ch, float cw): base(style, hyperlink)
		{
			_ch= ch;
			_cw= cw;
		}

		//=========================================================================
		public override UnitType Type {
			get { return UnitType.Leader; }
		}
		public char Char {
			get { return _ch; }
		}
		public float CharWidth {
			get { return _cw; }
		}
		public float FixedWidth {
			get { return _fixedWidth; }
			set { _fixedWidth= value; }
		}

		//=========================================================================
		public override void Reset()
		{
			// Any width set during earlier layout is replaced by FixedWidth, which is 0 unless
			// set.
			_width= _fixedWidth;
		}

		//=========================================================================
		private char _ch;
		private float _cw;
		private float _fixedWidth;
	}
}
