/*
 * Serves as a value key for a pair of stroke and fill opacities, equal when both floats match
 * exactly.
 */
using System;

namespace Obmevel.PDF
{
	internal partial class ExtGState : Object
	{
		public partial class HashKey
		{
			public HashKey(float strokeOpacity, float fillOpacity)
			{
				_strokeOpacity = strokeOpacity;
				_fillOpacity = fillOpacity;
			}

			public float StrokeOpacity
			{
				get { return _strokeOpacity; }
			}

			public float FillOpacity
			{
				get { return _fillOpacity; }
			}

			public override int GetHashCode()
			{
				// Shifting the fill hash breaks the symmetry of a plain XOR, so swapped pairs such
				// as (0.5, 1.0) and (1.0, 0.5) need not collide, and equal values need not hash to
				// 0.
				return _strokeOpacity.GetHashCode() ^ (_fillOpacity.GetHashCode() >> 3);
			}

			public override bool Equals(object key)
			{
				if (key == null)
					return false;

				if (key == this)
					return true;

				if (key is HashKey)
				{
					HashKey k = (HashKey)key;

					if ((_strokeOpacity == k.StrokeOpacity) && (_fillOpacity == k.FillOpacity))
						return true;
				}

				return false;
			}
		}
	}
}
