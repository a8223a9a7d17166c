/*
 * Typed list of Cell objects, adding nothing beyond List itself.
 */
using System.Collections.Generic;

using Obmevel.Report.QuickTable;

namespace Obmevel.Report.QuickTable
{
	internal class CellCollection : List<Cell>
	{
	}
}
