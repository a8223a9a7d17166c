/*
 * Holds a mutable record that pairs a Cell with float Min and Max values and an int SkipCounter;
 * the plain setters perform no checks, so nothing here enforces Min ≤ Max.
 */
using Obmevel.Graphics;

namespace Obmevel.Report.Grid
{
	internal partial class BoundsManager
	{
		public partial class Entry
		{
			public int SkipCounter
			{
				get { return _skipCounter; }
				set { _skipCounter = value; }
			}

			public Cell Cell
			{
				get { return _cell; }
				set { _cell = value; }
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
		}
	}
}
