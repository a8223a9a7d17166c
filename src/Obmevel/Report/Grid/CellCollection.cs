/*
 * Holds grid Cell objects in an ordered list that adds no members of its own.
 */
using System.Collections.Generic;

namespace Obmevel.Report.Grid
{

  internal class CellCollection : List<Cell>
  {
  }
}
