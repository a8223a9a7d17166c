/*
 * Defines the callbacks a report walk can make: for each kind of report node a Process and an Exit
 * overload, all virtual with empty bodies. A subclass overrides only the pairs it cares about and
 * inherits no-ops for the rest; the collectors in this namespace override Process methods only,
 * reading each node's resources into their dictionaries. The overloads share the names Process and
 * Exit and differ only by parameter type, so the method that runs is picked from the static type
 * of the node passed in.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Obmevel.Graphics;
using Obmevel.Report.Shapes;
using Obmevel.Report.QuickText;
using Obmevel.Report.QuickTable;
using Obmevel.Report.QuickList;
using Obmevel.Report.Text;
using Obmevel.Report.Table;
using Obmevel.Report.Shapes;
using Obmevel.Report.Grid;
using Obmevel.Report.Flow;
using Obmevel.Report.List;
using Obmevel.Report.Band;
using Obmevel.Report.Tree;
using Obmevel.Report.Section;
using Obmevel.Report.Segment;
using Obmevel.Report.TOC;
using Obmevel.Report.Index;

namespace Obmevel.Report
{
	/// <summary>
	/// Abstract class used to traverse the report tree.
	/// </summary>
	/// <remarks>
	/// This class is intended to be used by children classes that need to 
	/// traverse the structure of the report at compile or run time.  Examples
	/// may include collecting metadata on the report, processing the report/required
	/// classes for final rendering.
	/// </remarks>
	internal abstract class Visitor
	{
		#region Report

		/// <summary>
		/// The report itself; the collectors use this overload to add the resources the report
		/// declares.
		/// </summary>
		public virtual void Process(Report report) {}

		/// <summary>
		/// Exit pairs with Process for the same node; BrushCollector, FontCollector,
		/// GeneralCollector and HeadingCollector override no Exit, so every Exit call on them does
		/// nothing.
		/// </summary>
		public virtual void Exit(Report report) {}

		#endregion

		#region Sections Processing

		/// <summary>
		/// Section types appear under qualified names because several namespaces reuse Header,
		/// Footer and Divider; Section.Header, Segment.Header, QuickTable.Header, Table.Header,
		/// Grid.Header and Band.Header are distinct overloads.
		/// </summary>
		public virtual void Process(Section.Section section) { }

		public virtual void Exit(Section.Section section) { }

		/// <summary>
		/// GeneralCollector overrides the segment and band headers and footers but not these, so
		/// section headers and footers add nothing to its tables.
		/// </summary>
		public virtual void Process(Section.Header header) { }

		public virtual void Exit(Section.Header header) { }

		public virtual void Process(Section.Footer footer) { }

		public virtual void Exit(Section.Footer footer) { }

		public virtual void Process(Section.Stationery stationery) { }

		public virtual void Exit(Section.Stationery stationery) { }

		public virtual void Process(Section.Decoration decoration) { }

		public virtual void Exit(Section.Decoration decoration) { }

		/// <summary>
		/// Pages are handled apart from their section: GeneralCollector reads a page's own borders
		/// and background, and the section's page borders separately.
		/// </summary>
		public virtual void Process(Section.Page page) { }

		public virtual void Exit(Section.Page page) { }

		#endregion

		#region Segments Processing

		public virtual void Process(Segment.Segment segment) { }

		public virtual void Exit(Segment.Segment segment) { }

		public virtual void Process(Segment.Header header) { }

		public virtual void Exit(Segment.Header header) { }

		public virtual void Process(Segment.Footer footer) { }

		public virtual void Exit(Segment.Footer footer) { }

		#endregion

		#region QuickText Processing

		/// <summary>
		/// BrushCollector, FontCollector and GeneralCollector all override this, as they do for
		/// quick lists, quick-table text cells and labels.
		/// </summary>
		public virtual void Process(QuickText.QuickText text) { }

		public virtual void Exit(QuickText.QuickText text) { }

		#endregion

		#region QuickImage Processing

		/// <summary>
		/// Only GeneralCollector overrides this, adding the image's Value.
		/// </summary>
		public virtual void Process(QuickImage image) { }

		public virtual void Exit(QuickImage image) { }

		#endregion

		#region QuickList Processing

		public virtual void Process(QuickList.QuickList list) { }

		public virtual void Exit(QuickList.QuickList list) { }

		/// <summary>
		/// BrushCollector, FontCollector and GeneralCollector do not override item callbacks; they
		/// read the list's own Font and Brush instead.
		/// </summary>
		public virtual void Process(QuickList.Item item) { }

		public virtual void Exit(QuickList.Item item) { }
        
		#endregion

		#region QuickTable Processing

		/// <summary>
		/// Rows, headers, footers and dividers of a quick table have no resource handling in
		/// GeneralCollector; only the table and its cells do.
		/// </summary>
		public virtual void Process(QuickTable.QuickTable table) { }

		public virtual void Exit(QuickTable.QuickTable table) { }

		public virtual void Process(QuickTable.Header header) { }

		public virtual void Exit(QuickTable.Header header) { }

		public virtual void Process(QuickTable.Footer footer) { }

		public virtual void Exit(QuickTable.Footer footer) { }

		public virtual void Process(QuickTable.Divider divider) { }

		public virtual void Exit(QuickTable.Divider divider) { }

		public virtual void Process(QuickTable.Row row) { }

		public virtual void Exit(QuickTable.Row row) { }

		/// <summary>
		/// A quick table has three cell kinds with separate overloads: text cells carry a font and
		/// brush, image cells an image and container cells neither, while all three have borders
		/// and background read in GeneralCollector.
		/// </summary>
		public virtual void Process(QuickTable.TextCell cell) { }

		public virtual void Exit(QuickTable.TextCell cell) { }

		public virtual void Process(QuickTable.ImageCell cell) { }

		public virtual void Exit(QuickTable.ImageCell cell) { }

		public virtual void Process(QuickTable.ContainerCell cell) { }

		public virtual void Exit(QuickTable.ContainerCell cell) { }

		#endregion

		#region General Processing

		/// <summary>
		/// The only node HeadingCollector overrides, turning heading levels H1 to H9 into entries
		/// numbered 1 to 9; GeneralCollector reads the paragraph's styles and atoms.
		/// </summary>
		public virtual void Process(Obmevel.Report.Text.Text text) { }

		public virtual void Exit(Obmevel.Report.Text.Text text) { }

		/// <summary>
		/// Distinct from the Obmevel.Graphics.Image resource type; GeneralCollector adds this
		/// element's Value to its image table.
		/// </summary>
		public virtual void Process(Obmevel.Report.Image image) { }

		public virtual void Exit(Obmevel.Report.Image image) { }

		public virtual void Process(Obmevel.Report.Metafile metafile) { }

		public virtual void Exit(Obmevel.Report.Metafile metafile) { }

		/// <summary>
		/// A rule contributes only its pen in GeneralCollector.
		/// </summary>
		public virtual void Process(Obmevel.Report.Rule rule) { }

		public virtual void Exit(Obmevel.Report.Rule rule) { }

		/// <summary>
		/// Gap, Dummy and Chain are not overridden in BrushCollector, FontCollector,
		/// GeneralCollector or HeadingCollector, so visiting them changes none of their tables.
		/// </summary>
		public virtual void Process(Obmevel.Report.Gap gap) { }

		public virtual void Exit(Obmevel.Report.Gap gap) { }

		public virtual void Process(Obmevel.Report.Dummy dummy) { }

		public virtual void Exit(Obmevel.Report.Dummy dummy) { }

		/// <summary>
		/// A group carries borders and background that GeneralCollector collects.
		/// </summary>
		public virtual void Process(Obmevel.Report.Group group) { }

		public virtual void Exit(Obmevel.Report.Group group) { }

		public virtual void Process(Obmevel.Report.Chain chain) { }

		public virtual void Exit(Obmevel.Report.Chain chain) { }
       
		#endregion

		#region Band Processing

		/// <summary>
		/// Band, its header, footer and divider each have borders and background read by
		/// GeneralCollector.
		/// </summary>
		public virtual void Process(Obmevel.Report.Band.Band band) { }

		public virtual void Exit(Obmevel.Report.Band.Band band) { }

		public virtual void Process(Obmevel.Report.Band.Header header) { }

		public virtual void Exit(Obmevel.Report.Band.Header header) { }

		public virtual void Process(Obmevel.Report.Band.Footer footer) { }

		public virtual void Exit(Obmevel.Report.Band.Footer footer) { }

		public virtual void Process(Obmevel.Report.Band.Divider divider) { }

		public virtual void Exit(Obmevel.Report.Band.Divider divider) { }
        
		#endregion

		#region Table Processing

		/// <summary>
		/// Of the table nodes GeneralCollector handles only the table and its cells; the header,
		/// footer, divider and row overloads stay empty for it.
		/// </summary>
		public virtual void Process(Obmevel.Report.Table.Table table) { }

		public virtual void Exit(Obmevel.Report.Table.Table table) { }

		public virtual void Process(Obmevel.Report.Table.Header header) { }

		public virtual void Exit(Obmevel.Report.Table.Header header) { }

		public virtual void Process(Obmevel.Report.Table.Footer footer) { }

		public virtual void Exit(Obmevel.Report.Table.Footer footer) { }

		public virtual void Process(Obmevel.Report.Table.Divider divider) { }

		public virtual void Exit(Obmevel.Report.Table.Divider divider) { }

		public virtual void Process(Obmevel.Report.Table.Row row) { }

		public virtual void Exit(Obmevel.Report.Table.Row row) { }

		public virtual void Process(Obmevel.Report.Table.Cell cell) { }

		public virtual void Exit(Obmevel.Report.Table.Cell cell) { }
		#endregion

		#region Grid Processing

		public virtual void Process(Obmevel.Report.Grid.Grid grid) { }

		public virtual void Exit(Obmevel.Report.Grid.Grid grid) { }

		/// <summary>
		/// Grid.Column and Flow.Column are separate overloads; GeneralCollector overrides the flow
		/// column but not the grid column.
		/// </summary>
		public virtual void Process(Obmevel.Report.Grid.Column column) { }

		public virtual void Exit(Obmevel.Report.Grid.Column column) { }

		public virtual void Process(Obmevel.Report.Grid.Header header) { }

		public virtual void Exit(Obmevel.Report.Grid.Header header) { }

		public virtual void Process(Obmevel.Report.Grid.Footer footer) { }

		public virtual void Exit(Obmevel.Report.Grid.Footer footer) { }

		public virtual void Process(Obmevel.Report.Grid.Divider divider) { }

		public virtual void Exit(Obmevel.Report.Grid.Divider divider) { }

		public virtual void Process(Obmevel.Report.Grid.Row row) { }

		public virtual void Exit(Obmevel.Report.Grid.Row row) { }

		public virtual void Process(Obmevel.Report.Grid.Cell cell) { }

		public virtual void Exit(Obmevel.Report.Grid.Cell cell) { }
        
		#endregion

		#region Flow Processing

		public virtual void Process(Obmevel.Report.Flow.Flow flow) { }

		public virtual void Exit(Obmevel.Report.Flow.Flow flow) { }

		public virtual void Process(Obmevel.Report.Flow.Column column) { }

		public virtual void Exit(Obmevel.Report.Flow.Column column) { }

		/// <summary>
		/// Column and row breaks have no resources to collect and are not overridden by the
		/// collectors.
		/// </summary>
		public virtual void Process(Obmevel.Report.Flow.ColumnBreak columnBreak) { }

		public virtual void Exit(Obmevel.Report.Flow.ColumnBreak columnBreak) { }

		public virtual void Process(Obmevel.Report.Flow.RowBreak rowBreak) { }

		public virtual void Exit(Obmevel.Report.Flow.RowBreak rowBreak) { }
        
		#endregion

		#region List Processing

		public virtual void Process(Obmevel.Report.List.List list) { }

		public virtual void Exit(Obmevel.Report.List.List list) { }

		public virtual void Process(Obmevel.Report.List.Item item) { }

		public virtual void Exit(Obmevel.Report.List.Item item) { }
        
		#endregion

		#region Tree Processing

		public virtual void Process(Obmevel.Report.Tree.Tree tree) { }

		public virtual void Exit(Obmevel.Report.Tree.Tree tree) { }

		/// <summary>
		/// GeneralCollector reads node.Lines.Pen here, and borders and background on the tree and
		/// caption.
		/// </summary>
		public virtual void Process(Obmevel.Report.Tree.Node node) { }

		public virtual void Exit(Obmevel.Report.Tree.Node node) { }

		public virtual void Process(Obmevel.Report.Tree.Caption caption) { }

		public virtual void Exit(Obmevel.Report.Tree.Caption caption) { }
        
		#endregion

		#region Site Processing

		/// <summary>
		/// Site is overridden in GeneralCollector for its borders and background.
		/// </summary>
		public virtual void Process(Obmevel.Report.Site site) { }

		public virtual void Exit(Obmevel.Report.Site site) { }
        
		#endregion

		#region Label Processing

		/// <summary>
		/// Labels are the shapes with text: the collectors read both a font and a brush from them.
		/// </summary>
		public virtual void Process(Obmevel.Report.Shapes.Label label) { }

		public virtual void Exit(Obmevel.Report.Shapes.Label label) { }
        
		#endregion

		#region Line Processing

		/// <summary>
		/// Line, polyline and arc give GeneralCollector only a pen; polygon, rectangle, ellipse,
		/// pie and path give a pen and a brush, and only these brush-bearing shapes are overridden
		/// in BrushCollector.
		/// </summary>
		public virtual void Process(Obmevel.Report.Shapes.Line line) { }

		public virtual void Exit(Obmevel.Report.Shapes.Line line) { }
        
		#endregion

		#region Polyline Processing

		public virtual void Process(Obmevel.Report.Shapes.Polyline polyline) { }

		public virtual void Exit(Obmevel.Report.Shapes.Polyline polyline) { }
        
		#endregion

		#region Polygon Processing

		public virtual void Process(Obmevel.Report.Shapes.Polygon polygon) { }

		public virtual void Exit(Obmevel.Report.Shapes.Polygon polygon) { }
        
		#endregion

		#region Rectangle Processing

		public virtual void Process(Obmevel.Report.Shapes.Rectangle rectangle) { }

		public virtual void Exit(Obmevel.Report.Shapes.Rectangle rectangle) { }
        
		#endregion

		#region Ellipse Processing

		public virtual void Process(Obmevel.Report.Shapes.Ellipse ellipse) { }

		public virtual void Exit(Obmevel.Report.Shapes.Ellipse ellipse) { }
        
		#endregion

		#region Arc Processing

		public virtual void Process(Obmevel.Report.Shapes.Arc arc) { }
        
		public virtual void Exit(Obmevel.Report.Shapes.Arc arc) { }
		#endregion

		#region Pie Processing

		public virtual void Process(Obmevel.Report.Shapes.Pie pie) { }
        
		public virtual void Exit(Obmevel.Report.Shapes.Pie pie) { }
		#endregion

		#region Path Processing

		public virtual void Process(Obmevel.Report.Shapes.Path path) { }
        
		public virtual void Exit(Obmevel.Report.Shapes.Path path) { }
		#endregion

		#region Canvas Processing

		/// <summary>
		/// Canvas and rotator each add border pens and background brush in GeneralCollector.
		/// </summary>
		public virtual void Process(Obmevel.Report.Canvas canvas) { }

		public virtual void Exit(Obmevel.Report.Canvas canvas) { }
        
		#endregion

		#region Rotator Processing

		public virtual void Process(Obmevel.Report.Rotator rotator) { }

		public virtual void Exit(Obmevel.Report.Rotator rotator) { }
        
		#endregion

		#region Container Processing

		/// <summary>
		/// Receives the concrete Container element; GeneralCollector keys its container table by
		/// the IContainer interface and records the node there.
		/// </summary>
		public virtual void Process(Obmevel.Report.Container container) { }

		public virtual void Exit(Obmevel.Report.Container container) { }
        
		#endregion

		#region Condition Processing

		/// <summary>
		/// Condition, Stretcher and PageBreak are not overridden by the four collectors; their
		/// default no-ops apply.
		/// </summary>
		public virtual void Process(Obmevel.Report.Condition condition) { }

		public virtual void Exit(Obmevel.Report.Condition condition) { }
        
		#endregion

		#region Stretcher Processing

		public virtual void Process(Obmevel.Report.Stretcher stretcher) { }

		public virtual void Exit(Obmevel.Report.Stretcher stretcher) { }
        
		#endregion

		#region PageBreak Processing

		public virtual void Process(PageBreak pageBreak) { }

		public virtual void Exit(PageBreak pageBreak) { }
        
		#endregion

		#region TOC Processing

		/// <summary>
		/// TOC and index are overridden by GeneralCollector for their level styles; their items and
		/// the index markers are not.
		/// </summary>
		public virtual void Process(Obmevel.Report.TOC.TOC toc) { }

		public virtual void Exit(Obmevel.Report.TOC.TOC toc) { }

		public virtual void Process(Obmevel.Report.TOC.Item item) { }

		public virtual void Exit(Obmevel.Report.TOC.Item item) { }
        
		#endregion

		#region Index Processing

		public virtual void Process(Obmevel.Report.Index.Index index) { }

		public virtual void Exit(Obmevel.Report.Index.Index index) { }

		public virtual void Process(Obmevel.Report.Index.Item item) { }

		public virtual void Exit(Obmevel.Report.Index.Item item) { }

		public virtual void Process(Obmevel.Report.Index.Marker marker) { }

		public virtual void Exit(Obmevel.Report.Index.Marker marker) { }
        
		#endregion
	}
}
