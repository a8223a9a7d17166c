namespace Obmevel.Report.Text {

    /// <summary>
    /// Represents indents.
    /// </summary>
    public class Indents {
        #region Fields

        private float _first;
        private float _left;
        private float _right;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of an indents.
        /// </summary>
        public Indents() {
        }

        /// <summary>
        /// Initializes a new instance of an indents.
        /// </summary>
        public Indents(float value) {
            // Applies one value to the first-line, left and right indents alike, e.g. Indents(5)
            // gives 5, 5, 5.
            _first = value;
            _left  = value;
            _right = value;
        }

        /// <summary>
        /// Initializes a new instance of an indents.
        /// </summary>
        public Indents(float first, float left, float right) {
            _first = first;
            _left  = left;
            _right = right;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the first line indent.
        /// </summary>
        public float First {
            get {
                return _first;
            }
            set {
                // Indent values are stored as given, with no range check, here and in Left and
                // Right.
                _first = value;
            }
        }

        /// <summary>
        /// Gets or sets the left indent.
        /// </summary>
        public float Left {
            get {
                return _left;
            }
            set {
                _left = value;
            }
        }

        /// <summary>
        /// Gets or sets the right indent.
        /// </summary>
        public float Right {
            get {
                return _right;
            }
            set {
                _right = value;
            }
        }

        #endregion
    }
}
