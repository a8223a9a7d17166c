/*
 * Walks report elements and gathers the distinct images, metafiles, fonts, brushes, pens, text
 * styles and containers they use into seven dictionaries, each numbering its entries from 1 in
 * first-seen order. The Process overloads read an element's resources and hand them to shared
 * helpers. ProcessBorders turns sides and corners into pens, ProcessBackground and ProcessStyle
 * pass their brushes on, and ProcessBrush also pulls the image out of texture brushes. Every path
 * ends in the Add helpers, which drop nulls and repeats, so a resource met many times keeps the
 * number of its first sighting.
 */
using System;
using System.Collections.Generic;
using Obmevel.Graphics;
using Obmevel.Report.Text;
using Obmevel.Report.Text.Atoms;
using Obmevel.Report.Section;
using Obmevel.Report.Segment;
using Obmevel.Report.QuickText;
using Obmevel.Report.QuickTable;
using Obmevel.Report.QuickList;
using Obmevel.Report.Shapes;
using Obmevel.Report.Table;
using Obmevel.Report.Grid;
using Obmevel.Report.Flow;
using Obmevel.Report.List;
using Obmevel.Report.Tree;
using Obmevel.Report.TOC;
using Obmevel.Report.Index;

namespace Obmevel.Report.Collectors
{
	/// <summary>
	/// This simple class returns a collection of styles used
	/// within a particular report.
	/// </summary>
	internal class GeneralCollector : Visitor
	{
		#region Private Fields...

		/// <summary>
		/// Each table maps a resource to its 1-based number, given as Count + 1 when first added;
		/// the seven tables number independently, so a font and a brush can both be 1.
		/// </summary>
		private Dictionary<Obmevel.Graphics.Image, int>		_images;
		private Dictionary<Obmevel.Graphics.Metafile, int>	_metafiles;
		private Dictionary<Font, int>		_fonts;
		private Dictionary<Brush, int>		_brushes;
		private Dictionary<Pen, int>		_pens;
		private Dictionary<Style, int>		_styles;
		/// <summary>
		/// Filled only by Process(Container), with the container node itself as key.
		/// </summary>
		private Dictionary<IContainer, int>	_containers;

		#endregion

		#region Constructor

		public GeneralCollector() 
		{
			// 25 is only an initial capacity; the tables grow as needed.
			_images = new Dictionary<Obmevel.Graphics.Image,int>(25);
			_metafiles = new Dictionary<Obmevel.Graphics.Metafile, int>(25);
			_fonts = new Dictionary<Font, int>(25);
			_brushes = new Dictionary<Brush, int>(25);
			_pens = new Dictionary<Pen, int>(25);
			_styles = new Dictionary<Style, int>(25);
			_containers = new Dictionary<IContainer, int>(25);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Get the collection of images.
		/// </summary>
		public Dictionary<Obmevel.Graphics.Image, int> Images
		{
			get { return _images; }
		}

		/// <summary>
		/// Get the collection of metafiles.
		/// </summary>
		public Dictionary<Obmevel.Graphics.Metafile, int> Metafiles
		{
			get { return _metafiles; }
		}

		/// <summary>
		/// Get the collection of fonts.
		/// </summary>
		public Dictionary<Font, int> Fonts
		{
			get { return _fonts; }
		}

		/// <summary>
		/// Get the collection of brushes.
		/// </summary>
		public Dictionary<Brush, int> Brushes
		{
			get { return _brushes; }
		}

		/// <summary>
		/// Get the collection of pens.
		/// </summary>
		public Dictionary<Pen, int> Pens
		{
			get { return _pens; }
		}

		/// <summary>
		/// Get the collection of styles.
		/// </summary>
		public Dictionary<Obmevel.Report.Text.Style, int> Styles
		{
			get { return _styles; }
		}

		/// <summary>
		/// Get the collection of containers.
		/// </summary>
		public Dictionary<IContainer, int> Containers
		{
			get { return _containers; }
		}
		
		#endregion

		#region Processing

		/// <summary>
		/// Declared resources go in first, grouped by kind, so if this runs before the element
		/// overloads they take the lowest numbers: fonts, brushes, pens and images listed in the
		/// report become 1, 2, 3 of their tables in list order.
		/// </summary>
		public override void Process(Obmevel.Report.Report report)
		{
			// First add all the resources defined in the report.

			foreach (Font font in report.Fonts)
				AddFont(font);

			foreach (Brush brush in report.Brushes)
				AddBrush(brush);

			foreach (Pen pen in report.Pens)
				AddPen(pen);

			foreach (Obmevel.Graphics.Image image in report.Images)
				AddImage(image);

			// Then get any images referenced by the brushes.

			foreach (Brush brush in report.Brushes)
			{
				// These brushes are already in the brush table from the loop above, so here
				// ProcessBrush only adds the images of texture brushes; those land after the
				// report's listed images, e.g. with two listed images a new texture image becomes
				// 3.
				ProcessBrush(brush);
			}
		}

		public override void Process(Section.Section section)
		{
			ProcessBorders(section.PageBorders);
			ProcessBackground(section.PageBackground);

			// Page and line numbering are optional on a section, so their styles are read only
			// when present.
			if (section.PageNumbering != null)
			{
				ProcessStyle(section.PageNumbering.Style);
			}
			if (section.LineNumbering != null)
			{
				ProcessStyle(section.LineNumbering.Style);
			}
		}

		public override void Process(Section.Page page)
		{
			ProcessBorders(page.Borders);
			ProcessBackground(page.Background);
		}

		public override void Process(Segment.Segment segment)
		{
			ProcessBorders(segment.Borders);
			ProcessBackground(segment.Background);
		}

		public override void Process(Segment.Header header)
		{
			ProcessBorders(header.Borders);
			ProcessBackground(header.Background);
		}

		public override void Process(Segment.Footer footer)
		{
			ProcessBorders(footer.Borders);
			ProcessBackground(footer.Background);
		}

		public override void Process(QuickText.QuickText text)
		{
			AddFont(text.Font);
			ProcessBrush(text.Brush);
		}

		/// <summary>
		/// A quick image adds only its value to the image table.
		/// </summary>
		public override void Process(QuickImage image)
		{
			AddImage(image.Value);
		}

		public override void Process(QuickList.QuickList list)
		{
			AddFont(list.Font);
			ProcessBrush(list.Brush);
		}

		public override void Process(QuickTable.QuickTable table)
		{
			ProcessBorders(table.Borders);
			ProcessBackground(table.Background);
		}

		public override void Process(QuickTable.TextCell cell)
		{
			AddFont(cell.Font);
			ProcessBrush(cell.Brush);
			ProcessBorders(cell.Borders);
			ProcessBackground(cell.Background);
		}

		public override void Process(QuickTable.ImageCell cell)
		{
			AddImage(cell.Image);
			ProcessBorders(cell.Borders);
			ProcessBackground(cell.Background);
		}

		public override void Process(QuickTable.ContainerCell cell)
		{
			ProcessBorders(cell.Borders);
			ProcessBackground(cell.Background);
		}

		public override void Process(Obmevel.Report.Text.Text text)
		{
			// prevStyle starts as the paragraph style and tracks the last style sent to
			// ProcessStyle, so a run of atoms sharing one style object is processed once.
			Style prevStyle = text.Style;
			
			ProcessStyle(prevStyle);

			if (text.LineNumbering != null)
			{
				ProcessStyle(text.LineNumbering.Style);
			}
			if (text.FirstLetter != null)
			{
				ProcessStyle(text.FirstLetter.Style);
			}

			// This is potentially slow as atom styles are 
			//specified in addition to the parent style

			foreach (Atom atom in text.Atoms)
			{
				// Only reference identity is checked, and only against the previous atom: with
				// paragraph style S and atoms styled S, S, T, S, ProcessStyle runs for S, T and S
				// again; the repeat is harmless because AddStyle and the other Add helpers skip
				// keys already present.
				if (object.ReferenceEquals(prevStyle, atom.Style) == false)
				{
					prevStyle = atom.Style;
					ProcessStyle(prevStyle);
				}

				// Image atoms carry a picture as their Value, which goes into the image table like
				// any other image.
				if (atom.Type == AtomType.Image)
				{
					AddImage(((Obmevel.Report.Text.Atoms.Image) atom).Value);
				}
			}

			ProcessBorders(text.Borders);
			ProcessBackground(text.Background);
		}

		public override void Process(Image image)
		{
			AddImage(image.Value);
			ProcessBorders(image.Borders);
			ProcessBackground(image.Background);
		}

		/// <summary>
		/// Metafiles keep their own table, so an element's metafile never takes a number in the
		/// image table.
		/// </summary>
		public override void Process(Metafile metafile)
		{
			AddMetafile(metafile.Value);
			ProcessBorders(metafile.Borders);
			ProcessBackground(metafile.Background);
		}

		public override void Process(Rule rule)
		{
			AddPen(rule.Pen);
		}

		public override void Process(Group group)
		{
			ProcessBorders(group.Borders);
			ProcessBackground(group.Background);
		}

		public override void Process(Obmevel.Report.Band.Band band)
		{
			ProcessBorders(band.Borders);
			ProcessBackground(band.Background);
		}

		public override void Process(Obmevel.Report.Band.Header header)
		{
			ProcessBorders(header.Borders);
			ProcessBackground(header.Background);
		}

		public override void Process(Obmevel.Report.Band.Footer footer)
		{
			ProcessBorders(footer.Borders);
			ProcessBackground(footer.Background);
		}

		public override void Process(Obmevel.Report.Band.Divider divider)
		{
			ProcessBorders(divider.Borders);
			ProcessBackground(divider.Background);
		}

		public override void Process(Obmevel.Report.Table.Table table)
		{
			ProcessBorders(table.Borders);
			ProcessBackground(table.Background);
		}

		public override void Process(Obmevel.Report.Table.Cell cell)
		{
			ProcessBorders(cell.Borders);
			ProcessBackground(cell.Background);
		}

		public override void Process(Obmevel.Report.Grid.Grid grid)
		{
			ProcessBorders(grid.Borders);
			ProcessBackground(grid.Background);
		}

		public override void Process(Obmevel.Report.Grid.Cell cell)
		{
			ProcessBorders(cell.Borders);
			ProcessBackground(cell.Background);
		}

		public override void Process(Obmevel.Report.Flow.Flow flow)
		{
			ProcessBorders(flow.Borders);
			ProcessBackground(flow.Background);
		}

		public override void Process(Obmevel.Report.Flow.Column column)
		{
			ProcessBorders(column.Borders);
			ProcessBackground(column.Background);
		}

		/// <summary>
		/// Bullet styles are processed like any text style, adding their font and brushes as well.
		/// </summary>
		public override void Process(Obmevel.Report.List.List list)
		{
			ProcessStyle(list.Bullets.Style);
			ProcessBorders(list.Borders);
			ProcessBackground(list.Background);
		}

		public override void Process(Obmevel.Report.Tree.Tree tree)
		{
			ProcessBorders(tree.Borders);
			ProcessBackground(tree.Background);
		}

		/// <summary>
		/// A tree node contributes only the pen of its Lines.
		/// </summary>
		public override void Process(Node node)
		{
			AddPen(node.Lines.Pen);
		}

		public override void Process(Caption caption)
		{
			ProcessBorders(caption.Borders);
			ProcessBackground(caption.Background);
		}

		public override void Process(Site site)
		{
			ProcessBorders(site.Borders);
			ProcessBackground(site.Background);
		}

		public override void Process(Label label)
		{
			AddFont(label.Font);
			ProcessBrush(label.Brush);
		}

		public override void Process(Shapes.Line line)
		{
			AddPen(line.Pen);
		}

		public override void Process(Polyline polyline)
		{
			AddPen(polyline.Pen);
		}

		public override void Process(Polygon polygon)
		{
			AddPen(polygon.Pen);
			ProcessBrush(polygon.Brush);
		}

		public override void Process(Shapes.Rectangle rectangle)
		{
			AddPen(rectangle.Pen);
			ProcessBrush(rectangle.Brush);
		}

		public override void Process(Ellipse ellipse)
		{
			AddPen(ellipse.Pen);
			ProcessBrush(ellipse.Brush);
		}

		/// <summary>
		/// Arcs, like lines and polylines, add only a pen; the closed shapes also pass their brush
		/// through ProcessBrush.
		/// </summary>
		public override void Process(Arc arc)
		{
			AddPen(arc.Pen);
		}

		public override void Process(Pie pie)
		{
			AddPen(pie.Pen);
			ProcessBrush(pie.Brush);
		}

		public override void Process(Shapes.Path path)
		{
			AddPen(path.Pen);
			ProcessBrush(path.Brush);
		}

		public override void Process(Canvas canvas)
		{
			ProcessBorders(canvas.Borders);
			ProcessBackground(canvas.Background);
		}

		public override void Process(Rotator rotator)
		{
			ProcessBorders(rotator.Borders);
			ProcessBackground(rotator.Background);
		}

		/// <summary>
		/// The only overload that records the node itself, in the containers table, besides its
		/// border pens and background brush.
		/// </summary>
		public override void Process(Container container)
		{
			AddContainer(container);
			ProcessBorders(container.Borders);
			ProcessBackground(container.Background);
		}

		public override void Process(Obmevel.Report.TOC.TOC toc)
		{
			// Add style resources.

			foreach (Obmevel.Report.TOC.Level level in toc.Levels)
				ProcessStyle(level.Style);
		}

		/// <summary>
		/// The alphabet style is processed before the level styles, so if it was not seen earlier
		/// it takes the lower style number.
		/// </summary>
		public override void Process(Obmevel.Report.Index.Index index)
		{
			// Add style resources.

			ProcessStyle(index.Alphabet.Style);

			foreach (Obmevel.Report.Index.Level level in index.Levels)
				ProcessStyle(level.Style);
		}

		#endregion

		#region Helpers

		/// <summary>
		/// Reads four side pens and then four corner pens; each pen may be null, which AddPen
		/// ignores, but borders, its sides and its corners are read without checks and so must be
		/// present.
		/// </summary>
		private void ProcessBorders(Borders borders)
		{
			AddPen(borders.Left.Pen);
			AddPen(borders.Right.Pen);
			AddPen(borders.Top.Pen);
			AddPen(borders.Bottom.Pen);
			ProcessCorners(borders.Corners);
		}

		private void ProcessCorners(Corners corners)
		{
			AddPen(corners.TopLeft.Pen);
			AddPen(corners.TopRight.Pen);
			AddPen(corners.BottomLeft.Pen);
			AddPen(corners.BottomRight.Pen);
		}

		/// <summary>
		/// Only the brush is read; ProcessBrush handles a null one.
		/// </summary>
		private void ProcessBackground(Background background)
		{
			// A brush can reference an image so make sure
			// we grab that too.

			ProcessBrush(background.Brush);
		}

		/// <summary>
		/// Expects a non-null style, since its members are read before AddStyle's null check; the
		/// font, brush and highlight may be null. The style's font and brushes are numbered before
		/// the style itself is added.
		/// </summary>
		private void ProcessStyle(Style style)
		{
			// As styles can contain brush resources we must
			// delve into those too.

			AddFont(style.Font);
			ProcessBrush(style.Brush);
			ProcessBrush(style.Highlight);
			AddStyle(style);
		}

		/// <summary>
		/// A null brush adds nothing. Texture and direct texture brushes add their image before the
		/// brush is added; any other brush type adds only the brush.
		/// </summary>
		private void ProcessBrush(Brush brush)
		{
			if (brush == null)
				return;

			switch (brush.Type)
			{
				case BrushType.Texture : 
					AddImage(((TextureBrush) brush).Image);
					break;
				case BrushType.TextureDirect :
					AddImage(((TextureDirectBrush) brush).Image);
					break;
			}

			AddBrush(brush);
		}

		private void AddImage(Obmevel.Graphics.Image image)
		{
			// Null and already-present images are skipped, so each image keeps the number of its
			// first sighting; the same rule holds for the Add helpers below.
			if ((image != null) && !_images.ContainsKey(image))
			{
				_images.Add(image, _images.Count + 1);
			}
		}

		private void AddMetafile(Obmevel.Graphics.Metafile metafile)
		{
			if ((metafile != null) && !_metafiles.ContainsKey(metafile))
			{
				_metafiles.Add(metafile, _metafiles.Count + 1);
			}
		}

		private void AddFont(Font font)
		{
			if ((font != null) && !_fonts.ContainsKey(font))
			{
				_fonts.Add(font, _fonts.Count + 1);
			}
		}

		private void AddBrush(Brush brush)
		{
			if ((brush != null) && !_brushes.ContainsKey(brush))
			{
				_brushes.Add(brush, _brushes.Count + 1);
			}
		}

		private void AddPen(Pen pen)
		{
			if ((pen != null) && !_pens.ContainsKey(pen))
			{
				_pens.Add(pen, _pens.Count + 1);
			}
		}

		private void AddStyle(Style style)
		{
			if ((style != null) && !_styles.ContainsKey(style))
			{
				_styles.Add(style, _styles.Count + 1);
			}
		}

		private void AddContainer(IContainer container)
		{
			if ((container != null) && !_containers.ContainsKey(container))
			{
				_containers.Add(container, _containers.Count + 1);
			}
		}
		#endregion
	}
}
