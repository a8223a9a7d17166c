/*
 * Separator marking an end of line; EOL is reported only through the explicit ISeparator.Type, and
 * the unit Type stays Separator.
 */
using System;

namespace Obmevel.Report.Text.Blocks
{
	//=================================================================================
	internal class EOLSeparator: Separator, ISeparator
	{
		public EOLSeparator(Style style, Hyperlink hyperlink): base(style, hyperlink)
		{
		}

		//=========================================================================
		#region ISeparator Members
		SeparatorType ISeparator.Type {
			get { return SeparatorType.EOL; }
		}
		#endregion // ISeparator Members
	}
}
