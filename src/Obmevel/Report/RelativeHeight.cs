/*
 * A height given as a non-negative relative value, optionally limited by a Constraint built from
 * min and max.
 */
using System;


namespace Obmevel.Report
{
	public class RelativeHeight : Height
	{
		private float _value;
		private Constraint _constraint;


		/// <summary>
		/// Leaves Constraint null, meaning no limits. Only Value is range-checked; the Constraint
		/// setter accepts any value, null included.
		/// </summary>
		public RelativeHeight(float value)
		{
			if (value < 0F) { throw new ArgumentOutOfRangeException("value", "[0.0, ...]"); }
			_value = value;
		}
		public RelativeHeight(float value, float min, float max)
		{
			if (value < 0F) { throw new ArgumentOutOfRangeException("value", "[0.0, ...]"); }
			_value = value;
			_constraint = new Constraint(min, max);
		}


		internal override HeightType Type { get { return HeightType.Relative; } }
		public float Value
		{
			get { return _value; }
			set
			{
				if (value < 0F) { throw new ArgumentOutOfRangeException(null, "[0.0, ...]"); }
				_value = value;
			}
		}
		public Constraint Constraint
		{
			get { return _constraint; }
			set { _constraint = value; }
		}
	}
}
