/*
 * Reads part of an XML report definition from a forward-only reader (_reader): inline formatting
 * runs, line numbering, first letters, images, metafiles, rules, gaps, groups and chains. Each
 * loader starts with the reader on its element's start tag. It reads attributes first, then walks
 * child nodes until its own closing tag, and dispatches on small integer codes that per-element
 * symbol tables map from element names. Box properties are first gathered into a
 * PropertyCollection from attributes and child elements, then built into objects and assigned only
 * when present. Image and metafile objects are cached, so repeated sources reuse one object.
 */
using System;

using System.Data;
using System.Xml;


using Obmevel.Graphics;
using static Obmevel.Graphics.Image;
using static Obmevel.Graphics.Image.Converters;
using static Obmevel.Graphics.Image.Compressors;

using Obmevel.Utils;

using Obmevel.Report.Text;

namespace Obmevel.Report.IO.XML
{
	using Converter = Obmevel.Utils.Converter;
	using Image = Obmevel.Graphics.Image;
	using Metafile = Obmevel.Graphics.Metafile;
	/// <summary>
	/// Предоставляет методы для чтения документа в формате XML.
	/// </summary>
	internal partial class Reader
	{
		/// <summary>
		/// Adds Italic to the inherited font style and appends each text or whitespace node to text
		/// in that style. It stops at the end tag whose code in _italicTextSymbols is 1. Nested
		/// formatting elements receive the italic style, so effects combine: a Bold run inside this
		/// one comes out bold italic. The EOF check ends the loop on truncated input instead of
		/// spinning forever.
		/// </summary>
		private void LoadItalicText(IText text, Style style, Hyperlink hyperlink)
		{
			Font curr = style.Font;
			Brush brush = style.Brush;

			// Reassigning the parameter only changes the local style, so once this run returns,
			// the caller keeps writing in its own unmodified style.
			style = GetStyle(GetFont(curr.Name, curr.Size, curr.Style | FontStyle.Italic, null), brush);

			if (_reader.IsEmptyElement)
				return;

			while (true)
			{
				if (_reader.EOF)
					return;

				// Read is used here rather than Next, so text and whitespace nodes reach the
				// switch and whitespace is kept as content.
				_reader.Read();

				switch (_reader.NodeType)
				{
					case XmlNodeType.Element:
						// Unknown child elements are not dispatched, but the loop still reaches
						// their text nodes and appends them in the italic style. Their end tags
						// are ignored unless they map to code 1.
						if (_italicTextSymbols.ContainsKey(_reader.Name))
						{
							short i = _italicTextSymbols[_reader.Name];
							switch (i)
							{
								case 2: LoadBoldText(text, style, hyperlink); break;
								case 3: LoadUnderlinedText(text, style, hyperlink); break;
								case 4: LoadAllCapsText(text, style, hyperlink); break;
								case 5: LoadSmallCapsText(text, style, hyperlink); break;
								case 6: LoadTextInjector(text, style, hyperlink); break;
							}
						} break;
					// Each nested loader consumes its own closing tag, so the end tag seen here
					// belongs to this run or to an unknown element.
					case XmlNodeType.EndElement: if (_italicTextSymbols.ContainsKey(_reader.Name) && _italicTextSymbols[_reader.Name] == 1) return; break;
					case XmlNodeType.Text:
					case XmlNodeType.Whitespace: text.AddContent(_reader.Value, style, hyperlink); break;
				}
			}
		}

		/// <summary>
		/// Same scheme as the italic loader, with Underline ORed into the font style and
		/// _underlinedTextSymbols deciding both dispatch and termination.
		/// </summary>
		private void LoadUnderlinedText(IText text, Style style, Hyperlink hyperlink)
		{
			Font curr = style.Font;
			Brush brush = style.Brush;

			style = GetStyle(GetFont(curr.Name, curr.Size, curr.Style | FontStyle.Underline, null), brush);

			if (_reader.IsEmptyElement)
				return;

			while (true)
			{
				if (_reader.EOF)
					return;

				_reader.Read();

				switch (_reader.NodeType)
				{
					case XmlNodeType.Element:
						if (_underlinedTextSymbols.ContainsKey(_reader.Name))
						{
							short i = _underlinedTextSymbols[_reader.Name];
							switch (_underlinedTextSymbols[_reader.Name])
							{
								case 2: LoadBoldText(text, style, hyperlink); break;
								// Italic nested in an underlined run recurses into LoadItalicText,
								// which yields underline plus italic, since both ORs build on the
								// incoming style.
								case 3: LoadItalicText(text, style, hyperlink); break;
								case 4: LoadAllCapsText(text, style, hyperlink); break;
								case 5: LoadSmallCapsText(text, style, hyperlink); break;
								case 6: LoadTextInjector(text, style, hyperlink); break;
							}
						} break;
					case XmlNodeType.EndElement: if (_underlinedTextSymbols.ContainsKey(_reader.Name) && _underlinedTextSymbols[_reader.Name] == 1) return; break;
					case XmlNodeType.Text:
					case XmlNodeType.Whitespace: text.AddContent(_reader.Value, style, hyperlink); break;
				}
			}
		}

		/// <summary>
		/// Keeps the incoming style and uppercases each text or whitespace node with ToUpper, so
		/// "Hello" is added as "HELLO". Child elements are not dispatched, but their text is still
		/// uppercased and appended. The run ends only at an end tag literally named "AllCaps".
		/// </summary>
		private void LoadAllCapsText(IText text, Style style, Hyperlink hyperlink)
		{
			if (_reader.IsEmptyElement)
				return;

			while (true)
			{
				if (_reader.EOF)
					return;

				_reader.Read();

				switch (_reader.NodeType)
				{
					// Matching by literal name, not by symbol table, means a nested AllCaps
					// closing tag would end this run early.
					case XmlNodeType.EndElement: if (_reader.Name == "AllCaps") return; break;
					case XmlNodeType.Text:
					case XmlNodeType.Whitespace: text.AddContent(_reader.Value.ToUpper(), style, hyperlink); break;
				}
			}
		}

		/// <summary>
		/// Draws lowercase letters as uppercase in a font three quarters the size and leaves every
		/// other character in the original style. With a size 12 font, "Abc" becomes 'A' at 12
		/// followed by 'B' and 'C' at 9.
		/// </summary>
		private void LoadSmallCapsText(IText text, Style style, Hyperlink hyperlink)
		{
			Font curr = style.Font;
			Brush brush = style.Brush;

			// capsStyle is built only from the font size; name, style flags and brush stay the
			// same.
			Style capsStyle = GetStyle(GetFont(curr.Name, curr.Size * 0.75f, curr.Style, null), brush);

			if (_reader.IsEmptyElement)
				return;

			while (true)
			{
				if (_reader.EOF)
					return;

				_reader.Read();

				switch (_reader.NodeType)
				{
					case XmlNodeType.Text:
					case XmlNodeType.Whitespace:
					string v = _reader.Value;
					// Content is added one character at a time because neighbouring characters can
					// need different styles.
					for (int i = 0; i < v.Length; i++)
					{
						char ch = v[i];
						if (Char.IsLower(ch))
							text.AddContent(Char.ToUpper(ch), capsStyle, hyperlink);
						else text.AddContent(ch, style, hyperlink);
					} break;
					// As with AllCaps, the run ends at the first end tag named "SmallCaps".
					case XmlNodeType.EndElement: if (_reader.Name == "SmallCaps") return; break;
				}
			}
		}

		/// <summary>
		/// Hands the current text, style and hyperlink to the report callback under the element's
		/// Name attribute, so outside code can insert content at this point. The element's children
		/// are not read, and without a callback nothing is added.
		/// </summary>
		private void LoadTextInjector(IText text, Style style, Hyperlink hyperlink)
		{
			string name = GetAttribute("Name", null);
			if (_report.Callback != null)
				_report.Callback.OnInjector(name, text, style, hyperlink);
		}

		/// <summary>
		/// Starts from a default LineNumbering and replaces its style, First, OffsetX and OffsetY
		/// with attribute values. The current value is passed as the fallback, so absent attributes
		/// keep the defaults.
		/// </summary>
		private LineNumbering LoadTextLineNumbering()
		{
			LineNumbering numbering = new LineNumbering();

			numbering.Style = LoadStyle(numbering.Style);

			numbering.First = GetAttribute("First", numbering.First);

			numbering.OffsetX = GetAttribute("OffsetX", numbering.OffsetX);
			numbering.OffsetY = GetAttribute("OffsetY", numbering.OffsetY);

			return numbering;
		}

		/// <summary>
		/// Collects indents from the Indents shorthand attribute, from prefixed attributes and from
		/// Indents child elements (code 2) into one property collection. Once the closing tag (code
		/// 1) is reached, it builds them into an Indents object.
		/// </summary>
		private FirstLetter LoadTextFirstLetter()
		{
			FirstLetter firstLetter = new FirstLetter();

			firstLetter.Style = LoadStyle(firstLetter.Style);

			PropertyCollection props = new PropertyCollection();

			LoadIndents("Indents", props, Converter.Split(GetAttribute("Indents", null)));

			LoadIndents("Indents", "Indents", props);

			if (!_reader.IsEmptyElement)
			{
				bool reading = true;
				while (reading)
				{
					// If Next fails, the first letter is returned without the indents collected so
					// far.
					if (!Next())
						return firstLetter;

					if (_textFirstLetterSymbols.ContainsKey(_reader.Name))
					{
						short i = _textFirstLetterSymbols[_reader.Name];
						switch (_reader.NodeType)
						{
							case XmlNodeType.Element: if (i == 2) LoadIndents("Indents", "", props); break;
							case XmlNodeType.EndElement: if (i == 1) reading = false; break;
						}
					}
				}
			}

			// GetIndents yields null when nothing was collected, and then the default indents of
			// the new FirstLetter stay in place.
			Indents indents = GetIndents("Indents", props);

			if (indents != null)
				firstLetter.Indents = indents;

			return firstLetter;
		}

		/// <summary>
		/// Reads scalar settings straight from attributes and collects borders, spacings, paddings
		/// and background from shorthand attributes, prefixed attributes and child elements (codes
		/// 2 to 5). It ends at the code 1 closing tag. Only properties that were actually supplied
		/// replace the image's current values.
		/// </summary>
		private void LoadImage(IImage image)
		{
			// The transparent color is set only when the attribute exists; the raw string goes to
			// the image unparsed here.
			string transparentColor = GetAttribute("TransparentColor", null);
			if (transparentColor != null)
				image.SetTransparentColor(transparentColor);

			image.Alpha = GetAttribute("Alpha", image.Alpha);
			image.KeepRatio = GetAttribute("KeepRatio", image.KeepRatio);

			image.Width = LoadWidth(image.Width);
			image.Height = LoadHeight(image.Height);

			PropertyCollection props = new PropertyCollection();

			LoadBorders("Borders", props, Converter.Split(GetAttribute("Borders", null)));

			LoadBorders("Borders", "Borders", props);

			LoadSpacings("Spacings", props, Converter.Split(GetAttribute("Spacings", null)));

			LoadSpacings("Spacings", "Spacings", props);

			LoadPaddings("Paddings", props, Converter.Split(GetAttribute("Paddings", null)));

			LoadPaddings("Paddings", "Paddings", props);

			LoadBackground("Background", props, Converter.Split(GetAttribute("Background", null)));

			LoadBackground("Background", "Background", props);

			if (!_reader.IsEmptyElement)
			{
				bool reading = true;
				while (reading)
				{
					// Returning here on failure skips the property assignment at the end, so a
					// truncated element leaves the image's box properties unchanged.
					if (!Next())
						return;

					if (_imageSymbols.ContainsKey(_reader.Name))
					{
						short i = _imageSymbols[_reader.Name];
						switch (_reader.NodeType)
						{
							case XmlNodeType.Element:
								switch (i)
								{
									case 2: LoadBorders("Borders", "", props); break;
									case 3: LoadSpacings("Spacings", "", props); break;
									case 4: LoadPaddings("Paddings", "", props); break;
									case 5: LoadBackground("Background", "", props); break;
								} break;
							case XmlNodeType.EndElement: if (i == 1) reading = false; break;
							
						}
					}
				}
			}

			Borders borders = GetBorders("Borders", props);

			Spacings spacings = GetSpacings("Spacings", props);

			Paddings paddings = GetPaddings("Paddings", props);

			Background background = GetBackground("Background", props);

			if (borders != null)
				image.Borders = borders;

			if (spacings != null)
				image.Spacings = spacings;

			if (paddings != null)
				image.Paddings = paddings;

			if (background != null)
				image.Background = background;
		}

		/// <summary>
		/// Takes an already split Converter attribute. The first part must be a ConverterType name,
		/// because Enum.Parse throws on any other name. No parts gives RGB. For BW, {"BW"} gives
		/// the shared BW converter, {"BW","128"} builds new BWConverter(128), and a third part is
		/// read as a boolean. Four or more parts fall through to RGB.
		/// </summary>
		private Graphics.Image.Converters.Converter LoadImageConverter(string[] values)
		{
			if (values == null || values.Length == 0)
				return Converters.RGB;

			ConverterType type = (ConverterType)Enum.Parse(typeof(ConverterType), values[0]);

			switch (type)
			{
				case ConverterType.RGB: return Converters.RGB;
				case ConverterType.Grey: return Converters.Grey;
				case ConverterType.BW:
					switch (values.Length)
					{
						case 1: return Converters.BW;
						case 2: return new BWConverter(Convert.ToInt32(values[1]));
						case 3: return new BWConverter(Convert.ToInt32(values[1]), Convert.ToBoolean(values[2]));
					} break;
			}

			return Converters.RGB;
		}

		/// <summary>
		/// The first part names a CompressorType and no parts gives JPEG. {"JPEG"} returns the
		/// shared JPEG compressor, while {"JPEG","80"} builds new JPEGCompressor(80). Extra parts
		/// after Flate or CCITT are ignored.
		/// </summary>
		private Compressor LoadImageCompressor(string[] values)
		{
			if (values == null || values.Length == 0)
				return Compressors.JPEG;

			CompressorType type = (CompressorType)Enum.Parse(typeof(CompressorType), values[0]);
			switch (type)
			{
				case CompressorType.JPEG:
					if (values.Length == 1)
						return Compressors.JPEG;
					else return new JPEGCompressor(Convert.ToInt32(values[1]));
				case CompressorType.Flate: return Compressors.Flate;
				case CompressorType.CCITT: return Compressors.CCITT;
			}

			return Compressors.JPEG;
		}

		/// <summary>
		/// Images are cached by the combination of source, converter and compressor, so one file
		/// used with two different converters yields two Image objects. The first character of
		/// source is inspected, so source must be non-empty.
		/// </summary>
		private Image GetImage(string source, Graphics.Image.Converters.Converter converter, Compressor compressor)
		{
			HashKey key = new HashKey(source, converter, compressor);
			if (_images.ContainsKey(key))
				return _images[key];

			Image image;
			// The source is resolved in priority order. A '#' prefix names an entry in _resources.
			// "Loader:" goes to the image loader with those seven characters stripped. Otherwise
			// the path resolver is used if present, and failing that the raw path.
			if (source[0] == '#')
				image = new Image(new System.IO.MemoryStream(_resources[source.Substring(1)]));
			else if (_report.ImageLoader != null && source.StartsWith("Loader:"))
				image = _report.ImageLoader.Load(source.Substring(7));
			else if (_report.PathResolver != null)
				image = new Image(_report.PathResolver.Resolve(source));
			else image = new Image(source);

			// Preferences are set only on newly created images; a cached image already carries the
			// same converter and compressor, because both are part of its key.
			image.Preferences.Converter = converter;
			image.Preferences.Compressor = compressor;

			_images.Add(key, image);

			return image;
		}

		/// <summary>
		/// Works like LoadImage but reads only Width and no height, alpha or transparency. The same
		/// four box properties are collected from attributes and from child elements with codes 2
		/// to 5, and the method ends at code 1.
		/// </summary>
		private void LoadMetafile(IMetafile metafile)
		{
			metafile.Width = LoadWidth(metafile.Width);

			PropertyCollection props = new PropertyCollection();

			LoadBorders("Borders", props, Converter.Split(GetAttribute("Borders", null)));

			LoadBorders("Borders", "Borders", props);

			LoadSpacings("Spacings", props, Converter.Split(GetAttribute("Spacings", null)));

			LoadSpacings("Spacings", "Spacings", props);

			LoadPaddings("Paddings", props, Converter.Split(GetAttribute("Paddings", null)));

			LoadPaddings("Paddings", "Paddings", props);

			LoadBackground("Background", props, Converter.Split(GetAttribute("Background", null)));

			LoadBackground("Background", "Background", props);

			if (!_reader.IsEmptyElement)
			{
				bool reading = true;
				while (reading)
				{
					if (!Next())
						return;

					if (_metafileSymbols.ContainsKey(_reader.Name))
					{
						short i = _metafileSymbols[_reader.Name];
						switch (_reader.NodeType)
						{
							case XmlNodeType.Element:
								switch (i)
								{
									case 2: LoadBorders("Borders", "", props); break;
									case 3: LoadSpacings("Spacings", "", props); break;
									case 4: LoadPaddings("Paddings", "", props); break;
									case 5: LoadBackground("Background", "", props); break;
								} break;
							case XmlNodeType.EndElement: if (i == 1) reading = false; break;
						}
					}
				}
			}

			Borders borders = GetBorders("Borders", props);

			Spacings spacings = GetSpacings("Spacings", props);

			Paddings paddings = GetPaddings("Paddings", props);

			Background background = GetBackground("Background", props);

			if (borders != null)
				metafile.Borders = borders;

			if (spacings != null)
				metafile.Spacings = spacings;

			if (paddings != null)
				metafile.Paddings = paddings;

			if (background != null)
				metafile.Background = background;
		}

		/// <summary>
		/// Metafiles are cached by source alone and are resolved in the same '#', "Loader:", path
		/// resolver, raw path order as images.
		/// </summary>
		private Metafile GetMetafile(string source)
		{
			if (_metafiles.ContainsKey(source))
				return _metafiles[source];

			Metafile metafile;
			if (source[0] == '#')
				metafile = new Metafile(new System.IO.MemoryStream(_resources[source.Substring(1)]));
			else if (_report.MetafileLoader != null && source.StartsWith("Loader:"))
				metafile = _report.MetafileLoader.Load(source.Substring(7));
			else if (_report.PathResolver != null)
				metafile = new Metafile(_report.PathResolver.Resolve(source));
			else metafile = new Metafile(source);

			_metafiles.Add(source, metafile);

			return metafile;
		}

		/// <summary>
		/// Collects a pen and vertical spacings, the latter from the shorthand attribute, prefixed
		/// attributes and Spacings child elements (code 2). Each is assigned only if something was
		/// supplied. Without it, the rule keeps its existing pen and spacings.
		/// </summary>
		private void LoadRule(IRule rule)
		{
			PropertyCollection props = new PropertyCollection();

			LoadPen("Pen", "", props);

			LoadVerticalSpacings("Spacings", props, Converter.Split(GetAttribute("Spacings", null)));

			LoadVerticalSpacings("Spacings", "Spacings", props);

			if (!_reader.IsEmptyElement)
			{
				bool reading = true;
				while (reading)
				{
					if (!Next())
						return;

					if (_ruleSymbols.ContainsKey(_reader.Name))
					{
						short i = _ruleSymbols[_reader.Name];
						switch (_reader.NodeType)
						{
							case XmlNodeType.Element: if (i == 2) LoadVerticalSpacings("Spacings", "", props); break;
							case XmlNodeType.EndElement: if (i == 1) reading = false; break;
						}
					}
				}
			}

			Pen pen = GetPen("Pen", props);
			VerticalSpacings spacings = GetVerticalSpacings("Spacings", props);

			if (pen != null)
				rule.Pen = pen;

			if (spacings != null)
				rule.Spacings = spacings;
		}

		/// <summary>
		/// A gap carries only a height, read through LoadHeight with its current value as fallback.
		/// </summary>
		private void LoadGap(IGap gap)
		{
			gap.Height = LoadHeight(gap.Height);
		}

		/// <summary>
		/// Reads layout, size and box properties, then adds each recognised child element to the
		/// group in document order through the matching Add method and its loader. Container
		/// loaders such as LoadChain and LoadGroup recurse, so nesting depth follows the XML.
		/// </summary>
		private void LoadGroup(IGroup group)
		{
			// Layout defaults to "Vertical"; any other value must be a Layout member name or
			// Enum.Parse throws.
			group.Layout = (Layout)Enum.Parse(typeof(Layout), GetAttribute("Layout", "Vertical"));

			group.Width = LoadWidth(group.Width);
			group.Height = LoadHeight(group.Height);

			group.KeepSolid = GetAttribute("KeepSolid", group.KeepSolid);

			PropertyCollection props = new PropertyCollection();

			LoadAlignment("Alignment", props, Converter.Split(GetAttribute("Alignment", null)));

			LoadAlignment("Alignment", "Alignment", props);

			LoadBorders("Borders", props, Converter.Split(GetAttribute("Borders", null)));

			LoadBorders("Borders", "Borders", props);

			LoadSpacings("Spacings", props, Converter.Split(GetAttribute("Spacings", null)));

			LoadSpacings("Spacings", "Spacings", props);

			LoadPaddings("Paddings", props, Converter.Split(GetAttribute("Paddings", null)));

			LoadPaddings("Paddings", "Paddings", props);

			LoadBackground("Background", props, Converter.Split(GetAttribute("Background", null)));

			LoadBackground("Background", "Background", props);

			if (!_reader.IsEmptyElement)
			{
				bool reading = true;
				while (reading)
				{
					if (!Next())
						return;

					if (_groupSymbols.ContainsKey(_reader.Name))
					{
						short i = _groupSymbols[_reader.Name];
						switch (_reader.NodeType)
						{
							case XmlNodeType.Element:
								switch (i)
								{
									// Code 1 means both a nested Group start tag, which recurses
									// into a new child group, and this group's own end. This works
									// because the nested call consumes its child's closing tag
									// before control returns here.
									case 1: LoadGroup(group.AddGroup()); break;
									case 2: LoadAlignment("Alignment", "", props); break;
									case 3: LoadBorders("Borders", "", props); break;
									case 4: LoadSpacings("Spacings", "", props); break;
									case 5: LoadPaddings("Paddings", "", props); break;
									case 6: LoadBackground("Background", "", props); break;
									// Quick text takes its content from the Content attribute when
									// it is added, before LoadQuickText reads the rest.
									case 7: LoadQuickText(group.AddQuickText(GetAttribute("Content", null))); break;
									// Quick images and full images share the GetImage cache, so
									// both kinds reuse one Image object when source, converter and
									// compressor match.
									case 8:
										string file = GetAttribute("Source", null);
										Graphics.Image.Converters.Converter imgQuickConverter = LoadImageConverter(Converter.Split(GetAttribute("Converter", null)));
										Compressor imgQuickCompressor = LoadImageCompressor(Converter.Split(GetAttribute("Compressor", null)));
										Image image = GetImage(file, imgQuickConverter, imgQuickCompressor);
										LoadQuickImage(group.AddQuickImage(image));
										break;
									case 9: LoadQuickList(group.AddQuickList()); break;
									case 10: LoadQuickTable(group.AddQuickTable()); break;
									case 11: LoadText(group.AddText()); break;
									case 12:
										string source = GetAttribute("Source", null);
										Graphics.Image.Converters.Converter converter = LoadImageConverter(Converter.Split(GetAttribute("Converter", null)));
										Compressor compressor = LoadImageCompressor(Converter.Split(GetAttribute("Compressor", null)));
										Image src = GetImage(source, converter, compressor);
										LoadImage(group.AddImage(src));
										break;
									case 13: LoadMetafile(group.AddMetafile(GetMetafile(GetAttribute("Source", null)))); break;
									case 14: LoadRule(group.AddRule()); break;
									case 15: LoadGap(group.AddGap()); break;
									case 16: LoadChain(group.AddChain()); break;
									case 17: LoadBand(group.AddBand()); break;
									case 18: LoadTable(group.AddTable()); break;
									case 19: LoadGrid(group.AddGrid()); break;
									case 20: LoadFlow(group.AddFlow()); break;
									case 21: LoadList(group.AddList()); break;
									case 22: LoadTree(group.AddTree()); break;
									case 23: LoadSite(group.AddSite()); break;
									case 24: LoadCanvas(group.AddCanvas()); break;
									case 25: LoadRotator(group.AddRotator()); break;
									case 26: LoadContainer(group.AddContainer(GetAttribute("Name", null))); break;
									// The Container attribute is looked up in _containers, so that
									// container must already be present there when this element is
									// read.
									case 27: LoadCondition(group.AddCondition(_containers[GetAttribute("Container", null)], GetAttribute("Fit", false))); break;
									case 28: LoadStretcher(group.AddStretcher()); break;
									case 29: group.AddDummy(); break;
									case 30: group.AddPageBreak(); break;
									case 31: LoadTOC(group.AddTOC()); break;
									case 32: LoadIndex(group.AddIndex()); break;
								} break;
							case XmlNodeType.EndElement: if (i == 1) reading = false; break;
						}
					}
				}
			}

			// Each value is null when nothing was supplied for it, and the group then keeps its
			// current setting.
			ContentAlignment alignment = GetContentAlignment("Alignment", props);

			Borders borders = GetBorders("Borders", props);

			Spacings spacings = GetSpacings("Spacings", props);

			Paddings paddings = GetPaddings("Paddings", props);

			Background background = GetBackground("Background", props);

			if (alignment != null)
				group.Alignment = alignment;

			if (borders != null)
				group.Borders = borders;

			if (spacings != null)
				group.Spacings = spacings;

			if (paddings != null)
				group.Paddings = paddings;

			if (background != null)
				group.Background = background;
		}

		/// <summary>
		/// A chain has no attributes or box properties of its own. It only adds its children in
		/// document order through the matching Add method and loader, so it ends at the first code
		/// 1 end tag. Group children (code 11) recurse into LoadGroup, which can in turn contain
		/// chains.
		/// </summary>
		private void LoadChain(IChain chain)
		{
			if (_reader.IsEmptyElement)
				return;

			while (true)
			{
				// Unknown elements are skipped, but Next keeps advancing, so their own children
				// are still checked against _chainSymbols.
				if (!Next())
					return;

				if (_chainSymbols.ContainsKey(_reader.Name))
				{
					short i = _chainSymbols[_reader.Name];
					switch (_reader.NodeType)
					{
						case XmlNodeType.Element:
							switch (i)
							{
								case 2: LoadQuickText(chain.AddQuickText(GetAttribute("Content", null))); break;
								case 3:
									string file = GetAttribute("Source", null);
									Graphics.Image.Converters.Converter imgQuickConverter = LoadImageConverter(Converter.Split(GetAttribute("Converter", null)));
									Compressor imgQuickCompressor = LoadImageCompressor(Converter.Split(GetAttribute("Compressor", null)));
									Image image = GetImage(file, imgQuickConverter, imgQuickCompressor);
									LoadQuickImage(chain.AddQuickImage(image));
									break;
								case 4: LoadQuickList(chain.AddQuickList()); break;
								case 5: LoadQuickTable(chain.AddQuickTable()); break;
								case 6: LoadText(chain.AddText()); break;
								case 7:
									string source = GetAttribute("Source", null);
									Graphics.Image.Converters.Converter converter = LoadImageConverter(Converter.Split(GetAttribute("Converter", null)));
									Compressor compressor = LoadImageCompressor(Converter.Split(GetAttribute("Compressor", null)));
									Image src = GetImage(source, converter, compressor);
									LoadImage(chain.AddImage(src));
									break;
								case 8: LoadMetafile(chain.AddMetafile(GetMetafile(GetAttribute("Source", null)))); break;
								case 9: LoadRule(chain.AddRule()); break;
								case 10: LoadGap(chain.AddGap()); break;
								case 11: LoadGroup(chain.AddGroup()); break;
								case 12: LoadBand(chain.AddBand()); break;
								case 13: LoadTable(chain.AddTable()); break;
								case 14: LoadGrid(chain.AddGrid()); break;
								case 15: LoadFlow(chain.AddFlow()); break;
								case 16: LoadList(chain.AddList()); break;
								case 17: LoadTree(chain.AddTree()); break;
								case 18: LoadSite(chain.AddSite()); break;
								case 19: LoadCanvas(chain.AddCanvas()); break;
								case 20: LoadContainer(chain.AddContainer(GetAttribute("Name", null))); break;
								case 21: LoadCondition(chain.AddCondition(_containers[GetAttribute("Container", null)], GetAttribute("Fit", false))); break;
								case 22: LoadStretcher(chain.AddStretcher()); break;
								case 23: LoadTOC(chain.AddTOC()); break;
								case 24: LoadIndex(chain.AddIndex()); break;
							} break;
						case XmlNodeType.EndElement: if (i == 1) return; break;
					}
				}
			}
		}
	}
}
