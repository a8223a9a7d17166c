/*
 * A plain typed list of Section objects that adds nothing to List.
 */
namespace Obmevel.Report.Section {
    using System.Collections.Generic;
    internal class SectionCollection : List<Section> {
        public SectionCollection() {
        }
   }
}
