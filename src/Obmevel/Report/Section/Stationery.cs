/*
 * A panel of elements that Section.Measure places on pages by page position, reporting type
 * Stationery. Repeat starts true and makes the page builder queue it again for later pages.
 * Process visits it, then each child element, then calls Exit.
 */
namespace Obmevel.Report.Section {
    internal class Stationery : Panel, IStationery {
        private bool _repeat;
        public Stationery(Report report)
            : base(report) {
            _repeat = true;
        }
        public override ElementType Type {
            get {
                return ElementType.Stationery;
            }
        }
        public bool Repeat {
            get {
                return _repeat;
            }
            set {
                _repeat = value;
            }
        }
        public override void Process(Visitor visitor) {
            visitor.Process(this);
            foreach (Element element in _content) {
                element.Process(visitor);
            }
            visitor.Exit(this);
        }
    }
}
