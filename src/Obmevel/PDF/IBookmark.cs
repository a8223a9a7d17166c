namespace Obmevel.PDF
{
	/// <summary>
	/// An outline item; AddBookmark adds a child item.
	/// </summary>
	public interface IBookmark
	{
		/// <summary>
		/// Returns the new child, so deeper levels are built by calling AddBookmark on it.
		/// </summary>
		IBookmark AddBookmark(int pageIndex, float x, float y, string title, bool opened);
	}
}
