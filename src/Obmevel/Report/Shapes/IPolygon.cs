using Obmevel.Graphics;

namespace Obmevel.Report.Shapes
{
	/// <summary>
	/// Declares a polygon given by a Point array, with a Pen for the outline and a Brush for the
	/// fill.
	/// </summary>
	public interface IPolygon
	{
		Pen Pen { get; set; }
		Brush Brush { get; set; }

		Point[] Points { get; set; }
	}
}
