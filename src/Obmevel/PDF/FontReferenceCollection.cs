/*
 * Holds a plain list of FontReference objects. Font keeps one per font, in creation order, and
 * ResourceName indexes into it.
 */
using System.Collections.Generic;

namespace Obmevel.PDF
{
    internal class FontReferenceCollection : List<FontReference>
    {
        // Коллекция шрифтовых таблиц.
        public FontReferenceCollection()
            : base()
        {
        }
    }
}
