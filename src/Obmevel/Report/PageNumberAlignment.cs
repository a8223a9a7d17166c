/*
 * Pairs a horizontal alignment (Left, Center or Right) with a vertical one (Top or Bottom), and
 * rejects any other Alignment value with ArgumentException in constructors and setters. A side
 * that is not given defaults to Right or Bottom, and Parse builds an instance from one or two
 * Alignment names.
 */
using System;

using Obmevel.Utils;

namespace Obmevel.Report
{
    public class PageNumberAlignment
    {
        // Fields
        private static PageNumberAlignment _alignmentLeft = new PageNumberAlignment(Alignment.Left);
        private static PageNumberAlignment _alignmentCenter = new PageNumberAlignment(Alignment.Center);
        private static PageNumberAlignment _alignmentRight = new PageNumberAlignment(Alignment.Right);
        /// <summary>
        /// Always Left, Center or Right.
        /// </summary>
        private Alignment _h;
        /// <summary>
        /// Always Top or Bottom.
        /// </summary>
        private Alignment _v;

        // Constructors
        public PageNumberAlignment()
            :this(Alignment.Right, Alignment.Bottom)
        {
        }
        public PageNumberAlignment(Alignment alignment)
        {
            // A horizontal value is paired with Bottom and a vertical value with Right, so Center
            // alone gives Center and Bottom, and Top alone gives Right and Top.
            switch (alignment)
            {
                case Alignment.Left:
                case Alignment.Center:
                case Alignment.Right:
                    _h = alignment;
                    _v = Alignment.Bottom;
                    break;
                case Alignment.Top:
                case Alignment.Bottom:
                    _h = Alignment.Right;
                    _v = alignment;
                    break;
                default:
                    throw new ArgumentException("Left, Center, Right, Top, Bottom", "alignment");
            }
        }
        public PageNumberAlignment(Alignment h, Alignment v)
        {
            switch (h)
            {
                case Alignment.Left:
                case Alignment.Center:
                case Alignment.Right:
                    _h = h;
                    break;
                default:
                    throw new ArgumentException("Left, Center, Right", "h");
            }

            switch (v)
            {
                case Alignment.Top:
                case Alignment.Bottom:
                    _v = v;
                    break;
                default:
                    throw new ArgumentException("Top, Bottom", "v");
            }
        }

        // Properties
        public static PageNumberAlignment Left { get { return _alignmentLeft; } }
        
        /// <summary>
        /// Left, Center and Right each return one shared object that can be changed through
        /// Horizontal and Vertical, so a change made through one of them is seen by every caller of
        /// that property.
        /// </summary>
        public static PageNumberAlignment Center { get { return _alignmentCenter; } }

        public static PageNumberAlignment Right { get { return _alignmentRight; } }

        public Alignment Horizontal
        {
            get { return _h; }
            set
            {
                switch (value)
                {
                    case Alignment.Left:
                    case Alignment.Center:
                    case Alignment.Right:
                        _h = value;
                        break;
                    default:
                        throw new ArgumentException("Left, Center, Right");
                }
            }
        }
        public Alignment Vertical
        {
            get { return _v; }
            set
            {
                switch (value)
                {
                    case Alignment.Top:
                    case Alignment.Bottom:
                        _v = value;
                        break;
                    default:
                        throw new ArgumentException("Top, Bottom");
                }
            }
        }

        // Methods
        public static PageNumberAlignment Parse(String value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            String[] items = Converter.Split(value);
            Int32 count = items.Length;
            // An empty item list gives the default Right and Bottom.
            if (count == 0)
            {
                return new PageNumberAlignment();
            }

            // Enum.Parse here is case-sensitive and throws ArgumentException for a name not in
            // Alignment. A single item goes to the one-argument constructor, and items after the
            // second are ignored.
            Alignment h = (Alignment)Enum.Parse(typeof(Alignment), items[0]);
            if (count == 1)
            {
                return new PageNumberAlignment(h);
            }

            // With two items, the first must be horizontal and the second vertical, or the
            // two-argument constructor throws.
            Alignment v = (Alignment)Enum.Parse(typeof(Alignment), items[1]);
            return new PageNumberAlignment(h, v);
        }
    }
}
