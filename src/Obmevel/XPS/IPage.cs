namespace Obmevel.XPS
{
	/// <summary>
	/// A fixed page of an XPS document.
	/// </summary>
	public interface IPage
	{
		/// <summary>
		/// Drawing done on this surface is written into this page.
		/// </summary>
		IGraphics Graphics { get; }
	}
}
