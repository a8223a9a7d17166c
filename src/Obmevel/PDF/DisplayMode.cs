namespace Obmevel.PDF
{
	/// <summary>
	/// How the viewer opens the document (the catalog's /PageMode).
	/// </summary>
	public enum DisplayMode
	{
		Default,
		Bookmarks,
		Thumbnails,
		FullScreen,
		Attachments
	}
}
