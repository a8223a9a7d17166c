/*
 * Walks a page collection by position. The index starts one before the first page. MoveNext
 * advances it and reports whether it is still below Count, and both Current properties read the
 * page at that index.
 */
using System.Collections;
using System.Collections.Generic;

using Obmevel.Utils;

#pragma warning disable 1591 // missing xml comment

namespace Obmevel.XPS
{
	public partial class Document : IPageCollection, IEnumerable<IPage>
	{
		private partial class PageEnumerator : IEnumerator<IPage>
		{
			public PageEnumerator(PageCollection pages)
			{
				_pages = pages;
				_index = -1;
			}

			IPage IEnumerator<IPage>.Current
			{
				get { return _pages[_index]; }
			}

			object IEnumerator.Current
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
				// The index is incremented before the test. With 3 pages the calls return true at
				// indices 0, 1 and 2, then false at 3 and beyond.
				_index++;
				return _index < _pages.Count;
			}
		}
	}
}
