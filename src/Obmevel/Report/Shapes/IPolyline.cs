using Obmevel.Graphics;

namespace Obmevel.Report.Shapes
{
	/// <summary>
	/// Declares a polyline given by a Point array and drawn with a Pen only, with no Brush.
	/// </summary>
	public interface IPolyline
	{
		Pen Pen { get; set; }

		Point[] Points { get; set; }
	}
}
