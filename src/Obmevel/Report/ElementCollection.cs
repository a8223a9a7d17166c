using System.Collections.Generic;

namespace Obmevel.Report
{
    /// <summary>
    /// Коллекция элементов.
    /// </summary>
    internal class ElementCollection : List<Element>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ElementCollection"/> class.
        /// </summary>
        public ElementCollection()
        {
        }
    }
}
