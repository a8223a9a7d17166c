/*
 * Defines Constraint, a min/max pair whose Apply clamps a float into that range.
 */
using Obmevel.Report.Tree;

namespace Obmevel.Report
{
    public class Constraint
    {
        float _min;
        float _max;

        public Constraint()
        {
        }

        public Constraint(float min, float max)
        {
            _min = min;
            _max = max;
        }

        public float Min
        {
            get { return _min; }
            set { _min = value; }
        }

        public float Max
        {
            get { return _max; }
            set { _max = value; }
            
        }

        /// <summary>
        /// Max is applied before Min, so when Min exceeds Max the result is Min: with Min 10 and
        /// Max 5, 7 becomes 5, then 10.
        /// </summary>
        public float Apply(float value)
        {
            if (value > _max)
                value = _max;
            if (value < _min)
                value = _min;
            return value;
        }
    }
}
