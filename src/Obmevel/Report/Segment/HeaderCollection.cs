/*
 * A plain typed list of segment Header objects that adds nothing to List.
 */
namespace Obmevel.Report.Segment {
    using System.Collections.Generic;
    internal class HeaderCollection : List<Header> {
        public HeaderCollection() {
        }
   }
}
