/*
 * Generic list of list items, kept in the order AddItem appended them.
 */
using System.Collections.Generic;

namespace Obmevel.Report.List
{
    internal class ItemCollection : List<Item>
    {
    }
}
