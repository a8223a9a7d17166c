/*
 * A plain typed list of Stationery objects that adds nothing to List.
 */
namespace Obmevel.Report.Section {
    using System.Collections.Generic;
    internal class StationeryCollection : List<Stationery>  {
        public StationeryCollection() {
        }
   }
}
