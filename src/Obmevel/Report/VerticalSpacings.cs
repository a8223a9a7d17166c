/*
 * Holds top and bottom spacing as non-negative floats. The constructors and every setter throw
 * ArgumentOutOfRangeException below zero, and the parameterless constructor leaves both at zero.
 * All is write-only and sets both sides at once.
 */
using System;
using Obmevel.Utils;

namespace Obmevel.Report {
	public class VerticalSpacings {
		private float _top;
		private float _bottom;

		public VerticalSpacings() {}

		public VerticalSpacings(float value) {
			if (value < 0.0F) {
				throw new ArgumentOutOfRangeException("value", "[0.0, ...]");
			}
			_top = value;
			_bottom = value;
		}

		public VerticalSpacings(float top, float bottom) {
			if (top < 0.0F) {
				throw new ArgumentOutOfRangeException("top", "[0.0, ...]");
			}
			if (bottom < 0.0F) {
				throw new ArgumentOutOfRangeException("bottom", "[0.0, ...]");
			}
			_top = top;
			_bottom = bottom;
		}

		public float All {
			set {
				if (value < 0.0F) {
					throw new ArgumentOutOfRangeException(null, "[0.0, ...]");
				}
				_top = value;
				_bottom = value;
			}
		}

		public float Top {
			get { return _top; }
			set {
				if (value < 0.0F) {
					throw new ArgumentOutOfRangeException(null, "[0.0, ...]");
				}
				_top = value;
			}
		}

		public float Bottom {
			get { return _bottom; }
			set {
				if (value < 0.0F) {
					throw new ArgumentOutOfRangeException(null, "[0.0, ...]");
				}
				_bottom = value;
			}
		}

		/// <summary>
		/// Parse converts sections with Converter.ToPoints: one section sets both sides, and two
		/// set top then bottom. Any other count, including three or more, returns zero spacing
		/// rather than using the first two. A negative converted value throws from the constructor.
		/// </summary>
		public static VerticalSpacings Parse(string value) {
			if (value == null) {
				throw new ArgumentNullException("value");
			}
			string[] sections = Converter.Split(value);
			switch (sections.Length) {
				case 1:
					return new VerticalSpacings(Converter.ToPoints(sections[0]));
				case 2:
					return new VerticalSpacings(Converter.ToPoints(sections[0]), Converter.ToPoints(sections[1]));
				default:
					return new VerticalSpacings();
			}
		}
	}
}
