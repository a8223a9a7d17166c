/*
 * Reads drawing shapes, a canvas with its recorded drawing commands, and a rotator with its child
 * elements from the current XML element into objects the caller supplies. Each Load method follows
 * one pattern. It first reads scalar attributes. It then gathers pen, brush or layout values into
 * a local PropertyCollection, first from the same-named attribute split by Converter.Split and
 * then through a second overload given the name as prefix. Next it walks nested nodes, mapping
 * each node name through a per-type symbol table to a short code; start tags trigger nested loads
 * or commands, and an end tag whose name maps to 1 ends the walk. Only after that are the
 * collected values turned into objects and assigned.
 */
using System;
using System.Xml;
using Obmevel.Graphics;
using static Obmevel.Graphics.Image;
using static Obmevel.Graphics.Image.Converters;
using static Obmevel.Graphics.Image.Compressors;
using Obmevel.Report.Shapes;
using Converter = Obmevel.Utils.Converter;

namespace Obmevel.Report.IO.XML
{
	using Image = Obmevel.Graphics.Image;
	internal partial class Reader
	{
		/// <summary>
		/// Загружает многоугольник из <see cref="XmlTextReader">XML-потока</see>.
		/// </summary>
		/// <param name="polygon">Многоугольник.</param>
		private void LoadPolygon(IPolygon polygon)
		{
			// Points arrives as one attribute string parsed into a collection; when Parse yields
			// null, the polygon keeps whatever Points it already had.
			PointCollection points = PointCollection.Parse(this.GetAttribute("Points", null));
			if (points != null)
				polygon.Points = points.ToArray();

			// Local to this call, so pen and brush values gathered for one shape never carry over
			// to the next shape read.
			PropertyCollection properties = new PropertyCollection();

			// The split Pen attribute is loaded first, then the overload with prefix "Pen"; both
			// write into the same collection that GetPen reads at the end of the method.
			this.LoadPen("Pen", properties, Converter.Split(this.GetAttribute("Pen", null)));
			this.LoadPen("Pen", "Pen", properties);

			this.LoadBrush("Brush", properties, Converter.Split(this.GetAttribute("Brush", null)));
			this.LoadBrush("Brush", "Brush", properties);

			// An empty element such as a self-closing tag produces no end tag, so without this
			// check the loop would keep reading past it into the following siblings.
			if (!_reader.IsEmptyElement)
			{
				bool proceed = true;
				while (proceed)
				{
					// If the reader runs out of nodes, the method returns at once and the Pen and
					// Brush assignments at the end are not made.
					if (!this.Next()) return;

					// Node names absent from _polygonSymbols are skipped entirely, whatever their
					// node type.
					if (_polygonSymbols.ContainsKey(_reader.Name))
					{
						short symbol = _polygonSymbols[_reader.Name];

						switch (_reader.NodeType)
						{
							// Codes 2 and 3 load a nested Pen or Brush element into the shared
							// collection with an empty prefix; any other code is ignored on a
							// start tag.
							case XmlNodeType.Element:
								switch (symbol)
								{
									case 2:
										this.LoadPen("Pen", "", properties);
										break;
									case 3:
										this.LoadBrush("Brush", "", properties);
										break;
								}
								break;
							case XmlNodeType.EndElement:
								// Only an end tag whose name maps to 1 stops the loop; end tags of
								// other mapped names change nothing.
								if (symbol == 1) proceed = false;
								break;
						}
					}
				}
			}

			// Built after the loop, so values from nested Pen and Brush elements are included
			// alongside the attribute values.
			polygon.Pen = this.GetPen("Pen", properties);
			polygon.Brush = this.GetBrush("Brush", properties);
		}

		/// <summary>
		/// Загружает прямоугольник из <see cref="XmlTextReader">XML-потока</see>.
		/// </summary>
		/// <param name="rectangle">Прямоугольник.</param>
		private void LoadRectangle(IRectangle rectangle)
		{
			// Every missing attribute falls back to 0, so an element with no attributes yields a
			// zero-sized rectangle at the origin with no corner radius and no rotation.
			rectangle.X = this.GetAttribute("X", 0.0f);
			rectangle.Y = this.GetAttribute("Y", 0.0f);
			rectangle.Width = this.GetAttribute("Width", 0.0f);
			rectangle.Height = this.GetAttribute("Height", 0.0f);
			rectangle.Radius = this.GetAttribute("Radius", 0.0f);
			rectangle.Angle = this.GetAttribute("Angle", 0.0f);

			PropertyCollection properties = new PropertyCollection();

			this.LoadPen("Pen", properties, Converter.Split(this.GetAttribute("Pen", null)));
			this.LoadPen("Pen", "Pen", properties);

			this.LoadBrush("Brush", properties, Converter.Split(this.GetAttribute("Brush", null)));
			this.LoadBrush("Brush", "Brush", properties);

			// Same empty-element guard and symbol loop as the polygon, driven by
			// _rectangleSymbols.
			if (!_reader.IsEmptyElement)
			{
				bool proceed = true;
				while (proceed)
				{
					if (!this.Next()) return;

					if (_rectangleSymbols.ContainsKey(_reader.Name))
					{
						short symbol = _rectangleSymbols[_reader.Name];

						switch (_reader.NodeType)
						{
							case XmlNodeType.Element:
								switch (symbol)
								{
									case 2:
										this.LoadPen("Pen", "", properties);
										break;
									case 3:
										this.LoadBrush("Brush", "", properties);
										break;
								}
								break;
							case XmlNodeType.EndElement:
								if (symbol == 1) proceed = false;
								break;
						}
					}
				}
			}

			rectangle.Pen = this.GetPen("Pen", properties);
			rectangle.Brush = this.GetBrush("Brush", properties);
		}

		/// <summary>
		/// Загружает круг или эллипс из <see cref="XmlTextReader">XML-потока</see>.
		/// </summary>
		/// <param name="ellipse">Круг или эллипс.</param>
		private void LoadEllipse(IEllipse ellipse)
		{
			// Missing attributes default to 0; unlike the rectangle, no Radius is read.
			ellipse.X = this.GetAttribute("X", 0.0f);
			ellipse.Y = this.GetAttribute("Y", 0.0f);
			ellipse.Width = this.GetAttribute("Width", 0.0f);
			ellipse.Height = this.GetAttribute("Height", 0.0f);
			ellipse.Angle = this.GetAttribute("Angle", 0.0f);

			PropertyCollection properties = new PropertyCollection();

			this.LoadPen("Pen", properties, Converter.Split(this.GetAttribute("Pen", null)));
			this.LoadPen("Pen", "Pen", properties);

			this.LoadBrush("Brush", properties, Converter.Split(this.GetAttribute("Brush", null)));
			this.LoadBrush("Brush", "Brush", properties);

			if (!_reader.IsEmptyElement)
			{
				bool proceed = true;
				while (proceed)
				{
					if (!this.Next()) return;

					if (_ellipseSymbols.ContainsKey(_reader.Name))
					{
						short symbol = _ellipseSymbols[_reader.Name];

						switch (_reader.NodeType)
						{
							case XmlNodeType.Element:
								switch (symbol)
								{
									case 2:
										this.LoadPen("Pen", "", properties);
										break;
									case 3:
										this.LoadBrush("Brush", "", properties);
										break;
								}
								break;
							case XmlNodeType.EndElement:
								if (symbol == 1) proceed = false;
								break;
						}
					}
				}
			}

			// Assigned only when the loop ended on its closing tag, not on an early return.
			ellipse.Pen = this.GetPen("Pen", properties);
			ellipse.Brush = this.GetBrush("Brush", properties);
		}

		/// <summary>
		/// Загружает дугу из <see cref="XmlTextReader">XML-потока</see>.
		/// </summary>
		/// <param name="arc">Дуга.</param>
		private void LoadArc(IArc arc)
		{
			arc.X = this.GetAttribute("X", 0.0f);
			arc.Y = this.GetAttribute("Y", 0.0f);
			arc.Width = this.GetAttribute("Width", 0.0f);
			arc.Height = this.GetAttribute("Height", 0.0f);
			// Both angles default to 0, so an arc with neither StartAngle nor EndAngle set runs
			// from 0 to 0.
			arc.StartAngle = this.GetAttribute("StartAngle", 0.0f);
			arc.EndAngle = this.GetAttribute("EndAngle", 0.0f);
			arc.Angle = this.GetAttribute("Angle", 0.0f);

			// Only pen data is gathered: no Brush attribute is read, the loop handles code 2 only,
			// and no Brush is assigned.
			PropertyCollection properties = new PropertyCollection();

			this.LoadPen("Pen", properties, Converter.Split(this.GetAttribute("Pen", null)));
			this.LoadPen("Pen", "Pen", properties);

			if (!_reader.IsEmptyElement)
			{
				bool proceed = true;
				while (proceed)
				{
					if (!this.Next()) return;

					if (_arcSymbols.ContainsKey(_reader.Name))
					{
						short symbol = _arcSymbols[_reader.Name];

						switch (_reader.NodeType)
						{
							case XmlNodeType.Element:
								switch (symbol)
								{
									case 2:
										this.LoadPen("Pen", "", properties);
										break;
								}
								break;
							case XmlNodeType.EndElement:
								if (symbol == 1) proceed = false;
								break;
						}
					}
				}
			}

			// The arc's Pen is built from attribute and nested values; Brush is left untouched.
			arc.Pen = this.GetPen("Pen", properties);
		}

		/// <summary>
		/// Загружает сектор из <see cref="XmlTextReader">XML-потока</see>.
		/// </summary>
		/// <param name="pie">Сектор.</param>
		private void LoadPie(IPie pie)
		{
			// Reads the same geometry as the arc but, unlike it, also collects and assigns a
			// Brush.
			pie.X = this.GetAttribute("X", 0.0f);
			pie.Y = this.GetAttribute("Y", 0.0f);
			pie.Width = this.GetAttribute("Width", 0.0f);
			pie.Height = this.GetAttribute("Height", 0.0f);
			pie.StartAngle = this.GetAttribute("StartAngle", 0.0f);
			pie.EndAngle = this.GetAttribute("EndAngle", 0.0f);
			pie.Angle = this.GetAttribute("Angle", 0.0f);

			PropertyCollection properties = new PropertyCollection();

			this.LoadPen("Pen", properties, Converter.Split(this.GetAttribute("Pen", null)));
			this.LoadPen("Pen", "Pen", properties);

			this.LoadBrush("Brush", properties, Converter.Split(this.GetAttribute("Brush", null)));
			this.LoadBrush("Brush", "Brush", properties);

			if (!_reader.IsEmptyElement)
			{
				bool proceed = true;
				while (proceed)
				{
					if (!this.Next()) return;

					if (_pieSymbols.ContainsKey(_reader.Name))
					{
						short symbol = _pieSymbols[_reader.Name];

						switch (_reader.NodeType)
						{
							case XmlNodeType.Element:
								switch (symbol)
								{
									case 2:
										this.LoadPen("Pen", "", properties);
										break;
									case 3:
										this.LoadBrush("Brush", "", properties);
										break;
								}
								break;
							case XmlNodeType.EndElement:
								if (symbol == 1) proceed = false;
								break;
						}
					}
				}
			}

			pie.Pen = this.GetPen("Pen", properties);
			pie.Brush = this.GetBrush("Brush", properties);
		}

		/// <summary>
		/// Загружает путь из <see cref="XmlTextReader">XML-потока</see>.
		/// </summary>
		/// <param name="path">Путь.</param>
		private void LoadPath(IPath path)
		{
			// A path has no geometry attributes; its outline comes entirely from the nested
			// commands handled in the loop.
			PropertyCollection properties = new PropertyCollection();

			this.LoadPen("Pen", properties, Converter.Split(this.GetAttribute("Pen", null)));
			this.LoadPen("Pen", "Pen", properties);

			this.LoadBrush("Brush", properties, Converter.Split(this.GetAttribute("Brush", null)));
			this.LoadBrush("Brush", "Brush", properties);

			if (!_reader.IsEmptyElement)
			{
				bool proceed = true;
				while (proceed)
				{
					if (!this.Next()) return;

					if (_pathSymbols.ContainsKey(_reader.Name))
					{
						short symbol = _pathSymbols[_reader.Name];

						switch (_reader.NodeType)
						{
							case XmlNodeType.Element:
								switch (symbol)
								{
									case 2:
										this.LoadPen("Pen", "", properties);
										break;
									case 3:
										this.LoadBrush("Brush", "", properties);
										break;
									// Codes 4 to 7 are applied to the path in document order, so
									// the XML order is the order the figure is built. Example: a
									// code-4 element with X=0, Y=0 followed by a code-5 element
									// with X=10, Y=0 gives path.MoveTo(0, 0) then path.LineTo(10,
									// 0).
									case 4:
										float moveX = this.GetAttribute("X", 0.0f);
										float moveY = this.GetAttribute("Y", 0.0f);
										path.MoveTo(moveX, moveY);
										break;
									case 5:
										float lineX = this.GetAttribute("X", 0.0f);
										float lineY = this.GetAttribute("Y", 0.0f);
										path.LineTo(lineX, lineY);
										break;
									case 6:
										// Three points, each coordinate defaulting to 0, passed to
										// CurveTo in X1, Y1, X2, Y2, X3, Y3 order.
										float curveX1 = this.GetAttribute("X1", 0.0f);
										float curveY1 = this.GetAttribute("Y1", 0.0f);
										float curveX2 = this.GetAttribute("X2", 0.0f);
										float curveY2 = this.GetAttribute("Y2", 0.0f);
										float curveX3 = this.GetAttribute("X3", 0.0f);
										float curveY3 = this.GetAttribute("Y3", 0.0f);
										path.CurveTo(curveX1, curveY1, curveX2, curveY2, curveX3, curveY3);
										break;
									case 7:
										path.ClosePath();
										break;
								}
								break;
							case XmlNodeType.EndElement:
								if (symbol == 1) proceed = false;
								break;
						}
					}
				}
			}

			// Set only after every path command has been applied.
			path.Pen = this.GetPen("Pen", properties);
			path.Brush = this.GetBrush("Brush", properties);
		}

		/// <summary>
		/// Загружает графический контекст из <see cref="XmlTextReader">XML-потока</see>.
		/// </summary>
		/// <param name="canvas">Графический контекст.</param>
		private void LoadCanvas(ICanvas canvas)
		{
			canvas.Width = LoadWidth(canvas.Width);
			canvas.Height = LoadHeight(canvas.Height);

			// Holds borders, spacings, paddings and background for the canvas itself; font, brush
			// and pen elements in the loop use their own fresh collections.
			PropertyCollection properties = new PropertyCollection();

			this.LoadBorders("Borders", properties, Converter.Split(this.GetAttribute("Borders", null)));
			this.LoadBorders("Borders", "Borders", properties);

			this.LoadSpacings("Spacings", properties, Converter.Split(this.GetAttribute("Spacings", null)));
			this.LoadSpacings("Spacings", "Spacings", properties);

			this.LoadPaddings("Paddings", properties, Converter.Split(this.GetAttribute("Paddings", null)));
			this.LoadPaddings("Paddings", "Paddings", properties);

			this.LoadBackground("Background", properties, Converter.Split(this.GetAttribute("Background", null)));
			this.LoadBackground("Background", "Background", properties);

			if (!_reader.IsEmptyElement)
			{
				bool proceed = true;
				while (proceed)
				{
					// An early return here also skips assigning borders, spacings, paddings and
					// background.
					if (!this.Next()) return;

					if (_canvasSymbols.ContainsKey(_reader.Name))
					{
						short symbol = _canvasSymbols[_reader.Name];

						switch (_reader.NodeType)
						{
							case XmlNodeType.Element:
								// Unlike the shapes, a canvas replays its children as calls in
								// document order: state setters, clip and state stacks, hyperlinks
								// and drawing. A pen or brush set here is assigned before any
								// later drawing element is read.
								switch (symbol)
								{
									case 2:
										this.LoadBorders("Borders", "", properties);
										break;
									case 3:
										this.LoadSpacings("Spacings", "", properties);
										break;
									case 4:
										this.LoadPaddings("Paddings", "", properties);
										break;
									case 5:
										this.LoadBackground("Background", "", properties);
										break;
									case 6:
										// Each Font element starts from an empty collection, so it
										// inherits nothing from an earlier Font element, and the
										// font is assigned immediately.
										PropertyCollection fontProperties = new PropertyCollection();
										this.LoadFont("Font", "", fontProperties);
										canvas.Font = this.GetFont("Font", fontProperties);
										break;
									case 7:
										// Code 7 clears the font; codes 9 and 11 clear the brush
										// and the pen in the same way.
										canvas.Font = null;
										break;
									case 8:
										PropertyCollection brushProperties = new PropertyCollection();
										this.LoadBrush("Brush", "", brushProperties);
										canvas.Brush = this.GetBrush("Brush", brushProperties);
										break;
									case 9:
										canvas.Brush = null;
										break;
									case 10:
										PropertyCollection penProperties = new PropertyCollection();
										this.LoadPen("Pen", "", penProperties);
										canvas.Pen = this.GetPen("Pen", penProperties);
										break;
									case 11:
										canvas.Pen = null;
										break;
									case 12:
										// X and Y default to 0, so a text-position element with no
										// attributes moves the position to (0, 0).
										float textPositionX = this.GetAttribute("X", 0.0f);
										float textPositionY = this.GetAttribute("Y", 0.0f);
										canvas.TextPosition = new Point(textPositionX, textPositionY);
										break;
									case 13:
										canvas.CharSpacing = this.GetAttribute("Value", 0.0f);
										break;
									case 14:
										// An element without a Value attribute sets AlternateFill
										// to true.
										canvas.AlternateFill = this.GetAttribute("Value", true);
										break;
									case 15:
										// SaveClip, RestoreClip (16), SaveState (17) and
										// RestoreState (18) are called exactly as elements appear;
										// matching saves with restores is up to the XML.
										float saveClipX = this.GetAttribute("X", 0.0f);
										float saveClipY = this.GetAttribute("Y", 0.0f);
										float saveClipWidth = this.GetAttribute("Width", 0.0f);
										float saveClipHeight = this.GetAttribute("Height", 0.0f);
										canvas.SaveClip(saveClipX, saveClipY, saveClipWidth, saveClipHeight);
										break;
									case 16:
										canvas.RestoreClip();
										break;
									case 17:
										canvas.SaveState();
										break;
									case 18:
										canvas.RestoreState();
										break;
									case 19:
										// M11 and M22 default to 1 and the rest to 0, so an
										// element with no attributes gives the identity matrix.
										// Example: only OffsetX="5" yields Matrix(1, 0, 0, 1, 5,
										// 0), a shift of 5 along X.
										float transformM11 = this.GetAttribute("M11", 1.0f);
										float transformM12 = this.GetAttribute("M12", 0.0f);
										float transformM21 = this.GetAttribute("M21", 0.0f);
										float transformM22 = this.GetAttribute("M22", 1.0f);
										float transformOffsetX = this.GetAttribute("OffsetX", 0.0f);
										float transformOffsetY = this.GetAttribute("OffsetY", 0.0f);

										canvas.Transform(new Matrix(transformM11, transformM12, transformM21, transformM22, transformOffsetX, transformOffsetY));
										break;
									case 20:
										// A Reference attribute selects the reference overload.
										// Otherwise the link targets a page index and position,
										// all defaulting to 0, so with no attributes it points to
										// page 0 at (0, 0).
										string reference = this.GetAttribute("Reference", null);
										if (reference != null)
										{
											canvas.StartHyperlink(reference);
										}
										else
										{
											int pageIndex = this.GetAttribute("PageIndex", 0);
											float hyperlinkX = this.GetAttribute("X", 0.0f);
											float hyperlinkY = this.GetAttribute("Y", 0.0f);
											canvas.StartHyperlink(pageIndex, hyperlinkX, hyperlinkY);
										}
										break;
									case 21:
										// Pause, resume and end (codes 21 to 23) are forwarded in
										// document order with no checks here.
										canvas.PauseHyperlink();
										break;
									case 22:
										canvas.ResumeHyperlink();
										break;
									case 23:
										canvas.EndHyperlink();
										break;
									case 24:
										float hyperlinkAreaX = this.GetAttribute("X", 0.0f);
										float hyperlinkAreaY = this.GetAttribute("Y", 0.0f);
										float hyperlinkAreaWidth = this.GetAttribute("Width", 0.0f);
										float hyperlinkAreaHeight = this.GetAttribute("Height", 0.0f);

										canvas.HyperlinkArea(hyperlinkAreaX, hyperlinkAreaY, hyperlinkAreaWidth, hyperlinkAreaHeight);
										break;
									case 25:
										string text = this.GetAttribute("Text", null);
										// The position is used only when both X and Y are present;
										// with one or neither, the overload without coordinates is
										// called. Text is passed even when the attribute is
										// missing and null.
										if (this.ContainsAttribute("X") && this.ContainsAttribute("Y"))
										{
											float textX = this.GetAttribute("X", 0.0f);
											float textY = this.GetAttribute("Y", 0.0f);
											canvas.DrawString(textX, textY, text);
										}
										else
										{
											canvas.DrawString(text);
										}
										break;
									case 26:
										canvas.DrawSpacing(this.GetAttribute("Value", 0.0f));
										break;
									case 27:
										float x1 = this.GetAttribute("X", 0.0f);
										float y1 = this.GetAttribute("Y", 0.0f);
										float w1 = this.GetAttribute("Width", 0.0f);
										float h1 = this.GetAttribute("Height", 0.0f);
										// Mode must name a PaintMode member, with Stroke used when
										// it is absent. Enum.Parse throws ArgumentException for a
										// name that matches no member, and the match is
										// case-sensitive.
										PaintMode fm1 = (PaintMode)(Enum.Parse(typeof(PaintMode), this.GetAttribute("Mode", "Stroke")));
										canvas.DrawRectangle(x1, y1, w1, h1, fm1);
										break;
									case 28:
										float x2 = this.GetAttribute("X", 0.0f);
										float y2 = this.GetAttribute("Y", 0.0f);
										float w2 = this.GetAttribute("Width", 0.0f);
										float h2 = this.GetAttribute("Height", 0.0f);
										// The corner sizes EW and EH are separate attributes from
										// Width and Height, each defaulting to 0.
										float ew2 = this.GetAttribute("EW", 0.0f);
										float eh2 = this.GetAttribute("EH", 0.0f);
										PaintMode fm2 = (PaintMode)(Enum.Parse(typeof(PaintMode), this.GetAttribute("Mode", "Stroke")));
										canvas.DrawRoundRect(x2, y2, w2, h2, ew2, eh2, fm2);
										break;
									case 29:
										float x1_30 = this.GetAttribute("X1", 0.0f);
										float y1_30 = this.GetAttribute("Y1", 0.0f);
										float x2_30 = this.GetAttribute("X2", 0.0f);
										float y2_30 = this.GetAttribute("Y2", 0.0f);
										canvas.DrawLine(x1_30, y1_30, x2_30, y2_30);
										break;
									case 30:
										// Points is a single attribute parsed into a collection;
										// codes 31, 36, 37 and 39 read their points the same way.
										PointCollection points30 = PointCollection.Parse(this.GetAttribute("Points", null));
										canvas.DrawLines(points30.ToArray());
										break;
									case 31:
										PointCollection points31 = PointCollection.Parse(this.GetAttribute("Points", null));
										PaintMode fm31 = (PaintMode)(Enum.Parse(typeof(PaintMode), this.GetAttribute("Mode", "Stroke")));
										canvas.DrawPolygon(points31.ToArray(), fm31);
										break;
									case 32:
										float x1_32 = this.GetAttribute("X", 0.0f);
										float y1_32 = this.GetAttribute("Y", 0.0f);
										float ew3_32 = this.GetAttribute("Width", 0.0f);
										float eh3_32 = this.GetAttribute("Height", 0.0f);
										PaintMode fm32 = (PaintMode)(Enum.Parse(typeof(PaintMode), this.GetAttribute("Mode", "Stroke")));
										canvas.DrawEllipse(x1_32, y1_32, ew3_32, eh3_32, fm32);
										break;
									case 33:
										float x1_33 = this.GetAttribute("X", 0.0f);
										float y1_33 = this.GetAttribute("Y", 0.0f);
										float ew3_33 = this.GetAttribute("Width", 0.0f);
										float eh3_33 = this.GetAttribute("Height", 0.0f);
										float sw3_33 = this.GetAttribute("StartAngle", 0.0f);
										float ew4_33 = this.GetAttribute("EndAngle", 0.0f);
										PaintMode fm33 = (PaintMode)(Enum.Parse(typeof(PaintMode), this.GetAttribute("Mode", "Stroke")));
										canvas.DrawArc(x1_33, y1_33, ew3_33, eh3_33, sw3_33, ew4_33, fm33);
										break;
									case 34:
										float x1_34 = this.GetAttribute("X", 0.0f);
										float y1_34 = this.GetAttribute("Y", 0.0f);
										float ew3_34 = this.GetAttribute("Width", 0.0f);
										float eh3_34 = this.GetAttribute("Height", 0.0f);
										float sw3_34 = this.GetAttribute("StartAngle", 0.0f);
										float ew4_34 = this.GetAttribute("EndAngle", 0.0f);
										PaintMode fm34 = (PaintMode)(Enum.Parse(typeof(PaintMode), this.GetAttribute("Mode", "Stroke")));
										canvas.DrawPie(x1_34, y1_34, ew3_34, eh3_34, sw3_34, ew4_34, fm34);
										break;
									case 35:
										float x1_35 = this.GetAttribute("X", 0.0f);
										float y1_35 = this.GetAttribute("Y", 0.0f);
										float ew3_35 = this.GetAttribute("Width", 0.0f);
										float eh3_35 = this.GetAttribute("Height", 0.0f);
										float sw3_35 = this.GetAttribute("StartAngle", 0.0f);
										float ew4_35 = this.GetAttribute("EndAngle", 0.0f);
										PaintMode fm35 = (PaintMode)(Enum.Parse(typeof(PaintMode), this.GetAttribute("Mode", "Stroke")));
										canvas.DrawChord(x1_35, y1_35, ew3_35, eh3_35, sw3_35, ew4_35, fm35);
										break;
									case 36:
										PointCollection points36 = PointCollection.Parse(this.GetAttribute("Points", null));
										// Tension defaults to 0 when the attribute is absent; code
										// 37 does the same.
										float tension36 = this.GetAttribute("Tension", 0.0f);
										canvas.DrawCurve(points36.ToArray(), tension36);
										break;
									case 37:
										PointCollection points37 = PointCollection.Parse(this.GetAttribute("Points", null));
										float tension37 = this.GetAttribute("Tension", 0.0f);
										PaintMode fm37 = (PaintMode)(Enum.Parse(typeof(PaintMode), this.GetAttribute("Mode", "Stroke")));
										canvas.DrawClosedCurve(points37.ToArray(), tension37, fm37);
										break;
									case 38:
										// Four points, each coordinate defaulting to 0, passed to
										// DrawBezier in order.
										float x1_38 = this.GetAttribute("X1", 0.0f);
										float y1_38 = this.GetAttribute("Y1", 0.0f);
										float x2_38 = this.GetAttribute("X2", 0.0f);
										float y2_38 = this.GetAttribute("Y2", 0.0f);
										float x3_38 = this.GetAttribute("X3", 0.0f);
										float y3_38 = this.GetAttribute("Y3", 0.0f);
										float x4_38 = this.GetAttribute("X4", 0.0f);
										float y4_38 = this.GetAttribute("Y4", 0.0f);
										canvas.DrawBezier(x1_38, y1_38, x2_38, y2_38, x3_38, y3_38, x4_38, y4_38);
										break;
									case 39:
										PointCollection points39 = PointCollection.Parse(this.GetAttribute("Points", null));
										PaintMode fm39 = (PaintMode)(Enum.Parse(typeof(PaintMode), this.GetAttribute("Mode", "Stroke")));
										canvas.DrawBeziers(points39.ToArray(), fm39);
										break;
									case 40:
										// StartShape opens a shape that codes 41 to 44 feed with
										// MoveTo, LineTo, CurveTo and ClosePath and that code 45
										// ends; all of these go to the canvas in document order.
										PaintMode fm40 = (PaintMode)(Enum.Parse(typeof(PaintMode), this.GetAttribute("Mode", "Stroke")));
										canvas.StartShape(fm40);
										break;
									case 41:
										float x1_41 = this.GetAttribute("X", 0.0f);
										float y1_41 = this.GetAttribute("Y", 0.0f);
										canvas.MoveTo(x1_41, y1_41);
										break;
									case 42:
										float x1_42 = this.GetAttribute("X", 0.0f);
										float y1_42 = this.GetAttribute("Y", 0.0f);
										canvas.LineTo(x1_42, y1_42);
										break;
									case 43:
										float x1_43 = this.GetAttribute("X1", 0.0f);
										float y1_43 = this.GetAttribute("Y1", 0.0f);
										float x2_43 = this.GetAttribute("X2", 0.0f);
										float y2_43 = this.GetAttribute("Y2", 0.0f);
										float x3_43 = this.GetAttribute("X3", 0.0f);
										float y3_43 = this.GetAttribute("Y3", 0.0f);
										canvas.CurveTo(x1_43, y1_43, x2_43, y2_43, x3_43, y3_43);
										break;
									case 44:
										canvas.ClosePath();
										break;
									case 45:
										canvas.EndShape();
										break;
									case 46:
										string path = this.GetAttribute("Source", null);
										// The Converter and Compressor attributes are split and
										// turned into objects, then passed with Source to
										// GetImage.
										Obmevel.Graphics.Image.Converters.Converter converter = this.LoadImageConverter(Converter.Split(this.GetAttribute("Converter", null)));
										Obmevel.Graphics.Image.Compressors.Compressor compressor = this.LoadImageCompressor(Converter.Split(this.GetAttribute("Compressor", null)));

										Image img = this.GetImage(path, converter, compressor);

										float x1_46 = this.GetAttribute("X", 0.0f);
										float y1_46 = this.GetAttribute("Y", 0.0f);
										// Width and Height default to the image's pixel size
										// converted by PixelsToPoints, so an image without them is
										// drawn at natural size. TransparentColor defaults to null
										// and Alpha to 1.
										float ew3_46 = this.GetAttribute("Width", Converter.PixelsToPoints(img.Width));
										float eh3_46 = this.GetAttribute("Height", Converter.PixelsToPoints(img.Height));
										Color transparentColor46 = this.GetAttribute("TransparentColor", (Color)null);
										float alpha46 = this.GetAttribute("Alpha", 1.0f);
										canvas.DrawImage(img, x1_46, y1_46, ew3_46, eh3_46, transparentColor46, alpha46);
										break;
								}
								break;
							case XmlNodeType.EndElement:
								if (symbol == 1) proceed = false;
								break;
						}
					}
				}
			}

			// Built after the loop; each is assigned only when non-null, so the canvas keeps its
			// current values for anything the XML does not give.
			Borders borders = this.GetBorders("Borders", properties);
			Spacings spacings = this.GetSpacings("Spacings", properties);
			Paddings paddings = this.GetPaddings("Paddings", properties);
			Background background = this.GetBackground("Background", properties);

			if (borders != null)
				canvas.Borders = borders;

			if (spacings != null)
				canvas.Spacings = spacings;

			if (paddings != null)
				canvas.Paddings = paddings;

			if (background != null)
				canvas.Background = background;
		}

		/// <summary>
		/// Загружает ротатор из <see cref="XmlTextReader">XML-потока</see>.
		/// </summary>
		/// <param name="rotator">Ротатор.</param>
		private void LoadRotator(IRotator rotator)
		{
			// Collects alignment, borders, spacings, paddings and background for the rotator from
			// attributes and nested elements.
			PropertyCollection properties = new PropertyCollection();

			rotator.Width = LoadWidth(rotator.Width);
			rotator.Height = LoadHeight(rotator.Height);

			// The rotator's current Backward value is the default when the attribute is absent.
			rotator.Backward = this.GetAttribute("Backward", rotator.Backward);

			// Alignment is gathered like the layout values below: the split attribute first, then
			// the overload with the "Alignment" prefix.
			this.LoadAlignment("Alignment", properties, Converter.Split(this.GetAttribute("Alignment", null)));
			this.LoadAlignment("Alignment", "Alignment", properties);

			this.LoadBorders("Borders", properties, Converter.Split(this.GetAttribute("Borders", null)));
			this.LoadBorders("Borders", "Borders", properties);

			this.LoadSpacings("Spacings", properties, Converter.Split(this.GetAttribute("Spacings", null)));
			this.LoadSpacings("Spacings", "Spacings", properties);

			this.LoadPaddings("Paddings", properties, Converter.Split(this.GetAttribute("Paddings", null)));
			this.LoadPaddings("Paddings", "Paddings", properties);

			this.LoadBackground("Background", properties, Converter.Split(this.GetAttribute("Background", null)));
			this.LoadBackground("Background", "Background", properties);

			if (!_reader.IsEmptyElement)
			{
				bool proceed = true;
				while (proceed)
				{
					// An early return here leaves every collected layout value unassigned.
					if (!this.Next()) return;

					if (_rotatorSymbols.ContainsKey(_reader.Name))
					{
						short symbol = _rotatorSymbols[_reader.Name];

						switch (_reader.NodeType)
						{
							case XmlNodeType.Element:
								// Codes 7 to 26 each create a child through a rotator Add method
								// and then fill it with the matching Load method. That method
								// reads the child's own nested content before this loop resumes.
								switch (symbol)
								{
									case 2:
										this.LoadAlignment("Alignment", "", properties);
										break;
									case 3:
										this.LoadBorders("Borders", "", properties);
										break;
									case 4:
										this.LoadSpacings("Spacings", "", properties);
										break;
									case 5:
										this.LoadPaddings("Paddings", "", properties);
										break;
									case 6:
										this.LoadBackground("Background", "", properties);
										break;
									case 7:
										// The Content attribute is passed when the child is
										// created, before LoadQuickText reads the rest of the
										// element.
										this.LoadQuickText(rotator.AddQuickText(this.GetAttribute("Content", null)));
										break;
									case 8:
										// Resolved the same way as canvas code 46: Source,
										// Converter and Compressor produce the image given to
										// AddQuickImage. Code 12 repeats this for AddImage.
										string path1 = this.GetAttribute("Source", null);
										Obmevel.Graphics.Image.Converters.Converter converter1 = this.LoadImageConverter(Converter.Split(this.GetAttribute("Converter", null)));
										Obmevel.Graphics.Image.Compressors.Compressor compressor1 = this.LoadImageCompressor(Converter.Split(this.GetAttribute("Compressor", null)));

										Image img1 = this.GetImage(path1, converter1, compressor1);

										this.LoadQuickImage(rotator.AddQuickImage(img1));
										break;
									case 9:
										this.LoadQuickList(rotator.AddQuickList());
										break;
									case 10:
										this.LoadQuickTable(rotator.AddQuickTable());
										break;
									case 11:
										this.LoadText(rotator.AddText());
										break;
									case 12:
										string path2 = this.GetAttribute("Source", null);
										Obmevel.Graphics.Image.Converters.Converter converter2 = this.LoadImageConverter(Converter.Split(this.GetAttribute("Converter", null)));
										Obmevel.Graphics.Image.Compressors.Compressor compressor2 = this.LoadImageCompressor(Converter.Split(this.GetAttribute("Compressor", null)));

										Image img2 = this.GetImage(path2, converter2, compressor2);

										this.LoadImage(rotator.AddImage(img2));
										break;
									case 13:
										// The Source attribute is resolved to a metafile by
										// GetMetafile before the child is created.
										this.LoadMetafile(rotator.AddMetafile(this.GetMetafile(this.GetAttribute("Source", null))));
										break;
									case 14:
										this.LoadRule(rotator.AddRule());
										break;
									case 15:
										this.LoadGap(rotator.AddGap());
										break;
									case 16:
										this.LoadBand(rotator.AddBand());
										break;
									case 17:
										this.LoadTable(rotator.AddTable());
										break;
									case 18:
										this.LoadGrid(rotator.AddGrid());
										break;
									case 19:
										this.LoadFlow(rotator.AddFlow());
										break;
									case 20:
										this.LoadList(rotator.AddList());
										break;
									case 21:
										this.LoadTree(rotator.AddTree());
										break;
									case 22:
										this.LoadSite(rotator.AddSite());
										break;
									case 23:
										// A nested canvas is read by the same LoadCanvas,
										// including its command replay.
										this.LoadCanvas(rotator.AddCanvas());
										break;
									case 24:
										// The Name attribute is given to AddContainer when the
										// child is created.
										this.LoadContainer(rotator.AddContainer(this.GetAttribute("Name", null)));
										break;
									case 25:
										// The Container attribute is looked up in _containers when
										// this element is read, so the container it names has to
										// be in that table by then. Fit defaults to false.
										this.LoadCondition(rotator.AddCondition(_containers[this.GetAttribute("Container", null)],
											this.GetAttribute("Fit", false)));
										break;
									case 26:
										this.LoadStretcher(rotator.AddStretcher());
										break;
								}
								break;
							case XmlNodeType.EndElement:
								if (symbol == 1) proceed = false;
								break;
						}
					}
				}
			}

			// Built after the loop and assigned only when non-null, so the rotator keeps its
			// current values for anything the XML does not give.
			ContentAlignment alignment = this.GetContentAlignment("Alignment", properties);
			Borders borders = this.GetBorders("Borders", properties);
			Spacings spacings = this.GetSpacings("Spacings", properties);
			Paddings paddings = this.GetPaddings("Paddings", properties);
			Background background = this.GetBackground("Background", properties);

			if (alignment != null)
				rotator.Alignment = alignment;

			if (borders != null)
				rotator.Borders = borders;

			if (spacings != null)
				rotator.Spacings = spacings;

			if (paddings != null)
				rotator.Paddings = paddings;

			if (background != null)
				rotator.Background = background;
		}
	}
}
