/*
 * Describes one tab stop by its positive offset and its leader format; TabCollection holds several
 * in a plain list.
 */
using System;

namespace Obmevel.Report.Text {

    /// <summary>
    /// Represents a tab.
    /// </summary>
    public class Tab {
        #region Fields

        private float        _offset;
        private LeaderFormat _leader;

        #endregion

        #region Constructors

        public Tab(float offset) : this(offset, LeaderFormat.Spaces) {
        }

        /// <summary>
        /// An offset of zero or below throws ArgumentOutOfRangeException; the one-argument
        /// constructor passes Spaces as the leader.
        /// </summary>
        public Tab(float offset, LeaderFormat leader) {
            if(offset <= 0) {
                throw new ArgumentOutOfRangeException("offset", "(0.0, ...]");
            }

            _offset = offset;
            _leader = leader;
        }

        #endregion

        #region Properties

        public float Offset {
            get {
                return _offset;
            }
            // Keeps the same rule as the constructor, so an offset can never become zero or
            // negative.
            set {
                if(value <= 0) {
                    throw new ArgumentOutOfRangeException("offset", "(0.0, ...]");
                }
                _offset = value;
            }
        }

        public LeaderFormat Leader {
            get {
                return _leader;
            }
            set {
                _leader = value;
            }
        }

        #endregion
    }

    #region Collections

    internal class TabCollection : System.Collections.Generic.List<Tab> {}

    #endregion
}
