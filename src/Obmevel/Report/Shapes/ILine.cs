using Obmevel.Graphics;

namespace Obmevel.Report.Shapes
{
	/// <summary>
	/// Declares a straight line from X1, Y1 to X2, Y2 drawn with a Pen.
	/// </summary>
	public interface ILine
	{
		Pen Pen { get; set; }

		float X1 { get; set; }
		float Y1 { get; set; }
		float X2 { get; set; }
		float Y2 { get; set; }
	}
}
