/*
 * Plain rectangle given by left, top, width and height. Layout code uses a composition's Scene as
 * the region children are placed into: QuickList derives child position and width from
 * composition.Scene. ItemArea offsets its text by its scene and puts the page number at the
 * scene's right edge.
 */
using Obmevel;

namespace Obmevel.Report.Projection
{
	#region - Scene -

	internal class Scene
	{
		#region fields

		private float _left;
		private float _top;
		private float _width;
		private float _height;

		#endregion

		#region constructors

		public Scene()
		{

		}

		public Scene(float left, float top, float width, float height)
		{
			_left = left;
			_top = top;
			_width = width;
			_height = height;
		}

		#endregion

		#region properties

		public float Left
		{
			get { return _left; }
			set { _left = value; }
		}

		public float Top
		{
			get { return _top; }
			set { _top = value; }
		}

		public float Width
		{
			get { return _width; }
			set { _width = value; }
		}

		public float Height
		{
			get { return _height; }
			set { _height = value; }
		}

		#endregion
	}

	#endregion
}
