using System;

namespace Obmevel.Report
{
    /// <summary>
    /// Фиксированная ширина.
    /// </summary>
    public class FixedWidth : Width
    {
        private float _value;

        /// <summary>
        /// Initializes a new instance of the <see cref="FixedWidth"/> class.
        /// </summary>
        /// <param name="value">Ширина в пунктах.</param>
        public FixedWidth(float value)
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
        /// <value>Ширина в пунктах.</value>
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
        /// Callers switch on this value to cast a Width to FixedWidth before reading Value.
        /// </summary>
        internal override WidthType Type
        {
            get
            {
                return WidthType.Fixed;
            }
        }
    }
}
