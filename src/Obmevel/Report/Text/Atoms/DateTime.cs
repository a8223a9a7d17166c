/*
 * Atom for a date-time field that stores only its format string. Inside this namespace the class
 * name hides System.DateTime, so code here must qualify the system type.
 */
using System;
using Obmevel.Utils;

namespace Obmevel.Report.Text.Atoms
{
	//=================================================================================
	internal class DateTime: Atom
	{
		public DateTime(string format, Style style, Hyperlink hyperlink): base(style, hyperlink)
		{
			_format= format;
		}

		//=========================================================================
		public override AtomType Type {
			get { return AtomType.DateTime; }
		}
		public string Format {
			get { return _format; }
		}

		//=========================================================================
		private string _format;
	}
}
