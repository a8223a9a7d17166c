/*
 * Keeps eleven standard page sizes, built once in the static constructor, and looks them up both
 * ways: by name through GetPageSize, and by dimensions through GetName. The reverse lookup
 * compares the ToString text, not the object, so any PageSize with matching width and height gets
 * the name. Every property and lookup hands out the same shared, mutable instances. Changing Width
 * or Height on one of them alters it for every later caller, and GetName then no longer finds its
 * name, because the keys were computed once from the original values.
 */
using System.Collections.Generic;


namespace Obmevel.Report
{
	public static class PageSizes
	{
		/// <summary>
		/// Name to size, for GetPageSize. Keys are case-sensitive, so "a4" is not found.
		/// </summary>
		private static Dictionary<string, PageSize> _pageSizes;
		/// <summary>
		/// ToString text of each size to its name, for GetName.
		/// </summary>
		private static Dictionary<string, string> _names;
		private static PageSize _pageSizeLetter;
		private static PageSize _pageSizeLegal;
		private static PageSize _pageSizeTabloid;
		private static PageSize _pageSizeLedger;
		private static PageSize _pageSizeStatement;
		private static PageSize _pageSizeExecutive;
		private static PageSize _pageSizeFolio;
		private static PageSize _pageSizeQuarto;
		private static PageSize _pageSizeA5;
		private static PageSize _pageSizeA4;
		private static PageSize _pageSizeA3;


		/// <summary>
		/// Sizes are in points, 72 to the inch: Letter's 612 by 792 is 8.5 by 11 inches.
		/// </summary>
		static PageSizes()
		{
			_pageSizes = new Dictionary<string, PageSize>(25);
			_names = new Dictionary<string, string>(25);

			_pageSizeLetter = new PageSize(612F, 792F);
			_pageSizeLegal = new PageSize(612F, 1008F);
			_pageSizeTabloid = new PageSize(792F, 1224F);
			// Ledger is Tabloid turned sideways. Their keys "1224, 792" and "792, 1224" differ
			// only because width comes first.
			_pageSizeLedger = new PageSize(1224F, 792F);
			_pageSizeStatement = new PageSize(396F, 612F);
			_pageSizeExecutive = new PageSize(540F, 720F);
			_pageSizeFolio = new PageSize(612F, 936F);
			_pageSizeQuarto = new PageSize(610F, 780F);
			_pageSizeA5 = new PageSize(420F, 595F);
			_pageSizeA4 = new PageSize(595F, 842F);
			_pageSizeA3 = new PageSize(842F, 1190F);

			_pageSizes.Add("Letter", _pageSizeLetter);
			_pageSizes.Add("Legal", _pageSizeLegal);
			_pageSizes.Add("Tabloid", _pageSizeTabloid);
			_pageSizes.Add("Ledger", _pageSizeLedger);
			_pageSizes.Add("Statement", _pageSizeStatement);
			_pageSizes.Add("Executive", _pageSizeExecutive);
			_pageSizes.Add("Folio", _pageSizeFolio);
			_pageSizes.Add("Quarto", _pageSizeQuarto);
			_pageSizes.Add("A5", _pageSizeA5);
			_pageSizes.Add("A4", _pageSizeA4);
			_pageSizes.Add("A3", _pageSizeA3);

			// Dictionary.Add throws on a duplicate key. Two entries with equal dimensions would
			// therefore make the static constructor fail, and PageSizes would then be unusable.
			_names.Add(_pageSizeLetter.ToString(), "Letter");
			_names.Add(_pageSizeLegal.ToString(), "Legal");
			_names.Add(_pageSizeTabloid.ToString(), "Tabloid");
			_names.Add(_pageSizeLedger.ToString(), "Ledger");
			_names.Add(_pageSizeStatement.ToString(), "Statement");
			_names.Add(_pageSizeExecutive.ToString(), "Executive");
			_names.Add(_pageSizeFolio.ToString(), "Folio");
			_names.Add(_pageSizeQuarto.ToString(), "Quarto");
			_names.Add(_pageSizeA5.ToString(), "A5");
			_names.Add(_pageSizeA4.ToString(), "A4");
			_names.Add(_pageSizeA3.ToString(), "A3");
		}


		/// <summary>
		/// Returns null for a null or unknown name rather than throwing.
		/// </summary>
		public static PageSize GetPageSize(string name)
		{
			if (name == null) { return null; }
			if(_pageSizes.ContainsKey(name)) { return _pageSizes[name]; }
			else { return null; }
		}
		/// <summary>
		/// An equal-sized new instance also matches: new PageSize(595F, 842F) yields "A4". Sizes
		/// not in the table yield null.
		/// </summary>
		public static string GetName(PageSize pageSize)
		{
			if (pageSize == null) { return null; }
			string ps = pageSize.ToString();
			if (_names.ContainsKey(ps)) { return _names[ps]; }
			else { return null; }
		}


		public static PageSize Letter { get { return _pageSizeLetter; } }
		public static PageSize Legal { get { return _pageSizeLegal; } }
		public static PageSize Tabloid { get { return _pageSizeTabloid; } }
		public static PageSize Ledger { get { return _pageSizeLedger; } }
		public static PageSize Statement { get { return _pageSizeStatement; } }
		public static PageSize Executive { get { return _pageSizeExecutive; } }
		public static PageSize Folio { get { return _pageSizeFolio; } }
		public static PageSize Quarto { get { return _pageSizeQuarto; } }
		public static PageSize A5 { get { return _pageSizeA5; } }
		public static PageSize A4 { get { return _pageSizeA4; } }
		public static PageSize A3 { get { return _pageSizeA3; } }
	}
}
