/*
 * Panel is an abstract element that holds child elements in insertion order and keeps placement
 * values for some of them. The shape factories create a shape, point its Panel back to this panel
 * and append it to the content, recording no position. The positioned factories go through
 * AddElement, which also stores Left, Top and optionally Angle in AttachedProperties under the new
 * element. Measure and Reset walk the same content list, so every child is measured and reset
 * together with its panel.
 */
using System;
using System.Collections.Generic;
using Obmevel.Report.Projection;
using Obmevel.Report.Shapes;

namespace Obmevel.Report
{
	// Element collection object.
	internal abstract class Panel : Element, IPanel, IShapes
	{
		/// <summary>
		/// Placement values per child, keyed by the element itself. Only children added through
		/// AddElement get an entry, so shapes created in the Shapes section have none here.
		/// </summary>
		protected AttachedProperties _properties;
		/// <summary>
		/// Children in the order they were added. Measure, Reset and the subclasses' Process all
		/// walk this order.
		/// </summary>
		protected ElementCollection _content;

		public Panel(Report report)
			: base(report)
		{
			_properties = new AttachedProperties();
			_content = new ElementCollection();
		}

		public AttachedProperties AttachedProperties
		{
			get { return _properties; }
		}

		public ElementCollection Content
		{
			get { return _content; }
		}

		/// <summary>
		/// Returns the panel itself, so callers reach the shape factories through the IShapes view
		/// of the same object.
		/// </summary>
		public IShapes Shapes
		{
			get { return this; }
		}

		#region Shapes section

		/// <summary>
		/// Every shape factory below follows the same three steps: construct the shape with the
		/// owning report, set its back-reference and append it to the content. No position is
		/// stored, unlike the factories in the Panels section.
		/// </summary>
		public ILabel AddLabel()
		{
			var result = new Label(_report);
			result.Panel = this;
			_content.Add(result);
			return result;
		}

		public ILine AddLine()
		{
			var result = new Line(_report);
			result.Panel = this;
			_content.Add(result);
			return result;
		}

		public IPolyline AddPolyline()
		{
			var result = new Polyline(_report);
			result.Panel = this;
			_content.Add(result);
			return result;
		}

		public IPolygon AddPolygon()
		{
			var result = new Polygon(_report);
			result.Panel = this;
			_content.Add(result);
			return result;
		}

		public IRectangle AddRectangle()
		{
			var result = new Rectangle(_report);
			result.Panel = this;
			_content.Add(result);
			return result;
		}

		public IEllipse AddEllipse()
		{
			var result = new Ellipse(_report);
			result.Panel = this;
			_content.Add(result);
			return result;
		}

		public IArc AddArc()
		{
			var result = new Arc(_report);
			result.Panel = this;
			_content.Add(result);
			return result;
		}

		public IPie AddPie()
		{
			var result = new Pie(_report);
			result.Panel = this;
			_content.Add(result);
			return result;
		}

		public IPath AddPath()
		{
			var result = new Path(_report);
			result.Panel = this;
			_content.Add(result);
			return result;
		}
		#endregion

		#region Panels section

		/// <summary>
		/// The positioned factories build the element and delegate to AddElement. The overloads
		/// without an angle store no "Angle" entry at all, rather than storing zero.
		/// </summary>
		public Text.IText AddText(float left, float top)
		{
			var result = new Text.Text(_report);
			AddElement(result, left, top);
			return result;
		}

		public Text.IText AddText(float left, float top, float angle)
		{
			var result = new Text.Text(_report);
			AddElement(result, left, top, angle);
			return result;
		}

		public IImage AddImage(Graphics.Image image, float left, float top)
		{
			var result = new Image(_report, image);
			AddElement(result, left, top);
			return result;
		}

		public IImage AddImage(Graphics.Image image, float left, float top, float angle)
		{
			// A null image is rejected before any element is created, so nothing is added to the
			// panel.
			if (image == null)
				throw new ArgumentNullException("image");

			var result = new Image(_report, image);
			AddElement(result, left, top, angle);
			return result;
		}

		public IMetafile AddMetafile(Graphics.Metafile metafile, float left, float top)
		{
			// As with images, a null metafile throws before the panel's collections are touched.
			if (metafile == null)
				throw new ArgumentNullException("metafile");

			var result = new Metafile(_report, metafile);
			AddElement(result, left, top);
			return result;
		}

		public IMetafile AddMetafile(Graphics.Metafile metafile, float left, float top, float angle)
		{
			if (metafile == null)
				throw new ArgumentNullException("metafile");

			var result = new Metafile(_report, metafile);
			AddElement(result, left, top, angle);
			return result;
		}

		public IRule AddRule(float left, float top)
		{
			var result = new Rule(_report);
			AddElement(result, left, top);
			return result;
		}

		public IRule AddRule(float left, float top, float angle)
		{
			var result = new Rule(_report);
			AddElement(result, left, top, angle);
			return result;
		}

		public IGroup AddGroup(float left, float top)
		{
			var result = new Group(_report);
			AddElement(result, left, top);
			return result;
		}

		public IGroup AddGroup(float left, float top, float angle)
		{
			var result = new Group(_report);
			AddElement(result, left, top, angle);
			return result;
		}

		public Band.IBand AddBand(float left, float top)
		{
			var result = new Band.Band(_report);
			AddElement(result, left, top);
			return result;
		}

		public Band.IBand AddBand(float left, float top, float angle)
		{
			var result = new Band.Band(_report);
			AddElement(result, left, top, angle);
			return result;
		}

		public Table.ITable AddTable(float left, float top)
		{
			var result = new Table.Table(_report);
			AddElement(result, left, top);
			return result;
		}

		public Table.ITable AddTable(float left, float top, float angle)
		{
			var result = new Table.Table(_report);
			AddElement(result, left, top, angle);
			return result;
		}

		public Grid.IGrid AddGrid(float left, float top)
		{
			var result = new Grid.Grid(_report);
			AddElement(result, left, top);
			return result;
		}

		public Grid.IGrid AddGrid(float left, float top, float angle)
		{
			var result = new Grid.Grid(_report);
			AddElement(result, left, top, angle);
			return result;
		}

		public Flow.IFlow AddFlow(float left, float top)
		{
			var result = new Flow.Flow(_report);
			AddElement(result, left, top);
			return result;
		}

		public Flow.IFlow AddFlow(float left, float top, float angle)
		{
			var result = new Flow.Flow(_report);
			AddElement(result, left, top, angle);
			return result;
		}

		public List.IList AddList(float left, float top)
		{
			var result = new List.List(_report);
			AddElement(result, left, top);
			return result;
		}

		public List.IList AddList(float left, float top, float angle)
		{
			var result = new List.List(_report);
			AddElement(result, left, top, angle);
			return result;
		}

		public Tree.ITree AddTree(float left, float top)
		{
			var result = new Tree.Tree(_report);
			AddElement(result, left, top);
			return result;
		}

		public Tree.ITree AddTree(float left, float top, float angle)
		{
			var result = new Tree.Tree(_report);
			AddElement(result, left, top, angle);
			return result;
		}

		public ISite AddSite(float left, float top)
		{
			var result = new Site(_report);
			AddElement(result, left, top);
			return result;
		}

		public ISite AddSite(float left, float top, float angle)
		{
			var result = new Site(_report);
			AddElement(result, left, top, angle);
			return result;
		}

		public ICanvas AddCanvas(float left, float top)
		{
			var result = new Canvas(_report);
			AddElement(result, left, top);
			return result;
		}

		public ICanvas AddCanvas(float left, float top, float angle)
		{
			var result = new Canvas(_report);
			AddElement(result, left, top, angle);
			return result;
		}

		/// <summary>
		/// Sets the back-reference, builds a fresh PropertyCollection holding Left and Top,
		/// registers it under the element, then appends the element to the content. For example,
		/// AddText(10, 20) records Left=10 and Top=20 for the new text.
		/// </summary>
		private void AddElement(Element element, float left, float top)
		{
			element.Panel = this;
			var properties = new PropertyCollection();
			properties.SetValue("Left", left);
			properties.SetValue("Top", top);
			_properties.Add(element, properties);
			_content.Add(element);
		}

		/// <summary>
		/// Same as the two-value overload, plus an "Angle" entry. For example, AddRule(0, 0, 90)
		/// records Left=0, Top=0 and Angle=90.
		/// </summary>
		private void AddElement(Element element, float left, float top, float angle)
		{
			element.Panel = this;
			var properties = new PropertyCollection();
			properties.SetValue("Left", left);
			properties.SetValue("Top", top);
			properties.SetValue("Angle", angle);
			_properties.Add(element, properties);
			_content.Add(element);
		}
		#endregion

		/// <summary>
		/// Ignores the incoming mode: each child is measured in MasterFlush mode and the child
		/// results are discarded. The panel therefore always finishes in one call, ending in state
		/// End with Ok.
		/// </summary>
		public override MeasureResult Measure(Composition composition, Graphics.IGraphics graphics, MeasureMode mode)
		{
			foreach (var item in _content)
				item.Measure(composition, graphics, MeasureMode.MasterFlush);

			_state = MeasureState.End;
			return MeasureResult.Ok;
		}

		/// <summary>
		/// Children are reset first, then the panel returns to Start, so the next Measure runs all
		/// children again.
		/// </summary>
		public override void Reset()
		{
			foreach (var item in _content)
				item.Reset();
			_state = MeasureState.Start;
		}
	}
}
