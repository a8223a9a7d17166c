/*
 * Serialises a report model to one XML document by visiting it: each Process override opens an
 * element and writes the object's attributes, the visit handles the children in between, and the
 * matching Exit closes it. Visiting is what finds the shared brushes, text styles and resources.
 * So Write first renders the sections, then the styles, then the brushes into strings, pointing
 * the shared _writer field at each buffer, and only afterwards writes the document in reading
 * order and pastes them in. One id map numbers each such object on first use, and later uses reuse
 * that id.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using Obmevel.Report.Attachments;
using Obmevel.Report.Shapes;

namespace Obmevel.Report.IO.XML
{
	// Writes a report in the vocabulary IO.XML.Reader reads: a Visitor over the whole model that
	// opens an element in Process and closes it in Exit. Attributes take the reader's compact forms
	// ("Spacings" = "left, right, top, bottom", pens as "color, width, style, cap, join, miter limit");
	// brushes other than solid colours and text styles go to the <Brushes> and <Styles> lists and are
	// referred to by id; images, metafiles and embedded fonts go to <Resources>, base64 (fonts,
	// metafiles and attachments deflated), as the reader loads them.
	internal class Writer : Visitor
	{
		private Report _report;
		private XmlWriter _writer;
		/// <summary>
		/// One map serves brushes, styles, images, fonts and metafiles, and its count drives the
		/// numbering, so numbers run across kinds. A first brush becomes brush1, a style met next
		/// style2, and an image after that image3.
		/// </summary>
		private Dictionary<object, string> _ids = new Dictionary<object, string>();
		/// <summary>
		/// Brushes and styles are filled in order of first use during the visits and buffers, and
		/// written by position into the Brushes and Styles lists.
		/// </summary>
		private List<Graphics.Brush> _brushes = new List<Graphics.Brush>();
		private List<Text.Style> _styles = new List<Text.Style>();
		/// <summary>
		/// _resources and _data are parallel lists. Entry i of the first holds the element name and
		/// id, entry i of the second the bytes, and Write pairs them by index.
		/// </summary>
		private List<string[]> _resources = new List<string[]>();
		private List<byte[]> _data = new List<byte[]>();

		/// <summary>
		/// Frame and Box are appended to many property lists, so changing one changes the
		/// attributes of every element that uses it; Frame is Box plus Alignment.
		/// </summary>
		private const string Frame = "Alignment Borders Spacings Paddings Background";
		private const string Box = "Borders Spacings Paddings Background";

		public Writer(Report report)
		{
			_report = report;
		}

		public void Write(XmlWriter writer)
		{
			// The sections go first because visiting them registers brushes, styles and resources,
			// and none of those lists may be written until it is complete.
			string sections = Buffer(delegate { _report.Process(this); });
			// Styles are rendered after the sections and before the brushes. Writing a style
			// formats its Brush and Highlight, which can register further brushes, and its font,
			// which can add an embedded resource.
			string styles = Buffer(delegate { Start("Styles"); foreach (Text.Style style in _styles) WriteStyle(style); End(); });
			// Brushes come last of the three because a texture brush adds an image resource. The
			// for loop rereads Count on every pass.
			string brushes = Buffer(delegate { Start("Brushes"); for (int i = 0; i < _brushes.Count; i++) WriteBrush(_brushes[i]); End(); });
			// Buffer left _writer pointing at a disposed string writer, so the caller's writer
			// must be installed before anything else is written.
			_writer = writer;
			_writer.WriteStartElement("Report");
			WriteInfo();
			WritePreferences();
			Start("Attachments");
			foreach (Attachment attachment in _report.Attachments)
			{
				// Each attachment writes Name, MimeType and Description as attributes and its
				// deflated content as base64 text.
				Start("Attachment", null, "Name MimeType Description", attachment);
				// Rewound so the whole content is deflated even if the stream was read before; the
				// stream's position changes as a side effect.
				attachment.Content.Position = 0;
				WriteData(new Compression.Flate.Deflater.Engine().Deflate(attachment.Content).ToArray());
				End();
			}
			End();
			Start("Resources");
			// Resources can be written here because every buffer that adds them has already run.
			for (int i = 0; i < _resources.Count; i++)
			{
				Start(_resources[i][0]);
				_writer.WriteAttributeString("Id", _resources[i][1]);
				WriteData(_data[i]);
				End();
			}
			End();
			// WriteRaw pastes the buffered text without checking it, and the caller's writer
			// settings, such as indentation, do not apply inside these fragments.
			_writer.WriteRaw(brushes);
			_writer.WriteRaw(styles);
			Start("Bookmarks");
			// Each bookmark level becomes a Level leaf carrying only its Opened flag.
			foreach (Bookmarks.Level level in ((Bookmarks.Bookmarks)_report.Bookmarks).Levels) Leaf("Level", level, "Opened");
			End();
			_writer.WriteRaw(sections);
			End();
			// Flushed, not closed: the writer stays open and remains the caller's to dispose.
			_writer.Flush();
		}

		// Runs the writing into a string, so that the lists it fills can be written before it.
		private string Buffer(Action write)
		{
			StringBuilder buffer = new StringBuilder();
			XmlWriterSettings settings = new XmlWriterSettings();
			// A fragment needs no root element or declaration, since its text is pasted into the
			// outer document.
			settings.ConformanceLevel = ConformanceLevel.Fragment;
			// Line breaks in text and attribute values are written as character references, so
			// they are kept when the pasted text is parsed again.
			settings.NewLineHandling = NewLineHandling.Entitize;
			// Every helper writes through _writer, so the field points at the buffer while write
			// runs; disposing it completes the buffered fragment.
			using (_writer = XmlWriter.Create(buffer, settings)) write();
			return buffer.ToString();
		}

		private void WriteData(byte[] data)
		{
			_writer.WriteBase64(data, 0, data.Length);
		}

		#region Elements and attributes

		private void Start(string name)
		{
			_writer.WriteStartElement(name);
		}

		// Opens an element with the named properties of an object as attributes, and the position an
		// element holds in a panel.
		private void Start(string name, Element element, string properties, object source)
		{
			_writer.WriteStartElement(name);
			// Left, Top and Angle are written only for an element its panel holds attached
			// properties for, each defaulting to 0 when absent, and before the named attributes.
			if (element != null && element.Panel != null && element.Panel.AttachedProperties.ContainsKey(element))
			{
				PropertyCollection position = element.Panel.AttachedProperties[element];
				foreach (string key in new string[] { "Left", "Top", "Angle" }) Attribute(key, position.GetValue(key, 0f));
			}
			// With no property list only the position is written, so a caller can add attributes
			// that need their own handling, such as an image's Source.
			if (properties == null) return;
			// Each name is read by reflection. A null value writes no attribute, and a name the
			// object lacks throws MissingMemberException from Get.
			foreach (string property in properties.Split(' ')) Attribute(property, Get(source, property));
		}

		private void Start(string name, Element element, string properties)
		{
			Start(name, element, properties, element);
		}

		private void End()
		{
			_writer.WriteFullEndElement();
		}

		/// <summary>
		/// An element with attributes and no children; no Element is passed, so no position is
		/// written.
		/// </summary>
		private void Leaf(string name, object source, string properties)
		{
			Start(name, null, properties, source);
			End();
		}

		/// <summary>
		/// Looks the property up on the runtime type and then on each base type, taking the most
		/// derived declaration, public or not. It then tries the interfaces, which finds explicitly
		/// implemented properties. A name found nowhere throws MissingMemberException, and a null
		/// source throws on GetType.
		/// </summary>
		private static object Get(object source, string property)
		{
			for (Type type = source.GetType(); type != null; type = type.BaseType)
			{
				PropertyInfo info = type.GetProperty(property, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (info != null) return info.GetValue(source, null);
			}
			foreach (Type type in source.GetType().GetInterfaces())
			{
				PropertyInfo info = type.GetProperty(property);
				if (info != null) return info.GetValue(source, null);
			}
			throw new MissingMemberException(source.GetType().FullName, property);
		}

		private void Attribute(string name, object value)
		{
			// Borders expands into one attribute per side that is set, such as Borders.Left
			// holding that side's pen. It also writes one attribute per corner that has a pen,
			// such as Borders.Corners.TopLeft holding colour, width, style and radius.
			if (value is Borders)
			{
				Borders borders = (Borders)value;
				foreach (string side in new string[] { "Left", "Right", "Top", "Bottom" })
				{
					Border border = (Border)Get(borders, side);
					if (border != null) Attribute(name + "." + side, border.Pen);
				}
				if (borders.Corners != null)
					foreach (string corner in new string[] { "TopLeft", "TopRight", "BottomLeft", "BottomRight" })
					{
						Corner c = (Corner)Get(borders.Corners, corner);
						if (c != null && c.Pen != null) Attribute(name + ".Corners." + corner, Join(c.Pen.Color, c.Pen.Width, c.Pen.Style, c.Radius));
					}
				return;
			}
			// Any other value is formatted first, and one that formats to null writes nothing, so
			// an absent attribute stands for null.
			string text = Format(value);
			if (text != null) _writer.WriteAttributeString(name, text);
		}

		private string Format(object value)
		{
			// The tests run in order and the first matching type wins, so a type must be tested
			// before any type it derives from. FixedWidth and RelativeWidth come before the Width
			// fallback, which writes Max for MaxWidth and Auto for other widths. A type with no
			// case throws NotSupportedException and aborts the whole write.
			if (value == null) return null;
			if (value is string) return (string)value;
			if (value is bool) return (bool)value ? "true" : "false";
			if (value is float) return Number((float)value);
			if (value is int) return ((int)value).ToString(CultureInfo.InvariantCulture);
			if (value is Enum) return value.ToString();
			if (value is DateTime) return ((DateTime)value).ToString("s", CultureInfo.InvariantCulture);
			if (value is Graphics.Color)
			{
				Graphics.Color color = (Graphics.Color)value;
				// Alpha is left out when the colour is opaque. R 255, G 0, B 0 gives #FF0000, and
				// the same colour with A 128 gives #80FF0000.
				return "#" + (color.A == 255 ? "" : color.A.ToString("X2")) + color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2");
			}
			if (value is Graphics.Pen)
			{
				Graphics.Pen pen = (Graphics.Pen)value;
				return Join(pen.Color, pen.Width, pen.Style, pen.Cap, pen.Join, pen.MiterLimit);
			}
			if (value is Graphics.Brush)
			{
				if (value is Graphics.SolidColorBrush) return Format(((Graphics.SolidColorBrush)value).Color);
				// A solid brush is written as its colour. Any other brush is registered for the
				// Brushes list on first use and referred to as # plus its id, such as #brush4.
				return "#" + Id(value, "brush", delegate { _brushes.Add((Graphics.Brush)value); });
			}
			if (value is Graphics.Font) return FontValue((Graphics.Font)value, FontVariant.Normal);
			// A style's id is written without the # that brush references carry.
			if (value is Text.Style) return Id(value, "style", delegate { _styles.Add((Text.Style)value); });
			if (value is Background) return Format(((Background)value).Brush);
			if (value is FixedWidth) return Number(((FixedWidth)value).Value);
			if (value is FixedHeight) return Number(((FixedHeight)value).Value);
			if (value is RelativeWidth) return Relative(((RelativeWidth)value).Value, ((RelativeWidth)value).Constraint);
			if (value is RelativeHeight) return Relative(((RelativeHeight)value).Value, ((RelativeHeight)value).Constraint);
			if (value is Width || value is Height) return value is MaxWidth || value is MaxHeight ? "Max" : "Auto";
			// The listed properties are written in order: Spacings with Left 1, Right 2, Top 0 and
			// Bottom 0 gives "1, 2, 0, 0".
			if (value is Spacings || value is Paddings || value is Indents) return Sides(value, "Left Right Top Bottom");
			if (value is VerticalSpacings) return Sides(value, "Top Bottom");
			if (value is HorizontalSpacings) return Sides(value, "Left Right");
			if (value is Text.Indents) return Sides(value, "First Left Right");
			if (value is ContentAlignment || value is TextAlignment || value is PageNumberAlignment) return Sides(value, "Horizontal Vertical");
			if (value is PageSize) return Sides(value, "Width Height");
			// Only the default tab stop is written here, as offset and leader; the individual
			// stops become Tab children in the Text visit.
			if (value is Text.Tabs) return Join(((Text.Tabs)value).Default.Offset, ((Text.Tabs)value).Default.Leader);
			if (value is Tree.Lines) return Format(((Tree.Lines)value).Pen);
			if (value is Graphics.Image.Converters.Converter)
			{
				Graphics.Image.Converters.BWConverter bw = value as Graphics.Image.Converters.BWConverter;
				// Only the BW converter carries parameters, written as BW, level and invert; other
				// converters are written by their Type.
				return bw == null ? ((Graphics.Image.Converters.Converter)value).Type.ToString() : Join("BW", bw.Level, bw.Invert);
			}
			if (value is Graphics.Image.Compressors.Compressor)
			{
				Graphics.Image.Compressors.JPEGCompressor jpeg = value as Graphics.Image.Compressors.JPEGCompressor;
				return jpeg == null ? ((Graphics.Image.Compressors.Compressor)value).Type.ToString() : Join("JPEG", jpeg.Quality);
			}
			if (value is Graphics.Point[]) return Utils.Converter.ToString((Graphics.Point[])value);
			throw new NotSupportedException("Report XML: no form for " + value.GetType().FullName);
		}

		/// <summary>
		/// Returns the object's existing id, or builds one from the prefix and the map's size plus
		/// one, stores it and passes it to add, so add runs once per object. The map uses the
		/// default comparer, so an object equal by its own Equals to one already seen shares that
		/// id.
		/// </summary>
		private string Id(object value, string prefix, Action<string> add)
		{
			string id;
			if (_ids.TryGetValue(value, out id)) return id;
			id = prefix + (_ids.Count + 1);
			_ids.Add(value, id);
			add(id);
			return id;
		}

		private static string Number(float value)
		{
			// Round-trip format with the invariant culture: 1.5f gives "1.5" on any machine, and
			// the text parses back to the same float.
			return value.ToString("R", CultureInfo.InvariantCulture);
		}

		private string Join(params object[] values)
		{
			// Formats each value and joins the results with ", ". A null value becomes an empty
			// item, so positions are kept. Join("Arial", 10f) gives "Arial, 10".
			return string.Join(", ", Array.ConvertAll(values, Format));
		}

		private string Sides(object value, string sides)
		{
			// Each listed side is read by name from the value, so the string also fixes the order
			// of the items.
			return Join(Array.ConvertAll(sides.Split(' '), side => Get(value, side)));
		}

		private string Relative(float value, Constraint constraint)
		{
			string text = Number(value) + "%";
			// The bounds are written only when a constraint narrows the default range of 0 to
			// float.MaxValue. 50 with no constraint gives "50%", and 50 with Min 10 and Max 200
			// gives "50% [10, 200]".
			if (constraint == null || (constraint.Min == 0 && constraint.Max == float.MaxValue)) return text;
			return text + " [" + Join(constraint.Min, constraint.Max) + "]";
		}

		// A font as the reader's compact value: name, size and the style words; a variant adds its word.
		private string FontValue(Graphics.Font font, FontVariant variant)
		{
			string text = Join(font.Name, font.Size);
			foreach (Graphics.FontStyle style in new Graphics.FontStyle[] { Graphics.FontStyle.Bold, Graphics.FontStyle.Italic, Graphics.FontStyle.Underline,
				Graphics.FontStyle.Strikeout, Graphics.FontStyle.DoubleUnderline, Graphics.FontStyle.DoubleStrikeout })
				if ((font.Style & style) == style) text += ", " + style;
			return variant == FontVariant.Normal ? text : text + ", " + variant;
		}

		// The source of a font's data: its file, or a resource when it is embedded.
		private void FontSource(string prefix, Graphics.Font font)
		{
			string source = font.Preferences.Location;
			// A file location is preferred. Only a font with no location and Embed set becomes a
			// deflated Font resource, referred to as # plus its id; with neither, Source is null
			// and left out.
			if (source == null && font.Preferences.Embed) source = "#" + Resource("Font", font, true, delegate { return font.ToStream(); });
			Attribute(prefix + "Source", source);
			// Embed and Subset are always written, since a bool never formats to null.
			Attribute(prefix + "Embed", font.Preferences.Embed);
			Attribute(prefix + "Subset", font.Preferences.Subset);
		}

		private string Resource(string kind, object value, bool deflate, Func<MemoryStream> data)
		{
			// The data delegate runs inside Id's callback, so the stream is produced only the
			// first time an object is met. The kind names the element in Resources and,
			// lowercased, prefixes the id, so Image gives image plus a number.
			return Id(value, kind.ToLowerInvariant(), delegate(string id)
			{
				MemoryStream stream = data();
				// Rewound before either branch below reads the stream.
				stream.Position = 0;
				_resources.Add(new string[] { kind, id });
				_data.Add(deflate ? new Compression.Flate.Deflater.Engine().Deflate(stream).ToArray() : stream.ToArray());
			});
		}

		// The Source, Converter and Compressor attributes of an image.
		private void ImageSource(Graphics.Image image)
		{
			// Source is always a resource reference, so an image used in several places is stored
			// once.
			Attribute("Source", "#" + Resource("Image", image, false, delegate { return image.ToStream(); }));
			Attribute("Converter", image.Preferences.Converter);
			Attribute("Compressor", image.Preferences.Compressor);
		}

		private void MetafileSource(Graphics.Metafile metafile)
		{
			// A metafile used in several places is stored once and referred to by the same id.
			Attribute("Source", "#" + Resource("Metafile", metafile, true, delegate { return metafile.ToStream(); }));
		}

		// A pen as the attributes of the element itself (the reader's LoadPen with an empty path).
		private void PenAttributes(Graphics.Pen pen)
		{
			// A null pen writes no attributes at all.
			if (pen == null) return;
			foreach (string property in "Color Width Style Cap Join MiterLimit".Split(' ')) Attribute(property, Get(pen, property));
		}

		#endregion

		#region Report level

		private void WriteInfo()
		{
			// The fixed document properties are attributes of Info. Custom properties follow as
			// Property children with Name and Value, in the order Properties enumerates them.
			Start("Info", null, "Title Subject Author Manager Company Creator Copyright Category Keywords Comments Created Modified", _report.Info);
			foreach (KeyValuePair<string, string> property in ((Info)_report.Info).Properties)
			{
				Start("Property");
				Attribute("Name", property.Key);
				Attribute("Value", property.Value);
				End();
			}
			End();
		}

		private void WritePreferences()
		{
			Preferences.IPreferences preferences = _report.Preferences;
			// The preference tree is always written in the same shape: PDF holding Info, Viewer
			// and Encryptor (with Password and Permissions), XPS holding Info, then Printing.
			Start("Preferences");
			Start("PDF");
			Leaf("Info", preferences.PDF.Info, "AuthorType ShowCreator");
			Leaf("Viewer", preferences.PDF.Viewer, "HideToolbar HideMenubar HideWindowUI FitWindow CenterWindow");
			Start("Encryptor", null, "Cipher", preferences.PDF.Encryptor);
			Leaf("Password", preferences.PDF.Encryptor.Password, "Owner User");
			Leaf("Permissions", preferences.PDF.Encryptor.Permissions, "Add Copy Modify Print");
			End();
			End();
			Start("XPS");
			Leaf("Info", preferences.XPS.Info, "CreatorType");
			End();
			Leaf("Printing", preferences.Printing, "PaperSize PaperOrientation FitToMargins");
			End();
		}

		private void WriteStyle(Text.Style style)
		{
			// Called only from the styles buffer, after Format has given the style its id, so the
			// lookup below finds it.
			Start("Style");
			Attribute("Id", _ids[style]);
			// The font is written with the style's variant. Brush and Highlight below may register
			// brushes for the brushes buffer that runs next.
			Attribute("Font", FontValue(style.Font, style.FontVariant));
			FontSource("Font.", style.Font);
			Attribute("Brush", style.Brush);
			Attribute("Highlight", style.Highlight);
			Attribute("CharSpacing", style.CharSpacing);
			Attribute("WordSpacing", style.WordSpacing);
			End();
		}

		private void WriteBrush(Graphics.Brush brush)
		{
			// The brush's Type decides the content: a hatch writes its style and two colours, a
			// texture its image as a resource, and every other type a Blend child with one Entry
			// per colour stop.
			Start("Brush");
			Attribute("Id", _ids[brush]);
			Attribute("Type", brush.Type);
			Graphics.ColorBlend blend = null;
			switch (brush.Type)
			{
				case Graphics.BrushType.Hatch:
					foreach (string property in "Style ForeColor BackColor".Split(' ')) Attribute(property, Get(brush, property));
					break;
				case Graphics.BrushType.Texture:
				case Graphics.BrushType.TextureDirect:
					ImageSource((Graphics.Image)Get(brush, "Image"));
					break;
				default:
					blend = (Graphics.ColorBlend)Get(brush, "Blend");
					break;
			}
			// Geometry is written only when the runtime type declares a public property of that
			// name, so one method serves every brush type.
			foreach (string property in "Angle ScaleX ScaleY OffsetX OffsetY RadiusX RadiusY".Split(' '))
				if (brush.GetType().GetProperty(property) != null) Attribute(property, Get(brush, property));
			foreach (string point in new string[] { "Center", "Focus" })
				if (brush.GetType().GetProperty(point) != null) Parts(point, Get(brush, point), "X Y");
			if (brush.GetType().GetProperty("Rectangle") != null) Parts("Rectangle", Get(brush, "Rectangle"), "X Y Width Height");
			if (brush.GetType().GetProperty("Transform") != null) Parts("Transform", Get(brush, "Transform"), "M11 M12 M21 M22 OffsetX OffsetY");
			if (blend != null)
			{
				Start("Blend");
				foreach (Graphics.ColorBlend.Entry entry in blend) Leaf("Entry", entry, "Color Offset");
				End();
			}
			End();
		}

		// Dotted attributes: "Center.X", "Center.Y".
		private void Parts(string name, object value, string parts)
		{
			// Each part is read from the value by name, giving attributes such as Transform.M11.
			foreach (string part in parts.Split(' ')) Attribute(name + "." + part, Get(value, part));
		}

		#endregion

		#region Sections and panels

		public override void Process(Report report)
		{
			// The Report element itself is written by Write; this visit only opens Sections, which
			// Exit closes after every section has been visited.
			Start("Sections");
		}

		public override void Exit(Report report)
		{
			End();
		}

		public override void Process(Section.Section section)
		{
			Start("Section", null, "Flip PageOrientation PageSize PageAlignment PageBorders PageSpacings PagePaddings PageBackground", section);
			// Page numbering and line numbering are leaves written straight after the Section
			// start, before the children the visit adds.
			if (section.PageNumbering != null)
				Leaf("PageNumbering", section.PageNumbering, "Style Template Format First Continue SkipFirst OffsetX OffsetY Alignment");
			if (section.LineNumbering != null) Leaf("LineNumbering", section.LineNumbering, "Style First Continue OffsetX OffsetY");
		}

		public override void Exit(Section.Section section) { End(); }

		public override void Process(Section.Header header) { Start("Header", header, "Height Repeat"); }
		public override void Exit(Section.Header header) { End(); }

		public override void Process(Section.Footer footer) { Start("Footer", footer, "Height Repeat"); }
		public override void Exit(Section.Footer footer) { End(); }

		public override void Process(Section.Stationery stationery) { Start("Stationery", stationery, "Repeat"); }
		public override void Exit(Section.Stationery stationery) { End(); }

		public override void Process(Section.Decoration decoration)
		{
			Start("Decoration", decoration, "Rear MasterRange");
			// The ranges are leaves written before the decoration's panel children.
			foreach (Section.Range range in decoration.Ranges) Leaf("Range", range, "Start End");
		}

		public override void Exit(Section.Decoration decoration) { End(); }

		public override void Process(Section.Page page) { Start("Page", page, "Blank Width Height " + Box); }
		public override void Exit(Section.Page page) { End(); }

		public override void Process(Segment.Segment segment) { Start("Segment", segment, "Stretch " + Frame); }
		public override void Exit(Segment.Segment segment) { End(); }

		public override void Process(Segment.Header header) { Start("Header", header, "Layout Repeat Height " + Frame); }
		public override void Exit(Segment.Header header) { End(); }

		public override void Process(Segment.Footer footer) { Start("Footer", footer, "Layout Repeat Height " + Frame); }
		public override void Exit(Segment.Footer footer) { End(); }

		#endregion

		#region Quick elements

		public override void Process(QuickText.QuickText text)
		{
			Start("QuickText", text, "Content Indent Interval KeepSolid Font Brush Alignment Spacings");
			// Font was written as name, size and style words; FontSource adds Font.Source,
			// Font.Embed and Font.Subset beside it.
			FontSource("Font.", text.Font);
		}

		public override void Exit(QuickText.QuickText text) { End(); }

		public override void Process(QuickImage image)
		{
			Start("QuickImage", image, null);
			ImageSource(image.Value);
			foreach (string property in "TransparentColor Alpha Stretch Spacings".Split(' ')) Attribute(property, Get(image, property));
		}

		public override void Exit(QuickImage image) { End(); }

		public override void Process(QuickList.QuickList list)
		{
			Start("QuickList", list, "Numbered Interval KeepSolid Font Brush Spacings");
			FontSource("Font.", list.Font);
		}

		public override void Exit(QuickList.QuickList list) { End(); }

		public override void Process(QuickList.Item item) { Start("Item", item, "Content KeepSolid KeepWithNext"); }
		public override void Exit(QuickList.Item item) { End(); }

		public override void Process(QuickTable.QuickTable table)
		{
			Start("QuickTable", table, "KeepSolid Stretch " + Box);
			// Column widths become Column children, written before the visit reaches the table's
			// header, rows and other parts.
			foreach (float width in table.Columns)
			{
				Start("Column");
				Attribute("Width", width);
				End();
			}
		}

		public override void Exit(QuickTable.QuickTable table) { End(); }

		public override void Process(QuickTable.Header header) { Start("Header", header, "Repeat Height"); }
		public override void Exit(QuickTable.Header header) { End(); }

		public override void Process(QuickTable.Footer footer) { Start("Footer", footer, "Repeat Height"); }
		public override void Exit(QuickTable.Footer footer) { End(); }

		public override void Process(QuickTable.Divider divider) { Start("Divider", divider, "Inner Height"); }
		public override void Exit(QuickTable.Divider divider) { End(); }

		public override void Process(QuickTable.Row row) { Start("Row", row, "KeepSolid KeepWithNext Height"); }
		public override void Exit(QuickTable.Row row) { End(); }

		public override void Process(QuickTable.TextCell cell)
		{
			Start("TextCell", cell, "Content ColSpan Indent Interval Font Brush " + Frame);
			FontSource("Font.", cell.Font);
		}

		public override void Exit(QuickTable.TextCell cell) { End(); }

		public override void Process(QuickTable.ImageCell cell)
		{
			Start("ImageCell", cell, null);
			ImageSource(cell.Image);
			foreach (string property in ("ColSpan TransparentColor Alpha " + Frame).Split(' ')) Attribute(property, Get(cell, property));
		}

		public override void Exit(QuickTable.ImageCell cell) { End(); }

		public override void Process(QuickTable.ContainerCell cell) { Start("ContainerCell", cell, "ColSpan " + Frame); }
		public override void Exit(QuickTable.ContainerCell cell) { End(); }

		#endregion

		#region Text

		public override void Process(Text.Text text)
		{
			// The body is rebuilt from the flat atom list. Consecutive characters with the same
			// style and hyperlink merge into one Block, each field becomes its own element, and a
			// Link wraps the atoms between two hyperlink changes. With no link, atoms a and b in
			// style S, then c in T, then a merge code in T give a Block "ab", a Block "c" and a
			// MergeCode, the last two with T's id.
			Start("Text", text, "Style Heading Caption Interval Width Height KeepSolid Alignment Indents Tabs " + Box);
			// A Tabs element is written only when there are explicit stops; the default stop is
			// already in the Tabs attribute.
			if (text.Tabs != null && text.Tabs.Content.Count > 0)
			{
				Start("Tabs");
				foreach (Text.Tab tab in text.Tabs.Content) Leaf("Tab", tab, "Offset Leader");
				End();
			}
			if (text.LineNumbering != null) Leaf("LineNumbering", text.LineNumbering, "Style First OffsetX OffsetY");
			if (text.FirstLetter != null) Leaf("FirstLetter", text.FirstLetter, "Style Indents");
			Start("Body");
			Text.Hyperlink link = null;
			StringBuilder run = new StringBuilder();
			Text.Style style = null;
			foreach (Text.Atoms.Atom atom in text.Atoms)
			{
				bool chars = atom.Type == Text.Atoms.AtomType.Char;
				// A pending run is closed before any link change below, so its Block ends inside
				// the Link it belongs to.
				if (run.Length > 0 && (!chars || atom.Style != style || atom.Hyperlink != link))
				{
					Run("Block", style, run.ToString());
					run.Length = 0;
				}
				// Target atoms never open or close a link, so a target between linked atoms stays
				// inside the Link.
				if (atom.Hyperlink != link && atom.Type != Text.Atoms.AtomType.Target)
				{
					if (link != null) End();
					link = atom.Hyperlink;
					if (link != null) Start("Link", null, "Reference", link);
				}
				// Updated for every atom, so the next comparison is against the atom just seen.
				style = atom.Style;
				switch (atom.Type)
				{
					case Text.Atoms.AtomType.Char: run.Append(((Text.Atoms.Char)atom).Value); break;
					case Text.Atoms.AtomType.MergeCode: Run("MergeCode", style, null, "Name", atom); break;
					case Text.Atoms.AtomType.DateTime: Run("DateTime", style, null, "Format", atom); break;
					case Text.Atoms.AtomType.PageNumber: Run("PageNumber", style, null, "Format", atom); break;
					case Text.Atoms.AtomType.Leader: Run("Leader", style, null, "Format", atom); break;
					// A target is written from its value's Name and Caption, with no Style
					// attribute.
					case Text.Atoms.AtomType.Target: Leaf("Target", ((Text.Atoms.Target)atom).Value, "Name Caption"); break;
					case Text.Atoms.AtomType.Image:
						// An inline image carries no Style attribute; its size is written as
						// separate Width and Height.
						Text.Atoms.Image image = (Text.Atoms.Image)atom;
						Start("Image");
						ImageSource(image.Value);
						Attribute("Width", image.Size.Width);
						Attribute("Height", image.Size.Height);
						Attribute("Indents", image.Indents);
						Attribute("Alignment", image.Alignment);
						End();
						break;
				}
			}
			// The last run is closed before the open link, and both before Body ends.
			if (run.Length > 0) Run("Block", style, run.ToString());
			if (link != null) End();
			End();
		}

		// A run of the text body with its style: characters, or a field with its attribute.
		private void Run(string name, Text.Style style, string content, string property = null, object source = null)
		{
			// A Block passes no property list, so only Style and its text are written.
			Start(name, null, property, source);
			Attribute("Style", style);
			// WriteString escapes markup characters; a field passes null content and gets no text.
			if (content != null) _writer.WriteString(content);
			End();
		}

		public override void Exit(Text.Text text) { End(); }

		#endregion

		#region Blocks

		public override void Process(Image image)
		{
			Start("Image", image, null);
			ImageSource(image.Value);
			// Width and Height go through Format, so a fixed size is a number, a relative one a
			// percentage, and any other Auto or Max.
			foreach (string property in ("TransparentColor Alpha KeepRatio Width Height " + Box).Split(' ')) Attribute(property, Get(image, property));
		}

		public override void Exit(Image image) { End(); }

		public override void Process(Metafile metafile)
		{
			Start("Metafile", metafile, null);
			MetafileSource(metafile.Value);
			foreach (string property in ("Width " + Box).Split(' ')) Attribute(property, Get(metafile, property));
		}

		public override void Exit(Metafile metafile) { End(); }

		public override void Process(Rule rule)
		{
			Start("Rule", rule, "Spacings");
			// The rule's pen becomes the element's own Color, Width and other pen attributes
			// rather than one compact pen value.
			PenAttributes(rule.Pen);
		}

		public override void Exit(Rule rule) { End(); }

		public override void Process(Gap gap) { Start("Gap", gap, "Height"); }
		public override void Exit(Gap gap) { End(); }

		public override void Process(Group group) { Start("Group", group, "Layout Width Height KeepSolid " + Frame); }
		public override void Exit(Group group) { End(); }

		public override void Process(Chain chain) { Start("Chain", chain, null); }
		public override void Exit(Chain chain) { End(); }

		public override void Process(Band.Band band) { Start("Band", band, "Width Height KeepSolid Stretch " + Frame); }
		public override void Exit(Band.Band band) { End(); }

		public override void Process(Band.Header header) { Start("Header", header, "Layout Repeat Height " + Frame); }
		public override void Exit(Band.Header header) { End(); }

		public override void Process(Band.Footer footer) { Start("Footer", footer, "Layout Repeat Height " + Frame); }
		public override void Exit(Band.Footer footer) { End(); }

		public override void Process(Band.Divider divider) { Start("Divider", divider, "Layout Inner Height " + Frame); }
		public override void Exit(Band.Divider divider) { End(); }

		public override void Process(Table.Table table) { Start("Table", table, "Width Height KeepSolid Stretch " + Box); }
		public override void Exit(Table.Table table) { End(); }

		public override void Process(Table.Header header) { Start("Header", header, "Repeat Height Spacings"); }
		public override void Exit(Table.Header header) { End(); }

		public override void Process(Table.Footer footer) { Start("Footer", footer, "Repeat Height Spacings"); }
		public override void Exit(Table.Footer footer) { End(); }

		public override void Process(Table.Divider divider) { Start("Divider", divider, "Inner Height Spacings"); }
		public override void Exit(Table.Divider divider) { End(); }

		public override void Process(Table.Row row) { Start("Row", row, "KeepSolid KeepWithNext Height Spacings"); }
		public override void Exit(Table.Row row) { End(); }

		public override void Process(Table.Cell cell) { Start("Cell", cell, "Width Height " + Frame); }
		public override void Exit(Table.Cell cell) { End(); }

		public override void Process(Grid.Grid grid) { Start("Grid", grid, "Width Height KeepSolid Stretch " + Box); }
		public override void Exit(Grid.Grid grid) { End(); }

		public override void Process(Grid.Column column) { Start("Column", column, "Width Spacings"); }
		public override void Exit(Grid.Column column) { End(); }

		public override void Process(Grid.Header header) { Start("Header", header, "Repeat Height Spacings"); }
		public override void Exit(Grid.Header header) { End(); }

		public override void Process(Grid.Footer footer) { Start("Footer", footer, "Repeat Height Spacings"); }
		public override void Exit(Grid.Footer footer) { End(); }

		public override void Process(Grid.Divider divider) { Start("Divider", divider, "Inner Height Spacings"); }
		public override void Exit(Grid.Divider divider) { End(); }

		public override void Process(Grid.Row row) { Start("Row", row, "KeepSolid KeepWithNext Height Spacings"); }
		public override void Exit(Grid.Row row) { End(); }

		public override void Process(Grid.Cell cell) { Start("Cell", cell, "ColSpan RowSpan Height Alignment Borders Paddings Background"); }
		public override void Exit(Grid.Cell cell) { End(); }

		public override void Process(Flow.Flow flow) { Start("Flow", flow, "Width Height KeepSolid " + Frame); }
		public override void Exit(Flow.Flow flow) { End(); }

		public override void Process(Flow.Column column) { Start("Column", column, "Width " + Frame); }
		public override void Exit(Flow.Column column) { End(); }

		public override void Process(Flow.ColumnBreak columnBreak) { Start("ColumnBreak"); }
		public override void Exit(Flow.ColumnBreak columnBreak) { End(); }

		public override void Process(Flow.RowBreak rowBreak) { Start("RowBreak"); }
		public override void Exit(Flow.RowBreak rowBreak) { End(); }

		public override void Process(List.List list)
		{
			Start("List", list, "Width Height StartNumber Interval KeepSolid " + Box);
			// Bullet settings become dotted attributes on the List element, such as Bullets.Type
			// and Bullets.Glyph.
			Parts("Bullets", list.Bullets, "Type Style Template Glyph Indent OffsetX OffsetY");
		}

		public override void Exit(List.List list) { End(); }

		public override void Process(List.Item item) { Start("Item", item, "KeepSolid KeepWithNext"); }
		public override void Exit(List.Item item) { End(); }

		public override void Process(Tree.Tree tree) { Start("Tree", tree, "Width Height KeepSolid " + Box); }
		public override void Exit(Tree.Tree tree) { End(); }

		public override void Process(Tree.Node node) { Start("Node", node, "Indent Interval KeepSolid Lines"); }
		public override void Exit(Tree.Node node) { End(); }

		public override void Process(Tree.Caption caption) { Start("Caption", caption, "Layout KeepSolid Width Height " + Frame); }
		public override void Exit(Tree.Caption caption) { End(); }

		public override void Process(Site site) { Start("Site", site, "Width Height " + Box); }
		public override void Exit(Site site) { End(); }

		public override void Process(Rotator rotator) { Start("Rotator", rotator, "Width Height Backward " + Frame); }
		public override void Exit(Rotator rotator) { End(); }

		public override void Process(Container container) { Start("Container", container, "Name Width Height " + Frame); }
		public override void Exit(Container container) { End(); }

		public override void Process(Condition condition)
		{
			Start("Condition", condition, "Fit");
			// The container is written by its Name, which is also written on the Container
			// element; condition.Container must not be null.
			Attribute("Container", condition.Container.Name);
		}

		public override void Exit(Condition condition) { End(); }

		public override void Process(Stretcher stretcher) { Start("Stretcher", stretcher, "Clearance"); }
		public override void Exit(Stretcher stretcher) { End(); }

		public override void Process(Dummy dummy) { Start("Dummy"); }
		public override void Exit(Dummy dummy) { End(); }

		public override void Process(PageBreak pageBreak) { Start("PageBreak"); }
		public override void Exit(PageBreak pageBreak) { End(); }

		public override void Process(TOC.TOC toc)
		{
			Start("TOC");
			foreach (TOC.Level level in toc.Levels) Leaf("Level", level, "Style Leader Indents");
		}

		public override void Exit(TOC.TOC toc) { End(); }

		public override void Process(Index.Index index)
		{
			Start("Index");
			// The alphabet leaf is written before the level leaves.
			Leaf("Alphabet", index.Alphabet, "Style Alignment Indents");
			foreach (Index.Level level in index.Levels) Leaf("Level", level, "Style Indents");
		}

		public override void Exit(Index.Index index) { End(); }

		#endregion

		#region Canvas

		// The canvas instructions, by opcode, as the reader's canvas elements: each attribute with the
		// kind of value the recording holds (f float, i int, b bool, s string, p points, m paint mode,
		// c optional colour); @font, @brush, @pen and @image are indexes into the report's lists.
		private static readonly string[] CanvasForms = {
			null, "Font @font", "ResetFont", "Brush @brush", "ResetBrush", "Pen @pen", "ResetPen", "TextPosition X:f Y:f",
			"CharSpacing Value:f", "AlternateFill Value:b", "SaveClip X:f Y:f Width:f Height:f", "RestoreClip", "SaveState",
			"RestoreState", "Transform M11:f M12:f M21:f M22:f OffsetX:f OffsetY:f", "StartHyperlink Reference:s",
			"StartHyperlink PageIndex:i X:f Y:f", "PauseHyperlink", "ResumeHyperlink", "EndHyperlink",
			"HyperlinkArea X:f Y:f Width:f Height:f", "DrawString X:f Y:f Text:s", "DrawSpacing Value:f",
			"DrawRectangle X:f Y:f Width:f Height:f Mode:m", "DrawRoundRect X:f Y:f Width:f Height:f EW:f EH:f Mode:m",
			"DrawLine X1:f Y1:f X2:f Y2:f", "DrawLines Points:p", "DrawPolygon Points:p Mode:m",
			"DrawEllipse X:f Y:f Width:f Height:f Mode:m", "DrawArc X:f Y:f Width:f Height:f StartAngle:f EndAngle:f Mode:m",
			"DrawPie X:f Y:f Width:f Height:f StartAngle:f EndAngle:f Mode:m",
			"DrawChord X:f Y:f Width:f Height:f StartAngle:f EndAngle:f Mode:m", "DrawCurve Points:p Tension:f",
			"DrawClosedCurve Points:p Tension:f Mode:m", "DrawBezier X1:f Y1:f X2:f Y2:f X3:f Y3:f X4:f Y4:f",
			"DrawBeziers Points:p Mode:m", "StartShape Mode:m", "MoveTo X:f Y:f", "LineTo X:f Y:f",
			"CurveTo X1:f Y1:f X2:f Y2:f X3:f Y3:f", "ClosePath", "EndShape",
			"DrawImage @image X:f Y:f Width:f Height:f TransparentColor:c Alpha:f" };

		public override void Process(Canvas canvas)
		{
			// Replays the canvas recording. Each opcode byte indexes CanvasForms, and its form's
			// operands are read from the stream in the listed order and kinds, so the array must
			// follow the opcode numbering exactly. Opcode 15 is StartHyperlink with a Reference,
			// and 16 the same element with PageIndex, X and Y. One wrong kind or order misreads
			// every later operand.
			Start("Canvas", canvas, "Width Height " + Box);
			Canvas.Reader reader = new Canvas.Reader(canvas.Stream);
			// The canvas stream is rewound before reading, and its position is left wherever
			// reading stops.
			reader.Stream.Position = 0;
			// A byte of 0 or less ends the loop, and entry 0 of CanvasForms is never used. A form
			// of one word, such as ResetFont, has no operands.
			for (int instruction = reader.ReadByte(); instruction > 0; instruction = reader.ReadByte())
			{
				string[] form = CanvasForms[instruction].Split(' ');
				Start(form[0]);
				for (int i = 1; i < form.Length; i++)
				{
					string[] part = form[i].Split(':');
					// A part without a colon is an @ reference; otherwise the letter after the
					// colon decides how the operand is read.
					switch (part.Length == 1 ? part[0] : part[1])
					{
						case "@font":
							// The operand is an index into the report's font list; the font is
							// written as Name, Size and Style rather than one compact value.
							Graphics.Font font = _report.Fonts[reader.ReadInt()];
							Attribute("Name", font.Name);
							Attribute("Size", font.Size);
							// Style is the font value minus its name and size. "Arial, 10, Bold,
							// Italic" less "Arial, 10" leaves ", Bold, Italic", trimmed to "Bold,
							// Italic", while a plain font leaves nothing and gets no Style
							// attribute.
							string style = FontValue(font, FontVariant.Normal).Substring(Join(font.Name, font.Size).Length).TrimStart(',', ' ');
							Attribute("Style", style.Length == 0 ? null : style);
							// An empty prefix gives plain Source, Embed and Subset attributes.
							FontSource("", font);
							break;
						case "@brush":
							Graphics.Brush brush = _report.Brushes[reader.ReadInt()];
							// A solid brush becomes a Color attribute. Any other becomes a
							// Reference to # plus its id and is registered, which is why the
							// brushes buffer runs after the sections.
							Attribute(brush is Graphics.SolidColorBrush ? "Color" : "Reference", brush);
							break;
						case "@pen": PenAttributes(_report.Pens[reader.ReadInt()]); break;
						case "@image": ImageSource(_report.Images[reader.ReadInt()]); break;
						case "f": Attribute(part[0], reader.ReadFloat()); break;
						case "i": Attribute(part[0], reader.ReadInt()); break;
						case "b": Attribute(part[0], reader.ReadBoolean()); break;
						case "s": Attribute(part[0], reader.ReadString()); break;
						case "p": Attribute(part[0], reader.ReadPoints()); break;
						// The mode is a single byte cast to PaintMode and written by its name.
						case "m": Attribute(part[0], (Graphics.PaintMode)reader.ReadByte()); break;
						// The presence flag is always consumed. The colour follows only when the
						// flag is true, and only then is the attribute written.
						case "c": if (reader.ReadBoolean()) Attribute(part[0], reader.ReadColor()); break;
					}
				}
				End();
			}
		}

		public override void Exit(Canvas canvas) { End(); }

		#endregion

		#region Shapes

		public override void Process(Label label)
		{
			Start("Label", label, "X Y Text Angle Font Brush");
			FontSource("Font.", label.Font);
		}

		public override void Exit(Label label) { End(); }

		public override void Process(Line line) { Start("Line", line, "X1 Y1 X2 Y2 Pen"); }
		public override void Exit(Line line) { End(); }

		public override void Process(Polyline polyline) { Start("Polyline", polyline, "Points Pen"); }
		public override void Exit(Polyline polyline) { End(); }

		public override void Process(Polygon polygon) { Start("Polygon", polygon, "Points Pen Brush"); }
		public override void Exit(Polygon polygon) { End(); }

		public override void Process(Shapes.Rectangle rectangle) { Start("Rectangle", rectangle, "X Y Width Height Radius Angle Pen Brush"); }
		public override void Exit(Shapes.Rectangle rectangle) { End(); }

		public override void Process(Ellipse ellipse) { Start("Ellipse", ellipse, "X Y Width Height Angle Pen Brush"); }
		public override void Exit(Ellipse ellipse) { End(); }

		public override void Process(Arc arc) { Start("Arc", arc, "X Y Width Height StartAngle EndAngle Angle Pen"); }
		public override void Exit(Arc arc) { End(); }

		public override void Process(Pie pie) { Start("Pie", pie, "X Y Width Height StartAngle EndAngle Angle Pen Brush"); }
		public override void Exit(Pie pie) { End(); }

		public override void Process(Shapes.Path path)
		{
			Start("Path", path, "Pen Brush");
			// Commands are written in order, and any type other than MoveTo, LineTo and CurveTo
			// becomes an empty ClosePath.
			foreach (Graphics.Path.ICommand command in path.Data.Commands)
			{
				switch (command.Type)
				{
					case Graphics.Path.CommandType.MoveTo: Leaf("MoveTo", command, "X Y"); break;
					case Graphics.Path.CommandType.LineTo: Leaf("LineTo", command, "X Y"); break;
					case Graphics.Path.CommandType.CurveTo: Leaf("CurveTo", command, "X1 Y1 X2 Y2 X3 Y3"); break;
					default: Start("ClosePath"); End(); break;
				}
			}
		}

		public override void Exit(Shapes.Path path) { End(); }

		#endregion
	}
}
