using System.Collections.Generic;

namespace Obmevel.XPS
{
	// The fields of XPS.Document and of its page enumerator that are not in the other parts.
	public partial class Document
	{
		// One XPS font, image and link target per distinct font, image and place
		private Dictionary<Obmevel.Graphics.Font.ShortHashKey, Font> _fontHash;
		/// <summary>
		/// Keyed by image and transparent colour, so one picture used with two transparent colours
		/// becomes two image parts.
		/// </summary>
		private Dictionary<Image.HashKey, Image> _imageHash;
		private Dictionary<Target.HashKey, Target> _targetHash;

		private partial class PageEnumerator
		{
			private PageCollection _pages;
			private int _index;
		}
	}
}
