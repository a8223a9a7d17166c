/*
 * Unit placing a graphics image with indents and alignment. It always uses Text.DefaultStyle, and
 * only the hyperlink comes from the caller. Image is qualified in full because this class shares
 * its name.
 */
using System;
using Obmevel.Graphics;

namespace Obmevel.Report.Text.Blocks
{
	//=================================================================================
	internal class Image: Unit
	{
		public Image(Hyperlink hyperlink, Obmevel.Graphics.Image value, Obmevel.Report.Indents indents, ImageAlignment alignment):
		    base(Text.DefaultStyle, hyperlink)
		{
			_value= value;
			_indents= indents;
			_alignment= alignment;
		}

		//=========================================================================
		public override UnitType Type {
			get { return UnitType.Image; }
		}
		public Obmevel.Graphics.Image Value {
			get { return _value; }
		}
		public Obmevel.Report.Indents Indents {
			get { return _indents; }
		}
		public ImageAlignment Alignment {
			get { return _alignment; }
		}

		//=========================================================================
		private Obmevel.Graphics.Image _value;
		private Obmevel.Report.Indents _indents;
		private ImageAlignment _alignment;
	}
}
