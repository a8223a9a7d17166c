/*
 * Groups the font, brush, font variant, highlight and spacing values for a text run. GetFont picks
 * the font to draw with from the variant, builds reduced-size fonts lazily and caches them until
 * the main font is replaced. Two keys are offered: a short one over font and brush only, and a
 * full one over all six settings.
 */
using System;
using Obmevel.Graphics;

namespace Obmevel.Report.Text {

    /// <summary>
    /// Represents a text style.
    /// </summary>
    public partial class Style {
        #region Fields

        private Font _font;
        /// <summary>
        /// Built on demand by GetFont for superscript and subscript; null until first needed and
        /// again after the font changes.
        /// </summary>
        private Font _smallFont;
        private Font _smallCapsFont;
        private FontVariant  _fontVariant;
        private Brush    _brush;
        private Brush    _highlight;
        private float    _charSpacing;
        private float    _wordSpacing;

        #endregion

        #region Constructors

        /// <summary>
        /// Both arguments are required; the variant starts as Normal, highlight as null and both
        /// spacings as 0.
        /// </summary>
        public Style(Font font, Brush brush) {
            if(font == null) {
                throw new ArgumentNullException("font");
            }
            if(brush == null) {
                throw new ArgumentNullException("brush");
            }

            _font       = font;
            _fontVariant = FontVariant.Normal;
            _brush       = brush;
        }

        #endregion

        #region Properties

        public Font Font {
            get {
                return _font;
            }
            set {
                if(value == null) { throw new ArgumentNullException(); }
                // Replacing the font clears both derived fonts so that GetFont rebuilds them from
                // the new size; assigning the same font keeps them.
                if(_font != value) {
                    _font = value;
                    _smallFont = null;
                    _smallCapsFont = null;
                }
            }
        }

        public FontVariant FontVariant {
            get {
                return _fontVariant;
            }
            set {
                _fontVariant = value;
            }
        }

        public Brush Brush {
            get {
                return _brush;
            }
            set {
                if(value == null) { throw new ArgumentNullException(); }
                _brush = value;
            }
        }

        public Brush Highlight {
            get {
                return _highlight;
            }
            set {
                _highlight = value;
            }
        }

        public float CharSpacing {
            get {
                return _charSpacing;
            }
            set {
                _charSpacing = value;
            }
        }

        public float WordSpacing {
            get {
                return _wordSpacing;
            }
            set {
                _wordSpacing = value;
            }
        }

        #endregion

        #region Methods
        
        /// <summary>
        /// Superscript and subscript use a font 5 points smaller, so 12 becomes 7; small caps use
        /// three quarters of the size, so 12 becomes 9. Normal, AllCaps and any other variant
        /// return the main font.
        /// </summary>
        internal Font GetFont() {
            switch(_fontVariant) {
                case FontVariant.Normal: case FontVariant.AllCaps: {
                    return _font;
                }
                case FontVariant.Superscript: case FontVariant.Subscript: {
                    if(_smallFont == null) {
                        _smallFont = _font.Resize(_font.Size - 5);
                    }
                    return _smallFont;
                }
                case FontVariant.SmallCaps: {
                    if(_smallCapsFont == null) {
                        _smallCapsFont = _font.Resize(_font.Size * 0.75f);
                    }
                    return _smallCapsFont;
                }
            }
            return _font;
        }

        /// <summary>
        /// Covers only font and brush, so styles that differ only in variant, highlight or spacing
        /// produce equal short keys.
        /// </summary>
        public ShortHashKey GetShortHashKey() {
            return new ShortHashKey(_font, _brush);
        }

        public HashKey GetHashKey() {
            return new HashKey(_font, _fontVariant, _brush, _highlight, _charSpacing, _wordSpacing);
        }
        #endregion
    }

    #region Collections

    internal class StyleCollection : System.Collections.Generic.List<Style> {}

    #endregion
}
