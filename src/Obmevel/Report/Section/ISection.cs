/*
 * Declares the top-level section builder. Page-wide paper, alignment, margin, background and
 * numbering settings are typed properties, several with a string-taking Set method alongside.
 * Header, footer, stationery and decoration surfaces are obtained through their own Add methods,
 * and explicit pages come from AddPage. Flowing content, from quick elements through tables, trees
 * and containers to a table of contents and index, is appended with Add methods that mostly take
 * no arguments. AddSegment returns a nested surface with its own content methods.
 */
using System.Collections.Generic;
using Obmevel.Graphics;
using Obmevel.Report.Band;
using Obmevel.Report.Flow;
using Obmevel.Report.Grid;
using Obmevel.Report.Index;
using Obmevel.Report.List;
using Obmevel.Report.QuickList;
using Obmevel.Report.QuickTable;
using Obmevel.Report.QuickText;
using Obmevel.Report.Segment;
using Obmevel.Report.Table;
using Obmevel.Report.Text;
using Obmevel.Report.TOC;
using Obmevel.Report.Tree;

namespace Obmevel.Report.Section
{
	public interface ISection
	{
		/// <summary>
		/// A read-write flag; nothing in the interface ties it to other members.
		/// </summary>
		bool Flip { get; set; }

		//Paper
		PageSize PageSize { get; set; }
		PageOrientation PageOrientation { get; set; }

		//Page
		ContentAlignment PageAlignment { get; set; }
		/// <summary>
		/// The typed property and the string setter address the same setting, and the string format
		/// is left to the implementation.
		/// </summary>
		void SetPageAlignment(string value);

		//Margins
		Borders PageBorders { get; set; }
		Spacings PageSpacings { get; set; }
		Paddings PagePaddings { get; set; }
		/// <summary>
		/// Each margin kind has its typed property above and a matching string setter here.
		/// </summary>
		void SetPageBorders(string value);
		void SetPageSpacings(string value);
		void SetPagePaddings(string value);

		Background PageBackground { get; set; }
		void SetPageBackground(string value);

		/// <summary>
		/// Numbering settings are typed only, with no string setters.
		/// </summary>
		PageNumbering PageNumbering { get; set; }
		LineNumbering LineNumbering { get; set; }

		/// <summary>
		/// Each call returns a different surface. Header and footer carry Height and Repeat,
		/// stationery only Repeat, and the decoration Rear, MasterRange and ranges.
		/// </summary>
		IHeader AddHeader();
		IFooter AddFooter();
		IStationery AddStationery();
		IDecoration AddDecoration();

		//RectangularPages
		IPage AddPage();
		/// <summary>
		/// Three ways to add an explicit page: with no size given, with a PageSize, or with a float
		/// width and height.
		/// </summary>
		IPage AddPage(PageSize size);
		IPage AddPage(float width, float height);
		
		//Content
		ISegment AddSegment();

		/// <summary>
		/// The quick variants take the text or image directly, while the full variants below mostly
		/// take nothing and are configured through the returned handle.
		/// </summary>
		IQuickText AddQuickText(string text);
		IQuickImage AddQuickImage(Obmevel.Graphics.Image image);
		IQuickList AddQuickList();
		IQuickTable AddQuickTable();

		IText AddText();
		IImage AddImage(Obmevel.Graphics.Image image);
		IMetafile AddMetafile(Obmevel.Graphics.Metafile metafile);
		IRule AddRule();
		IGap AddGap();
		IGroup AddGroup();
		IChain AddChain();
		IBand AddBand();
		ITable AddTable();
		IGrid AddGrid();
		IFlow AddFlow();
		IList AddList();
		ITree AddTree();
		ISite AddSite();
		ICanvas AddCanvas();
		IRotator AddRotator();
		/// <summary>
		/// The container is named by the string argument. An IContainer is what AddCondition
		/// expects as its first argument, together with a fit flag.
		/// </summary>
		IContainer AddContainer(string name);
		ICondition AddCondition(IContainer container, bool fit);
		IStretcher AddStretcher();
		void AddPageBreak();
		/// <summary>
		/// This overload takes a MasterRange, the type held by IDecoration.MasterRange.
		/// </summary>
		void AddPageBreak(MasterRange range);
		ITOC AddTOC();
		IIndex AddIndex();
	}
}
