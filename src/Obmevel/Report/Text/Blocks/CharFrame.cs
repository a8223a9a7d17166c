/*
 * Frame holding one character and its indents, always created with left alignment; its FrameType
 * is visible only through the IFrame interface, while Type still reports UnitType.Frame.
 */
using System;

namespace Obmevel.Report.Text.Blocks
{
	//=================================================================================
	internal class CharFrame: Frame, IFrame
	{
		public CharFrame(Style style, Hyperlink hyperlink, char value, Obmevel.Report.Indents indents):
		    base(style, hyperlink, indents, FrameAlignment.Left)
		{
			_value= value;
		}

		//=========================================================================
		#region IFrame Members
		FrameType IFrame.Type {
			get { return FrameType.Char; }
		}
		public char Value {
			get { return _value; }
		}
		#endregion // IFrame Members

		//=========================================================================
		private char _value;
	}
}
