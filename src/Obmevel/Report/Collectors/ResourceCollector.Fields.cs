/*
 * Declares the resource collector's map from a font's short hash key to its collected Resource.
 */
using System.Collections.Generic;

namespace Obmevel.Report.Collectors
{
	internal partial class ResourceCollector
	{
		private Dictionary<Obmevel.Graphics.Font.ShortHashKey, Resource> _fonts;
	}
}
