using System;

namespace Obmevel.Report
{
    /// <summary>
    /// Фиксированная высота.
    /// </summary>
    public class FixedHeight : Height
    {
        private float _value;

        /// <summary>
        /// Initializes a new instance of the <see cref="FixedHeight"/> class.
        /// </summary>
        /// <param name="value">Высота в пунктах.</param>
        public FixedHeight(float value)
        {
            // Zero is allowed and only negatives are rejected. The setter repeats the check, so
            // Value never goes below zero.
            if (value < 0)
            {
                throw new ArgumentOutOfRangeException("value", "[0.0, ...]");
            }

            _value = value;
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>Высота в пунктах.</value>
        public float Value
        {
            get
            {
                return _value;
            }

            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(null, "[0.0, ...]");
                }

                _value = value;
            }
        }

        /// <summary>
        /// Callers switch on this value to cast a Height to FixedHeight, as Gap.Measure does.
        /// </summary>
        internal override HeightType Type
        {
            get
            {
                return HeightType.Fixed;
            }
        }
    }
}
