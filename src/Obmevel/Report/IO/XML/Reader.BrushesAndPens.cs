/*
 * Turns report XML markup into brushes, pens and text patterns. Brush and pen settings can arrive
 * as a space-split shorthand attribute, as dotted attributes such as Background.Type, and for
 * brushes also as child elements. The Load overloads write all of these as category-prefixed keys
 * into one PropertyCollection, and each later form reads earlier values as its defaults. GetBrush
 * and GetPen then build objects from those keys: a stored Id resolves to a linked brush or pen,
 * solid-colour brushes and pens are cached by value, and other brushes are built new.
 * LoadTextPattern runs the same shorthand, attribute, child-element and build sequence for seven
 * property groups and registers the resulting Pattern under its Id.
 */
using System;
using System.Data;
using System.Globalization;
using System.Xml;
using Obmevel.Graphics;
using static Obmevel.Graphics.Image.Compressors;
using Obmevel.Utils;
using Obmevel.Report.Text;

namespace Obmevel.Report.IO.XML
{
	using Image = Obmevel.Graphics.Image;
	internal partial class Reader
	{
		/// <summary>
		/// Reads the shorthand brush form, already split into values, and chooses the brush kind
		/// from the number of values. One value is a linked-brush reference or a colour, two values
		/// are a linear gradient, and three values are a hatch or an angled gradient. Any other
		/// count, including zero, stores nothing.
		/// </summary>
		private void LoadBrush(string category, PropertyCollection properties, string[] values)
		{
			if (values == null) return;
			// Every key is stored as category plus a dot plus a field name, for example
			// Background.Color, which is the layout GetBrush reads back.
			category += ".";
			switch (values.Length)
			{
				case 1:
					string ss = values[0];
					// A leading '#' can begin either a linked-brush Id or a colour literal. It
					// counts as a link only when the text after the '#' is a key in
					// _linkedBrushes; otherwise it drops through to Color.Parse.
					if (ss[0] == '#')
					{
						string s = ss.Substring(1);
						if (_linkedBrushes.ContainsKey(s))
						{
							properties.SetValue(category + "Id", s);
							break;
						}
					}
					// A single value that is not a linked Id always becomes a solid colour.
					properties.SetValue(category + "Type", "SolidColor");
					properties.SetValue(category + "Color", Color.Parse(ss));
					break;
				case 2:
					properties.SetValue(category + "Type", "LinearGradient");
					properties.SetValue(category + "StartColor", Color.Parse(values[0]));
					properties.SetValue(category + "EndColor", Color.Parse(values[1]));
					break;
				case 3:
					// Three values are ambiguous. "Cross Black White" gives a hatch when the first
					// value names a HatchStyle member. "Red Blue 45" does not, so it is read as a
					// linear gradient from Red to Blue at a 45 angle.
					if (Enum.IsDefined(typeof(HatchStyle), values[0]))
					{
						properties.SetValue(category + "Type", "Hatch");
						properties.SetValue(category + "Style", values[0]);
						properties.SetValue(category + "ForeColor", Color.Parse(values[1]));
						properties.SetValue(category + "BackColor", Color.Parse(values[2]));
					}
					else
					{
						properties.SetValue(category + "Type", "LinearGradient");
						properties.SetValue(category + "StartColor", Color.Parse(values[0]));
						properties.SetValue(category + "EndColor", Color.Parse(values[1]));
						// The angle is parsed with the converter's fixed number format rather than
						// the current culture, so the markup reads the same on every machine.
						properties.SetValue(category + "Angle", Convert.ToSingle(values[2], Converter.NumberFormatInfo));
					}
					break;
			}
		}
		/// <summary>
		/// Reads the attribute form of a brush, and when path is empty it also reads the child
		/// elements of the current brush element. A non-empty path such as "Background" means the
		/// attributes are prefixed, as in Background.Type, and no children are read.
		/// </summary>
		private void LoadBrush(string category, string path, PropertyCollection properties)
		{
			category += ".";
			// The dot is added only for a real prefix, so an empty path looks up bare names such
			// as Type and Color.
			if (path != "") path += ".";
			// A linked Id set earlier by the shorthand takes precedence, so all attribute parsing
			// is skipped once it exists.
			if (!properties.ContainsKey(category + "Id"))
			{
				string reference = GetAttribute(path + "Reference", null);
				if (reference != null)
				{
					// The first character of the Reference value is dropped before lookup,
					// matching the '#' prefix used in the shorthand. A reference that names no
					// linked brush stores nothing.
					string sId = reference.Substring(1);
					if (_linkedBrushes.ContainsKey(sId))
					{
						properties.SetValue(category + "Id", sId);
					}
				}
				else
				{
					// The type defaults to whatever the shorthand stored, and to SolidColor when
					// nothing was stored. Every field below also defaults to its existing property
					// value, so an attribute overrides only the part of the shorthand it names.
					string sType = GetAttribute(path + "Type", properties.GetValue(category + "Type", "SolidColor"));
					// A bare SolidColor with no Color attribute changes nothing and returns.
					// Because it returns, child elements such as a Blend are not read either.
					if (sType == "SolidColor" && !ContainsAttribute(path + "Color")) return;
					properties.SetValue(category + "Type", sType);
					// Enum.Parse throws for a type name that BrushType does not define.
					switch ((BrushType)Enum.Parse(typeof(BrushType), sType))
					{
						case BrushType.SolidColor:
							properties.SetValue(category + "Color", GetAttribute(path + "Color", properties.GetValue(category + "Color", Colors.Black)));
							break;
						case BrushType.Hatch:
							properties.SetValue(category + "Style", GetAttribute(path + "Style", properties.GetValue(category + "Style", "Cross")));
							properties.SetValue(category + "ForeColor", GetAttribute(path + "ForeColor", properties.GetValue(category + "ForeColor", Colors.Black)));
							properties.SetValue(category + "BackColor", GetAttribute(path + "BackColor", properties.GetValue(category + "BackColor", Colors.Black)));
							break;
						case BrushType.LinearGradient:
							properties.SetValue(category + "StartColor", GetAttribute(path + "StartColor", properties.GetValue(category + "StartColor", Colors.Black)));
							properties.SetValue(category + "EndColor", GetAttribute(path + "EndColor", properties.GetValue(category + "EndColor", Colors.Black)));
							properties.SetValue(category + "Angle", GetAttribute(path + "Angle", properties.GetValue(category + "Angle", 0f)));
							break;
						case BrushType.LinearGradientDirect:
							// The Direct kinds read their geometry twice: first from a shorthand
							// value such as Background.Rectangle="...", then from dotted
							// sub-attributes under the same prefix, so the second read can
							// override parts of the first.
							LoadRectangle(category + "Rectangle", properties, Converter.Split(GetAttribute(path + "Rectangle", null)));
							LoadRectangle(category + "Rectangle", path + "Rectangle", properties);
							LoadMatrix(category + "Transform", properties, Converter.Split(GetAttribute(path + "Transform", null)));
							LoadMatrix(category + "Transform", path + "Transform", properties);
							break;
						case BrushType.RadialGradient:
							properties.SetValue(category + "StartColor", GetAttribute(path + "StartColor", properties.GetValue(category + "StartColor", Colors.Black)));
							properties.SetValue(category + "EndColor", GetAttribute(path + "EndColor", properties.GetValue(category + "EndColor", Colors.Black)));
							properties.SetValue(category + "Angle", GetAttribute(path + "Angle", properties.GetValue(category + "Angle", 0f)));
							// Center and Focus are seeded to 0.5, 0.5 before parsing, so an
							// unspecified point keeps that default. The radii also default to 0.5.
							SetPoint(category + "Center", properties, .5f, .5f);
							LoadPoint(category + "Center", properties, Converter.Split(GetAttribute(path + "Center", null)));
							LoadPoint(category + "Center", path + "Center", properties);
							properties.SetValue(category + "RadiusX", GetAttribute(path + "RadiusX", properties.GetValue(category + "RadiusX", .5f)));
							properties.SetValue(category + "RadiusY", GetAttribute(path + "RadiusY", properties.GetValue(category + "RadiusY", .5f)));
							SetPoint(category + "Focus", properties, .5f, .5f);
							LoadPoint(category + "Focus", properties, Converter.Split(GetAttribute(path + "Focus", null)));
							LoadPoint(category + "Focus", path + "Focus", properties);
							break;
						case BrushType.RadialGradientDirect:
							SetPoint(category + "Center", properties, .5f, .5f);
							LoadPoint(category + "Center", properties, Converter.Split(GetAttribute(path + "Center", null)));
							LoadPoint(category + "Center", path + "Center", properties);
							properties.SetValue(category + "RadiusX", GetAttribute(path + "RadiusX", properties.GetValue(category + "RadiusX", .5f)));
							properties.SetValue(category + "RadiusY", GetAttribute(path + "RadiusY", properties.GetValue(category + "RadiusY", .5f)));
							SetPoint(category + "Focus", properties, .5f, .5f);
							LoadPoint(category + "Focus", properties, Converter.Split(GetAttribute(path + "Focus", null)));
							LoadPoint(category + "Focus", path + "Focus", properties);
							LoadMatrix(category + "Transform", properties, Converter.Split(GetAttribute(path + "Transform", null)));
							LoadMatrix(category + "Transform", path + "Transform", properties);
							break;
						case BrushType.Texture:
							// The texture source, converter and compressor are kept as raw strings
							// here. They are resolved into an image only when GetBrush runs.
							properties.SetValue(category + "Source", GetAttribute(path + "Source", properties.GetValue(category + "Source", (string)null)));
							properties.SetValue(category + "Converter", GetAttribute(path + "Converter", properties.GetValue(category + "Converter", (string)null)));
							properties.SetValue(category + "Compressor", GetAttribute(path + "Compressor", properties.GetValue(category + "Compressor", (string)null)));
							properties.SetValue(category + "Angle", GetAttribute(path + "Angle", properties.GetValue(category + "Angle", 0f)));
							properties.SetValue(category + "ScaleX", GetAttribute(path + "ScaleX", properties.GetValue(category + "ScaleX", 1f)));
							properties.SetValue(category + "ScaleY", GetAttribute(path + "ScaleY", properties.GetValue(category + "ScaleY", 1f)));
							properties.SetValue(category + "OffsetX", GetAttribute(path + "OffsetX", properties.GetValue(category + "OffsetX", 0f)));
							properties.SetValue(category + "OffsetY", GetAttribute(path + "OffsetY", properties.GetValue(category + "OffsetY", 0f)));
							break;
						case BrushType.TextureDirect:
							properties.SetValue(category + "Source", GetAttribute(path + "Source", properties.GetValue(category + "Source", (string)null)));
							properties.SetValue(category + "Converter", GetAttribute(path + "Converter", properties.GetValue(category + "Converter", (string)null)));
							properties.SetValue(category + "Compressor", GetAttribute(path + "Compressor", properties.GetValue(category + "Compressor", (string)null)));
							LoadMatrix(category + "Transform", properties, Converter.Split(GetAttribute(path + "Transform", null)));
							LoadMatrix(category + "Transform", path + "Transform", properties);
							break;
					}
				}
			}
			// Child elements are read only when the brush is its own element (empty path) with
			// content. The loop consumes nodes until the end tag whose symbol is 1, so the reader
			// is left on the brush's closing tag.
			if (!_reader.IsEmptyElement && path == "")
			{
				while (Next())
				{
					// Names missing from _brushSymbols are skipped, so unknown child elements are
					// passed over rather than rejected.
					if (_brushSymbols.ContainsKey(_reader.Name))
					{
						short tag = _brushSymbols[_reader.Name];
						switch (_reader.NodeType)
						{
							case XmlNodeType.Element:
								switch (tag)
								{
									// A Blend child stores a ColorBlend object under the key.
									// GetBrush then uses it in place of StartColor and EndColor,
									// and the Direct gradient kinds require it.
									case 2: properties.SetValue(category + "Blend", LoadBlend()); break;
									case 3: LoadPoint(category + "Center", "", properties); break;
									case 4: LoadPoint(category + "Focus", "", properties); break;
									case 5: LoadRectangle(category + "Rectangle", "", properties); break;
									case 6: LoadMatrix(category + "Transform", "", properties); break;
								}
								break;
							case XmlNodeType.EndElement:
								if (tag == 1) return;
								break;
						}
					}
				}
			}
		}
		/// <summary>
		/// Builds a brush from the keys written by the LoadBrush overloads. A linked Id wins over
		/// everything else; otherwise the stored Type decides which fields are read. The result is
		/// null when neither key is present, or for a Direct gradient that has no Blend.
		/// </summary>
		private Brush GetBrush(string category, PropertyCollection properties)
		{
			category += ".";
			if (properties.ContainsKey(category + "Id"))
			{
				string sId = properties.GetValue(category + "Id", (string)null);
				// Id is stored only after a ContainsKey check on _linkedBrushes, so this lookup
				// finds the entry written at load time.
				return _linkedBrushes[sId];
			}
			if (properties.ContainsKey(category + "Type"))
			{
				string sType = properties.GetValue(category + "Type", "SolidColor");
				BrushType type = (BrushType)Enum.Parse(typeof(BrushType), sType);
				switch (type)
				{
					case BrushType.SolidColor:
						{
							Color color = properties.GetValue(category + "Color", Colors.Black);
							// Solid colours go through the per-colour cache, so equal colours
							// share one brush instance.
							return GetBrush(color);
						}
					case BrushType.Hatch:
						{
							HatchStyle style = (HatchStyle)Enum.Parse(typeof(HatchStyle), properties.GetValue(category + "Style", "Cross"));
							Color color = properties.GetValue(category + "ForeColor", Colors.Black);
							Color backColor = properties.GetValue(category + "BackColor", Colors.Black);
							return new HatchBrush(style, color, backColor);
						}
					case BrushType.LinearGradient:
						{
							float angle = properties.GetValue(category + "Angle", 0f);
							// A loaded Blend replaces the two-colour form; StartColor and EndColor
							// are read only when no Blend exists.
							ColorBlend blend = (ColorBlend)properties.GetValue(category + "Blend", (object)null);
							if (blend == null)
							{
								Color startColor = properties.GetValue(category + "StartColor", Colors.Black);
								Color endColor = properties.GetValue(category + "EndColor", Colors.Black);
								return new LinearGradientBrush(startColor, endColor, angle);
							}
							else
							{
								return new LinearGradientBrush(blend, angle);
							}
						}
					case BrushType.LinearGradientDirect:
						{
							ColorBlend blend = (ColorBlend)properties.GetValue(category + "Blend", (object)null);
							if (blend != null)
							{
								Rectangle rectangle = GetRectangle(category + "Rectangle", properties);
								Matrix transformation = GetMatrix(category + "Transform", properties);
								return new LinearGradientDirectBrush(blend, rectangle, transformation);
							}
						}
						// Without a Blend, a Direct linear gradient falls through this break to
						// the final return null.
						break;
					case BrushType.RadialGradient:
						{
							float angle = properties.GetValue(category + "Angle", 0f);
							RadialGradientBrush brush;
							ColorBlend blend = (ColorBlend)properties.GetValue(category + "Blend", (object)null);
							if (blend == null)
							{
								Color startColor = properties.GetValue(category + "StartColor", Colors.Black);
								Color endColor = properties.GetValue(category + "EndColor", Colors.Black);
								brush = new RadialGradientBrush(startColor, endColor, angle);
							}
							else
							{
								brush = new RadialGradientBrush(blend, angle);
							}
							// Center and Focus come from the point keys that LoadBrush seeded with
							// 0.5, 0.5 defaults.
							brush.Center = GetPoint(category + "Center", properties);
							brush.RadiusX = properties.GetValue(category + "RadiusX", .5f);
							brush.RadiusY = properties.GetValue(category + "RadiusY", .5f);
							brush.Focus = GetPoint(category + "Focus", properties);
							return brush;
						}
					case BrushType.RadialGradientDirect:
						{
							ColorBlend blend = (ColorBlend)properties.GetValue(category + "Blend", (object)null);
							if (blend != null)
							{
								Point center = GetPoint(category + "Center", properties);
								float radiusX = properties.GetValue(category + "RadiusX", .5f);
								float radiusY = properties.GetValue(category + "RadiusY", .5f);
								Point focus = GetPoint(category + "Focus", properties);
								Matrix transformation = GetMatrix(category + "Transform", properties);
								return new RadialGradientDirectBrush(blend, center, radiusX, radiusY, focus, transformation);
							}
						}
						break;
					case BrushType.Texture:
						{
							string source = properties.GetValue(category + "Source", (string)null);
							// The converter and compressor strings are split into parts and turned
							// into objects before the image is fetched with them.
							Obmevel.Graphics.Image.Converters.Converter converter = LoadImageConverter(Converter.Split(properties.GetValue(category + "Converter", (string)null)));
							Compressor compressor = LoadImageCompressor(Converter.Split(properties.GetValue(category + "Compressor", (string)null)));
							Image image = GetImage(source, converter, compressor);
							float angle = properties.GetValue(category + "Angle", 0f);
							float scaleX = properties.GetValue(category + "ScaleX", 1f);
							float scaleY = properties.GetValue(category + "ScaleY", 1f);
							float offsetX = properties.GetValue(category + "OffsetX", 0f);
							float offsetY = properties.GetValue(category + "OffsetY", 0f);
							return new TextureBrush(image, angle, scaleX, scaleY, offsetX, offsetY);
						}
					case BrushType.TextureDirect:
						{
							string source = properties.GetValue(category + "Source", (string)null);
							Obmevel.Graphics.Image.Converters.Converter converter = LoadImageConverter(Converter.Split(properties.GetValue(category + "Converter", (string)null)));
							Compressor compressor = LoadImageCompressor(Converter.Split(properties.GetValue(category + "Compressor", (string)null)));
							Image image = GetImage(source, converter, compressor);
							Matrix transformation = GetMatrix(category + "Transform", properties);
							return new TextureDirectBrush(image, transformation);
						}
				}
			}
			// Reached when no Id or Type was stored, or when a Direct gradient broke out for lack
			// of a Blend.
			return null;
		}

		/// <summary>
		/// Reads a Blend element into a ColorBlend by collecting each entry child (symbol 2) until
		/// the closing Blend tag (symbol 1). An empty element gives null, which callers treat as no
		/// blend.
		/// </summary>
		private ColorBlend LoadBlend()
		{
			if (_reader.IsEmptyElement) return null;
			ColorBlend blend = new ColorBlend();
			while (Next())
			{
				if (_blendSymbols.ContainsKey(_reader.Name))
				{
					short tag = _blendSymbols[_reader.Name];
					switch (_reader.NodeType)
					{
						case XmlNodeType.Element:
							if (tag == 2) LoadBlendEntry(blend);
							break;
						case XmlNodeType.EndElement:
							if (tag == 1) return blend;
							break;
					}
				}
			}
			// When the input ends before the closing tag, the entries gathered so far are still
			// returned.
			return blend;
		}
		/// <summary>
		/// Reads one blend stop from the current element's Color and Offset attributes, defaulting
		/// to black at offset 0, and adds it in document order.
		/// </summary>
		private void LoadBlendEntry(ColorBlend blend)
		{
			Color color = GetAttribute("Color", Colors.Black);
			float position = GetAttribute("Offset", 0f);
			blend.Add(color, position);
		}
		/// <summary>
		/// Caches solid brushes by colour in _brushes, so each distinct colour is built only once.
		/// </summary>
		private Brush GetBrush(Color color)
		{
			if (_brushes.ContainsKey(color))
			{
				return _brushes[color];
			}
			else
			{
				SolidColorBrush brush = new SolidColorBrush(color);
				_brushes.Add(color, brush);
				return brush;
			}
		}

		/// <summary>
		/// Reads the positional pen shorthand: colour, width, dash style, cap, join and miter
		/// limit, in that order. Parsing stops after the last value given, so "Red 2 Dash" sets
		/// only Color, Width and Style.
		/// </summary>
		private void LoadPen(string category, PropertyCollection properties, string[] values)
		{
			if (values == null) return;
			int count = values.Length;
			if (count == 0) return;
			category += ".";
			string ss = values[0];
			// As with brushes, '#' marks a linked pen only when the rest names a key in
			// _linkedPens; otherwise the value is parsed as a colour.
			if (ss[0] == '#')
			{
				string s = ss.Substring(1);
				if (_linkedPens.ContainsKey(s))
				{
					properties.SetValue(category + "Id", s);
					return;
				}
			}
			properties.SetValue(category + "Color", Color.Parse(ss));
			if (count == 1) return;
			// Width passes through Converter.ToPoints, so a width in other units is stored in
			// points.
			properties.SetValue(category + "Width", Converter.ToPoints(values[1]));
			if (count == 2) return;
			properties.SetValue(category + "Style", values[2]);
			// The fourth value is taken as a cap only when it names a LineCap member. If it does
			// not, parsing stops and join and miter limit are ignored, even when more values
			// follow.
			if (count == 3 || !Enum.IsDefined(typeof(LineCap), values[3])) return;
			properties.SetValue(category + "Cap", values[3]);
			if (count == 4) return;
			properties.SetValue(category + "Join", values[4]);
			if (count == 5) return;
			properties.SetValue(category + "MiterLimit", Convert.ToSingle(values[5], Converter.NumberFormatInfo));
		}
		/// <summary>
		/// Reads the dotted attribute form of a pen. Only attributes that are actually present are
		/// stored, so shorthand values for the other fields survive. Pens have no child-element
		/// form.
		/// </summary>
		private void LoadPen(string category, string path, PropertyCollection properties)
		{
			category += ".";
			// A linked Id from the shorthand blocks all attribute parsing.
			if (!properties.ContainsKey(category + "Id"))
			{
				if (path != "") path += ".";
				string reference = GetAttribute(path + "Reference", null);
				if (reference != null)
				{
					string sId = reference.Substring(1);
					if (_linkedPens.ContainsKey(sId))
					{
						properties.SetValue(category + "Id", sId);
					}
					// A Reference attribute ends parsing whether or not it resolves, so an unknown
					// reference leaves the pen with no attribute-defined fields.
					return;
				}
				if (ContainsAttribute(path + "Color")) properties.SetValue(category + "Color", GetAttribute(path + "Color", Colors.Black));
				if (ContainsAttribute(path + "Width")) properties.SetValue(category + "Width", GetAttribute(path + "Width", 1f));
				if (ContainsAttribute(path + "Style")) properties.SetValue(category + "Style", GetAttribute(path + "Style", "Solid"));
				if (ContainsAttribute(path + "Cap")) properties.SetValue(category + "Cap", GetAttribute(path + "Cap", "Flat"));
				if (ContainsAttribute(path + "Join")) properties.SetValue(category + "Join", GetAttribute(path + "Join", "Miter"));
				if (ContainsAttribute(path + "MiterLimit")) properties.SetValue(category + "MiterLimit", GetAttribute(path + "MiterLimit", 10f));
			}
		}
		/// <summary>
		/// Builds a pen from stored keys. A linked Id wins; otherwise any one field is enough to
		/// build a pen, and absent fields take the defaults black, width 1, Solid, Flat, Miter and
		/// 10. With no keys at all the result is null.
		/// </summary>
		private Pen GetPen(string category, PropertyCollection properties)
		{
			category += ".";
			if (properties.ContainsKey(category + "Id"))
			{
				string sId = properties.GetValue(category + "Id", (string)null);
				return _linkedPens[sId];
			}
			if (properties.ContainsKey(category + "Color")
				|| properties.ContainsKey(category + "Width")
				|| properties.ContainsKey(category + "Style")
				|| properties.ContainsKey(category + "Cap")
				|| properties.ContainsKey(category + "Join")
				|| properties.ContainsKey(category + "MiterLimit")
				)
			{
				Color color = properties.GetValue(category + "Color", Colors.Black);
				float width = properties.GetValue(category + "Width", 1f);
				// Style, cap and join are stored as names and parsed here; a name the enum does
				// not define makes Enum.Parse throw.
				DashStyle style = (DashStyle)Enum.Parse(typeof(DashStyle), properties.GetValue(category + "Style", "Solid"));
				LineCap cap = (LineCap)Enum.Parse(typeof(LineCap), properties.GetValue(category + "Cap", "Flat"));
				LineJoin join = (LineJoin)Enum.Parse(typeof(LineJoin), properties.GetValue(category + "Join", "Miter"));
				float miterLimit = properties.GetValue(category + "MiterLimit", 10f);
				return GetPen(color, width, style, cap, join, miterLimit);
			}
			return null;
		}
		/// <summary>
		/// Caches pens in _pens keyed on all six attributes combined in a Pen.HashKey, so pens with
		/// identical settings share one instance.
		/// </summary>
		private Pen GetPen(Color color, float width, DashStyle style, LineCap cap, LineJoin join, float miterLimit)
		{
			Pen.HashKey key = new Pen.HashKey(color, width, style, cap, join, miterLimit);
			if (_pens.ContainsKey(key))
			{
				return _pens[key];
			}
			else
			{
				Pen pen = new Pen(color, width, style, cap, join, miterLimit);
				_pens.Add(key, pen);
				return pen;
			}
		}

		/// <summary>
		/// Walks the children of a patterns element and sends each known pattern element to its
		/// loader, by symbol 2 to 7, until the closing tag with symbol 1. An empty element reads
		/// nothing.
		/// </summary>
		private void LoadPatterns()
		{
			if (_reader.IsEmptyElement) return;
			while (Next())
			{
				if (_patternsSymbols.ContainsKey(_reader.Name))
				{
					short tag = _patternsSymbols[_reader.Name];
					switch (_reader.NodeType)
					{
						case XmlNodeType.Element:
							switch (tag)
							{
								case 2: LoadTextPattern(); break;
								case 3: LoadTablePattern(); break;
								case 4: LoadGridPattern(); break;
								case 5: LoadFlowPattern(); break;
								case 6: LoadListPattern(); break;
								case 7: LoadTreePattern(); break;
							}
							break;
						case XmlNodeType.EndElement:
							if (tag == 1) return;
							break;
					}
				}
			}
		}
		/// <summary>
		/// Builds one text pattern from the current element and registers it in _textPatterns under
		/// its Id attribute. Each of the seven property groups is filled shorthand first, then from
		/// dotted attributes, then from child elements, so later forms override earlier ones.
		/// </summary>
		private void LoadTextPattern()
		{
			string id = GetAttribute("Id", null);
			Pattern pattern = new Pattern();
			// Style, Heading and Interval are applied before any child nodes are consumed, while
			// the reader still sits on the pattern element and its attributes.
			pattern.Style = LoadStyle(pattern.Style);
			pattern.Heading = (TextHeading)Enum.Parse(typeof(TextHeading), GetAttribute("Heading", "Normal"));
			pattern.Interval = GetAttribute("Interval", 0f);
			PropertyCollection properties = new PropertyCollection();
			// The shorthand and attribute reads for every group must finish before the child loop
			// below, because Next moves the reader off this element's attributes.
			LoadAlignment("Alignment", properties, Converter.Split(GetAttribute("Alignment", null)));
			LoadAlignment("Alignment", "Alignment", properties);
			LoadTextIndents("Indents", properties, Converter.Split(GetAttribute("Indents", null)));
			LoadTextIndents("Indents", "Indents", properties);
			LoadTextTabs("Tabs", properties, Converter.Split(GetAttribute("Tabs", null)));
			LoadTextTabs("Tabs", "Tabs", properties);
			LoadBorders("Borders", properties, Converter.Split(GetAttribute("Borders", null)));
			LoadBorders("Borders", "Borders", properties);
			LoadSpacings("Spacings", properties, Converter.Split(GetAttribute("Spacings", null)));
			LoadSpacings("Spacings", "Spacings", properties);
			LoadPaddings("Paddings", properties, Converter.Split(GetAttribute("Paddings", null)));
			LoadPaddings("Paddings", "Paddings", properties);
			LoadBackground("Background", properties, Converter.Split(GetAttribute("Background", null)));
			LoadBackground("Background", "Background", properties);
			if (!_reader.IsEmptyElement)
			{
				bool reading = true;
				while (reading)
				{
					// When the input ends before the closing tag, the method returns without
					// adding the pattern.
					if (!Next()) return;
					if (_textPatternSymbols.ContainsKey(_reader.Name))
					{
						short tag = _textPatternSymbols[_reader.Name];
						switch (_reader.NodeType)
						{
							case XmlNodeType.Element:
								switch (tag)
								{
									// Child elements use an empty path, so their attributes are
									// read unprefixed and written under the same group key as the
									// attribute forms.
									case 2: LoadAlignment("Alignment", "", properties); break;
									case 3: LoadTextIndents("Indents", "", properties); break;
									case 4: LoadTextTabs("Tabs", "", properties); break;
									case 5: LoadBorders("Borders", "", properties); break;
									case 6: LoadSpacings("Spacings", "", properties); break;
									case 7: LoadPaddings("Paddings", "", properties); break;
									case 8: LoadBackground("Background", "", properties); break;
								}
								break;
							case XmlNodeType.EndElement:
								if (tag == 1) reading = false;
								break;
						}
					}
				}
			}
			// Each group is built only after all three input forms have been merged into
			// properties.
			TextAlignment alignment = GetTextAlignment("Alignment", properties);
			Text.Indents indents = GetTextIndents("Indents", properties);
			Tabs tabs = GetTextTabs("Tabs", properties);
			Borders borders = GetBorders("Borders", properties);
			Spacings spacings = GetSpacings("Spacings", properties);
			Paddings paddings = GetPaddings("Paddings", properties);
			Background background = GetBackground("Background", properties);
			// A null result means the group was not given in any form, so the Pattern keeps the
			// value it was created with.
			if (alignment != null) pattern.Alignment = alignment;
			if (indents != null) pattern.Indents = indents;
			if (tabs != null) pattern.Tabs = tabs;
			if (borders != null) pattern.Borders = borders;
			if (spacings != null) pattern.Spacings = spacings;
			if (paddings != null) pattern.Paddings = paddings;
			if (background != null) pattern.Background = background;
			// Registered under the Id attribute, which is null when the element has no Id.
			_textPatterns.Add(id, pattern);
		}
	}
}
