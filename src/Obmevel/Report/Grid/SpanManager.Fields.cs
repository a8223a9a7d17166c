/*
 * Declares the span manager's two entry arrays; each entry holds a cell, a skip counter and a
 * projection Area.
 */
using Obmevel.Report.Projection;

namespace Obmevel.Report.Grid
{
	internal partial class SpanManager
	{
		private Entry[] _buffer;
		private Entry[] _marker;

		public partial class Entry
		{
			private int _skipCounter;
			private Cell _cell;
			private Area _area;
		}
	}
}
