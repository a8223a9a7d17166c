namespace Obmevel.Report
{
	/// <summary>
	/// Custom drawing of a background, called with the area's bounds.
	/// </summary>
	public interface IDrawing
	{
		void OnDraw(Obmevel.Graphics.IGraphics graphics, float left, float top, float width, float height);

	} // Interface IDrawing

} // Namespace Obmevel.Report
