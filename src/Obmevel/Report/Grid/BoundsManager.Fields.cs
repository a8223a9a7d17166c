/*
 * Declares the bounds manager's entry buffer; each entry holds a cell, a skip counter and min and
 * max floats.
 */
namespace Obmevel.Report.Grid
{
	internal partial class BoundsManager
	{
		private Entry[] _buffer;

		public partial class Entry
		{
			private int _skipCounter;
			private Cell _cell;
			private float _min;
			private float _max;
		}
	}
}
