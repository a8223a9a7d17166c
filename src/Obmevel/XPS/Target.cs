/*
 * A named point on a page that goto links jump to. Page.FixContent draws it as a 1×1 Path named by
 * ResourceName, and goto hyperlinks use the same name as the fragment after
 * ../FixedDocument.fdoc#.
 */
using System;

using Obmevel.Graphics;

namespace Obmevel.XPS
{
    /// <summary>
    /// Target.
    /// </summary>
    internal partial class Target
    {
        private int     _index;
        private Page    _page;
        private float   _x;
        private float   _y;
        
        public Target(int index, Page page, float x, float y)
        {
            if (page == null)
            {
                throw new ArgumentNullException(nameof(page));
            }
            _index  = index;
            _page   = page;
            _x      = x;
            _y      = y;
        }
        

        public Page Page
        {
            get { return _page; }
        }
        
        
        public float X
        {
            get { return _x; }
        }
        
        
        public float Y
        {
            get { return _y; }
        }
        

        public String ResourceName()
        {
            // Example: index 2 gives "Target2". Names are unique only if each target's index
            // differs.
            return "Target" + _index;
        }
        
        
        /// <summary>
        /// Gets the targets hash key.
        /// </summary>
        /// <returns>Target hash key.</returns>
        public HashKey GetHashKey()
        {
            // The key uses the page and coordinates but not the index, so two targets at the same
            // point of a page share a key.
            return new HashKey(_page, _x, _y);
        }
    }
}
