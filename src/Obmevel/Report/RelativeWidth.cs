/*
 * A width given as a non-negative relative value, optionally bounded by a Constraint made from min
 * and max.
 */
using System;


namespace Obmevel.Report
{
	public class RelativeWidth : Width
	{
		private float _value;
		private Constraint _constraint;


		/// <summary>
		/// Constraint stays null here. Negative values are rejected by both constructors and the
		/// setter, but Constraint takes any value, null included.
		/// </summary>
		public RelativeWidth(float value)
		{
			if (value < 0F) { throw new ArgumentOutOfRangeException("value", "[0.0, ...]"); }
			_value = value;
		}
		public RelativeWidth(float value, float min, float max)
		{
			if (value < 0F) { throw new ArgumentOutOfRangeException("value", "[0.0, ...]"); }
			_value = value;
			_constraint = new Constraint(min, max);
		}


		internal override WidthType Type { get { return WidthType.Relative; } }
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
