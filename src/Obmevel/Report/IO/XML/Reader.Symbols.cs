/*
 * Builds the name-to-code tables that the reader's element switches look names up in, together
 * with one set holding every element name of the vocabulary. The static constructor runs once,
 * when the class is first used. It passes each table's names as one space-separated string to
 * Symbols. Symbols numbers the names by position from 1, folds |-separated aliases onto one code,
 * and adds every name to the shared set. Blocks and Panel are spliced into many strings, so a
 * name's code depends on everything written before it in its string.
 */
using System.Collections.Generic;

namespace Obmevel.Report.IO.XML
{
	// The element names of the report XML vocabulary: each table maps the names the switch of
	// its Load… method reads to their codes (1 is the element itself; a|b gives one code two names).
	internal partial class Reader
	{
		/// <summary>
		/// Nine names spliced into many tables. Codes are positions, so the code of every name
		/// written after Blocks in a string depends on this list. Adding or moving a name here
		/// renumbers those later names in every table that uses it.
		/// </summary>
		private const string Blocks = "QuickText QuickImage QuickList QuickTable Text Image Metafile Rule Gap";
		/// <summary>
		/// Twenty-two names placed after the element's own name in the header, footer, stationery,
		/// decoration and page tables. In "Header " + Panel, Text takes 2 and Canvas 23.
		/// Decoration's Range follows at 24, and Page's Borders is 24 and Background 27.
		/// </summary>
		private const string Panel = "Text Image Metafile Rule Group Band Table Grid Flow List Tree Site Label Line Polyline Polygon Rectangle Ellipse Arc Pie Path Canvas";

		/// <summary>
		/// Holds every name of every table, gathered as a side effect of Symbols; a name shared by
		/// many tables is kept once. Static field initialisers run before the static constructor
		/// body, so the set already exists when the first Symbols call adds to it.
		/// </summary>
		private static HashSet<string> _vocabulary = new HashSet<string>();

		/// <summary>
		/// Each assignment is independent, so the order of the tables here does not matter. Only
		/// the order of names inside each string matters, since that sets the codes.
		/// </summary>
		static Reader()
		{
			// Report is 1 and the others follow in order: Info 2, Preferences 3, and so on to
			// Sections 13.
			_reportSymbols = Symbols("Report Info Preferences Attachments Resources Colors Pens Brushes Fonts Styles Patterns Bookmarks Sections");
			_fragmentSymbols = Symbols("Fragment Resources Colors Pens Brushes Fonts Styles Patterns Body");
			_infoSymbols = Symbols("Info Property");
			_preferencesSymbols = Symbols("Preferences PDF XPS Printing");
			_attachmentsSymbols = Symbols("Attachments Attachment");
			_pdfSymbols = Symbols("PDF Info Viewer Encryptor");
			_encryptorSymbols = Symbols("Encryptor Password Permissions");
			_xpsSymbols = Symbols("XPS Info");
			_resourcesSymbols = Symbols("Resources Font Image Metafile");
			_colorsSymbols = Symbols("Colors Color");
			_pensSymbols = Symbols("Pens Pen");
			_brushesSymbols = Symbols("Brushes Brush");
			_fontsSymbols = Symbols("Fonts Font");
			_stylesSymbols = Symbols("Styles Style");
			_styleSymbols = Symbols("Style Font Brush Highlight");
			// Four aliases share code 1, so an element named Brush, Background, PageBackground or
			// Highlight reaches the same case. Blend then takes 2, Center 3, Focus 4, Rectangle 5
			// and Transform 6.
			_brushSymbols = Symbols("Brush|Background|PageBackground|Highlight Blend Center Focus Rectangle Transform");
			_blendSymbols = Symbols("Blend Entry");
			_patternsSymbols = Symbols("Patterns TextPattern TablePattern GridPattern FlowPattern ListPattern TreePattern");
			_textPatternSymbols = Symbols("TextPattern Alignment Indents Tabs Borders Spacings Paddings Background");
			_tablePatternSymbols = Symbols("TablePattern Header Footer Divider Borders Spacings Paddings Background Row");
			_tableHeaderPatternSymbols = Symbols("Header Spacings Cell");
			_tableFooterPatternSymbols = Symbols("Footer Spacings Cell");
			_tableDividerPatternSymbols = Symbols("Divider Spacings Cell");
			_tableRowPatternSymbols = Symbols("Row Spacings Cell");
			_tableCellPatternSymbols = Symbols("Cell Alignment Borders Spacings Paddings Background");
			_gridPatternSymbols = Symbols("GridPattern Header Footer Divider Borders Spacings Paddings Background Column Row");
			_gridHeaderPatternSymbols = Symbols("Header Spacings Cell");
			_gridFooterPatternSymbols = Symbols("Footer Spacings Cell");
			_gridDividerPatternSymbols = Symbols("Divider Spacings Cell");
			_gridColumnPatternSymbols = Symbols("Column Spacings");
			_gridRowPatternSymbols = Symbols("Row Spacings Cell");
			_gridCellPatternSymbols = Symbols("Cell Alignment Borders Paddings Background");
			_flowPatternSymbols = Symbols("FlowPattern Alignment Borders Spacings Paddings Background Column");
			_flowColumnPatternSymbols = Symbols("Column Alignment Borders Spacings Paddings Background");
			_listPatternSymbols = Symbols("ListPattern Bullets Borders Spacings Paddings Background");
			_treePatternSymbols = Symbols("TreePattern Borders Spacings Paddings Background Node");
			_treeNodePatternSymbols = Symbols("Node Caption Lines");
			_treeCaptionPatternSymbols = Symbols("Caption Alignment Borders Spacings Paddings Background");
			_bookmarksSymbols = Symbols("Bookmarks Level");
			_bodySymbols = Symbols("Body Text Image Metafile Rule Gap Group Chain Band Table Grid Flow List Tree Site Canvas Rotator Container Condition Stretcher PageBreak TOC Index");
			_sectionsSymbols = Symbols("Sections Section");
			// Fifteen names precede Blocks here, so QuickText takes 16, Gap 24, and Group, the
			// first name after Blocks, 25.
			_sectionSymbols = Symbols("Section PageSize PageAlignment PageBorders PageSpacings PagePaddings PageBackground PageNumbering LineNumbering Header Footer Stationery Decoration Page Segment " + Blocks + " Group Chain Band Table Grid Flow List Tree Site Canvas Rotator Container Condition Stretcher PageBreak TOC Index");
			_pageNumberingSymbols = Symbols("PageNumbering Alignment");
			_headerSymbols = Symbols("Header " + Panel);
			_footerSymbols = Symbols("Footer " + Panel);
			_stationerySymbols = Symbols("Stationery " + Panel);
			_decorationSymbols = Symbols("Decoration " + Panel + " Range");
			_pageSymbols = Symbols("Page " + Panel + " Borders Spacings Paddings Background");
			_segmentSymbols = Symbols("Segment Alignment Borders Spacings Paddings Background Header Footer " + Blocks + " Group Chain Band Table Grid Flow List Tree Site Canvas Rotator Container Condition Stretcher Dummy PageBreak TOC Index");
			_segmentHeaderSymbols = Symbols("Header Alignment Borders Spacings Paddings Background " + Blocks + " Group Band Table Grid Flow List Tree Site Canvas Rotator Container");
			_segmentFooterSymbols = Symbols("Footer Alignment Borders Spacings Paddings Background " + Blocks + " Group Band Table Grid Flow List Tree Site Canvas Rotator Container");
			_quickTextSymbols = Symbols("QuickText Font Brush Alignment Spacings");
			_quickImageSymbols = Symbols("QuickImage Spacings");
			_quickListSymbols = Symbols("QuickList Font Brush Spacings Item");
			_quickTableSymbols = Symbols("QuickTable Header Footer Divider Borders Spacings Paddings Background Column Row");
			_quickTableHeaderSymbols = Symbols("Header TextCell ImageCell ContainerCell");
			_quickTableFooterSymbols = Symbols("Footer TextCell ImageCell ContainerCell");
			_quickTableDividerSymbols = Symbols("Divider TextCell ImageCell ContainerCell");
			_quickTableRowSymbols = Symbols("Row TextCell ImageCell ContainerCell");
			_quickTableTextCellSymbols = Symbols("TextCell Font Brush Alignment Borders Spacings Paddings Background");
			_quickTableImageCellSymbols = Symbols("ImageCell Alignment Borders Spacings Paddings Background");
			_quickTableContainerCellSymbols = Symbols("ContainerCell Alignment Borders Spacings Paddings Background " + Blocks + " Group Chain Band Table Grid Flow List Tree Site Canvas Rotator Container Condition Stretcher Dummy PageBreak TOC Index");
			_textSymbols = Symbols("Text Alignment Indents Tabs Borders Spacings Paddings Background LineNumbering FirstLetter Body Link Block MergeCode DateTime PageNumber Leader Target Image Bold Italic Underlined AllCaps SmallCaps Injector");
			_textTabsSymbols = Symbols("Tabs Tab");
			_textBodySymbols = Symbols("Body Link Block MergeCode DateTime PageNumber Leader Target Image Bold Italic Underlined AllCaps SmallCaps Injector");
			_textLinkSymbols = Symbols("Link Block MergeCode DateTime PageNumber Leader Target Image Bold Italic Underlined AllCaps SmallCaps Injector");
			_textBlockSymbols = Symbols("Block MergeCode DateTime PageNumber Leader Target Image Link Bold Italic Underlined AllCaps SmallCaps Injector");
			_textFirstLetterSymbols = Symbols("FirstLetter Indents");
			// Each of these three tables lists its own name first, so Bold is 1 in the bold table
			// while Italic is 1 in the italic table. A code means something only together with its
			// table.
			_boldTextSymbols = Symbols("Bold Italic Underlined AllCaps SmallCaps Injector");
			_italicTextSymbols = Symbols("Italic Bold Underlined AllCaps SmallCaps Injector");
			_underlinedTextSymbols = Symbols("Underlined Bold Italic AllCaps SmallCaps Injector");
			_imageSymbols = Symbols("Image Borders Spacings Paddings Background");
			_metafileSymbols = Symbols("Metafile Borders Spacings Paddings Background");
			_ruleSymbols = Symbols("Rule Spacings");
			_groupSymbols = Symbols("Group Alignment Borders Spacings Paddings Background " + Blocks + " Chain Band Table Grid Flow List Tree Site Canvas Rotator Container Condition Stretcher Dummy PageBreak TOC Index");
			_chainSymbols = Symbols("Chain " + Blocks + " Group Band Table Grid Flow List Tree Site Canvas Container Condition Stretcher TOC Index");
			_bandSymbols = Symbols("Band Header Footer Divider Alignment Borders Spacings Paddings Background " + Blocks + " Group Chain Table Grid Flow List Tree Site Canvas Rotator Container Condition Stretcher Dummy PageBreak TOC Index");
			_bandHeaderSymbols = Symbols("Header Alignment Borders Spacings Paddings Background " + Blocks + " Group Band Table Grid Flow List Tree Site Canvas Rotator Container");
			_bandFooterSymbols = Symbols("Footer Alignment Borders Spacings Paddings Background " + Blocks + " Group Band Table Grid Flow List Tree Site Canvas Rotator Container");
			_bandDividerSymbols = Symbols("Divider Alignment Borders Spacings Paddings Background " + Blocks + " Group Band Table Grid Flow List Tree Site Canvas Rotator Container");
			_tableSymbols = Symbols("Table Header Footer Divider Borders Spacings Paddings Background Row");
			_tableHeaderSymbols = Symbols("Header Spacings Cell");
			_tableFooterSymbols = Symbols("Footer Spacings Cell");
			_tableDividerSymbols = Symbols("Divider Spacings Cell");
			_tableRowSymbols = Symbols("Row Spacings Cell");
			_tableCellSymbols = Symbols("Cell Alignment Borders Spacings Paddings Background " + Blocks + " Group Chain Band Table Grid Flow List Tree Site Canvas Rotator Container Condition Stretcher Dummy PageBreak TOC Index");
			_gridSymbols = Symbols("Grid Header Footer Divider Borders Spacings Paddings Background Column Row");
			_gridHeaderSymbols = Symbols("Header Spacings Cell");
			_gridFooterSymbols = Symbols("Footer Spacings Cell");
			_gridDividerSymbols = Symbols("Divider Spacings Cell");
			_gridColumnSymbols = Symbols("Column Spacings");
			_gridRowSymbols = Symbols("Row Spacings Cell");
			_gridCellSymbols = Symbols("Cell Alignment Borders Paddings Background " + Blocks + " Group Chain Band Table Grid Flow List Tree Site Canvas Rotator Container Condition Stretcher Dummy PageBreak TOC Index");
			_flowSymbols = Symbols("Flow Alignment Borders Spacings Paddings Background Column ColumnBreak RowBreak " + Blocks + " Group Chain Band Table Grid List Tree Site Canvas Rotator Container Condition Stretcher Dummy PageBreak TOC Index");
			_flowColumnSymbols = Symbols("Column Alignment Borders Spacings Paddings Background");
			_listSymbols = Symbols("List Bullets Borders Spacings Paddings Background Item");
			_listItemSymbols = Symbols("Item " + Blocks + " Group Chain Band Table Grid Flow List Tree Site Canvas Rotator Container Condition Stretcher Dummy PageBreak TOC Index");
			_treeSymbols = Symbols("Tree Node Borders Spacings Paddings Background");
			_treeNodeSymbols = Symbols("Node Caption Lines");
			_treeCaptionSymbols = Symbols("Caption Alignment Borders Spacings Paddings Background " + Blocks + " Group Chain Band Table Grid Flow List Tree Site Canvas Rotator Container Condition Stretcher Dummy PageBreak TOC Index");
			_siteSymbols = Symbols("Site Borders Spacings Paddings Background Text Image Metafile Rule Group Band Table Grid Flow List Tree Label Line Polyline Polygon Rectangle Ellipse Arc Pie Path Canvas");
			_labelSymbols = Symbols("Label Font Brush");
			_lineSymbols = Symbols("Line Pen");
			_polylineSymbols = Symbols("Polyline Pen");
			_polygonSymbols = Symbols("Polygon Pen Brush");
			_rectangleSymbols = Symbols("Rectangle Pen Brush");
			_ellipseSymbols = Symbols("Ellipse Pen Brush");
			_arcSymbols = Symbols("Arc Pen");
			_pieSymbols = Symbols("Pie Pen Brush");
			_pathSymbols = Symbols("Path Pen Brush MoveTo LineTo CurveTo ClosePath");
			_canvasSymbols = Symbols("Canvas Borders Spacings Paddings Background Font ResetFont Brush ResetBrush Pen ResetPen TextPosition CharSpacing AlternateFill SaveClip RestoreClip SaveState RestoreState Transform StartHyperlink PauseHyperlink ResumeHyperlink EndHyperlink HyperlinkArea DrawString DrawSpacing DrawRectangle DrawRoundRect DrawLine DrawLines DrawPolygon DrawEllipse DrawArc DrawPie DrawChord DrawCurve DrawClosedCurve DrawBezier DrawBeziers StartShape MoveTo LineTo CurveTo ClosePath EndShape DrawImage");
			_rotatorSymbols = Symbols("Rotator Alignment Borders Spacings Paddings Background " + Blocks + " Band Table Grid Flow List Tree Site Canvas Container Condition Stretcher");
			_containerSymbols = Symbols("Container Alignment Borders Spacings Paddings Background " + Blocks + " Group Chain Band Table Grid Flow List Tree Site Canvas Rotator Condition Stretcher PageBreak TOC Index");
			_conditionSymbols = Symbols("Condition " + Blocks + " Group Chain Band Table Grid Flow List Tree Site Canvas Rotator Container Stretcher PageBreak TOC Index");
			_tocSymbols = Symbols("TOC Level");
			_tocLevelSymbols = Symbols("Level Indents");
			_indexSymbols = Symbols("Index Alphabet Level");
			_indexAlphabetSymbols = Symbols("Alphabet Indents");
			_indexLevelSymbols = Symbols("Level Indents");
			// PageBorders shares code 1 with Borders, so a section's page borders are read through
			// the same table as an element's Borders; Corners is 8.
			_bordersSymbols = Symbols("Borders|PageBorders Horizontal Vertical Left Right Top Bottom Corners");
			_cornersSymbols = Symbols("Corners TopLeft TopRight BottomLeft BottomRight");
		}

		/// <summary>
		/// Turns one space-separated name list into a table: the name at position i, counted from
		/// 0, gets code i + 1, and every |-separated alias at that position gets the same code. For
		/// "Level Indents", Level maps to 1 and Indents to 2, and code 0 is never produced.
		/// </summary>
		private static Dictionary<string, short> Symbols(string names)
		{
			Dictionary<string, short> symbols = new Dictionary<string, short>();
			// Names must be separated by exactly one space. A doubled or trailing space makes an
			// extra entry that takes a code of its own and shifts every later name by one.
			string[] codes = names.Split(' ');
			// The counter is a short, matching the type of the codes.
			for (short i = 0; i < codes.Length; i++)
			{
				foreach (string name in codes[i].Split('|'))
				{
					// Assigning through the indexer overwrites instead of throwing like Add, so a
					// name repeated in one string keeps the code of its last position.
					symbols[name] = (short)(i + 1);
					// Added whichever table the name lands in; the set ignores a name it already
					// holds.
					_vocabulary.Add(name);
				}
			}
			return symbols;
		}
	}
}
