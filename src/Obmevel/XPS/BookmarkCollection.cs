using System.Collections.Generic;

namespace Obmevel.XPS
{
	/// <summary>
	/// The child entries of an outline entry.
	/// </summary>
	internal class BookmarkCollection : List<Bookmark>
	{
	}
}
