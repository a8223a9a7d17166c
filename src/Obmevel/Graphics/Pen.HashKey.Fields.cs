/*
 * Fields of a pen key: colour, width, dash style, cap, join and miter limit.
 */
namespace Obmevel.Graphics
{
	public partial class Pen
	{
		public partial class HashKey
		{
			private Color _color;
			private float _width;
			private DashStyle _style;
			private LineCap _cap;
			private LineJoin _join;
			private float _miterLimit;
		}
	}
}
