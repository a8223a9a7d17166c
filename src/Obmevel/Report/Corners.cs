using System;
using Obmevel.Graphics;
using Obmevel.Utils;

namespace Obmevel.Report
{
    /// <summary>
    /// Углы.
    /// </summary>
    public class Corners
    {
        private Corner _topLeft;
        private Corner _topRight;
        private Corner _bottomLeft;
        private Corner _bottomRight;

        /// <summary>
        /// Initializes a new instance of the <see cref="Corners"/> class.
        /// </summary>
        public Corners()
        {
            _topLeft = new Corner();
            _topRight = new Corner();
            _bottomLeft = new Corner();
            _bottomRight = new Corner();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Corners"/> class.
        /// </summary>
        /// <param name="pen">Карандаш.</param>
        /// <param name="radius">Радиус.</param>
        public Corners(Pen pen, float radius)
        {
            // Each corner gets its own Corner, but all four hold the same Pen reference. Changing
            // that pen object affects every corner, while setting one corner's Radius does not.
            _topLeft = new Corner(pen, radius);
            _topRight = new Corner(pen, radius);
            _bottomLeft = new Corner(pen, radius);
            _bottomRight = new Corner(pen, radius);
        }

        /// <summary>
        /// Sets the all.
        /// </summary>
        /// <value>Все углы.</value>
        public Corner All
        {
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException();
                }

                // One instance is stored in all four slots. A later change to, say, TopLeft.Radius
                // therefore shows in every corner until that slot is replaced. This property has
                // no getter.
                _topLeft = value;
                _topRight = value;
                _bottomLeft = value;
                _bottomRight = value;
            }
        }

        /// <summary>
        /// Gets or sets the top left.
        /// </summary>
        /// <value>Левый верхний угол.</value>
        public Corner TopLeft
        {
            get
            {
                return _topLeft;
            }

            set
            {
                // Null is rejected here and in the other setters. Together with the constructors
                // filling all four slots, this means the getters never return null.
                if (value == null)
                {
                    throw new ArgumentNullException();
                }

                _topLeft = value;
            }
        }

        /// <summary>
        /// Gets or sets the top right.
        /// </summary>
        /// <value>Правый верхний угол.</value>
        public Corner TopRight
        {
            get
            {
                return _topRight;
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException();
                }

                _topRight = value;
            }
        }

        /// <summary>
        /// Gets or sets the bottom left.
        /// </summary>
        /// <value>Левый нижний угол.</value>
        public Corner BottomLeft
        {
            get
            {
                return _bottomLeft;
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException();
                }

                _bottomLeft = value;
            }
        }

        /// <summary>
        /// Gets or sets the bottom right.
        /// </summary>
        /// <value>Правый нижний угол.</value>
        public Corner BottomRight
        {
            get
            {
                return _bottomRight;
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException();
                }

                _bottomRight = value;
            }
        }

        /// <summary>
        /// Parses the specified string representation.
        /// </summary>
        /// <param name="value">Строковое представление.</param>
        /// <returns>Углы.</returns>
        public static Corners Parse(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // This uses the same positional format as Corner.Parse (color, width, dash style,
            // radius), applied to all four corners.
            var split = Converter.Split(value);
            var l = split.Length;

            if (l == 0)
            {
                // Empty input yields four default corners with null pens rather than a null
                // result.
                return new Corners();
            }

            var c = Color.Parse(split[0]);

            if (l == 1)
            {
                return new Corners(new Pen(c), 0.0f);
            }

            var w = Converter.ToPoints(split[1]);

            if (l == 2)
            {
                return new Corners(new Pen(c, w), 0.0f);
            }

            var s = (DashStyle)Enum.Parse(typeof(DashStyle), split[2]);

            if (l == 3)
            {
                return new Corners(new Pen(c, w, s), 0.0f);
            }

            var r = Converter.ToPoints(split[3]);
            return new Corners(new Pen(c, w, s), r);
        }
    }
}
