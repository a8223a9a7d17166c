/*
 * Declares the caption of a tree node. Layout, alignment, width and height, margins and background
 * are set through typed properties, all but Layout also having string setters, and KeepSolid is a
 * flag. Its content methods match ICell's, and Spacings here is the general Spacings type rather
 * than HorizontalSpacings.
 */
using System;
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

namespace Obmevel.Report.Tree
{
	public interface ICaption
	{
		//Layout
		Layout Layout { get; set; }

		//Caption
		ContentAlignment Alignment { get; set; }
		/// <summary>
		/// Width and Height each have a string setter below, as on ICell.
		/// </summary>
		Width Width { get; set; }
		Height Height { get; set; }
		void SetAlignment(string value);
		void SetWidth(string value);
		void SetHeight(string value);

		//Margins
		Borders Borders { get; set; }
		/// <summary>
		/// A plain Spacings type, unlike the HorizontalSpacings used by ICell.
		/// </summary>
		Spacings Spacings { get; set; }
		Paddings Paddings { get; set; }
		void SetBorders(string value);
		void SetSpacings(string value);
		void SetPaddings(string value);

		Background Background { get; set; }
		void SetBackground(string value);

		/// <summary>
		/// A read-write flag, also present on INode.
		/// </summary>
		bool KeepSolid { get; set; }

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
		ICondition AddCondition(IContainer container, bool fit);
		IStretcher AddStretcher();
		void AddDummy();
		void AddPageBreak();
		TOC.ITOC AddTOC();
		Index.IIndex AddIndex();
	}
}
