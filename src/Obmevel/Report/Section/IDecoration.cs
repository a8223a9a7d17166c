/*
 * Declares the surface for freely placed decoration content. Each element, from text and images to
 * tables, trees and canvases, is added at an explicit left and top float position, and every such
 * Add method has a second overload that also takes an angle. Drawing primitives go through Shapes
 * instead of these methods. Ranges come from AddRange. Rear and MasterRange are plain read-write
 * properties that the other section-level surfaces do not have.
 */
using System.Collections.Generic;
using Obmevel.Graphics;
using Obmevel.Report.Band;
using Obmevel.Report.Flow;
using Obmevel.Report.Grid;
using Obmevel.Report.List;
using Obmevel.Report.Shapes;
using Obmevel.Report.Table;
using Obmevel.Report.Text;
using Obmevel.Report.Tree;

namespace Obmevel.Report.Section
{
	public interface IDecoration
	{
		bool Rear { get; set; }
		/// <summary>
		/// MasterRange is the same type that ISection.AddPageBreak accepts in one of its overloads.
		/// </summary>
		MasterRange MasterRange { get; set; }

		IShapes Shapes { get; }

		/// <summary>
		/// One overload takes no arguments and the other takes two integers. Their names match the
		/// Start and End properties of the returned IRange, and both properties stay writable
		/// afterwards.
		/// </summary>
		IRange AddRange();
		IRange AddRange(int start, int end);

		/// <summary>
		/// The interface does not say what angle the two-argument overloads use, so callers that
		/// need a rotation should pass it explicitly.
		/// </summary>
		IText AddText(float left, float top);
		IText AddText(float left, float top, float angle);

		IImage AddImage(Obmevel.Graphics.Image image, float left, float top);
		IImage AddImage(Obmevel.Graphics.Image image, float left, float top, float angle);

		IMetafile AddMetafile(Obmevel.Graphics.Metafile metafile, float left, float top);
		IMetafile AddMetafile(Obmevel.Graphics.Metafile metafile, float left, float top, float angle);

		IRule AddRule(float left, float top);
		IRule AddRule(float left, float top, float angle);

		IGroup AddGroup(float left, float top);
		IGroup AddGroup(float left, float top, float angle);

		IBand AddBand(float left, float top);
		IBand AddBand(float left, float top, float angle);

		ITable AddTable(float left, float top);
		ITable AddTable(float left, float top, float angle);

		IGrid AddGrid(float left, float top);
		IGrid AddGrid(float left, float top, float angle);

		IFlow AddFlow(float left, float top);
		IFlow AddFlow(float left, float top, float angle);

		IList AddList(float left, float top);
		IList AddList(float left, float top, float angle);

		ITree AddTree(float left, float top);
		ITree AddTree(float left, float top, float angle);

		ISite AddSite(float left, float top);
		ISite AddSite(float left, float top, float angle);

		ICanvas AddCanvas(float left, float top);
		ICanvas AddCanvas(float left, float top, float angle);
	}
}
