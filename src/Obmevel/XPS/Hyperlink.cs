/*
 * Records one clickable page area and its action, and grows that area as later pieces of the same
 * link arrive. Page.AddHyperlink keeps the most recent Hyperlink and passes each new rectangle to
 * TryMerge. Pieces on the same row that touch or overlap therefore collapse into one rectangle
 * before Page.FixContent writes it.
 */
using System;

using Obmevel.Graphics;


namespace Obmevel.XPS
{
    /// <summary>
    /// Hyperlink contents.
    /// </summary>
    internal class Hyperlink
    {
        private Rectangle _rectangle;
        private Action    _action;
        
        
        public Hyperlink(Rectangle rectangle, Action action)
        {
            if (rectangle == null)
            {
                throw new ArgumentNullException(nameof(rectangle));
            }
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            _rectangle = rectangle;
            _action    = action;
        }
        
        
        public Rectangle Rectangle
        {
            get { return _rectangle; }
        }
        
        public Action Action
        {
            get { return _action; }
        }


        /// <summary>
        /// Trying to merge other rectangle with the current.
        /// </summary>
        /// <param name="rectangle">Rectangle to merge</param>
        /// <param name="action">Action to verify</param>
        /// <returns>true - rectangle merged.</returns>
        public bool TryMerge(Rectangle rectangle, Action action)
        {
            if (rectangle == null)
            {
                throw new ArgumentNullException(nameof(rectangle));
            }
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            
            // A merge needs the very same action object, compared by reference, and exactly equal
            // Y and Height.
            if ((object)_action == (object)action && 
                _rectangle.Y == rectangle.Y && 
                _rectangle.Height == rectangle.Height)
            {
                // Edges are scaled to thousandths and truncated, and each right edge gets +1, so
                // spans merge when they overlap or touch. Example: current X 10 width 5, new X 15
                // width 3: c = 15000 ≤ d = 15001 and a = 18001 ≥ b = 10000, so the union spans 10
                // to 18. A new X of 16 gives c = 16000 > d, so there is no merge.
                int a = (int)((rectangle.X + rectangle.Width) * 1000f) + 1;
                int b = (int)(_rectangle.X * 1000f);
                int c = (int)(rectangle.X * 1000f);
                int d = (int)((_rectangle.X + _rectangle.Width) * 1000f) + 1;
                
                if (a >= b && c <= d)
                {
                    _rectangle = _rectangle.Union(rectangle);
                    return true;
                }
            }
            return false;
        }
    }
}
