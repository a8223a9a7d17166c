/*
 * Abstract unit for frames: Type is always UnitType.Frame, indents and alignment are fixed at
 * construction, and Y is a settable vertical position that starts at 0.
 */
using System;
using Obmevel.Graphics;
using Obmevel.Utils;

namespace Obmevel.Report.Text.Blocks
{
	//=================================================================================
	internal abstract class Frame: Unit
	{
		public Frame(Style style, Hyperlink hyperlink, Obmevel.Report.Indents indents, FrameAlignment alignment): base(style, hyperlink)
		{
			_indents= indents;
			_alignment= alignment;
		}

		//=========================================================================
		public override UnitType Type {
			get { return UnitType.Frame; }
		}
		public Obmevel.Report.Indents Indents {
			get { return _indents; }
		}
		public FrameAlignment Alignment {
			get { return _alignment; }
		}
		public float Y {
			get { return _y; }
			set { _y= value; }
		}

		//=========================================================================
		protected Obmevel.Report.Indents _indents;
		protected FrameAlignment _alignment;
		protected float _y;
	}
}
