/*
 * Holds the text style, alignment and indents that Marker.Measure uses for index letter markers,
 * through the index's Alphabet. The defaults are the shared default text style, centred alignment
 * and a new Indents. The setters refuse null, so Measure can read the font and all four indents
 * without checks.
 */
using System;

namespace Obmevel.Report.Index 
{
    internal class Alphabet : IAlphabet
    {
        private Text.Style    _style;
        private AlphabetAlignment _alignment;
        private Indents       _indents;

        public Alphabet()
        {
            _style     = Text.Text.DefaultStyle;
            _alignment = AlphabetAlignment.Center;
            _indents   = new Indents();
        }

        public Text.Style Style 
        {
            get { return _style; }
            set 
            {
                if (value == null) 
                    throw new ArgumentNullException();
                _style = value;
            }
        }

        public AlphabetAlignment Alignment 
        {
            get { return _alignment; }
            set
            {
                _alignment = value;
            }
        }

        public Indents Indents 
        {
            get { return _indents; }
            set 
            {
                if (value == null) 
                    throw new ArgumentNullException();
                _indents = value;
            }
        }

        /// <summary>
        /// Replaces the indents with the result of Indents.Parse on the string; unlike the Indents
        /// setter, there is no null check here.
        /// </summary>
        public void SetIndents(string value)
        {
            _indents = Obmevel.Report.Indents.Parse(value);
        }
    }
}
