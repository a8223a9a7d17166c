using System;

namespace Obmevel.Report.Text {

    /// <summary>
    /// Describes a tabulators collection.
    /// </summary>
    public class Tabs {
        #region Fields

        private Tab _default;
        private TabCollection _content;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of a tabs pattern.
        /// </summary>
        public Tabs() {
            // With no explicit tabs, stops fall every 35 units: 35, 70, 105, and so on.
            _default = new Tab(35);
            _content = new TabCollection();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the default tab.
        /// </summary>
        public Tab Default {
            get {
                return _default;
            }
        }

        internal TabCollection Content {
            get {
                return _content;
            }
            set {
                _content = value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds a new tab to the end of the set.
        /// </summary>
        /// <param name="offset">The new tab offset</param>
        public Tab AddTab(float offset) {
            Tab tab = new Tab(offset);
            // Tabs are appended in call order and not sorted; GetTab relies on list order.
            _content.Add(tab);
            return tab;
        }

        /// <summary>
        /// Adds a new tab to the end of the set.
        /// </summary>
        public Tab AddTab(float offset, LeaderFormat leader) {
            if(offset <= 0) {
                throw new ArgumentOutOfRangeException("offset", "(0.0, ...]");
            }
            Tab tab = new Tab(offset, leader);
            _content.Add(tab);
            return tab;
        }

        /// <summary>
        /// Returns the first listed tab whose offset lies strictly beyond x. If the tabs were added
        /// out of order, a farther stop listed earlier wins over a nearer one.
        /// </summary>
        internal Tab GetTab(float x) {
            foreach(Tab tab in _content) {
                if(x < tab.Offset) {
                    return tab;
                }
            }

            // Past the explicit tabs, takes the next multiple of the default offset strictly
            // greater than x. For example, with a step of 35, x = 50 gives 70, x = 35 gives 70,
            // and x = 0 or a negative x gives 35.
            float offset = _default.Offset;
            while(x >= offset) {
                offset += _default.Offset;
            }

            // A new Tab is built on each call and is not added to Content.
            return new Tab(offset, _default.Leader);
        }

        #endregion
    }
}
