/*
 * Frame showing an image. Unlike CharFrame, its alignment comes from the caller, and its style is
 * always Text.DefaultStyle.
 */
using System;

namespace Obmevel.Report.Text.Blocks
{
	//=================================================================================
	internal class ImageFrame: Frame, IFrame
	{
		public ImageFrame(Hyperlink hyperlink, Obmevel.Graphics.Image value, Obmevel.Report.Indents indents, FrameAlignment alignment):
		    base(Text.DefaultStyle, hyperlink, indents, alignment)
		{
			_value= value;
		}

		//=========================================================================
		#region IFrame Members
		FrameType IFrame.Type {
			get { return FrameType.Image; }
		}
		public Obmevel.Graphics.Image Value {
			get { return _value; }
		}
		#endregion

		//=========================================================================
		private Obmevel.Graphics.Image _value;
	}
}
