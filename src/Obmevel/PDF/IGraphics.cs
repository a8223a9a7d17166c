namespace Obmevel.PDF
{
	/// <summary>
	/// The drawing surface of a PDF page.
	/// </summary>
	public interface IGraphics : Obmevel.Graphics.IGraphics
	{
	}
}
