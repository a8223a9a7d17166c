/*
 * Level holds the text style and indents for one depth of index items; Item.Measure reads its font
 * and indents to size each line. The defaults are the shared default text style and a new Indents,
 * and the setters refuse null. LevelCollection is a plain List of levels.
 */
using System;
using System.Collections.Generic;

namespace Obmevel.Report.Index 
{
    internal class Level : ILevel 
    {
        private Text.Style        _style;
        private Indents       _indents;

        public Level()
        {
            _style   = Text.Text.DefaultStyle;
            _indents = new Indents();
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
        /// Replaces the indents with the result of Indents.Parse on the string, without the null
        /// check the Indents setter makes.
        /// </summary>
        public void SetIndents(string value)
        {
            _indents = Obmevel.Report.Indents.Parse(value);
        }
    }

    internal class LevelCollection : List<Level>
    {
    }
}
