/*
 * Heading pairs a level number with its Text; both are set in the constructor and can only be read
 * afterwards. HeadingCollection is a plain List of headings with nothing added.
 */
using System.Collections.Generic;

namespace Obmevel.Report.Headings 
{
    internal class Heading 
    {
        private int               _level;
        private Text.Text         _text;

        public Heading(int level, Text.Text text) 
        {
            _level = level;
            _text  = text;
        }

        public int Level 
        {
            get { return _level; }
        }

        public Text.Text Text 
        {
            get { return _text; }
        }
    }

    internal class HeadingCollection : List<Heading> 
    { 
    }
}
