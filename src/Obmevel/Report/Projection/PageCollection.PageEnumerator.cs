/*
 * Walks the page collection by index to serve IEnumerable<IPage>, starting before the first page
 * so that Current is valid only after MoveNext has returned true.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Obmevel.Report.Projection
{
  /// <summary>
  /// Represent a collection of pages
  /// </summary>
  partial class PageCollection : List<Page>, IPageCollection, IEnumerable<IPage>
  {
    partial class PageEnumerator : IEnumerator<IPage>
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
      Object IEnumerator.Current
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
        // Count is read on every call, so the walk sees the collection as it is at each step and
        // stops once the index reaches that count.
        _index++;
        if (_index < _pages.Count) return true;
        else return false;
      }
    }
  }
}
