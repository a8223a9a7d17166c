/*
 * Holds grid Column objects in an ordered list that adds no members of its own.
 */
using System.Collections.Generic;

namespace Obmevel.Report.Grid
{

  internal class ColumnCollection : List<Column>
  {
  }
}
