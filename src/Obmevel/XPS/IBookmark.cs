namespace Obmevel.XPS
{
	/// <summary>
	/// An outline entry of the document structure; AddBookmark adds a child entry.
	/// </summary>
	public interface IBookmark
	{
		/// <summary>
		/// Returns the new child entry, so it can take children of its own.
		/// </summary>
		IBookmark AddBookmark(int pageIndex, float x, float y, string title);
	}
}
