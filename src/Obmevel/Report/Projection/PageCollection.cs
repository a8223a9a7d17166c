/*
 * Page list that also serves as IPageCollection, exposing read-only indexing and enumeration typed
 * as IPage; both enumerators wrap the list in a PageEnumerator.
 */
using System.Collections.Generic;
using Obmevel;
using Obmevel.Report.Projection;

namespace Obmevel.Report.Projection
{
	internal partial class PageCollection : List<Page>, IPageCollection
	{
		#region _IPageCollection Members

		/// <summary>
		/// Explicit implementation keeps the List's own Page-typed indexer as the public one for
		/// internal callers.
		/// </summary>
		IPage IPageCollection.this[int index]
		{
			get { return base[index]; }
		}

		#endregion

		#region IEnumerable<IPage> Members

		IEnumerator<IPage> IEnumerable<IPage>.GetEnumerator()
		{
			return new PageEnumerator(this);
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return new PageEnumerator(this);
		}

		#endregion
	}
}
