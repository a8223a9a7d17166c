/*
 * Holds the reference a link points to, which both the constructor and the setter keep non-null.
 */
using System;

namespace Obmevel.Report.Text {

    /// <summary>
    /// Represents a hyperlink.
    /// </summary>
    public class Hyperlink {
        #region Fields

        private string _reference;

        #endregion

        #region Constructors

        /// <summary>
        /// Throws ArgumentNullException for null; an empty string is accepted.
        /// </summary>
        public Hyperlink(string reference) {
            if(reference == null) {
                throw new ArgumentNullException("reference");
            }

            _reference = reference;
        }

        #endregion

        #region Properties

        public string Reference {
            get { 
                return _reference;
            }
            set {
                if(value == null) { throw new ArgumentNullException(); }
                _reference = value;
            }
        }

        #endregion
    }
}
