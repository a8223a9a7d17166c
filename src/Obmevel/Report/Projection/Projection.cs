/*
 * Holds the ordered pages produced for a report. AddPage creates a page of the given size and
 * appends it. Setting the section, indexes and number is left to the caller, since the page
 * constructor sets none of them.
 */
using Obmevel;
using Obmevel.Graphics;

namespace Obmevel.Report.Projection
{
	#region - Projection -

	internal class Projection
	{
		#region fields

		private PageCollection _pages;

		#endregion

		#region constructors

		public Projection()
		{
			_pages = new PageCollection();
		}

		#endregion

		#region properties

		public PageCollection Pages
		{
			get { return _pages; }
		}

		#endregion

		#region methods

		/// <summary>
		/// Add page
		/// </summary>
		/// <param name="width">Width</param>
		/// <param name="height">Height</param>
		/// <returns>Page</returns>
		public Page AddPage(float width, float height)
		{
			Page page = new Page(width, height);
			_pages.Add(page);

			return page;
		}

		#endregion
	}

	#endregion
}
