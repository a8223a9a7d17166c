/*
 * Declares a segment header with the same members as the segment footer: a Repeat flag, Layout,
 * alignment and height, margins and background, and appended content. Each styling property has a
 * string setter except Layout. The content set omits AddChain and the condition, stretcher, dummy,
 * page break, table of contents and index methods that ISegment has.
 */
using System.Collections.Generic;
using Obmevel.Graphics;
using Obmevel.Report.Band;
using Obmevel.Report.Flow;
using Obmevel.Report.Grid;
using Obmevel.Report.List;
using Obmevel.Report.QuickList;
using Obmevel.Report.QuickTable;
using Obmevel.Report.QuickText;
using Obmevel.Report.Table;
using Obmevel.Report.Text;
using Obmevel.Report.Tree;

namespace Obmevel.Report.Segment
{
	public interface IHeader
	{
		bool Repeat { get; set; }

		//Page
		Layout Layout { get; set; }

		//Caption
		ContentAlignment Alignment { get; set; }
		/// <summary>
		/// A Height type with a string setter, unlike the float used by section headers.
		/// </summary>
		Height Height { get; set; }
		void SetAlignment(string value);
		void SetHeight(string value);

		//Margins
		Borders Borders { get; set; }
		Spacings Spacings { get; set; }
		Paddings Paddings { get; set; }
		/// <summary>
		/// Each margin kind pairs a typed property with a string setter, as in the other segment
		/// surfaces.
		/// </summary>
		void SetBorders(string value);
		void SetSpacings(string value);
		void SetPaddings(string value);

		Background Background { get; set; }
		void SetBackground(string value);

		/// <summary>
		/// Quick elements take their content as arguments, while full elements are configured
		/// afterwards.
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
	}
}
