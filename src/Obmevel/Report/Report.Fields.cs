/*
 * The report's TrueType fonts, kept in a dictionary keyed by font hash key.
 */
using System.Collections.Generic;

namespace Obmevel.Report
{
	public partial class Report
	{
		private Dictionary<TTF.Font.HashKey, TTF.Font> _ttFonts;
	}
}
