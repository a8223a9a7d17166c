/*
 * Holds four offsets (left, right, top and bottom) set through constructors, per-side properties,
 * write-only group setters, or Parse from a string of one, two or four items. Every constructor
 * and setter checks its values and throws ArgumentOutOfRangeException before assigning anything,
 * so no side can become negative.
 */
using System;

using Obmevel.Utils;

namespace Obmevel.Report
{
    public class Indents
    {
        // Fields
        private float _left;
        private float _right;
        private float _top;
        private float _bottom;

        // Constructors
        public Indents()
        {
        }
        /// <summary>
        /// A single value applies to all four sides.
        /// </summary>
        public Indents(float value)
        {
            if (value < 0)
            {
                throw new ArgumentOutOfRangeException("value", "[0.0, ...]");
            }
            _left = value;
            _right = value;
            _top = value;
            _bottom = value;
        }
        /// <summary>
        /// h sets left and right, v sets top and bottom; both are checked before anything is
        /// assigned.
        /// </summary>
        public Indents(float h, float v)
        {
            if (h < 0)
            {
                throw new ArgumentOutOfRangeException("h", "[0.0, ...]");
            }
            if (v < 0)
            {
                throw new ArgumentOutOfRangeException("v", "[0.0, ...]");
            }
            _left = h;
            _right = h;
            _top = v;
            _bottom = v;
        }
        /// <summary>
        /// The argument order is left, right, top, bottom, and Parse keeps that order in its
        /// four-item form.
        /// </summary>
        public Indents(float left, float right, float top, float bottom)
        {
            if (left < 0)
            {
                throw new ArgumentOutOfRangeException("left", "[0.0, ...]");
            }
            if (right < 0)
            {
                throw new ArgumentOutOfRangeException("right", "[0.0, ...]");
            }
            if (top < 0)
            {
                throw new ArgumentOutOfRangeException("top", "[0.0, ...]");
            }
            if (bottom < 0)
            {
                throw new ArgumentOutOfRangeException("bottom", "[0.0, ...]");
            }
            _left = left;
            _right = right;
            _top = top;
            _bottom = bottom;
        }

        // Properties
        public float All
        {
            // All, Horizontal and Vertical have no getter; they set several sides at once, and the
            // sides are read back through Left, Right, Top and Bottom.
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(null, "[0.0, ...]");
                }
                _left = value;
                _right = value;
                _top = value;
                _bottom = value;
            }
        }
        public float Horizontal
        {
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(null, "[0.0, ...]");
                }
                _left = value;
                _right = value;
            }
        }
        public float Vertical
        {
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(null, "[0.0, ...]");
                }
                _top = value;
                _bottom = value;
            }
        }
        public float Left
        {
            get { return _left; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(null, "[0.0, ...]");
                }
                _left = value;
            }
        }
        public float Right
        {
            get { return _right; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(null, "[0.0, ...]");
                }
                _right = value;
            }
        }
        public float Top
        {
            get { return _top; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(null, "[0.0, ...]");
                }
                _top = value;
            }
        }
        public float Bottom
        {
            get { return _bottom; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(null, "[0.0, ...]");
                }
                _bottom = value;
            }
        }

        // Methods
        public static Indents Parse(String value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // Each item goes through Converter.ToPoints and then to the matching constructor. Two
            // items give left and right from the first and top and bottom from the second. A
            // negative converted value still throws from the constructor.
            String[] items = Converter.Split(value);
            switch (items.Length)
            {
                case 1:
                    return new Indents(Converter.ToPoints(items[0]));
                case 2:
                    return new Indents(Converter.ToPoints(items[0]), Converter.ToPoints(items[1]));
                case 4:
                    return new Indents(Converter.ToPoints(items[0]), Converter.ToPoints(items[1]), Converter.ToPoints(items[2]), Converter.ToPoints(items[3]));
            }

            // Any other item count, such as three or more than four, gives all sides at 0 instead
            // of failing.
            return new Indents();
        }
    }
}
