/*
 * Holds the settings a section keeps for numbering its pages: a text style, a template string, a
 * number format, an alignment, a starting number, two flags and an X/Y offset. It only stores
 * values. The constructor fills every field with a default. The Style, Template and Alignment
 * setters reject null, so those three stay non-null unless SetAlignment replaces the alignment
 * from a string.
 */
namespace Obmevel.Report.Section {
    using System;
    public class PageNumbering {
       private Obmevel.Report.Text.Style _style;
        private string _template;
        private PageNumberFormat _format;
        private PageNumberAlignment _alignment;
        private int _first;
        private bool _continue;
        private bool _skipFirst;
        private float _offsetX;
        private float _offsetY;
        /// <summary>
        /// Defaults are the text default style, the template "{0}", decimal format, a freshly built
        /// alignment, numbering from 1, and both Continue and SkipFirst on; both offsets stay at 0.
        /// </summary>
        public PageNumbering() {
           _style = Obmevel.Report.Text.Text.DefaultStyle;
            _template = "{0}";
            _format = PageNumberFormat.Decimal;
            _alignment = new PageNumberAlignment();
            _first = 1;
            _continue = true;
            _skipFirst = true;
        }
        public Obmevel.Report.Text.Style Style {
            get {
               return _style;
            }
            set {
                if (value == null)
                    throw new ArgumentNullException();
                _style = value;
            }
        }
        public string Template {
            get {
                return _template;
            }
            set {
                if (value == null)
                    throw new ArgumentNullException();
                _template = value;
            }
        }
        public PageNumberFormat Format {
            get {
                return _format;
            }
            set {
                _format = value;
            }
        }
        public PageNumberAlignment Alignment {
            get {
                return _alignment;
            }
            set {
                if (value == null)
                    throw new ArgumentNullException();
                _alignment = value;
            }
        }
        /// <summary>
        /// Stored as given, with no range check, so zero or negative starting numbers are accepted.
        /// </summary>
        public int First {
            get {
                return _first;
            }
            set {
                _first = value;
            }
        }
        public bool Continue {
            get {
                return _continue;
            }
            set {
                _continue = value;
            }
        }
        public bool SkipFirst {
            get {
                return _skipFirst;
            }
            set {
                _skipFirst = value;
            }
        }
        public float OffsetX {
            get {
                return _offsetX;
            }
            set {
                _offsetX = value;
            }
        }
        public float OffsetY {
            get {
                return _offsetY;
            }
            set {
                _offsetY = value;
            }
        }
        /// <summary>
        /// String form of the Alignment setter: the value comes from PageNumberAlignment.Parse, so
        /// whether null or malformed input is rejected is up to Parse.
        /// </summary>
        public void SetAlignment(string value) {
            _alignment = PageNumberAlignment.Parse(value);
        }
    }
}
