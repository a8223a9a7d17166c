/*
 * A plain typed list of segment Footer objects that adds nothing to List.
 */
namespace Obmevel.Report.Segment {
    using System.Collections.Generic;
    internal class FooterCollection : List<Footer>  {
        public FooterCollection() {
        }
   }
}
