/*
 * Holds a min and max pair and clamps values into that range.
 */
namespace Obmevel.Report
{
	internal class Bounds
	{
		private float _min;
		private float _max;

		public Bounds()
		{}

		public Bounds(float min, float max)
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
		/// Max is checked before min, so when min exceeds max the result is min. Bounds(10,
		/// 100).Fit(150) gives 100, and Fit(5) gives 10.
		/// </summary>
		public float Fit(float value)
		{
			if (value > _max)
				value = _max;
			if (value < _min)
				value = _min;
			return value;
		}
	}
}
