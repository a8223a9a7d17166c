/*
 * Fields of a composition: a stack of markers, each holding an index and an active height.
 */
using System.Collections.Generic;

namespace Obmevel.Report.Projection
{
	internal partial class Composition
	{
		private Stack<Marker> _markers;

		protected partial class Marker
		{
			private int _index;
			private float _activeHeight;
		}
	}
}
