using System;
using Obmevel.Graphics;

namespace Obmevel.Report.Text {

    /// <summary>
    /// Represents a text pattern.
    /// </summary>
    public class Pattern {
        #region Fields

        private Style      _style;
        private TextHeading    _heading;
        private TextAlignment  _alignment;
        private float      _interval;
        private Indents    _indents;
        private Tabs       _tabs;
        private Borders    _borders;
        private Spacings   _spacings;
        private Paddings   _paddings;
        private Background _background;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs a new instance of a PATTERN object.
        /// </summary>
        public Pattern() {
            // Every reference field gets its own new object so that the getters never return null;
            // the setters reject null to keep that true. Interval is left at zero.
            _style      = Text.DefaultStyle;
            _heading    = TextHeading.Normal;
            _alignment  = TextAlignment.Left;
            _indents    = new Indents();
            _tabs       = new Tabs();
            _borders    = new Borders();
            _spacings   = new Spacings();
            _paddings   = new Paddings();
            _background = new Background();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the style of the pattern.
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
        /// Gets or sets the heading of the pattern.
        /// </summary>
        public TextHeading Heading {
            get {
                return _heading;
            }
            set {
                _heading = value;
            }
        }

        /// <summary>
        /// Gets or sets the alignment of the pattern.
        /// </summary>
        public TextAlignment Alignment {
            get {
                return _alignment;
            }
            set {
                // The value comes from a TextAlignment-typed setter; only the assignment below
                // takes effect.
                if(value == null) { throw new ArgumentNullException(); }
                _alignment = value;
            }
        }

        /// <summary>
        /// Gets or sets the interval of the pattern.
        /// </summary>
        public float Interval {
            get {
                return _interval;
            }
            set {
                _interval = value;
            }
        }

        /// <summary>
        /// Gets or sets the indents of the pattern.
        /// </summary>
        public Indents Indents {
            get {
                return _indents;
            }
            set {
                if(value == null) { throw new ArgumentNullException(); }
                _indents = value;
            }
        }

        /// <summary>
        /// Gets or sets the tabs of the pattern.
        /// </summary>
        public Tabs Tabs {
            get {
                return _tabs;
            }
            set {
                if(value == null) { throw new ArgumentNullException(); }
                _tabs = value;
            }
        }

        /// <summary>
        /// Gets or sets the borders of the pattern.
        /// </summary>
        public Borders Borders {
            get {
                return _borders;
            }
            set {
                if(value == null) { throw new ArgumentNullException(); }
                _borders = value;
            }
        }

        /// <summary>
        /// Gets or sets the spacings of the pattern.
        /// </summary>
        public Spacings Spacings {
            get {
                return _spacings;
            }
            set {
                if(value == null) { throw new ArgumentNullException(); }
                _spacings = value;
            }
        }

        /// <summary>
        /// Gets or sets the paddings of the pattern.
        /// </summary>
        public Paddings Paddings {
            get {
                return _paddings;
            }
            set {
                if(value == null) { throw new ArgumentNullException(); }
                _paddings = value;
            }
        }

        /// <summary>
        /// Gets or sets the background of the pattern.
        /// </summary>
        public Background Background {
            get {
                return _background;
            }
            set {
                if(value == null) { throw new ArgumentNullException(); }
                _background = value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Apply the pattern to the given text.
        /// </summary>
        /// <param name="text">The text to use</param>
        public void Apply(IText text) {
            // A null text throws before any property is assigned.
            if(text == null) {
                throw new ArgumentNullException("text");
            }

            // The properties are assigned in this fixed order; if one setter throws, the earlier
            // assignments stay applied. The pattern passes its own Indents, Tabs, Borders,
            // Spacings, Paddings and Background objects. It never makes copies of them, so the
            // same instances are handed to every text the pattern is applied to.
            text.Style = _style;
            text.Heading = _heading;
            text.Alignment = _alignment;
            text.Interval = _interval;
            text.Indents = _indents;
            text.Tabs = _tabs;
            text.Borders = _borders;
            text.Spacings = _spacings;
            text.Paddings = _paddings;
            text.Background = _background;
        }

        #endregion
    }

    #region Collections

    /// <summary>
    /// A plain list: order is insertion order and null entries are not rejected.
    /// </summary>
    internal class PatternCollection : System.Collections.Generic.List<Pattern> {}

    #endregion
}
