/*
 * Enumerates a PageCollection by index. The index starts at -1, so Current is valid only after
 * MoveNext has returned true. Reset returns the index to -1, and Dispose drops the collection
 * reference.
 */
using System;
using System.Collections.Generic;

namespace Obmevel.PDF
{
	public partial class Document : IPageCollection
	{
		private partial class PageEnumerator : IEnumerator<IPage>, IDisposable
		{
			public PageEnumerator(PageCollection pages)
			{
				_pages = pages;
				_index = -1;
			}

			#region IEnumerator implementation

			IPage IEnumerator<IPage>.Current
			{
				get { return _pages[_index]; }
			}

			object System.Collections.IEnumerator.Current
			{
				get { return _pages[_index]; }
			}

			public void Dispose()
			{
				_pages = null;
			}

			public void Reset()
			{
				_index = -1;
			}

			public bool MoveNext()
			{
				// The index is incremented even when it passes the end, and Count is read on every
				// call, so pages added during enumeration are also visited.
				if (++_index < _pages.Count)
					return true;

				return false;
			}

			#endregion
		}
	}
}
