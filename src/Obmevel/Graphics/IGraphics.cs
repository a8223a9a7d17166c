/*
 * Defines the drawing surface contract: state properties, saving and restoring clip and state,
 * transforms, hyperlinks, text measuring and drawing, shapes, path building and images. Most
 * shapes come as Draw, Fill and Clip methods next to an overload that takes a PaintMode.
 */
namespace Obmevel.Graphics
{
	/// <summary>
	/// Drawing surface the layout draws on: implemented by VirtualGraphics (measuring),
	/// Graphics (GDI+), PDF.Graphics, XPS.Graphics and Report.Canvas.
	/// </summary>
	public interface IGraphics
	{
		/// <summary>
		/// GraphicsProxy sets this to true for FillMode.Alternate and to false otherwise.
		/// </summary>
		bool AlternateFill { get; set; }
		Brush Brush { get; set; }
		float CharSpacing { get; set; }
		Font Font { get; set; }
		/// <summary>
		/// GraphicsProxy uses its Height as the step between the lines of a string.
		/// </summary>
		FontMetrics FontMetrics { get; }
		/// <summary>
		/// Both hyperlink flags are read-only; they change only through the hyperlink methods
		/// below.
		/// </summary>
		bool HyperlinkPaused { get; }
		bool HyperlinkStarted { get; }
		Pen Pen { get; set; }
		Point TextPosition { get; set; }
		Matrix Transformation { get; }

		/// <summary>
		/// SaveClip and RestoreClip come as a pair, as do SaveState and RestoreState.
		/// </summary>
		void SaveClip(float x, float y, float width, float height);
		void RestoreClip();
		void SaveState();
		void RestoreState();
		/// <summary>
		/// GraphicsProxy calls this with each change of its native world transform, not with the
		/// whole transform.
		/// </summary>
		void Transform(Matrix matrix);
		void Translate(float offsetX, float offsetY);
		void Rotate(float centerX, float centerY, float angle);
		void Scale(float scaleX, float scaleY);
		void Shear(float shearX, float shearY);
		void Skew(float skewX, float skewY);
		/// <summary>
		/// A hyperlink either points to a reference or to a position on a page by index, and is
		/// closed by EndHyperlink.
		/// </summary>
		void StartHyperlink(string reference);
		void StartHyperlink(int pageIndex, float x, float y);
		void PauseHyperlink();
		void ResumeHyperlink();
		void EndHyperlink();
		void HyperlinkArea(float x, float y, float width, float height);
		float CharWidth(char ch);
		/// <summary>
		/// GraphicsProxy subtracts this from a layout width to align each line of a string.
		/// </summary>
		float StringWidth(string text);
		void DrawString(string text);
		void DrawString(float x, float y, string text);
		void DrawSpacing(float width);
		void DrawRectangle(float x, float y, float width, float height);
		void FillRectangle(float x, float y, float width, float height);
		void ClipRectangle(float x, float y, float width, float height);
		void DrawRectangle(float x, float y, float width, float height, PaintMode mode);
		/// <summary>
		/// ew and eh are the two extra sizes of a rounded rectangle.
		/// </summary>
		void DrawRoundRect(float x, float y, float width, float height, float ew, float eh);
		void FillRoundRect(float x, float y, float width, float height, float ew, float eh);
		void ClipRoundRect(float x, float y, float width, float height, float ew, float eh);
		void DrawRoundRect(float x, float y, float width, float height, float ew, float eh, PaintMode mode);
		void DrawLine(float x1, float y1, float x2, float y2);
		void DrawLines(Point[] points);
		void DrawPolygon(Point[] points);
		void FillPolygon(Point[] points);
		void ClipPolygon(Point[] points);
		void DrawPolygon(Point[] points, PaintMode mode);
		void DrawEllipse(float x, float y, float width, float height);
		void FillEllipse(float x, float y, float width, float height);
		void ClipEllipse(float x, float y, float width, float height);
		void DrawEllipse(float x, float y, float width, float height, PaintMode mode);
		/// <summary>
		/// Arcs, pies and chords take a start angle and an end angle rather than a sweep;
		/// GraphicsProxy converts a sweep into an end angle.
		/// </summary>
		void DrawArc(float x, float y, float width, float height, float startAngle, float endAngle);
		void FillArc(float x, float y, float width, float height, float startAngle, float endAngle);
		void ClipArc(float x, float y, float width, float height, float startAngle, float endAngle);
		void DrawArc(float x, float y, float width, float height, float startAngle, float endAngle, PaintMode mode);
		void DrawPie(float x, float y, float width, float height, float startAngle, float endAngle);
		void FillPie(float x, float y, float width, float height, float startAngle, float endAngle);
		void ClipPie(float x, float y, float width, float height, float startAngle, float endAngle);
		void DrawPie(float x, float y, float width, float height, float startAngle, float endAngle, PaintMode mode);
		void DrawChord(float x, float y, float width, float height, float startAngle, float endAngle);
		void FillChord(float x, float y, float width, float height, float startAngle, float endAngle);
		void ClipChord(float x, float y, float width, float height, float startAngle, float endAngle);
		void DrawChord(float x, float y, float width, float height, float startAngle, float endAngle, PaintMode mode);
		/// <summary>
		/// tension is passed on unchanged; GraphicsProxy uses 0.5 when the caller gives none.
		/// </summary>
		void DrawCurve(Point[] points, float tension);
		void DrawClosedCurve(Point[] points, float tension);
		void FillClosedCurve(Point[] points, float tension);
		void ClipClosedCurve(Point[] points, float tension);
		void DrawClosedCurve(Point[] points, float tension, PaintMode mode);
		void DrawBezier(float x1, float y1, float x2, float y2, float x3, float y3, float x4, float y4);
		void DrawBeziers(Point[] points);
		void FillBeziers(Point[] points);
		void ClipBeziers(Point[] points);
		void DrawBeziers(Point[] points, PaintMode mode);
		/// <summary>
		/// GraphicsProxy replays a GraphicsPath between StartShape and EndShape, so the path calls
		/// MoveTo through ClosePath happen between those two.
		/// </summary>
		void StartShape(PaintMode mode);
		void MoveTo(float x, float y);
		void LineTo(float x, float y);
		void CurveTo(float x1, float y1, float x2, float y2, float x3, float y3);
		void ClosePath();
		void EndShape();
		/// <summary>
		/// The image overloads add a transparent colour, an alpha value, or both.
		/// </summary>
		void DrawImage(Image image, float x, float y, float width, float height);
		void DrawImage(Image image, float x, float y, float width, float height, Color transparentColor);
		void DrawImage(Image image, float x, float y, float width, float height, float alpha);
		void DrawImage(Image image, float x, float y, float width, float height, Color transparentColor, float alpha);
		void Flush();
	}
}
