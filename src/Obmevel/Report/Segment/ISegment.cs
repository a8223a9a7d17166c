/*
 * Declares a nestable content segment. Alignment, margins and background are set through typed
 * properties or string setters, and Stretch is a flag. AddHeader and AddFooter return the
 * segment-level header and footer interfaces, and AddSegment returns another ISegment, so segments
 * can nest to any depth. The content methods match ISection's, except that AddPageBreak has no
 * MasterRange overload and AddDummy is added.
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
using Obmevel.Report.Table;
using Obmevel.Report.Text;
using Obmevel.Report.TOC;
using Obmevel.Report.Tree;

namespace Obmevel.Report.Segment
{
	public interface ISegment
	{
		//Caption
		ContentAlignment Alignment { get; set; }
		void SetAlignment(string value);

		//Margins
		Borders Borders { get; set; }
		Spacings Spacings { get; set; }
		Paddings Paddings { get; set; }
		void SetBorders(string value);
		void SetSpacings(string value);
		void SetPaddings(string value);

		Background Background { get; set; }
		void SetBackground(string value);

		/// <summary>
		/// A read-write flag; ITable also has a Stretch flag of its own.
		/// </summary>
		bool Stretch { get; set; }

		/// <summary>
		/// These return the Segment namespace header and footer, not the section ones.
		/// </summary>
		IHeader AddHeader();
		IFooter AddFooter();
		ISegment AddSegment();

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
		IContainer AddContainer(string name);
		/// <summary>
		/// Takes an IContainer, such as one from AddContainer, and a fit flag.
		/// </summary>
		ICondition AddCondition(IContainer container, bool fit);
		IStretcher AddStretcher();
		/// <summary>
		/// Returns nothing, so there is no handle to configure afterwards.
		/// </summary>
		void AddDummy();
		void AddPageBreak();
		ITOC AddTOC();
		IIndex AddIndex();
	}
}
