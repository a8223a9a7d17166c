/*
 * Holds Pattern objects in a plain internal list that adds no members of its own.
 */
namespace Obmevel.Report.Flow
{
  using System.Collections.Generic;

  using Obmevel.Report.Flow;

  internal class PatternCollection : List<Pattern>
  {
  }
}
