using Obmevel.Graphics;

namespace Obmevel.Report.Shapes
{
	/// <summary>
	/// Declares a rectangle at X and Y with Width and Height, plus a corner Radius, a rotation
	/// Angle and both a Pen and a Brush.
	/// </summary>
	public interface IRectangle
	{
		Pen Pen { get; set; }
		Brush Brush { get; set; }

		float X { get; set; }
		float Y { get; set; }

		float Width { get; set; }
		float Height { get; set; }

		float Radius { get; set; }
		float Angle { get; set; }
	}
}
