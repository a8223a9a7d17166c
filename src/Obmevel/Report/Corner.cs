using System;
using Obmevel.Graphics;
using Obmevel.Utils;

namespace Obmevel.Report
{
    /// <summary>
    /// Угол.
    /// </summary>
    public class Corner
    {
        private Pen _pen;
        private float _radius;

        /// <summary>
        /// Initializes a new instance of the <see cref="Corner"/> class.
        /// </summary>
        public Corner()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Corner"/> class.
        /// </summary>
        /// <param name="pen">Карандаш.</param>
        /// <param name="radius">Радус угла.</param>
        public Corner(Pen pen, float radius)
        {
            // Zero is allowed and only negatives are rejected, so a corner's radius is never
            // negative. The parameterless constructor leaves the pen null and the radius at zero.
            if (radius < 0.0f)
            {
                throw new ArgumentOutOfRangeException("radius", "[0.0, ...]");
            }

            _pen = pen;
            _radius = radius;
        }

        /// <summary>
        /// Gets or sets the pen.
        /// </summary>
        /// <value>Карандаш.</value>
        public Pen Pen
        {
            get
            {
                return _pen;
            }

            set
            {
                _pen = value;
            }
        }

        /// <summary>
        /// Gets or sets the radius.
        /// </summary>
        /// <value>Радиус угла в пунктах.</value>
        public float Radius
        {
            get
            {
                return _radius;
            }

            set
            {
                // This is the same check as the constructor, so the radius stays non-negative
                // after any assignment.
                if (value < 0.0f)
                {
                    throw new ArgumentOutOfRangeException(null, "[0.0, ...]");
                }

                _radius = value;
            }
        }

        /// <summary>
        /// Parses the specified string representation.
        /// </summary>
        /// <param name="value">Строковое представление.</param>
        /// <returns>Угол.</returns>
        public static Corner Parse(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            var split = Converter.Split(value);
            var l = split.Length;

            // Fields are positional: color, width, dash style, radius. Trailing fields may be
            // omitted, and the radius then defaults to 0. No fields give a corner with a null pen.
            if (l == 0)
            {
                return new Corner();
            }

            var c = Color.Parse(split[0]);

            if (l == 1)
            {
                return new Corner(new Pen(c), 0.0f);
            }

            var w = Converter.ToPoints(split[1]);

            if (l == 2)
            {
                return new Corner(new Pen(c, w), 0.0f);
            }

            // Enum.Parse is case-sensitive and throws on an unknown name.
            var s = (DashStyle)Enum.Parse(typeof(DashStyle), split[2]);

            if (l == 3)
            {
                return new Corner(new Pen(c, w, s), 0.0f);
            }

            // The parsed radius goes through the constructor check, so a negative value throws
            // here.
            var r = Converter.ToPoints(split[3]);
            return new Corner(new Pen(c, w, s), r);
        }
    }
}
