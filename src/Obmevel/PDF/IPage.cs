namespace Obmevel.PDF
{
	/// <summary>
	/// A page of a PDF document.
	/// </summary>
	public interface IPage
	{
		/// <summary>
		/// Each page has its own surface, which adds nothing to Obmevel.Graphics.IGraphics.
		/// </summary>
		IGraphics Graphics { get; }
	}
}
