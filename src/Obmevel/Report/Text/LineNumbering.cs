using System;

namespace Obmevel.Report.Text {

    /// <summary>
    /// Represents a line numbering.
    /// </summary>
    public class LineNumbering {
        #region Fields

        private Style _style;

        private int _first;

        private float _offsetX;
        private float _offsetY;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of a line numbering.
        /// </summary>
        public LineNumbering() {
            _style = Text.DefaultStyle;
            // Lines are numbered from 1 unless First is changed; both offsets start at zero.
            _first = 1;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the style of the numbering.
        /// </summary>
        public Style Style {
            get {
                return _style;
            }
            set {
                if(value == null) { throw new ArgumentNullException(); }
                _style = value;
            }
        }

        /// <summary>
        /// Gets or sets the starting number.
        /// </summary>
        public int First {
            get {
                return _first;
            }
            set {
                // Any int is accepted, including zero and negative starting numbers.
                _first = value;
            }
        }

        /// <summary>
        /// Gets or sets the horizontal offset.
        /// </summary>
        public float OffsetX {
            get {
                return _offsetX;
            }
            set {
                // Offsets are stored as given, with no range check.
                _offsetX = value;
            }
        }

        /// <summary>
        /// Gets or sets the vertical offset.
        /// </summary>
        public float OffsetY {
            get {
                return _offsetY;
            }
            set {
                _offsetY = value;
            }
        }

        #endregion
    }
}
