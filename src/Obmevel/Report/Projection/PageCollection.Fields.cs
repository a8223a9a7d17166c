/*
 * Fields of the page enumerator: its page collection and an index.
 */
namespace Obmevel.Report.Projection
{
	internal partial class PageCollection
	{
		partial class PageEnumerator
		{
			private PageCollection _pages;
			private int _index;
		}
	}
}
