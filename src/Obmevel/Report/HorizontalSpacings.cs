using System;
using Obmevel.Utils;

namespace Obmevel.Report
{
    /// <summary>
    /// Горизонтальные расстояния.
    /// </summary>
    public class HorizontalSpacings
    {
        /// <summary>
        /// Both distances default to zero.
        /// </summary>
        private float _left;
        private float _right;

        /// <summary>
        /// Initializes a new instance of the <see cref="HorizontalSpacings"/> class.
        /// </summary>
        public HorizontalSpacings()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HorizontalSpacings"/> class.
        /// </summary>
        /// <param name="value">Расстояние.</param>
        public HorizontalSpacings(float value)
        {
            // Every constructor and setter rejects negatives, so Left and Right are never
            // negative. Zero is allowed.
            if (value < 0)
            {
                throw new ArgumentOutOfRangeException("value", "[0.0, ...]");
            }

            _left = value;
            _right = value;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HorizontalSpacings"/> class.
        /// </summary>
        /// <param name="left">Левое расстояние.</param>
        /// <param name="right">Правое расстояние.</param>
        public HorizontalSpacings(float left, float right)
        {
            if (left < 0)
            {
                throw new ArgumentOutOfRangeException("left", "[0.0, ...]");
            }

            if (right < 0)
            {
                throw new ArgumentOutOfRangeException("right", "[0.0, ...]");
            }

            _left = left;
            _right = right;
        }

        /// <summary>
        /// Sets the all.
        /// </summary>
        /// <value>Все расстояния.</value>
        public float All
        {
            // All is write-only and sets both sides at once.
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

        /// <summary>
        /// Gets or sets the left.
        /// </summary>
        /// <value>Левое расстояние в пунктах.</value>
        public float Left
        {
            get
            {
                return _left;
            }

            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(null, "[0.0, ...]");
                }

                _left = value;
            }
        }

        /// <summary>
        /// Gets or sets the right.
        /// </summary>
        /// <value>Правое расстояние в пунктах.</value>
        public float Right
        {
            get
            {
                return _right;
            }

            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(null, "[0.0, ...]");
                }

                _right = value;
            }
        }

        /// <summary>
        /// Parses the specified string representation.
        /// </summary>
        /// <param name="value">Строковое представление.</param>
        /// <returns>Горизонтальные расстояния.</returns>
        public static HorizontalSpacings Parse(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            var split = Converter.Split(value);

            // One field sets both sides, and two fields set left then right. Any other count
            // quietly yields zero spacing instead of an error.
            switch (split.Length)
            {
                case 1:
                    // The converted value goes through the constructor check, so a negative
                    // distance throws ArgumentOutOfRangeException.
                    return new HorizontalSpacings(Converter.ToPoints(split[0]));

                case 2:
                    return new HorizontalSpacings(Converter.ToPoints(split[0]), Converter.ToPoints(split[1]));

                default:
                    return new HorizontalSpacings();
            }
        }
    }
}
