/*
 * Entry records an index path, caption and level, and starts with its own empty target list.
 * EntryComparer orders entries by their path strings.
 */
using System.Collections.Generic;
using Obmevel.Report.Targets;

namespace Obmevel.Report.Index 
{
    internal class Entry 
    {
        private string                 _path;
        private string                 _caption;
        private int                    _level;
        private TargetCollection       _targets;

        public Entry(string path, string caption, int level) 
        {
            _path    = path;
            _caption = caption;
            _level   = level;
            _targets = new TargetCollection();
        }

        public string Path 
        {
            get { return _path; }
        }

        public string Caption 
        {
            get { return _caption; }
        }

        public int Level 
        {
            get { return _level; }
        }

        public TargetCollection Targets 
        {
            get { return _targets; }
        }
    }

    internal class EntryComparer : IComparer<Entry>
    {
        #region IComparer Members

        /// <summary>
        /// Compares paths character by character, ignoring case only in the first character. A
        /// colon sorts before any other character, and when one path is a prefix of the other the
        /// shorter one comes first. For example, "a:b" against "ab" matches at 0, then ':' meets
        /// 'b', so the result is -1 and "a:b" comes first.
        /// </summary>
        public int Compare(Entry e1, Entry e2)
        {
            int index;
            int l1 = e1.Path.Length;
            int l2 = e2.Path.Length;

            for(index = 0; index < l1 && index < l2; index++) 
            {
                char c1 = e1.Path[index];
                char c2 = e2.Path[index];

                if (index == 0) 
                {
                    c1 = char.ToUpper(c1);
                    c2 = char.ToUpper(c2);
                }
                if (c1 != c2) 
                {
                    if (c2 == ':') return 1;
                    if (c1 < c2 || c1 == ':') return  -1;
                    return 1;
                }
            }
            if (l1 == l2) return 0;
            if (l1 < l2) return -1;
            return 1;
        }

        #endregion
    }
}
