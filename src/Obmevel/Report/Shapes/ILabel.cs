/*
 * Declares a text label with a Font and Brush, a position at X and Y, the text string and a
 * rotation Angle.
 */
using Obmevel.Graphics;

namespace Obmevel.Report.Shapes
{
	public interface ILabel
	{
		Font Font { get; set; }
		Brush Brush { get; set; }

		float X { get; set; }
		float Y { get; set; }

		string Text { get; set; }

		float Angle { get; set; }
	}
}
