/*
 * Typed list of QuickList Item objects, adding nothing beyond List itself.
 */
using System.Collections.Generic;

using Obmevel.Report.QuickList; 

namespace Obmevel.Report.QuickList
{
	internal class ItemCollection : List<Item>
	{
	}
}
