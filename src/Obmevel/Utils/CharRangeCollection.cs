/*
 * A plain List of CharRange values that adds no members of its own.
 */
using System.Collections.Generic;

namespace Obmevel.Utils
{
    public class CharRangeCollection : List<CharRange>
    {
    }
}
