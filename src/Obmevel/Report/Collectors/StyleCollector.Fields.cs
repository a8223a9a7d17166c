/*
 * Declares the style collector's map from a style's hash key to its integer id.
 */
using System.Collections.Generic;
using Obmevel.Report.Text;

namespace Obmevel.Report.Collectors
{
	internal partial class StyleCollector
	{
		private Dictionary<Style.HashKey, int> _ids;
	}
}
