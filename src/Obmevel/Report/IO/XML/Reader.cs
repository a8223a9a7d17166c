/*
 * Reads the report XML into an existing Report by walking an XmlTextReader forward in a single
 * pass. Read starts every id and cache dictionary afresh, then hands each Report or Fragment
 * element to its loader. Each loader loops on Next(), passes over names missing from its own
 * symbol table, dispatches child elements by symbol code, and returns on the end tag whose code is
 * 1. Resources, colors, pens, brushes, fonts and styles are registered by Id when they are read,
 * and later elements look them up at that moment, so a definition has to come before any use of
 * it. Font, brush and pen data gather in a PropertyCollection from shorthand attributes, dotted
 * attributes and child elements before GetFont, GetBrush or GetPen builds the object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Obmevel.Report.IO.XML
{
	internal partial class Reader
	{
		#region ----- Declarations: Methods -----
		/// <summary>
		/// Keeps the target report and creates the inflater that unpacks attachments and non-image
		/// resources.
		/// </summary>
		public Reader(Report report)
		{ this._report = report; _flateCompressor = new Compression.Flate.Inflater.Engine(); }

		/// <summary>
		/// Chains to the report constructor so the inflater exists, then also keeps the container.
		/// </summary>
		public Reader(Report report, Container container)
			: this(report)
		{ this._container = container; }

		/// <summary>
		/// Each call swaps in the given reader and new dictionaries, so ids defined during an
		/// earlier Read cannot be referenced.
		/// </summary>
		public void Read(XmlTextReader reader)
		{
			_reader = reader;
			_resources = new Dictionary<string, byte[]>(25);
			_linkedColors = new Dictionary<string, Graphics.Color>(25);
			_linkedPens = new Dictionary<string, Graphics.Pen>(25);
			_linkedBrushes = new Dictionary<string, Graphics.Brush>(25);
			_linkedFonts = new Dictionary<string, Graphics.Font>(25);
			_inlineStyles = new Dictionary<Text.Style.ShortHashKey, Text.Style>(25);
			_fonts = new Dictionary<Graphics.Font.HashKey, Graphics.Font>(25);
			_brushes = new Dictionary<Graphics.Color, Graphics.Brush>(25);
			_pens = new Dictionary<Graphics.Pen.HashKey, Graphics.Pen>(25);
			_images = new Dictionary<Graphics.Image.HashKey, Graphics.Image>(25);
			_metafiles = new Dictionary<string, Graphics.Metafile>(25);
			_containers = new Dictionary<string, IContainer>(25);
			_styles = new Dictionary<string, Text.Style>(25);
			_textPatterns = new Dictionary<string, Text.Pattern>(25);
			_tablePatterns = new Dictionary<string, Table.Pattern>(25);
			_gridPatterns = new Dictionary<string, Grid.Pattern>(25);
			_flowPatterns = new Dictionary<string, Flow.Pattern>(25);
			_listPatterns = new Dictionary<string, List.Pattern>(25);
			_treePatterns = new Dictionary<string, Tree.Pattern>(25);
			// Scans the top level until Next reports no more input. A Report element and a
			// Fragment element both load into the same _report, and any other name is passed over.
			while (true)
			{
				if (!Next()) break;
				if (_reader.Name == "Report") LoadReport();
				if (_reader.Name == "Fragment") LoadFragment();
			}
		}

		private void LoadReport()
		{
			// An empty <Report/> has no children and no end tag, so returning here stops the loop
			// from running past it.
			if (_reader.IsEmptyElement) return;
			while (true)
			{
				if (!Next()) break;
				// Names outside this table are passed over, whether they are elements or end tags.
				if (!_reportSymbols.ContainsKey(_reader.Name)) continue;
				switch (_reader.NodeType)
				{
					// Codes 2 to 13 map known child elements to their loaders. Each loader
					// consumes its own subtree before control comes back here.
					case System.Xml.XmlNodeType.Element: short i = _reportSymbols[_reader.Name];
						switch (i)
						{
							case 2: LoadInfo(_report.Info); break;
							case 3: LoadPreferences(_report.Preferences); break;
							case 4: LoadAttachments(); break;
							case 5: LoadResources(); break;
							case 6: LoadColors(); break;
							case 7: LoadPens(); break;
							case 8: LoadBrushes(); break;
							case 9: LoadFonts(); break;
							case 10: LoadStyles(); break;
							case 11: LoadPatterns(); break;
							case 12: LoadBookmarks(); break;
							case 13: LoadSections(); break;
						} break;
					// Only the end tag with code 1, which is this element's own name in the table,
					// ends the loop. Any other known end tag falls through.
					case System.Xml.XmlNodeType.EndElement:
						if (_reportSymbols[_reader.Name] == 1) return; break;
				}
			}
		}

		/// <summary>
		/// Uses the same loop as LoadReport with its own table. A fragment carries shared
		/// definitions and a Body, but no info, preferences, attachments, bookmarks or sections.
		/// </summary>
		private void LoadFragment()
		{
			if (_reader.IsEmptyElement) return;
			while (true)
			{
				if (!Next()) break;
				if (!_fragmentSymbols.ContainsKey(_reader.Name)) continue;
				switch (_reader.NodeType)
				{
					case System.Xml.XmlNodeType.Element: short i = _fragmentSymbols[_reader.Name];
						switch (i)
						{
							case 2: LoadResources(); break;
							case 3: LoadColors(); break;
							case 4: LoadPens(); break;
							case 5: LoadBrushes(); break;
							case 6: LoadFonts(); break;
							case 7: LoadStyles(); break;
							case 8: LoadPatterns(); break;
							case 9: LoadBody(); break;
						} break;
					case System.Xml.XmlNodeType.EndElement:
						if (_fragmentSymbols[_reader.Name] == 1) return; break;
				}
			}
		}

		private void LoadInfo(IInfo info)
		{
			// Every attribute passes the current value as its fallback, so attributes missing from
			// the element leave the existing values in place.
			info.Title = GetAttribute("Title", info.Title);
			info.Subject = GetAttribute("Subject", info.Subject);
			info.Author = GetAttribute("Author", info.Author);
			info.Manager = GetAttribute("Manager", info.Manager);
			info.Company = GetAttribute("Company", info.Company);
			info.Creator = GetAttribute("Creator", info.Creator);
			info.Copyright = GetAttribute("Copyright", info.Copyright);
			info.Category = GetAttribute("Category", info.Category);
			info.Keywords = GetAttribute("Keywords", info.Keywords);
			info.Comments = GetAttribute("Comments", info.Comments);
			info.Created = GetAttribute("Created", info.Created);
			info.Modified = GetAttribute("Modified", info.Modified);
			// Attributes are read before the empty check because a self-closing Info element still
			// carries them. Only custom properties need child elements.
			if (_reader.IsEmptyElement) return;
			while (true)
			{
				if (!Next()) break;
				if (!_infoSymbols.ContainsKey(_reader.Name)) continue;
				switch (_reader.NodeType)
				{
					case System.Xml.XmlNodeType.Element: short i = _infoSymbols[_reader.Name];
						switch (i)
						{
							case 2: LoadInfoProperty(info); break;
						} break;
					case System.Xml.XmlNodeType.EndElement:
						if (_infoSymbols[_reader.Name] == 1) return; break;
				}
			}
		}

		private void LoadInfoProperty(IInfo info)
		{
			// A missing Name or Value becomes an empty string rather than null, and pairs are
			// added in document order.
			string name = GetAttribute("Name", string.Empty);
			string value = GetAttribute("Value", string.Empty);
			info.AddProperty(name, value);
		}

		private void LoadPreferences(Obmevel.Report.Preferences.IPreferences preferences)
		{
			if (_reader.IsEmptyElement) return;
			while (true)
			{
				if (!Next()) break;
				if (!_preferencesSymbols.ContainsKey(_reader.Name)) continue;
				switch (_reader.NodeType)
				{
					case System.Xml.XmlNodeType.Element: short i = _preferencesSymbols[_reader.Name];
						switch (i)
						{
							// Overload resolution picks the PDF, XPS or printing loader from the
							// static type of each property.
							case 2: LoadPreferences(preferences.PDF); break;
							case 3: LoadPreferences(preferences.XPS); break;
							case 4: LoadPreferences(preferences.Printing); break;
						} break;
					case System.Xml.XmlNodeType.EndElement:
						if (_preferencesSymbols[_reader.Name] == 1) return; break;
				}
			}
		}

		private void LoadPreferences(Obmevel.Report.Preferences.PDF.IPreferences preferences)
		{
			if (_reader.IsEmptyElement) return;
			while (true)
			{
				if (!Next()) break;
				if (!_pdfSymbols.ContainsKey(_reader.Name)) continue;
				switch (_reader.NodeType)
				{
					case System.Xml.XmlNodeType.Element: short i = _pdfSymbols[_reader.Name];
						switch (i)
						{
							case 2: LoadInfo(preferences.Info); break;
							case 3: LoadViewer(preferences.Viewer); break;
							case 4: LoadEncryptor(preferences.Encryptor); break;
						} break;
					case System.Xml.XmlNodeType.EndElement:
						if (_pdfSymbols[_reader.Name] == 1) return; break;
				}
			}
		}

		private void LoadInfo(Obmevel.Report.Preferences.PDF.IInfo info)
		{
			// When the attribute is absent it yields Author. A name that is not in AuthorType
			// makes Enum.Parse throw ArgumentException.
			info.AuthorType = (Obmevel.Report.Preferences.PDF.AuthorType)Enum.Parse(typeof(Obmevel.Report.Preferences.PDF.AuthorType), GetAttribute("AuthorType", "Author"));
			info.ShowCreator = GetAttribute("ShowCreator", info.ShowCreator);
		}

		private void LoadViewer(Obmevel.Report.Preferences.PDF.IViewer viewer)
		{
			viewer.HideToolbar = GetAttribute("HideToolbar", viewer.HideToolbar);
			viewer.HideMenubar = GetAttribute("HideMenubar", viewer.HideMenubar);
			viewer.HideWindowUI = GetAttribute("HideWindowUI", viewer.HideWindowUI);
			viewer.FitWindow = GetAttribute("FitWindow", viewer.FitWindow);
			viewer.CenterWindow = GetAttribute("CenterWindow", viewer.CenterWindow);
		}

		private void LoadEncryptor(Obmevel.Report.Preferences.PDF.IEncryptor encryptor)
		{
			// Cipher is read before the empty check, so the short form <Encryptor Cipher="AES" />
			// still sets it. It is Default when absent.
			encryptor.Cipher = (Obmevel.Report.Preferences.PDF.Cipher)Enum.Parse(typeof(Obmevel.Report.Preferences.PDF.Cipher), GetAttribute("Cipher", "Default"));
			if (_reader.IsEmptyElement) return;
			while (true)
			{
				if (!Next()) break;
				if (!_encryptorSymbols.ContainsKey(_reader.Name)) continue;
				switch (_reader.NodeType)
				{
					case System.Xml.XmlNodeType.Element: short i = _encryptorSymbols[_reader.Name];
						switch (i)
						{
							// Password and permissions come only from child elements, so an empty
							// Encryptor leaves them unchanged.
							case 2: LoadPassword(encryptor.Password); break;
							case 3: LoadPermissions(encryptor.Permissions); break;
						} break;
					case System.Xml.XmlNodeType.EndElement:
						if (_encryptorSymbols[_reader.Name] == 1) return; break;
				}
			}
		}

		private void LoadPassword(Obmevel.Report.Preferences.PDF.IPassword password)
		{
			password.Owner = GetAttribute("Owner", password.Owner);
			password.User = GetAttribute("User", password.User);
		}

		private void LoadPermissions(Obmevel.Report.Preferences.PDF.IPermissions permissions)
		{
			permissions.Add = GetAttribute("Add", permissions.Add);
			permissions.Copy = GetAttribute("Copy", permissions.Copy);
			permissions.Modify = GetAttribute("Modify", permissions.Modify);
			permissions.Print = GetAttribute("Print", permissions.Print);
		}

		private void LoadPreferences(Obmevel.Report.Preferences.XPS.IPreferences preferences)
		{
			if (_reader.IsEmptyElement) return;
			while (true)
			{
				if (!Next()) break;
				if (!_xpsSymbols.ContainsKey(_reader.Name)) continue;
				switch (_reader.NodeType)
				{
					case System.Xml.XmlNodeType.Element: short i = _xpsSymbols[_reader.Name];
						switch (i)
						{
							case 2: LoadInfo(preferences.Info); break;
						} break;
					case System.Xml.XmlNodeType.EndElement:
						if (_xpsSymbols[_reader.Name] == 1) return; break;
				}
			}
		}

		private void LoadInfo(Obmevel.Report.Preferences.XPS.IInfo info)
		{
			// An absent attribute gives Creator, and an unknown name makes Enum.Parse throw.
			info.CreatorType = (Obmevel.Report.Preferences.XPS.CreatorType)Enum.Parse(typeof(Obmevel.Report.Preferences.XPS.CreatorType), GetAttribute("CreatorType", "Creator"));
		}

		private void LoadPreferences(Obmevel.Report.Preferences.Printing.IPreferences preferences)
		{
			// Printing preferences are read entirely from attributes, so this overload reads no
			// children and leaves the reader on its own element.
			preferences.PaperSize = (Obmevel.Report.Preferences.Printing.PaperSize)Enum.Parse(typeof(Obmevel.Report.Preferences.Printing.PaperSize), GetAttribute("PaperSize", "Default"));
			preferences.PaperOrientation = (Obmevel.Report.Preferences.Printing.PaperOrientation)Enum.Parse(typeof(Obmevel.Report.Preferences.Printing.PaperOrientation), GetAttribute("PaperOrientation", "Default"));
			preferences.FitToMargins = GetAttribute("FitToMargins", preferences.FitToMargins);
		}

		private void LoadAttachments()
		{
			if (_reader.IsEmptyElement) return;
			while (true)
			{
				if (!Next()) break;
				if (!_attachmentsSymbols.ContainsKey(_reader.Name)) continue;
				switch (_reader.NodeType)
				{
					case System.Xml.XmlNodeType.Element: short i = _attachmentsSymbols[_reader.Name];
						switch (i)
						{
							case 2: LoadAttachment(); break;
						} break;
					case System.Xml.XmlNodeType.EndElement:
						if (_attachmentsSymbols[_reader.Name] == 1) return; break;
				}
			}
		}

		private void LoadAttachment()
		{
			// An empty element holds no data, so nothing is attached and its attributes are never
			// read.
			if (_reader.IsEmptyElement) return;
			string name = GetAttribute("Name", null);
			string mimeType = GetAttribute("MimeType", null);
			string description = GetAttribute("Description", null);
			// The base64 content is decoded in chunks of up to 100000 bytes until the read returns
			// 0, and each chunk is appended to the stream.
			MemoryStream o = new MemoryStream();
			byte[] buffer = new byte[100000];
			int count;
			while ((count = _reader.ReadElementContentAsBase64(buffer, 0, buffer.Length)) > 0) o.Write(buffer, 0, count);
			// After the final read the reader has already moved beyond this element's end tag, and
			// the flag is raised right after that move.
			_current = true;
			// Rewinds the stream so Inflate starts at the first decoded byte. The inflated stream
			// then goes to AttachFile.
			o.Position = 0;
			o = _flateCompressor.Inflate(o);
			_report.AttachFile(o, name, mimeType, description);
		}

		private void LoadResources()
		{
			if (_reader.IsEmptyElement) return;
			while (true)
			{
				if (!Next()) break;
				if (!_resourcesSymbols.ContainsKey(_reader.Name)) continue;
				switch (_reader.NodeType)
				{
					case System.Xml.XmlNodeType.Element: short i = _resourcesSymbols[_reader.Name];
						switch (i)
						{
							case 2: LoadResource(ResourceType.Font); break;
							case 3: LoadResource(ResourceType.Image); break;
							case 4: LoadResource(ResourceType.Metafile); break;
						} break;
					case System.Xml.XmlNodeType.EndElement:
						if (_resourcesSymbols[_reader.Name] == 1) return; break;
				}
			}
		}

		private void LoadResource(ResourceType type)
		{
			if (_reader.IsEmptyElement) return;
			string id = GetAttribute("Id", null);
			// A missing, empty or repeated Id throws ArgumentException naming Id before any
			// content is read.
			if (string.IsNullOrEmpty(id) || _resources.ContainsKey(id)) throw new ArgumentException("Id");
			MemoryStream o = new MemoryStream();
			byte[] buffer = new byte[100000];
			string name = type.ToString();
			int count;
			while ((count = _reader.ReadElementContentAsBase64(buffer, 0, buffer.Length)) > 0) o.Write(buffer, 0, count);
			_current = true;
			// Image bytes are stored as decoded, while font and metafile bytes are inflated first.
			if (type != ResourceType.Image)
			{
				o.Position = 0;
				o = _flateCompressor.Inflate(o);
			}
			// ToArray copies out the whole content. GetFont later reads font bytes back through a
			// source of '#' followed by this Id.
			_resources.Add(id, o.ToArray());
		}

		private void LoadColors()
		{
			if (_reader.IsEmptyElement) return;
			while (true)
			{
				if (!Next()) break;
				if (!_colorsSymbols.ContainsKey(_reader.Name)) continue;
				switch (_reader.NodeType)
				{
					case System.Xml.XmlNodeType.Element: short i = _colorsSymbols[_reader.Name];
						switch (i)
						{
							case 2: LoadColor(); break;
						} break;
					case System.Xml.XmlNodeType.EndElement:
						if (_colorsSymbols[_reader.Name] == 1) return; break;
				}
			}
		}

		private void LoadColor()
		{
			string id = GetAttribute("Id", null);
			// The same id rules as LoadResource apply. A color without Value defaults to black.
			if (string.IsNullOrEmpty(id) || _linkedColors.ContainsKey(id)) throw new ArgumentException("Id");
			Graphics.Color color = GetAttribute("Value", Graphics.Colors.Black);
			_linkedColors.Add(id, color);
		}

		private void LoadPens()
		{
			if (_reader.IsEmptyElement) return;
			while (true)
			{
				if (!Next()) break;
				if (!_pensSymbols.ContainsKey(_reader.Name)) continue;
				switch (_reader.NodeType)
				{
					case System.Xml.XmlNodeType.Element: short i = _pensSymbols[_reader.Name];
						switch (i)
						{
							case 2: LoadPen(); break;
						} break;
					case System.Xml.XmlNodeType.EndElement:
						if (_pensSymbols[_reader.Name] == 1) return; break;
				}
			}
		}

		private void LoadPen()
		{
			string id = GetAttribute("Id", null);
			// The Pen element's own attributes, read with an empty path, fill the "Pen" category.
			if (string.IsNullOrEmpty(id) || _linkedPens.ContainsKey(id)) throw new ArgumentException("Id");
			PropertyCollection properties = new PropertyCollection();
			LoadPen("Pen", "", properties);
			Graphics.Pen pen = GetPen("Pen", properties);
			// When GetPen returns null, the id is left unregistered and no error is raised.
			if (pen != null) _linkedPens.Add(id, pen);
		}

		private void LoadBrushes()
		{
			if (_reader.IsEmptyElement) return;
			while (true)
			{
				if (!Next()) break;
				if (!_brushesSymbols.ContainsKey(_reader.Name)) continue;
				switch (_reader.NodeType)
				{
					case System.Xml.XmlNodeType.Element: short i = _brushesSymbols[_reader.Name];
						switch (i)
						{
							case 2: LoadBrush(); break;
						} break;
					case System.Xml.XmlNodeType.EndElement:
						if (_brushesSymbols[_reader.Name] == 1) return; break;
				}
			}
		}

		private void LoadBrush()
		{
			string id = GetAttribute("Id", null);
			if (string.IsNullOrEmpty(id) || _linkedBrushes.ContainsKey(id)) throw new ArgumentException("Id");
			PropertyCollection properties = new PropertyCollection();
			LoadBrush("Brush", "", properties);
			Graphics.Brush brush = GetBrush("Brush", properties);
			// A null brush leaves the id unregistered, just as in LoadPen.
			if (brush != null) _linkedBrushes.Add(id, brush);
		}

		private void LoadFonts()
		{
			if (_reader.IsEmptyElement) return;
			while (true)
			{
				if (!Next()) break;
				if (!_fontsSymbols.ContainsKey(_reader.Name)) continue;
				switch (_reader.NodeType)
				{
					case System.Xml.XmlNodeType.Element: short i = _fontsSymbols[_reader.Name];
						switch (i)
						{
							case 2: LoadFont(); break;
						} break;
					case System.Xml.XmlNodeType.EndElement:
						if (_fontsSymbols[_reader.Name] == 1) return; break;
				}
			}
		}

		private void LoadFont()
		{
			string id = GetAttribute("Id", null);
			if (string.IsNullOrEmpty(id) || _linkedFonts.ContainsKey(id)) throw new ArgumentException("Id");
			PropertyCollection properties = new PropertyCollection();
			// A Reference to a font that is already linked stores only its Id, so GetFont hands
			// back that same Font object and this id becomes an alias for it.
			LoadFont("Font", "", properties);
			Graphics.Font font = GetFont("Font", properties);
			if (font != null) _linkedFonts.Add(id, font);
		}

		private void LoadStyles()
		{
			if (_reader.IsEmptyElement) return;
			while (true)
			{
				if (!Next()) break;
				if (!_stylesSymbols.ContainsKey(_reader.Name)) continue;
				switch (_reader.NodeType)
				{
					case System.Xml.XmlNodeType.Element: short i = _stylesSymbols[_reader.Name];
						switch (i)
						{
							case 2: LoadStyle(); break;
						} break;
					case System.Xml.XmlNodeType.EndElement:
						if (_stylesSymbols[_reader.Name] == 1) return; break;
				}
			}
		}

		private void LoadStyle()
		{
			string id = GetAttribute("Id", null);
			if (string.IsNullOrEmpty(id) || _styles.ContainsKey(id)) throw new ArgumentException("Id");
			PropertyCollection properties = new PropertyCollection();
			// Both spacings default to 0 when absent.
			properties.SetValue("CharSpacing", GetAttribute("CharSpacing", 0.0f));
			properties.SetValue("WordSpacing", GetAttribute("WordSpacing", 0.0f));
			// Font data is layered in three passes: the shorthand Font attribute, then the dotted
			// Font.* attributes, then a Font child. Each pass keeps the earlier value for anything
			// it lacks, and once a linked Id is set the later passes return at once. For example,
			// shorthand values {Arial, 10} followed by Font.Bold="true" give bold Arial at
			// ToPoints("10").
			LoadFont("Font", properties, Obmevel.Utils.Converter.Split(GetAttribute("Font", null)));
			LoadFont("Font", "Font", properties);
			// Brush and Highlight are layered the same way as the font, each under its own
			// category.
			LoadBrush("Brush", properties, Obmevel.Utils.Converter.Split(GetAttribute("Brush", null)));
			LoadBrush("Brush", "Brush", properties);
			LoadBrush("Highlight", properties, Obmevel.Utils.Converter.Split(GetAttribute("Highlight", null)));
			LoadBrush("Highlight", "Highlight", properties);
			// Children are read only for a non-empty Style. Codes 2 to 4 read each child's own
			// attributes, using an empty path, into the same categories.
			if (!_reader.IsEmptyElement)
			{
				bool go = true;
				while (go)
				{
					// If the input ends before the closing tag, the method returns without
					// registering the style.
					if (!Next()) return;
					if (!_styleSymbols.ContainsKey(_reader.Name)) continue;
					switch (_reader.NodeType)
					{
						case System.Xml.XmlNodeType.Element: short i = _styleSymbols[_reader.Name];
							switch (i)
							{
								case 2: LoadFont("Font", "", properties); break;
								case 3: LoadBrush("Brush", "", properties); break;
								case 4: LoadBrush("Highlight", "", properties); break;
							} break;
						case System.Xml.XmlNodeType.EndElement:
							// The loop ends through a flag rather than a return, so the style is
							// still built and registered below.
							if (_styleSymbols[_reader.Name] == 1) go = false; break;
					}
				}
			}
			Graphics.Font font = GetFont("Font", properties);
			Graphics.Brush brush = GetBrush("Brush", properties);
			// A missing brush falls back to black, while Highlight stays null when none was given.
			if (brush == null) brush = Graphics.Brushes.Black;
			Text.Style style = new Text.Style(font, brush);
			// These checks run in order and each one overwrites the previous result. With several
			// flags set, SmallCaps beats AllCaps, which beats Superscript, which beats Subscript.
			if (properties.GetValue("Font.Subscript", false)) style.FontVariant = FontVariant.Subscript;
			if (properties.GetValue("Font.Superscript", false)) style.FontVariant = FontVariant.Superscript;
			if (properties.GetValue("Font.AllCaps", false)) style.FontVariant = FontVariant.AllCaps;
			if (properties.GetValue("Font.SmallCaps", false)) style.FontVariant = FontVariant.SmallCaps;
			style.Highlight = GetBrush("Highlight", properties);
			style.CharSpacing = properties.GetValue("CharSpacing", 0.0f);
			style.WordSpacing = properties.GetValue("WordSpacing", 0.0f);
			_styles.Add(id, style);
		}

		private Text.Style GetStyle(string id)
		{
			// A null or unknown id falls back to Text.Text.DefaultStyle instead of failing.
			if (id != null && _styles.ContainsKey(id)) return _styles[id];
			return Text.Text.DefaultStyle;
		}

		private Text.Style GetStyle(Graphics.Font font, Graphics.Brush brush)
		{
			// Inline styles are interned: the same font and brush pair returns the Style made
			// first, so matching runs share one instance.
			Text.Style.ShortHashKey hash = new Text.Style.ShortHashKey(font, brush);
			if (_inlineStyles.ContainsKey(hash)) return _inlineStyles[hash];
			Text.Style style = new Text.Style(font, brush);
			_inlineStyles.Add(hash, style);
			return style;
		}

		private void LoadFont(string category, PropertyCollection properties, string[] values)
		{
			if (values == null) return;
			int count = values.Length; if (count == 0) return;
			category += ".";
			string name = values[0];
			// A first value of '#' plus an id that is already linked sets only the Id and stops.
			// If the id is not linked, the whole value, '#' included, is kept as the font name.
			if (name[0] == '#')
			{
				string identifier = name.Substring(1);
				if (_linkedFonts.ContainsKey(identifier))
				{
					properties.SetValue(category + "Id", identifier);
					return;
				}
			}
			properties.SetValue(category + "Name", name);
			// With values {Arial, 12, Bold, Italic}, Font.Name is Arial, Font.Size comes from
			// ToPoints("12"), and Font.Bold and Font.Italic are set true. Flag names are used
			// exactly as given.
			if (count == 1) return;
			properties.SetValue(category + "Size", Obmevel.Utils.Converter.ToPoints(values[1]));
			for (int i = 2; i < count; i++) properties.SetValue(category + values[i], true);
		}

		private void LoadFont(string category, string path, PropertyCollection properties)
		{
			category += ".";
			// A font Id that is already set, by shorthand or an earlier pass, locks the font, and
			// everything below is skipped.
			if (properties.ContainsKey(category + "Id")) return;
			// The path prefixes the attribute names. Path "Font" reads Font.Name, Font.Size and so
			// on, while an empty path reads Name and Size on the current element.
			if (path != "") path += ".";
			string reference = GetAttribute(path + "Reference", null);
			if (reference != null)
			{
				// The first character, the '#' marker, is dropped. An unknown reference sets
				// nothing and also skips the plain attributes in the else branch.
				string identifier = reference.Substring(1);
				if (_linkedFonts.ContainsKey(identifier))
				{
					properties.SetValue(category + "Id", identifier);
					return;
				}
			}
			else
			{
				// Flags from the Style attribute go in first, so an explicit Bold, Italic or
				// similar attribute read below overrides them.
				LoadFontStyle(category, properties, Obmevel.Utils.Converter.Split(GetAttribute(path + "Style", null)));
				properties.SetValue(category + "Source", GetAttribute(path + "Source", properties.GetValue(category + "Source", (string)null)));
				// Each property falls back on the value already collected, then on Arial, 12 or
				// false. It therefore changes only when this element names it.
				properties.SetValue(category + "Name", GetAttribute(path + "Name", properties.GetValue(category + "Name", "Arial")));
				properties.SetValue(category + "Size", GetAttribute(path + "Size", properties.GetValue(category + "Size", 12f)));
				properties.SetValue(category + "Bold", GetAttribute(path + "Bold", properties.GetValue(category + "Bold", false)));
				properties.SetValue(category + "Italic", GetAttribute(path + "Italic", properties.GetValue(category + "Italic", false)));
				properties.SetValue(category + "Strikeout", GetAttribute(path + "Strikeout", properties.GetValue(category + "Strikeout", false)));
				properties.SetValue(category + "DoubleStrikeout", GetAttribute(path + "DoubleStrikeout", properties.GetValue(category + "DoubleStrikeout", false)));
				properties.SetValue(category + "Underline", GetAttribute(path + "Underline", properties.GetValue(category + "Underline", false)));
				properties.SetValue(category + "DoubleUnderline", GetAttribute(path + "DoubleUnderline", properties.GetValue(category + "DoubleUnderline", false)));
				properties.SetValue(category + "Subscript", GetAttribute(path + "Subscript", properties.GetValue(category + "Subscript", false)));
				properties.SetValue(category + "Superscript", GetAttribute(path + "Superscript", properties.GetValue(category + "Superscript", false)));
				properties.SetValue(category + "AllCaps", GetAttribute(path + "AllCaps", properties.GetValue(category + "AllCaps", false)));
				properties.SetValue(category + "SmallCaps", GetAttribute(path + "SmallCaps", properties.GetValue(category + "SmallCaps", false)));
				// Embed and Subset are stored only when the attribute is present, so GetFont
				// touches the font preferences only in that case.
				if (ContainsAttribute(path + "Embed")) properties.SetValue(category + "Embed", GetAttribute(path + "Embed", properties.GetValue(category + "Embed", false)));
				if (ContainsAttribute(path + "Subset")) properties.SetValue(category + "Subset", GetAttribute(path + "Subset", properties.GetValue(category + "Subset", false)));
			}
		}

		private void LoadFontStyle(string category, PropertyCollection properties, string[] values)
		{
			if (values == null) return;
			// Each listed value becomes a true flag under the category, with no check against the
			// known flag names.
			foreach (string value in values) properties.SetValue(category + value, true);
		}

		private Graphics.Font GetFont(string category, PropertyCollection properties)
		{
			category += ".";
			// A linked Id takes precedence over every other property and returns the registered
			// font. Both LoadFont overloads store an Id only after finding it in _linkedFonts.
			if (properties.ContainsKey(category + "Id"))
			{
				string identifier = properties.GetValue(category + "Id", (string)null);
				return _linkedFonts[identifier];
			}
			string source = properties.GetValue(category + "Source", (string)null);
			string name = properties.GetValue(category + "Name", "Arial");
			float size = properties.GetValue(category + "Size", 12f);
			// The style is built bit by bit; for example, Bold plus Underline gives Regular | Bold
			// | Underline. Subscript, Superscript, AllCaps and SmallCaps are not font styles, and
			// LoadStyle applies them.
			Graphics.FontStyle style = Graphics.FontStyle.Regular;
			if (properties.GetValue(category + "Bold", false)) style |= Graphics.FontStyle.Bold;
			if (properties.GetValue(category + "Italic", false)) style |= Graphics.FontStyle.Italic;
			if (properties.GetValue(category + "Strikeout", false)) style |= Graphics.FontStyle.Strikeout;
			if (properties.GetValue(category + "DoubleStrikeout", false)) style |= Graphics.FontStyle.DoubleStrikeout;
			if (properties.GetValue(category + "Underline", false)) style |= Graphics.FontStyle.Underline;
			if (properties.GetValue(category + "DoubleUnderline", false)) style |= Graphics.FontStyle.DoubleUnderline;
			Graphics.Font font = GetFont(name, size, style, source);
			// Embed and Subset are written onto the returned font's preferences only when they
			// were collected.
			if (properties.ContainsKey(category + "Embed")) font.Preferences.Embed = properties.GetValue(category + "Embed", false);
			if (properties.ContainsKey(category + "Subset")) font.Preferences.Subset = properties.GetValue(category + "Subset", false);
			return font;
		}

		private Graphics.Font GetFont(string name, float size, Graphics.FontStyle style, string source)
		{
			// Fonts are cached by name, size and style, so repeated requests return one Font.
			Graphics.Font.HashKey hash = new Graphics.Font.HashKey(name, size, style);
			if (_fonts.ContainsKey(hash)) return _fonts[hash];
			Graphics.Font font;
			if (source != null)
			{
				// A source of '#' plus an id uses resource bytes loaded earlier, and a missing id
				// makes the dictionary throw KeyNotFoundException. "Loader:" followed by a name
				// passes the name to the report's FontLoader, so "Loader:Serif" gives "Serif". Any
				// other source goes through the report's PathResolver when one is set, or is used
				// as is. With no source the font is built by name alone.
				if (source[0] == '#') font = new Graphics.Font(name, size, style, _resources[source.Substring(1)]);
				else if (_report.FontLoader != null && source.StartsWith("Loader:")) font = _report.FontLoader.Load(source.Substring(7));
				else if (_report.PathResolver != null) font = new Graphics.Font(name, size, style, _report.PathResolver.Resolve(source));
				else font = new Graphics.Font(name, size, style, source);
			}
			else font = new Graphics.Font(name, size, style);
			// Only fonts created here enter the cache, because linked fonts are returned before
			// this point.
			_fonts.Add(hash, font);
			return font;
		}
		#endregion //----- Declarations: Methods -----
	}
}
