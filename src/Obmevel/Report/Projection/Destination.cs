/*
 * Holds a jump target, which is a page plus an x and y position on it. ItemArea reads these values
 * to start hyperlinks that point at the page's absolute index and coordinates.
 */
using Obmevel;

namespace Obmevel.Report.Projection
{
	#region - Destination -

	internal class Destination
	{
		#region fields

		private Page _page;
		private float _x;
		private float _y;

		#endregion

		#region constructors

		public Destination()
		{

		}

		public Destination(Page page, float x, float y)
		{
			_page = page;
			_x = x;
			_y = y;
		}

		#endregion

		#region properties

		public Page Page
		{
			get { return _page; }
			set { _page = value; }
		}

		public float X
		{
			get { return _x; }
			set { _x = value; }
		}

		public float Y
		{
			get { return _y; }
			set { _y = value; }
		}

		#endregion
	}

	#endregion
}
