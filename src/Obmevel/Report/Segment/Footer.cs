/*
 * A group acting as a segment footer. It keeps the segment given at construction, which cannot be
 * changed afterwards, reports type SegmentFooter and has a Repeat flag that starts true. Process
 * hands the footer to the visitor, then each child element, and finally calls Exit.
 */
namespace Obmevel.Report.Segment {
    internal class Footer : Group, IFooter {
        private Segment _segment;
        private bool _repeat;
        public Footer(Report report, Segment segment)
            : base(report) {
            _segment = segment;
            _repeat = true;
        }
        public override ElementType Type {
            get {
                return ElementType.SegmentFooter;
            }
        }
        public Segment Segment {
            get {
                return _segment;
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
