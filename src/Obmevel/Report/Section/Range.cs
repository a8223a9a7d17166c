/*
 * An inclusive span of numbers from Start to End, where an End of -1 means the span has no upper
 * bound; Contains tests one number against it.
 */
namespace Obmevel.Report.Section {
    internal class Range : IRange {
        private int _start;
        private int _end;
        /// <summary>
        /// The default range, 1 to -1, covers every number from 1 upward.
        /// </summary>
        public Range()
            : this(1, -1) {
        }
        public Range(int start, int end) {
            _start = start;
            _end = end;
        }
        public int Start {
            get {
                return _start;
            }
            set {
                _start = value;
            }
        }
        public int End {
            get {
                return _end;
            }
            set {
                _end = value;
            }
        }
        /// <summary>
        /// Example: 2..5 contains 2 and 5 but not 1 or 6; 3..-1 contains 3 and anything larger;
        /// 6..3 contains nothing.
        /// </summary>
        public bool Contains(int number) {
            if (number >= _start) {
                if (_end == -1) {
                    return true;
                }
                else if (number <= _end) {
                    return true;
                }
            }
            return false;
        }
    }
}
