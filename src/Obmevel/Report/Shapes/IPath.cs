using Obmevel.Graphics;

namespace Obmevel.Report.Shapes
{
	/// <summary>
	/// Declares a path built by successive calls. MoveTo and LineTo take one point, CurveTo takes
	/// three coordinate pairs, and ClosePath takes none. A Pen and a Brush set the stroke and fill.
	/// </summary>
	public interface IPath
	{
		Pen Pen { get; set; }
		Brush Brush { get; set; }

		void MoveTo(float x, float y);
		void LineTo(float x, float y);
		void CurveTo(float x1, float y1, float x2, float y2, float x3, float y3);
		void ClosePath();
	}
}
