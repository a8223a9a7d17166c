/*
 * A plain generic list of Pattern objects with no added members.
 */
using System.Collections.Generic;

namespace Obmevel.Report.List
{
    internal class PatternCollection : List<Pattern>
    {
     }
}
