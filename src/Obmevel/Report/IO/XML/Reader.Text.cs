/*
 * Parses the XML markup for quick-table container cells and rich text into report objects, reading
 * forward through the shared _reader. Each layout-aware loader gathers settings into a
 * PropertyCollection from three sources in turn: a compact attribute split into parts, dotted
 * attributes such as "Indents.Left", and child elements. Only after reading them does it build one
 * object per category and assign it, skipping categories that were never given. Child elements are
 * dispatched by looking their names up in per-context symbol tables that map names to short codes;
 * an end tag whose name maps to 1 closes the element being read. The inline text loaders call one
 * another recursively and pass a style and hyperlink down, so nested runs inherit them; each
 * returns on its own closing tag.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Xml;

using Obmevel.Graphics;
using static Obmevel.Graphics.Image.Compressors;
using static Obmevel.Graphics.Image.Converters;
using Obmevel.Utils;

using Obmevel.Report.QuickTable;
using Obmevel.Report.Text;
using SR = Obmevel.Report;
using Converter = Obmevel.Utils.Converter;

namespace Obmevel.Report.IO.XML {
    internal partial class Reader {

        #region Quick Table Container Cell

        /// <summary>
        /// Loads the quick table container cell.
        /// </summary>
        /// <param name="cell">The cell.</param>
        private void LoadQuickTableContainerCell(IContainerCell cell) {
            // The current ColSpan is passed as the default, so a cell without the attribute keeps
            // the span it already had.
            cell.ColSpan = GetAttribute("ColSpan", cell.ColSpan);

            // Holds every layout setting of the cell by key until the end of the method, so one
            // category can be built from several sources at once. The compact attribute is read
            // first, then the dotted attributes, then child elements inside the loop below.
            PropertyCollection properties = new PropertyCollection();
            // Each category is read twice in a row: first from one attribute whose value
            // Converter.Split breaks into parts, then from attributes named with the category and
            // a dot. The dotted form is applied second.
            LoadAlignment("Alignment", properties, Converter.Split(GetAttribute("Alignment", null)));
            LoadAlignment("Alignment", "Alignment", properties);
            LoadBorders("Borders", properties, Converter.Split(GetAttribute("Borders", null)));
            LoadBorders("Borders", "Borders", properties);
            LoadSpacings("Spacings", properties, Converter.Split(GetAttribute("Spacings", null)));
            LoadSpacings("Spacings", "Spacings", properties);
            LoadPaddings("Paddings", properties, Converter.Split(GetAttribute("Paddings", null)));
            LoadPaddings("Paddings", "Paddings", properties);
            LoadBackground("Background", properties, Converter.Split(GetAttribute("Background", null)));
            LoadBackground("Background", "Background", properties);

            // An empty element such as a self-closing cell has no children and no end tag to wait
            // for, so only the attribute settings apply.
            if (!_reader.IsEmptyElement) {
                bool reading = true;
                while (reading) {
                    // Next moves the reader on; when it reports false the method returns at once,
                    // and the layout collected so far is not assigned to the cell.
                    if (!Next()) { return; }

                    // Names missing from this table are passed over, and so are node types other
                    // than element start and end tag.
                    if (_quickTableContainerCellSymbols.ContainsKey(_reader.Name)) {
                        // The short code, not the name, selects the action; every context has its
                        // own table, so the same code can mean a different element elsewhere.
                        short kind = _quickTableContainerCellSymbols[_reader.Name];

                        switch (_reader.NodeType) {
                            case XmlNodeType.Element:
                                switch (kind) {
                                    // With an empty path the loader reads the setting from the
                                    // child element's own attributes and writes it under the same
                                    // category key as the attribute forms. Since children are read
                                    // last, they take precedence.
                                    case 2: // Alignment
                                        LoadAlignment("Alignment", "", properties);
                                        continue;
                                    case 3: // Borders
                                        LoadBorders("Borders", "", properties);
                                        continue;
                                    case 4: // Spacings
                                        LoadSpacings("Spacings", "", properties);
                                        continue;
                                    case 5: // Paddings
                                        LoadPaddings("Paddings", "", properties);
                                        continue;
                                    case 6: // Background
                                        LoadBackground("Background", "", properties);
                                        continue;
                                    case 7: // QuickText
                                        // The Content attribute becomes the quick text's initial
                                        // content before LoadQuickText reads the rest of the
                                        // element; a missing attribute passes null.
                                        LoadQuickText(cell.AddQuickText(GetAttribute("Content", null)));
                                        continue;
                                    case 8: // QuickImage
                                        // Source, Converter and Compressor are read from the same
                                        // element; converter and compressor come from split
                                        // attribute values, and GetImage combines all three into
                                        // the image to be added.
                                        string sourceQuickImage = GetAttribute("Source", null);
                                        Obmevel.Graphics.Image.Converters.Converter imageConverterQuickImage = LoadImageConverter(Converter.Split(GetAttribute("Converter", null)));
                                        Compressor imageCompressorQuickImage = LoadImageCompressor(Converter.Split(GetAttribute("Compressor", null)));
                                        Obmevel.Graphics.Image quickImage = GetImage(sourceQuickImage, imageConverterQuickImage, imageCompressorQuickImage);
                                        // The cell creates the child and returns it, and the
                                        // loader then fills it from the current element.
                                        LoadQuickImage(cell.AddQuickImage(quickImage));
                                        continue;
                                    case 9: // QuickList
                                        LoadQuickList(cell.AddQuickList());
                                        continue;
                                    case 10: // QuickTable
                                        LoadQuickTable(cell.AddQuickTable());
                                        continue;
                                    case 11: // Text
                                        LoadText(cell.AddText());
                                        continue;
                                    case 12: // Image
                                        // Same steps as the quick image above, but the result is
                                        // added as a full Image element.
                                        string sourceImage = GetAttribute("Source", null);
                                        Obmevel.Graphics.Image.Converters.Converter imageConverterImage = LoadImageConverter(Converter.Split(GetAttribute("Converter", null)));
                                        Compressor imageCompressorImage = LoadImageCompressor(Converter.Split(GetAttribute("Compressor", null)));
                                        Obmevel.Graphics.Image image = GetImage(sourceImage, imageConverterImage, imageCompressorImage);
                                        LoadImage(cell.AddImage(image));
                                        continue;
                                    case 13: // Metafile
                                        // A metafile is resolved from Source alone, with no
                                        // converter or compressor.
                                        LoadMetafile(cell.AddMetafile(GetMetafile(GetAttribute("Source", null))));
                                        continue;
                                    case 14: // Rule
                                        LoadRule(cell.AddRule());
                                        continue;
                                    case 15: // Gap
                                        LoadGap(cell.AddGap());
                                        continue;
                                    case 16: // Group
                                        LoadGroup(cell.AddGroup());
                                        continue;
                                    case 17: // Chain
                                        LoadChain(cell.AddChain());
                                        continue;
                                    case 18: // Band
                                        LoadBand(cell.AddBand());
                                        continue;
                                    case 19: // Table
                                        LoadTable(cell.AddTable());
                                        continue;
                                    case 20: // Grid
                                        LoadGrid(cell.AddGrid());
                                        continue;
                                    case 21: // Flow
                                        LoadFlow(cell.AddFlow());
                                        continue;
                                    case 22: // List
                                        LoadList(cell.AddList());
                                        continue;
                                    case 23: // Tree
                                        LoadTree(cell.AddTree());
                                        continue;
                                    case 24: // Site
                                        LoadSite(cell.AddSite());
                                        continue;
                                    case 25: // Canvas
                                        LoadCanvas(cell.AddCanvas());
                                        continue;
                                    case 26: // Rotator
                                        LoadRotator(cell.AddRotator());
                                        continue;
                                    case 27: // Container
                                        // The new container is created under the value of its Name
                                        // attribute.
                                        LoadContainer(cell.AddContainer(GetAttribute("Name", null)));
                                        continue;
                                    case 28: // Condition
                                        // The Container attribute is used as a key into
                                        // _containers, so the named container has to be present
                                        // there by the time the condition is read. Fit defaults to
                                        // false.
                                        LoadCondition(cell.AddCondition(this._containers[GetAttribute("Container", null)], GetAttribute("Fit", false)));
                                        continue;
                                    case 29: // Stretcher
                                        LoadStretcher(cell.AddStretcher());
                                        continue;
                                    case 30: // Dummy
                                        // Dummy and PageBreak take no settings, so they are added
                                        // without any loader call.
                                        cell.AddDummy(); continue;
                                    case 31: // PageBreak
                                        cell.AddPageBreak(); continue;
                                    case 32: // TOC
                                        LoadTOC(cell.AddTOC());
                                        continue;
                                    case 33: // Index
                                        LoadIndex(cell.AddIndex());
                                        continue;
                                    // Codes without a case, including 1 on an element start, are
                                    // ignored and reading goes on.
                                    default:
                                        continue;
                                }

                            case XmlNodeType.EndElement:
                                // Only the closing tag with code 1 ends the loop; other end tags
                                // found here are ignored.
                                if (kind == 1) { reading = false; }
                                continue;
                        }
                    }
                }

            }

            // Objects are built only after all sources were read, so a category set partly by an
            // attribute and partly by a child element comes out as one value. A null result means
            // nothing was given and the cell keeps what it had.
            ContentAlignment alignment = GetContentAlignment("Alignment", properties);
            Borders borders = GetBorders("Borders", properties);
            Spacings spacings = GetSpacings("Spacings", properties);
            Paddings paddings = GetPaddings("Paddings", properties);
            Background background = GetBackground("Background", properties);

            if (alignment != null) { cell.Alignment = alignment; }
            if (borders != null) { cell.Borders = borders; }
            if (spacings != null) { cell.Spacings = spacings; }
            if (paddings != null) { cell.Paddings = paddings; }
            if (background != null) { cell.Background = background; }
        }

        #endregion

        #region Text

        /// <summary>
        /// Loads all text.
        /// </summary>
        /// <param name="text">The text container.</param>
        private void LoadText(IText text) {
            // A pattern name that is not registered in _textPatterns is skipped without error.
            // Applying the pattern first lets every setting read below override it.
            string patternName = GetAttribute("Pattern", null);
            if (patternName != null && _textPatterns.ContainsKey(patternName)) {
                text.ApplyPattern(_textPatterns[patternName]);
            }

            // Starts from the text's current style, which already reflects any pattern, and lets
            // LoadStyle adjust it from the element.
            Obmevel.Report.Text.Style style = LoadStyle(text.Style);

            // This collection first serves for Font and Brush and is then reused for the layout
            // categories.
            PropertyCollection properties = new PropertyCollection();

            // A new style is made only when Font or Brush is given; the one that is missing keeps
            // its value from the loaded style. For example, Brush alone keeps style.Font and
            // replaces only the brush.
            if (ContainsAttribute("Font") || ContainsAttribute("Brush")) {
                Obmevel.Graphics.Font font = style.Font;
                Obmevel.Graphics.Brush brush = style.Brush;

                if (ContainsAttribute("Font")) {
                    LoadFont("Font", properties, Converter.Split(GetAttribute("Font", null)));
                    font = GetFont("Font", properties);
                }

                if (ContainsAttribute("Brush")) {
                    LoadBrush("Brush", properties, Converter.Split(GetAttribute("Brush", null)));
                    brush = GetBrush("Brush", properties);
                }

                style = GetStyle(font, brush);
            }
            // Clearing drops the Font and Brush entries, so from here on the collection holds only
            // layout categories.
            properties.Clear();

            // Set before the content loop runs, so LoadTextBody, which reads text.Style, uses this
            // style for every run.
            text.Style = style;

            // The current heading's name is the default, so a missing attribute leaves the heading
            // unchanged; Enum.Parse is case sensitive here and throws for a name that is not a
            // TextHeading member.
            text.Heading = (TextHeading)Enum.Parse(typeof(TextHeading), GetAttribute("Heading", text.Heading.ToString()));

            // Each of these passes the current value as the default, so only attributes that are
            // present change the text.
            text.Caption = GetAttribute("Caption", text.Caption);
            text.Interval = GetAttribute("Interval", text.Interval);
            text.Width = LoadWidth(text.Width);
            text.Height = LoadHeight(text.Height);
            text.KeepSolid = GetAttribute("KeepSolid", text.KeepSolid);

            // The literal value Default resets the setting to a new default instance; any other
            // value is split and stored as the compact form. A dotted attribute or child element
            // can still set the category later, and then its value replaces the reset at the end
            // of the method.
            if (ContainsAttribute("Alignment", "Default")) { text.Alignment = new TextAlignment(); }
            else { LoadAlignment("Alignment", properties, Converter.Split(GetAttribute("Alignment", null))); }

            if (ContainsAttribute("Indents", "Default")) { text.Indents = new Obmevel.Report.Text.Indents(); }
            else { LoadTextIndents("Indents", properties, Converter.Split(GetAttribute("Indents", null))); }

            if (ContainsAttribute("Tabs", "Default")) { text.Tabs = new Obmevel.Report.Text.Tabs(); }
            else { LoadTextTabs("Tabs", properties, Converter.Split(GetAttribute("Tabs", null))); }

            if (ContainsAttribute("Borders", "Default")) { text.Borders = new Borders(); }
            else { LoadBorders("Borders", properties, Converter.Split(GetAttribute("Borders", null))); }

            if (ContainsAttribute("Spacings", "Default")) { text.Spacings = new Spacings(); }
            else { LoadSpacings("Spacings", properties, Converter.Split(GetAttribute("Spacings", null))); }

            if (ContainsAttribute("Paddings", "Default")) { text.Paddings = new Paddings(); }
            else { LoadPaddings("Paddings", properties, Converter.Split(GetAttribute("Paddings", null))); }

            if (ContainsAttribute("Background", "Default")) { text.Background = new Background(); }
            else { LoadBackground("Background", properties, Converter.Split(GetAttribute("Background", null))); }

            // Вложенные настройки
            LoadAlignment("Alignment", "Alignment", properties);
            // Dotted attributes such as Indents.Left are read after the compact ones and write the
            // same keys.
            LoadTextIndents("Indents", "Indents", properties);
            LoadTextTabs("Tabs", "Tabs", properties);
            LoadBorders("Borders", "Borders", properties);
            LoadSpacings("Spacings", "Spacings", properties);
            LoadPaddings("Paddings", "Paddings", properties);
            LoadBackground("Background", "Background", properties);

            if (!_reader.IsEmptyElement) {
                // All whitespace is reported while the content is read, so spaces and line breaks
                // between inline elements become part of the text. It is set to None once the
                // element is done.
                _reader.WhitespaceHandling = WhitespaceHandling.All;

                // hasBody turns true at the first Body child; after that, loose text and inline
                // elements are skipped, while layout children are still read.
                bool hasBody = false;
                bool reading = true;
                while (reading) {
                    // Reaching the end of the input stops the loop without an error, and the
                    // whitespace setting below is still applied.
                    if (_reader.EOF) { break; }

                    // Read is called directly rather than Next so that text and whitespace nodes
                    // reach the switch.
                    _reader.Read();

                    switch (_reader.NodeType) {
                        case XmlNodeType.Text:
                        case XmlNodeType.Whitespace:
                            // Loose text before any Body uses the element's style and carries no
                            // hyperlink.
                            if (!hasBody) { text.AddContent(_reader.Value, style, null); }
                            break;
                        case XmlNodeType.Element:
                            // An unknown element name is skipped, but the loop goes on reading
                            // inside it, so its text is still added as loose content.
                            if (_textSymbols.ContainsKey(_reader.Name)) {
                                short kind = _textSymbols[_reader.Name];

                                switch (kind) {
                                    case 2: // Alignment
                                        LoadAlignment("Alignment", "", properties);
                                        break;
                                    case 3: // Indents
                                        LoadTextIndents("Indents", "", properties);
                                        break;
                                    case 4: // Tabs
                                        LoadTextTabs("Tabs", "", properties);
                                        break;
                                    case 5: // Borders
                                        LoadBorders("Borders", "", properties);
                                        break;
                                    case 6: // Spacings
                                        LoadSpacings("Spacings", "", properties);
                                        break;
                                    case 7: // Paddings
                                        LoadPaddings("Paddings", "", properties);
                                        break;
                                    case 8: // Background
                                        LoadBackground("Background", "", properties);
                                        break;
                                    case 9: // LineNumbering
                                        // Line numbering and the first-letter setting replace any
                                        // earlier value and are read even after a Body.
                                        text.LineNumbering = LoadTextLineNumbering();
                                        break;
                                    case 10: // FirstLetter
                                        text.FirstLetter = LoadTextFirstLetter();
                                        break;
                                    case 11: // Body
                                        // Only the first Body counts. text.Clear discards loose
                                        // text and inline items already added before it, so the
                                        // Body supplies the whole content; a later Body is
                                        // ignored.
                                        if (!hasBody) {
                                            hasBody = true;
                                            text.Clear();
                                            LoadTextBody(text);
                                        }
                                        break;
                                    case 12: // Link
                                        if (!hasBody) { LoadTextLink(text, style); }
                                        break;
                                    case 13: // Block
                                        if (!hasBody) { LoadTextBlock(text, style, null); }
                                        break;
                                    case 14: // MergeCode
                                        if (!hasBody) { LoadTextMergeCode(text, style, null); }
                                        break;
                                    case 15: // DateTime
                                        if (!hasBody) { LoadTextDateTime(text, style, null); }
                                        break;
                                    case 16: // PageNumber
                                        if (!hasBody) { LoadTextPageNumber(text, style, null); }
                                        break;
                                    case 17: // Leader
                                        if (!hasBody) { LoadTextLeader(text, style, null); }
                                        break;
                                    case 18: // Target
                                        if (!hasBody) { LoadTextTarget(text); }
                                        break;
                                    case 19: // Image
                                        if (!hasBody) { LoadTextImage(text, null); }
                                        break;
                                    case 20: // Bold
                                        if (!hasBody) { LoadBoldText(text, style, null); }
                                        break;
                                    case 21: // Italic
                                        if (!hasBody) { LoadItalicText(text, style, null); }
                                        break;
                                    case 22: // Underlined
                                        if (!hasBody) { LoadUnderlinedText(text, style, null); }
                                        break;
                                    case 23: // AllCaps
                                        if (!hasBody) { LoadAllCapsText(text, style, null); }
                                        break;
                                    case 24: // SmallCaps
                                        if (!hasBody) { LoadSmallCapsText(text, style, null); }
                                        break;
                                    case 25: // Injector
                                        if (!hasBody) { LoadTextInjector(text, style, null); }
                                        break;
                                }
                            }
                            break;
                        case XmlNodeType.EndElement:
                            // Only the closing tag whose name maps to 1 ends the loop; end tags of
                            // nested inline elements are consumed by their own loaders.
                            if (_textSymbols.ContainsKey(_reader.Name) && _textSymbols[_reader.Name] == 1) { reading = false; }
                            break;
                    }
                }

                // Whitespace handling is set back to None once the content has been read.
                _reader.WhitespaceHandling = WhitespaceHandling.None;
            }

            // Only non-null results are assigned, so a category reset by Default stays reset
            // unless a later source gave it a value.
            TextAlignment alignment = GetTextAlignment("Alignment", properties);
            Obmevel.Report.Text.Indents indents = GetTextIndents("Indents", properties);
            Obmevel.Report.Text.Tabs tabs = GetTextTabs("Tabs", properties);
            Borders borders = GetBorders("Borders", properties);
            Spacings spacings = GetSpacings("Spacings", properties);
            Paddings paddings = GetPaddings("Paddings", properties);
            Background background = GetBackground("Background", properties);

            if (alignment != null) { text.Alignment = alignment; }
            if (indents != null) { text.Indents = indents; }
            if (tabs != null) { text.Tabs = tabs; }
            if (borders != null) { text.Borders = borders; }
            if (spacings != null) { text.Spacings = spacings; }
            if (paddings != null) { text.Paddings = paddings; }
            if (background != null) { text.Background = background; }
        }

        /// <summary>
        /// Loads text indents.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="properties">The properties</param>
        /// <param name="values">The values.</param>
        private void LoadTextIndents(string category, PropertyCollection properties, string[] values) {
            // A missing or empty list leaves the properties untouched.
            if (values == null || values.Length == 0) { return; }
            // Keys take the form of the category, a dot and the side name, for example
            // "Indents.Left".
            category += ".";
            switch (values.Length) {
                // One value sets all three indents: "6" stores ToPoints("6") under First, Left and
                // Right.
                case 1:
                    properties.SetValue(category + "First", Converter.ToPoints(values[0]));
                    properties.SetValue(category + "Left", Converter.ToPoints(values[0]));
                    properties.SetValue(category + "Right", Converter.ToPoints(values[0]));
                    break;
                // Two values set Left and Right and leave First as it was; "10 20" gives Left from
                // "10" and Right from "20".
                case 2:
                    properties.SetValue(category + "Left", Converter.ToPoints(values[0]));
                    properties.SetValue(category + "Right", Converter.ToPoints(values[1]));
                    break;
                // Three values are taken as First, Left and Right in that order; four or more
                // match no case and nothing is stored.
                case 3:
                    properties.SetValue(category + "First", Converter.ToPoints(values[0]));
                    properties.SetValue(category + "Left", Converter.ToPoints(values[1]));
                    properties.SetValue(category + "Right", Converter.ToPoints(values[2]));
                    break;
            }
        }

        /// <summary>
        /// Loads text indents.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="path">The path.</param>
        /// <param name="properties">The properties.</param>
        private void LoadTextIndents(string category, string path, PropertyCollection properties) {
            category += ".";
            // An empty path means the attributes sit directly on a child element, so "Left" is
            // read; a path of "Indents" reads "Indents.Left" instead.
            if (path != "") { path += "."; }

            // Each side is stored only when its attribute is present, so a side not mentioned
            // keeps the value set by the compact form; the 0 default never comes into play.
            if (ContainsAttribute(path + "First")) { properties.SetValue(category + "First", GetAttribute(path + "First", 0f)); }
            if (ContainsAttribute(path + "Left")) { properties.SetValue(category + "Left", GetAttribute(path + "Left", 0f)); }
            if (ContainsAttribute(path + "Right")) { properties.SetValue(category + "Right", GetAttribute(path + "Right", 0f)); }
        }

        /// <summary>
        /// Gets the text indents.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="properties">The properties.</param>
        /// <returns>The indents, or null.</returns>
        private Obmevel.Report.Text.Indents GetTextIndents(string category, PropertyCollection properties) {
            category += ".";
            // An indents object is built when any one of the three keys exists, and sides that
            // were never set become 0. With only Indents.Left stored as 12, the result is
            // Indents(0, 12, 0).
            if (properties.ContainsKey(category + "First") || properties.ContainsKey(category + "Left") || properties.ContainsKey(category + "Right")) {
                float _first = (float)properties.GetValue(category + "First", 0f);
                float _left = (float)properties.GetValue(category + "Left", 0f);
                float _right = (float)properties.GetValue(category + "Right", 0f);

                return new Obmevel.Report.Text.Indents(_first, _left, _right);
            }

            // Null tells the caller nothing was given, so the text keeps its current indents.
            return null;
        }

        /// <summary>
        /// Loads text tabs.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="properties">The properties.</param>
        /// <param name="values">The values.</param>
        private void LoadTextTabs(string category, PropertyCollection properties, string[] values) {
            if (values == null) { return; }
            int count = values.Length;
            if (count == 0) { return; }

            // Tabs are stored as one object under the bare category key, with no dot. An existing
            // object is reused, so later sources add to what earlier ones set.
            SR.Text.Tabs item = (SR.Text.Tabs)properties.GetValue(category, (object)null);
            if (item == null) { item = new SR.Text.Tabs(); }
            // Stored before it is changed; the settings below act on the same instance.
            properties.SetValue(category, item);

            // The first value is the default tab offset, converted to points. "20 Dots" sets the
            // offset from "20" and the leader to Dots; values after the second are ignored.
            item.Default.Offset = Converter.ToPoints(values[0]);
            if (count == 1) { return; }

            // The second value has to name a LeaderFormat member exactly, or Enum.Parse throws.
            item.Default.Leader = (LeaderFormat)Enum.Parse(typeof(LeaderFormat), values[1]);
        }

        /// <summary>
        /// Loads text tabs.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="path">The path.</param>
        /// <param name="properties">The properties.</param>
        private void LoadTextTabs(string category, string path, PropertyCollection properties) {
            if (path != "") { path += "."; }

            // Starts from the object already stored by the compact form, if any, so both sources
            // end up in one Tabs.
            SR.Text.Tabs item = (SR.Text.Tabs)properties.GetValue(category, (object)null);
            if (item == null) { item = new SR.Text.Tabs(); }

            // Offset and Leader store the object only when present, so with a non-empty path and
            // neither attribute nothing is stored and GetTextTabs can still return null.
            if (ContainsAttribute(path + "Offset")) { item.Default.Offset = GetAttribute(path + "Offset", item.Default.Offset); properties.SetValue(category, item); }
            if (ContainsAttribute(path + "Leader")) { item.Default.Leader = (LeaderFormat)Enum.Parse(typeof(LeaderFormat), GetAttribute(path + "Leader", item.Default.Leader.ToString())); properties.SetValue(category, item); }

            // An empty path means the reader is on a Tabs child element: the object is stored
            // whether or not it has attributes, and its Tab children are read into it.
            if (path == "") {
                properties.SetValue(category, item);

                // A self-closing Tabs element has no Tab children to read.
                if (!_reader.IsEmptyElement) {
                    bool reading = true;
                    while (reading) {
                        // When Next reports false the method returns; the object is already
                        // stored, so tabs read so far are kept.
                        if (!Next()) { return; }

                        if (_textTabsSymbols.ContainsKey(_reader.Name)) {
                            short kind = _textTabsSymbols[_reader.Name];

                            switch (_reader.NodeType) {
                                case XmlNodeType.Element:
                                    switch (kind) {
                                        case 2: // Tab
                                            // Each Tab child adds one tab stop to the shared
                                            // object.
                                            LoadTextTab(item);
                                            continue;
                                        default:
                                            continue;
                                    }

                                case XmlNodeType.EndElement:
                                    // The Tabs element's own closing tag, code 1, ends the loop.
                                    if (kind == 1) { reading = false; }
                                    continue;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads the text tab.
        /// </summary>
        /// <param name="tabs">The tabs.</param>
        private void LoadTextTab(SR.Text.Tabs tabs) {
            // A Tab without Offset is placed at 35, and one without Leader uses Spaces; a Leader
            // value must name a LeaderFormat member exactly.
            float offset = GetAttribute("Offset", 35f);
            LeaderFormat leader = (LeaderFormat)Enum.Parse(typeof(LeaderFormat), GetAttribute("Leader", "Spaces"));

            tabs.AddTab(offset, leader);
        }

        /// <summary>
        /// Gets the text tabs.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="properties">The properties.</param>
        /// <returns>SR.Text.Tabs</returns>
        private SR.Text.Tabs GetTextTabs(string category, PropertyCollection properties) {
            // Returns null when no source stored a tabs object under the category.
            return (Obmevel.Report.Text.Tabs)properties.GetValue(category, (object)null);
        }

        /// <summary>
        /// Loads the text body.
        /// </summary>
        /// <param name="text">The text container.</param>
        private void LoadTextBody(IText text) {
            // An empty Body adds nothing, and LoadText has already cleared the text before calling
            // here.
            if (_reader.IsEmptyElement) { return; }

            // Reads until the Body's closing tag, code 1, or the end of the input; every run
            // inside uses text.Style and no hyperlink.
            while (true) {
                if (_reader.EOF) { return; }

                _reader.Read();

                switch (_reader.NodeType) {
                    case XmlNodeType.Element:
                        // An unknown element is skipped, but the text inside it is still read by
                        // this loop and added as plain content.
                        if (!_textBodySymbols.ContainsKey(_reader.Name)) { continue; }
                        short kind = _textBodySymbols[_reader.Name];

                        switch (kind) {
                            case 2: // Link
                                LoadTextLink(text, text.Style);
                                continue;
                            case 3: // Block
                                LoadTextBlock(text, text.Style, null);
                                continue;
                            case 4: // MergeCode
                                LoadTextMergeCode(text, text.Style, null);
                                continue;
                            case 5: // DateTime
                                LoadTextDateTime(text, text.Style, null);
                                continue;
                            case 6: // PageNumber
                                LoadTextPageNumber(text, text.Style, null);
                                continue;
                            case 7: // Leader
                                LoadTextLeader(text, text.Style, null);
                                continue;
                            case 8: // Target
                                LoadTextTarget(text);
                                continue;
                            case 9: // Image
                                LoadTextImage(text, null);
                                continue;
                            case 10: // Bold
                                LoadBoldText(text, text.Style, null);
                                continue;
                            case 11: // Italic
                                LoadItalicText(text, text.Style, null);
                                continue;
                            case 12: // Underlined
                                LoadUnderlinedText(text, text.Style, null);
                                continue;
                            case 13: // AllCaps
                                LoadAllCapsText(text, text.Style, null);
                                continue;
                            case 14: // SmallCaps
                                LoadSmallCapsText(text, text.Style, null);
                                continue;
                            case 15: // Injector
                                LoadTextInjector(text, text.Style, null);
                                continue;
                            default:
                                continue;
                        }

                    // Attribute and SignificantWhitespace nodes are skipped, while ordinary
                    // Whitespace below is added as content.
                    case XmlNodeType.Attribute:
                        continue;

                    case XmlNodeType.Text:
                    case XmlNodeType.Whitespace:
                        // Whitespace becomes content here because LoadText switched the reader to
                        // report all whitespace.
                        text.AddContent(_reader.Value, text.Style, null);
                        continue;

                    case XmlNodeType.SignificantWhitespace:
                        continue;

                    case XmlNodeType.EndElement:
                        // Only the Body's own closing tag returns; end tags of other names are
                        // passed over.
                        if (_textBodySymbols.ContainsKey(_reader.Name) && _textBodySymbols[_reader.Name] == 1) { return; }
                        continue;
                }
            }
        }

        /// <summary>
        /// Loads the text link.
        /// </summary>
        /// <param name="text">The text container.</param>
        /// <param name="style">The style.</param>
        private void LoadTextLink(IText text, Style style) {
            // The Reference attribute becomes a hyperlink that is attached to every run added
            // inside this link; a missing attribute passes null.
            Hyperlink hyperlink = new Hyperlink(this.GetAttribute("Reference", null));
            // The link's runs use the caller's style as adjusted by LoadStyle from this element's
            // attributes.
            style = LoadStyle(style);

            // A self-closing link element adds no content, so its hyperlink is not used.
            if (_reader.IsEmptyElement) { return; }

            while (true) {
                if (_reader.EOF) { return; }

                _reader.Read();

                switch (_reader.NodeType) {
                    case XmlNodeType.Element:
                        if (!_textLinkSymbols.ContainsKey(_reader.Name)) { continue; }
                        short kind = _textLinkSymbols[_reader.Name];

                        switch (kind) {
                            case 2: // Block
                                LoadTextBlock(text, style, hyperlink);
                                continue;
                            case 3: // MergeCode
                                LoadTextMergeCode(text, style, hyperlink);
                                continue;
                            case 4: // DateTime
                                LoadTextDateTime(text, style, hyperlink);
                                continue;
                            case 5: // PageNumber
                                LoadTextPageNumber(text, style, hyperlink);
                                continue;
                            case 6: // Leader
                                LoadTextLeader(text, style, hyperlink);
                                continue;
                            case 7: // Target
                                // Targets are added without the hyperlink, since LoadTextTarget
                                // takes no hyperlink.
                                LoadTextTarget(text);
                                continue;
                            case 8: // Image
                                LoadTextImage(text, hyperlink);
                                continue;
                            case 9: // Bold
                                LoadBoldText(text, style, hyperlink);
                                continue;
                            case 10: // Italic
                                LoadItalicText(text, style, hyperlink);
                                continue;
                            case 11: // Underlined
                                LoadUnderlinedText(text, style, hyperlink);
                                continue;
                            case 12: // AllCaps
                                LoadAllCapsText(text, style, hyperlink);
                                continue;
                            case 13: // SmallCaps
                                LoadSmallCapsText(text, style, hyperlink);
                                continue;
                            case 14: // Injector
                                LoadTextInjector(text, style, hyperlink);
                                continue;
                            default:
                                continue;
                        }

                    case XmlNodeType.Attribute:
                        continue;

                    case XmlNodeType.Text:
                    case XmlNodeType.Whitespace:
                        // Loose text inside the link carries both the link's style and its
                        // hyperlink.
                        text.AddContent(_reader.Value, style, hyperlink);
                        continue;

                    case XmlNodeType.SignificantWhitespace:
                        continue;

                    case XmlNodeType.EndElement:
                        // The link's own closing tag, code 1, returns control to the caller's
                        // loop.
                        if (_textLinkSymbols.ContainsKey(_reader.Name) && _textLinkSymbols[_reader.Name] == 1) { return; }
                        continue;
                }
            }
        }

        /// <summary>
        /// Loads the text block.
        /// </summary>
        /// <param name="text">The text container.</param>
        /// <param name="style">The style.</param>
        /// <param name="hyperlink">The hyperlink.</param>
        private void LoadTextBlock(IText text, Style style, Hyperlink hyperlink) {
            // LoadStyle adjusts the incoming style first, and Font or Brush attributes then
            // override it; the result applies to every run in the block.
            style = LoadStyle(style);
            if (ContainsAttribute("Font") || ContainsAttribute("Brush")) {
                Obmevel.Graphics.Font font = style.Font;
                Obmevel.Graphics.Brush brush = style.Brush;
                // A local collection keeps these font and brush entries apart from any layout
                // properties of the caller.
                PropertyCollection properties = new PropertyCollection();

                if (ContainsAttribute("Font")) {
                    LoadFont("Font", properties, Converter.Split(GetAttribute("Font", null)));
                    font = GetFont("Font", properties);
                }

                if (ContainsAttribute("Brush")) {
                    LoadBrush("Brush", properties, Converter.Split(GetAttribute("Brush", null)));
                    brush = GetBrush("Brush", properties);
                }

                style = GetStyle(font, brush);
            }

            if (_reader.IsEmptyElement) { return; }

            while (true) {
                if (_reader.EOF) { return; }

                _reader.Read();

                switch (_reader.NodeType) {
                    case XmlNodeType.Element:
                        if (!_textBlockSymbols.ContainsKey(_reader.Name)) { continue; }
                        short kind = _textBlockSymbols[_reader.Name];

                        switch (kind) {
                            case 2: // MergeCode
                                LoadTextMergeCode(text, style, hyperlink);
                                continue;
                            case 3: // DateTime
                                LoadTextDateTime(text, style, hyperlink);
                                continue;
                            case 4: // PageNumber
                                LoadTextPageNumber(text, style, hyperlink);
                                continue;
                            case 5: // Leader
                                LoadTextLeader(text, style, hyperlink);
                                continue;
                            case 6: // Target
                                LoadTextTarget(text);
                                continue;
                            case 7: // Image
                                LoadTextImage(text, hyperlink);
                                continue;
                            case 8: // Link
                                // A nested Link gets only the style; it builds its own hyperlink
                                // from its Reference, so the block's hyperlink does not reach its
                                // runs.
                                LoadTextLink(text, style);
                                continue;
                            case 9: // Bold
                                LoadBoldText(text, style, hyperlink);
                                continue;
                            case 10: // Italic
                                LoadItalicText(text, style, hyperlink);
                                continue;
                            case 11: // Underlined
                                LoadUnderlinedText(text, style, hyperlink);
                                continue;
                            case 12: // AllCaps
                                LoadAllCapsText(text, style, hyperlink);
                                continue;
                            case 13: // SmallCaps
                                LoadSmallCapsText(text, style, hyperlink);
                                continue;
                            case 14: // Injector
                                LoadTextInjector(text, style, hyperlink);
                                continue;
                            default:
                                continue;
                        }

                    case XmlNodeType.Attribute:
                        continue;

                    case XmlNodeType.Text:
                    case XmlNodeType.Whitespace:
                        // Loose text in the block uses the block's style and the hyperlink passed
                        // in, which is null outside a link.
                        text.AddContent(_reader.Value, style, hyperlink);
                        continue;

                    case XmlNodeType.SignificantWhitespace:
                        continue;

                    case XmlNodeType.EndElement:
                        if (_textBlockSymbols.ContainsKey(_reader.Name) && _textBlockSymbols[_reader.Name] == 1) { return; }
                        continue;
                }
            }
        }

        /// <summary>
        /// Loads the text merge code.
        /// </summary>
        /// <param name="text">The text container.</param>
        /// <param name="style">The style.</param>
        /// <param name="hyperlink">The hyperlink.</param>
        private void LoadTextMergeCode(IText text, Style style, Hyperlink hyperlink) {
            // A missing Name attribute gives null, which is passed on unchanged.
            string name = GetAttribute("Name", null);
            style = LoadStyle(style);

            // Only attributes are read here; any child nodes are left to the calling loop, which
            // treats their text as its own content.
            text.AddMergeCode(name, style, hyperlink);
        }

        /// <summary>
        /// Loads the text date time.
        /// </summary>
        /// <param name="text">The text container.</param>
        /// <param name="style">The style.</param>
        /// <param name="hyperlink">The hyperlink.</param>
        private void LoadTextDateTime(IText text, Style style, Hyperlink hyperlink) {
            // A missing Format attribute gives null, which is passed on to AddDateTime as is.
            string format = GetAttribute("Format", null);
            style = LoadStyle(style);

            text.AddDateTime(format, style, hyperlink);
        }

        /// <summary>
        /// Loads the text page number.
        /// </summary>
        /// <param name="text">The text container.</param>
        /// <param name="style">The style.</param>
        /// <param name="hyperlink">The hyperlink.</param>
        private void LoadTextPageNumber(IText text, Style style, Hyperlink hyperlink) {
            // Format defaults to Decimal and has to name a PageNumberFormat member exactly, or
            // Enum.Parse throws.
            PageNumberFormat format = (PageNumberFormat)Enum.Parse(typeof(PageNumberFormat), GetAttribute("Format", "Decimal"));
            style = LoadStyle(style);

            text.AddPageNumber(format, style, hyperlink);
        }

        /// <summary>
        /// Loads the text leader.
        /// </summary>
        /// <param name="text">The text container.</param>
        /// <param name="style">The style.</param>
        /// <param name="hyperlink">The hyperlink.</param>
        private void LoadTextLeader(IText text, Style style, Hyperlink hyperlink) {
            // Format defaults to Dots and has to name a LeaderFormat member exactly.
            LeaderFormat format = (LeaderFormat)Enum.Parse(typeof(LeaderFormat), GetAttribute("Format", "Dots"));
            style = LoadStyle(style);

            text.AddLeader(format, style, hyperlink);
        }

        /// <summary>
        /// Loads the text target.
        /// </summary>
        /// <param name="text">The text container.</param>
        private void LoadTextTarget(IText text) {
            // Name and Caption are each null when their attribute is missing.
            string name = GetAttribute("Name", null);
            string caption = GetAttribute("Caption", null);

            text.AddTarget(name, caption);
        }

        /// <summary>
        /// Loads the text image.
        /// </summary>
        /// <param name="text">The text container.</param>
        /// <param name="hyperlink">The hyperlink.</param>
        private void LoadTextImage(IText text, Hyperlink hyperlink) {
            string source = GetAttribute("Source", null);

            // Converter and compressor come from split attribute values and are passed with Source
            // to GetImage, as for images elsewhere in the report.
            Obmevel.Graphics.Image.Converters.Converter imageConverter = LoadImageConverter(Converter.Split(GetAttribute("Converter", null)));
            Compressor imageCompressor = LoadImageCompressor(Converter.Split(GetAttribute("Compressor", null)));

            Obmevel.Graphics.Image image = this.GetImage(source, imageConverter, imageCompressor);

            // Width and Height default to the image's pixel size converted to points, so an image
            // without them appears at its own size. Giving only Width keeps the height from the
            // image and can change the proportions.
            float width = GetAttribute("Width", Obmevel.Utils.Converter.PixelsToPoints(image.Width));
            float height = GetAttribute("Height", Obmevel.Utils.Converter.PixelsToPoints(image.Height));

            PropertyCollection properties = new PropertyCollection();
            // Image indents come from the compact attribute and then from dotted Indents.*
            // attributes; child elements are not read for them.
            LoadIndents("Indents", properties, Converter.Split(GetAttribute("Indents", null)));
            LoadIndents("Indents", "Indents", properties);
            Indents indents = GetIndents("Indents", properties);

            // Alignment defaults to Bottom and has to name an ImageAlignment member exactly.
            ImageAlignment alignment = (ImageAlignment)Enum.Parse(typeof(ImageAlignment), GetAttribute("Alignment", "Bottom"));

            // The image is added as an inline item with its size, indents and alignment, linked
            // when a hyperlink is passed.
            text.AddContent(image, new Size(width, height), indents, alignment, hyperlink);
        }

        /// <summary>
        /// Loads the bold text.
        /// </summary>
        /// <param name="text">The text container.</param>
        /// <param name="style">The style.</param>
        /// <param name="hyperlink">The hyperlink.</param>
        private void LoadBoldText(IText text, Style style, Hyperlink hyperlink) {
            Obmevel.Graphics.Font font = style.Font;
            Obmevel.Graphics.Brush brush = style.Brush;
            // Keeps the font's name, size and style flags and adds Bold with a bitwise OR, so a
            // font that is already bold keeps the same flags. The brush stays as it was.
            style = GetStyle(GetFont(font.Name, font.Size, font.Style | Obmevel.Graphics.FontStyle.Bold, null), brush);

            // A self-closing element adds nothing, since bold applies only to content inside it.
            if (_reader.IsEmptyElement) { return; }

            while (true) {
                if (_reader.EOF) { return; }

                _reader.Read();

                switch (_reader.NodeType) {
                    case XmlNodeType.Element:

                        // Only codes 2 to 6 are handled here; any other name is skipped, and the
                        // text inside it is still added in bold.
                        if (!_boldTextSymbols.ContainsKey(_reader.Name)) { continue; }
                        short kind = _boldTextSymbols[_reader.Name];

                        switch (kind) {
                            case 2: // Italic
                                // Nested loaders get the bold style as their base, so formatting
                                // builds up through nesting.
                                LoadItalicText(text, style, hyperlink);
                                continue;
                            case 3: // Underlined
                                LoadUnderlinedText(text, style, hyperlink);
                                continue;
                            case 4: // AllCaps
                                LoadAllCapsText(text, style, hyperlink);
                                continue;
                            case 5: // SmallCaps
                                LoadSmallCapsText(text, style, hyperlink);
                                continue;
                            case 6: // Injector
                                LoadTextInjector(text, style, hyperlink);
                                continue;
                            default:
                                continue;
                        }

                    case XmlNodeType.Attribute:
                        continue;

                    case XmlNodeType.Text:
                    case XmlNodeType.Whitespace:
                        // Loose text inside the element uses the bold style and the hyperlink
                        // passed in.
                        text.AddContent(_reader.Value, style, hyperlink);
                        continue;

                    case XmlNodeType.SignificantWhitespace:
                        continue;

                    case XmlNodeType.EndElement:
                        // The element's own closing tag, code 1, returns control to the caller.
                        if (_boldTextSymbols.ContainsKey(_reader.Name) && _boldTextSymbols[_reader.Name] == 1) { return; }
                        continue;
                }
            }
        }

        #endregion
    }
}
