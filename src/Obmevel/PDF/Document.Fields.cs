using System.Collections.Generic;

namespace Obmevel.PDF
{
	public partial class Document
	{
		// Fonts and graphics states already made, by their keys
		private Dictionary<Obmevel.Graphics.Font.ShortHashKey, Font> _fontHash;
		/// <summary>
		/// Keyed by the stroke and fill opacity pair, so equal opacities share one state.
		/// </summary>
		private Dictionary<ExtGState.HashKey, ExtGState> _egStateHash;

		private partial class PageEnumerator
		{
			private PageCollection _pages;
			private int _index;
		}
	}
}
