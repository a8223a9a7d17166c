using System;

namespace Obmevel.XPS
{
	/// <summary>
	/// An outline entry: its title, the link target it points at and its child entries.
	/// The document holds a root entry without a title or target.
	/// </summary>
	internal class Bookmark : IBookmark
	{
		private Document _document;
		private string _title;
		private Target _target;
		private BookmarkCollection _content;

		public Bookmark(Document document)
		{
			_document = document;
			_content = new BookmarkCollection();
		}

		public string Title
		{
			get { return _title; }
		}

		public Target Target
		{
			get { return _target; }
		}

		public BookmarkCollection Content
		{
			get { return _content; }
		}

		/// <summary>
		/// Adds a child under this entry. Its depth below the root becomes its OutlineLevel when
		/// the document is written.
		/// </summary>
		public IBookmark AddBookmark(int pageIndex, float x, float y, string title)
		{
			if (title == null)
				throw new ArgumentNullException("title");

			// The child keeps the same document, so its own AddBookmark can reach the pages too.
			Bookmark b = new Bookmark(_document);
			b._title = title;
			b._target = _document.Pages[pageIndex].GetTarget(x, y);
			_content.Add(b);
			return b;
		}
	}
}
