using Obmevel.Graphics;

namespace Obmevel.Report.Shapes
{
	/// <summary>
	/// Declares a pie shape with the same bounding box, start and end angles and rotation Angle as
	/// IArc, plus a Brush beside the Pen.
	/// </summary>
	public interface IPie
	{
		Pen Pen { get; set; }
		Brush Brush { get; set; }

		float X { get; set; }
		float Y { get; set; }

		float Width { get; set; }
		float Height { get; set; }

		float StartAngle { get; set; }
		float EndAngle { get; set; }

		float Angle { get; set; }
	}
}
