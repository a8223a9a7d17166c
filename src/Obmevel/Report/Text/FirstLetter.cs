using System;
using Obmevel.Graphics;

namespace Obmevel.Report.Text {

    /// <summary>
    /// Represents a first letter.
    /// </summary>
    public class FirstLetter {
        #region Fields

        /// <summary>
        /// Holds the parent-namespace Obmevel.Report.Indents type; an unqualified Indents here
        /// would resolve to Obmevel.Report.Text.Indents instead.
        /// </summary>
        private Style      _style;
        private Obmevel.Report.Indents _indents;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of a first letter.
        /// </summary>
        public FirstLetter() {
            _style   = Text.DefaultStyle;
            _indents = new Obmevel.Report.Indents();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the style of the first letter.
        /// </summary>
        public Style Style {
            get {
                return _style;
            }
            set {
                // Null is rejected so that Style never returns null after construction.
                if(value == null) { throw new ArgumentNullException(); }
                _style = value;
            }
        }

        /// <summary>
        /// Gets or sets the indents of the first letter.
        /// </summary>
        public Obmevel.Report.Indents Indents {
            get {
                return _indents;
            }
            set {
                if(value == null) { throw new ArgumentNullException(); }
                _indents = value;
            }
        }

        #endregion
    }
}
