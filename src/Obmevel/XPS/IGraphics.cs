namespace Obmevel.XPS
{
	/// <summary>
	/// The drawing surface of an XPS page.
	/// </summary>
	public interface IGraphics : Obmevel.Graphics.IGraphics
	{
	}
}
