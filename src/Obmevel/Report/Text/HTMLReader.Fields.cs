/*
 * Font and style dictionaries of the HTML reader, keyed by their hash keys.
 */
using System.Collections.Generic;
using Obmevel.Graphics;

namespace Obmevel.Report.Text
{
	internal partial class HTMLReader
	{
		private Dictionary<Font.HashKey, Font> _fontHash;
		private Dictionary<Style.ShortHashKey, Style> _styleHash;
	}
}
