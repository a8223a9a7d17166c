using System.Collections.Generic;


namespace Obmevel.XPS
{
    /// <summary>
    /// PageCollection - a collection of Pages.
    /// </summary>
    class PageCollection : List<Page>
    {
        /// <summary>
        /// Adds nothing to List&lt;Page&gt;; it gives the list its own type name.
        /// </summary>
        public PageCollection() : base()
        {
        }
    }
}
