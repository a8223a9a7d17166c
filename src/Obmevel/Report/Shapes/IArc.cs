/*
 * Declares an outlined arc with a bounding box at X and Y, a Width and Height, start and end
 * angles, a rotation Angle and a Pen, but no Brush.
 */
using Obmevel.Graphics;

namespace Obmevel.Report.Shapes
{
	public interface IArc
	{
		Pen Pen { get; set; }

		float X { get; set; }
		float Y { get; set; }

		float Width { get; set; }
		float Height { get; set; }

		float StartAngle { get; set; }
		float EndAngle { get; set; }

		float Angle { get; set; }
	}
}
