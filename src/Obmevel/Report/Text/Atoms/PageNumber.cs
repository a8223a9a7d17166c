/*
 * Page-number atom that stores the PageNumberFormat to use, with its style and optional hyperlink;
 * its Type is always AtomType.PageNumber.
 */
using System;
using Obmevel.Utils;

namespace Obmevel.Report.Text.Atoms
{
	//=================================================================================
	internal class PageNumber: Atom
	{
		public PageNumber(PageNumberFormat format, Style style, Hyperlink hyperlink): base(style, hyperlink)
		{
			_format= format;
		}

		//=========================================================================
		public override AtomType Type {
			get { return AtomType.PageNumber; }
		}
		public PageNumberFormat Format {
			get { return _format; }
		}

		//=========================================================================
		private PageNumberFormat _format;
	}
}
