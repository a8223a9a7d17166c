/*
 * Separator for a space, reported as SeparatorType.Space only through the explicit ISeparator
 * interface member.
 */
using System;

namespace Obmevel.Report.Text.Blocks
{
	//=================================================================================
	internal class SpaceSeparator: Separator, ISeparator
	{
		public SpaceSeparator(Style style, Hyperlink hyperlink): base(style, hyperlink)
		{
		}

		//=========================================================================
		#region ISeparator Members
		SeparatorType ISeparator.Type {
			get { return SeparatorType.Space; }
		}
		#endregion // ISeparator Members
	}
}
