/*
 * A plain typed list of Range objects that adds nothing to List.
 */
namespace Obmevel.Report.Section {
    using System.Collections.Generic;
    internal class RangeCollection : List<Range>  {
        public RangeCollection() {
        }
   }
}
