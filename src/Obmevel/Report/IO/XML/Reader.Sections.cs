/*
 * Reads report sections, page setup and several nested style blocks from an XML stream, building
 * report objects as their elements are met. Each loader starts with the shared reader on its start
 * element and first copies that element's attributes. Unless the element is empty, it then walks
 * forward with Next, maps each node name to a short code through a per-element symbol table, and
 * hands child elements to other loaders until it meets the end element coded 1. Composite settings
 * such as borders or page size are gathered into a PropertyCollection under dotted keys from three
 * sources in turn: a compact attribute, prefixed attributes, then child elements. A later source
 * overwrites an earlier one, and the keys become objects only after the loop. Content children are
 * added to their section, header or container as soon as their element is read, so they keep
 * document order.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using System.Xml;
using System.Collections.Generic;

using Obmevel.Graphics;
using Obmevel.Utils;

namespace Obmevel.Report.IO.XML
{
    partial class Reader
    {
        #region List Bullets

        /// <summary>
        /// Copies bullet settings into properties under keys of the form "category.Name", reading
        /// attributes named "path.Name", or plain "Name" when path is empty. Each key is written
        /// only when its attribute exists, so GetListBullets can tell whether anything was given at
        /// all. The default passed to GetAttribute also selects the typed overload: string for the
        /// names, int for Glyph and float for the measures.
        /// </summary>
        private void LoadListBullets(string category, string path, PropertyCollection properties)
        {
            category = category + ".";
            // The empty-path test avoids a leading dot: path "Bullets" reads "Bullets.Indent",
            // while path "" reads "Indent".
            if (path != "") path = path + ".";
            if (ContainsAttribute(path + "Type")) properties.SetValue(category + "Type", GetAttribute(path + "Type", "BlackCircle"));
            if (ContainsAttribute(path + "Style")) properties.SetValue(category + "Style", GetAttribute(path + "Style", null));
            if (ContainsAttribute(path + "Template")) properties.SetValue(category + "Template", GetAttribute(path + "Template", null));
            if (ContainsAttribute(path + "Glyph")) properties.SetValue(category + "Glyph", GetAttribute(path + "Glyph", 0));
            if (ContainsAttribute(path + "Indent")) properties.SetValue(category + "Indent", GetAttribute(path + "Indent", 15.0f));
            if (ContainsAttribute(path + "OffsetX")) properties.SetValue(category + "OffsetX", GetAttribute(path + "OffsetX", 0.0f));
            if (ContainsAttribute(path + "OffsetY")) properties.SetValue(category + "OffsetY", GetAttribute(path + "OffsetY", 0.0f));
        }

        /// <summary>
        /// Builds a List.Bullets from the keys written by LoadListBullets. It returns null when
        /// none of the seven keys exists, which lets the caller keep whatever bullets it already
        /// has.
        /// </summary>
        private List.Bullets GetListBullets(string category, PropertyCollection properties)
        {
            category = category + ".";
            if (properties.ContainsKey(category + "Type") || properties.ContainsKey(category + "Style") || properties.ContainsKey(category + "Template")
                || properties.ContainsKey(category + "Glyph") || properties.ContainsKey(category + "Indent") || properties.ContainsKey(category + "OffsetX")
                || properties.ContainsKey(category + "OffsetY"))
            {
                // Type falls back to BlackCircle. Enum.Parse here is case-sensitive and throws
                // when the stored name is not a BulletType member.
                BulletType type = (BulletType)Enum.Parse(typeof(BulletType), properties.GetValue(category + "Type", "BlackCircle"));
                Text.Style style = GetStyle(properties.GetValue(category + "Style", (string)null));
                List.Bullets bullets = new List.Bullets(type, style);
                // Each remaining setting falls back to the value the constructor gave, so only
                // keys present in properties change the object.
                bullets.Template = properties.GetValue(category + "Template", bullets.Template);
                bullets.Glyph = properties.GetValue(category + "Glyph", bullets.Glyph);
                bullets.Indent = properties.GetValue(category + "Indent", bullets.Indent);
                bullets.OffsetX = properties.GetValue(category + "OffsetX", bullets.OffsetX);
                bullets.OffsetY = properties.GetValue(category + "OffsetY", bullets.OffsetY);
                return bullets;
            }
            else return null;
        }

        #endregion

        #region Tree Patterns

        /// <summary>
        /// Reads one tree pattern element and registers the result in _treePatterns under its Id
        /// attribute. Pattern-level borders, spacings, paddings and background are collected into
        /// one PropertyCollection and assigned after the loop. A nested node element fills
        /// pattern.Node directly through LoadTreeNodePattern.
        /// </summary>
        private void LoadTreePattern()
        {
            // The Id and every attribute form must be read here, before the first Next call moves
            // the reader off this element.
            string id = GetAttribute("Id", null);

            Tree.Pattern pattern = new Tree.Pattern();

            // One collection holds all four categories, kept apart by their key prefixes.
            PropertyCollection properties = new PropertyCollection();

            // Order matters. The compact attribute, split into values by Converter.Split, is
            // loaded first, then attributes prefixed "Borders.", then child elements in the loop.
            // All three write the same keys, so the last source wins for any key set twice.
            LoadBorders("Borders", properties, Converter.Split(GetAttribute("Borders", null)));
            LoadBorders("Borders", "Borders", properties);

            LoadSpacings("Spacings", properties, Converter.Split(GetAttribute("Spacings", null)));
            LoadSpacings("Spacings", "Spacings", properties);

            LoadPaddings("Paddings", properties, Converter.Split(GetAttribute("Paddings", null)));
            LoadPaddings("Paddings", "Paddings", properties);

            LoadBackground("Background", properties, Converter.Split(GetAttribute("Background", null)));
            LoadBackground("Background", "Background", properties);

            // An empty element has no end element, so the loop is skipped and the result is built
            // from the attributes alone.
            if (!_reader.IsEmptyElement)
            {
                bool execute = true;
                while (execute)
                {
                    // If input ends before the closing element, the method returns here. The
                    // pattern then neither gets its collected settings nor is added to
                    // _treePatterns.
                    if (!Next()) return;
                    // Names missing from the symbol table are passed over, whatever their node
                    // type.
                    if (_treePatternSymbols.ContainsKey(_reader.Name))
                    {
                        short symbol = _treePatternSymbols[_reader.Name];
                        switch (_reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (symbol)
                                {
                                    // Child elements pass an empty path, so their own attributes
                                    // are read without a prefix into the same keys as the
                                    // attribute forms above.
                                    case 2: LoadBorders("Borders", "", properties); break;
                                    case 3: LoadSpacings("Spacings", "", properties); break;
                                    case 4: LoadPaddings("Paddings", "", properties); break;
                                    case 5: LoadBackground("Background", "", properties); break;
                                    // LoadTreeNodePattern reads forward to the end of the node
                                    // element when that element has content, so this loop resumes
                                    // after it.
                                    case 6: LoadTreeNodePattern(pattern.Node); break;
                                }
                                break;
                            case XmlNodeType.EndElement:
                                // Code 1 stands for this block's own element name, so its end
                                // element finishes the loop. End elements with other codes are
                                // ignored.
                                if (symbol == 1) execute = false;
                                break;
                        }
                    }
                }
            }

            // Each getter returns null when no key of its category was written, and a null leaves
            // the pattern's existing value in place.
            Borders borders = GetBorders("Borders", properties);
            Spacings spacings = GetSpacings("Spacings", properties);
            Paddings paddings = GetPaddings("Paddings", properties);
            Background background = GetBackground("Background", properties);

            if (borders != null) pattern.Borders = borders;
            if (spacings != null) pattern.Spacings = spacings;
            if (paddings != null) pattern.Paddings = paddings;
            if (background != null) pattern.Background = background;

            _treePatterns.Add(id, pattern);
        }

        /// <summary>
        /// Fills the node part of a tree pattern. Indent and Interval are always assigned,
        /// defaulting to 10 and 5, which replaces whatever the node held. Lines are set only when
        /// some pen setting was given. A nested caption element fills node.Caption.
        /// </summary>
        private void LoadTreeNodePattern(Tree.Pattern.NodePattern node)
        {
            node.Indent = GetAttribute("Indent", 10.0f);
            node.Interval = GetAttribute("Interval", 5.0f);

            PropertyCollection properties = new PropertyCollection();
            // Lines are read with the pen loaders under the "Lines" category. The sources are a
            // compact Lines attribute, then Lines-prefixed attributes, then a Lines child element.
            LoadTreeLines("Lines", properties, Converter.Split(GetAttribute("Lines", null)));
            LoadTreeLines("Lines", "Lines", properties);

            if (!_reader.IsEmptyElement)
            {
                bool execute = true;
                while (execute)
                {
                    // An early end of input returns here, and node.Lines is then left unchanged.
                    if (!Next()) return;
                    if (_treeNodePatternSymbols.ContainsKey(_reader.Name))
                    {
                        short symbol = _treeNodePatternSymbols[_reader.Name];
                        switch (_reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (symbol)
                                {
                                    case 2: LoadTreeCaptionPattern(node.Caption); break;
                                    case 3: LoadTreeLines("Lines", "", properties); break;
                                }
                                break;
                            case XmlNodeType.EndElement:
                                if (symbol == 1) execute = false;
                                break;
                        }
                    }
                }
            }

            // GetTreeLines yields null when no pen key was written, keeping node.Lines as it was.
            Tree.Lines lines = GetTreeLines("Lines", properties);
            if (lines != null) node.Lines = lines;
        }

        /// <summary>
        /// Fills the caption part of a tree pattern. Layout is parsed by name, defaults to Vertical
        /// and throws on an unknown name. Alignment, borders, spacings, paddings and background
        /// follow the same three-source property scheme as the pattern itself.
        /// </summary>
        private void LoadTreeCaptionPattern(Tree.Pattern.CaptionPattern caption)
        {
            caption.Layout = (Layout)Enum.Parse(typeof(Layout), GetAttribute("Layout", "Vertical"));

            PropertyCollection properties = new PropertyCollection();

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

            // The alignment, borders, spacings, paddings and background keys collected above can
            // still be overwritten by child elements read in this loop.
            if (!_reader.IsEmptyElement)
            {
                bool execute = true;
                while (execute)
                {
                    if (!Next()) return;
                    if (_treeCaptionPatternSymbols.ContainsKey(_reader.Name))
                    {
                        short symbol = _treeCaptionPatternSymbols[_reader.Name];
                        switch (_reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (symbol)
                                {
                                    case 2: LoadAlignment("Alignment", "", properties); break;
                                    case 3: LoadBorders("Borders", "", properties); break;
                                    case 4: LoadSpacings("Spacings", "", properties); break;
                                    case 5: LoadPaddings("Paddings", "", properties); break;
                                    case 6: LoadBackground("Background", "", properties); break;
                                }
                                break;
                            case XmlNodeType.EndElement:
                                if (symbol == 1) execute = false;
                                break;
                        }
                    }
                }
            }

            ContentAlignment alignment = GetContentAlignment("Alignment", properties);
            Borders borders = GetBorders("Borders", properties);
            Spacings spacings = GetSpacings("Spacings", properties);
            Paddings paddings = GetPaddings("Paddings", properties);
            Background background = GetBackground("Background", properties);

            if (alignment != null) caption.Alignment = alignment;
            if (borders != null) caption.Borders = borders;
            if (spacings != null) caption.Spacings = spacings;
            if (paddings != null) caption.Paddings = paddings;
            if (background != null) caption.Background = background;
        }

        #endregion

        #region Tree Lines

        /// <summary>
        /// The tree-lines loaders are thin wrappers over the pen loaders, so lines accept exactly
        /// the settings a pen does.
        /// </summary>
        private void LoadTreeLines(string category, PropertyCollection properties, string[] values)
        {
            LoadPen(category, properties, values);
        }

        private void LoadTreeLines(string category, string path, PropertyCollection properties)
        {
            LoadPen(category, path, properties);
        }

        /// <summary>
        /// A line set is built only around a pen. With no pen keys under category the result is
        /// null.
        /// </summary>
        private Tree.Lines GetTreeLines(string category, PropertyCollection properties)
        {
            Obmevel.Graphics.Pen pen = GetPen(category, properties);
            return (pen != null) ? new Tree.Lines(pen) : null;
        }

        #endregion

        #region Bookmarks

        /// <summary>
        /// Reads a bookmarks block, adding one level to _report.Bookmarks for each child element
        /// coded 2, in document order. Opened defaults to false.
        /// </summary>
        private void LoadBookmarks()
        {
            // An empty element has no children and no end element, so there is nothing to read.
            if (_reader.IsEmptyElement) return;
            while (true)
            {
                if (!Next()) return;
                if (_bookmarksSymbols.ContainsKey(_reader.Name))
                {
                    short symbol = _bookmarksSymbols[_reader.Name];
                    switch (_reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            switch (symbol)
                            {
                                case 2: _report.Bookmarks.AddLevel(GetAttribute("Opened", false)); break;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            if (symbol == 1) return;
                            break;
                    }
                }
            }
        }

        #endregion

        #region Body

        /// <summary>
        /// Reads a body element into _container, appending one item per recognised child in
        /// document order and handing each new item to its loader.
        /// </summary>
        private void LoadBody()
        {
            // With no container the method returns without advancing. The reader stays on the body
            // element, and its children are not read here.
            if (_container == null) return;
            if (_reader.IsEmptyElement) return;
            while (true)
            {
                if (!Next()) return;
                if (_bodySymbols.ContainsKey(_reader.Name))
                {
                    short symbol = _bodySymbols[_reader.Name];
                    switch (_reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            switch (symbol)
                            {
                                case 2: LoadText(_container.AddText()); break;
                                // An image is built from three attributes. Converter and
                                // Compressor are each split into parts and turned into objects,
                                // and GetImage combines them with Source. LoadSection and
                                // LoadHeader repeat the same sequence.
                                case 3:
                                    {
                                        string source = GetAttribute("Source", null);
                                        Obmevel.Graphics.Image.Converters.Converter converter = LoadImageConverter(Converter.Split(GetAttribute("Converter", null)));
                                        Obmevel.Graphics.Image.Compressors.Compressor compressor = LoadImageCompressor(Converter.Split(GetAttribute("Compressor", null)));
                                        Obmevel.Graphics.Image image = GetImage(source, converter, compressor);
                                        LoadImage(_container.AddImage(image));
                                        break;
                                    }
                                // A metafile needs only its Source attribute before it is added.
                                case 4: LoadMetafile(_container.AddMetafile(GetMetafile(GetAttribute("Source", null)))); break;
                                case 5: LoadRule(_container.AddRule()); break;
                                case 6: LoadGap(_container.AddGap()); break;
                                case 7: LoadGroup(_container.AddGroup()); break;
                                case 8: LoadChain(_container.AddChain()); break;
                                case 9: LoadBand(_container.AddBand()); break;
                                case 10: LoadTable(_container.AddTable()); break;
                                case 11: LoadGrid(_container.AddGrid()); break;
                                case 12: LoadFlow(_container.AddFlow()); break;
                                case 13: LoadList(_container.AddList()); break;
                                case 14: LoadTree(_container.AddTree()); break;
                                case 15: LoadSite(_container.AddSite()); break;
                                case 16: LoadCanvas(_container.AddCanvas()); break;
                                case 17: LoadRotator(_container.AddRotator()); break;
                                case 18: LoadContainer(_container.AddContainer(GetAttribute("Name", null))); break;
                                // A condition names a container in its Container attribute and
                                // looks it up in _containers, so that entry must already exist
                                // when this element is read. Fit defaults to false.
                                case 19: LoadCondition(_container.AddCondition(_containers[GetAttribute("Container", null)], GetAttribute("Fit", false))); break;
                                case 20: LoadStretcher(_container.AddStretcher()); break;
                                // A page break carries no settings, so no loader follows it.
                                case 21: _container.AddPageBreak(); break;
                                case 22: LoadTOC(_container.AddTOC()); break;
                                case 23: LoadIndex(_container.AddIndex()); break;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            if (symbol == 1) return;
                            break;
                    }
                }
            }
        }

        #endregion

        #region Sections

        /// <summary>
        /// Reads the sections block, calling LoadSection for each child coded 2, so sections are
        /// added to the report in document order.
        /// </summary>
        private void LoadSections()
        {
            if (_reader.IsEmptyElement) return;
            while (true)
            {
                if (!Next()) return;
                if (_sectionsSymbols.ContainsKey(_reader.Name))
                {
                    short symbol = _sectionsSymbols[_reader.Name];
                    switch (_reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            switch (symbol)
                            {
                                case 2: LoadSection(); break;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            if (symbol == 1) return;
                            break;
                    }
                }
            }
        }

        #endregion

        #region Section

        /// <summary>
        /// Adds a section to the report and fills it. Flip and PageOrientation are plain
        /// attributes. Page size, alignment, borders, spacings, paddings and background are
        /// gathered in properties from three sources and applied by UpdateProperties. Every other
        /// child adds content, numbering or page parts to the section.
        /// </summary>
        private void LoadSection()
        {
            Section.ISection section = _report.AddSection();
            section.Flip = GetAttribute("Flip", false);
            // PageOrientation defaults to Portrait, and Enum.Parse throws on a name that is not a
            // member.
            section.PageOrientation = (PageOrientation)Enum.Parse(typeof(PageOrientation), GetAttribute("PageOrientation", "Portrait"));

            PropertyCollection properties = new PropertyCollection();

            // Each page setting uses a category that matches its attribute name. The compact form
            // is therefore read from attribute PageSize, and the prefixed forms from
            // PageSize.Width and PageSize.Height.
            LoadPageSize("PageSize", properties, Converter.Split(GetAttribute("PageSize", null)));
            LoadPageSize("PageSize", "PageSize", properties);

            LoadAlignment("PageAlignment", properties, Converter.Split(GetAttribute("PageAlignment", null)));
            LoadAlignment("PageAlignment", "PageAlignment", properties);

            LoadBorders("PageBorders", properties, Converter.Split(GetAttribute("PageBorders", null)));
            LoadBorders("PageBorders", "PageBorders", properties);

            LoadSpacings("PageSpacings", properties, Converter.Split(GetAttribute("PageSpacings", null)));
            LoadSpacings("PageSpacings", "PageSpacings", properties);

            LoadPaddings("PagePaddings", properties, Converter.Split(GetAttribute("PagePaddings", null)));
            LoadPaddings("PagePaddings", "PagePaddings", properties);

            LoadBackground("PageBackground", properties, Converter.Split(GetAttribute("PageBackground", null)));
            LoadBackground("PageBackground", "PageBackground", properties);

            if (!_reader.IsEmptyElement)
            {
                bool execute = true;
                while (execute)
                {
                    if (!Next()) return;
                    if (_sectionSymbols.ContainsKey(_reader.Name))
                    {
                        short symbol = _sectionSymbols[_reader.Name];
                        switch (_reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (symbol)
                                {
                                    case 2: LoadPageSize("PageSize", "", properties); break;
                                    case 3: LoadAlignment("PageAlignment", "", properties); break;
                                    case 4: LoadBorders("PageBorders", "", properties); break;
                                    case 5: LoadSpacings("PageSpacings", "", properties); break;
                                    case 6: LoadPaddings("PagePaddings", "", properties); break;
                                    case 7: LoadBackground("PageBackground", "", properties); break;
                                    // Numbering replaces the section's whole object, so a second
                                    // PageNumbering element overrides the first.
                                    case 8: section.PageNumbering = LoadPageNumbering(); break;
                                    case 9: section.LineNumbering = LoadLineNumbering(); break;
                                    // Each Header element calls AddHeader, so several may appear
                                    // in one section; footers, stationery and decorations are
                                    // handled the same way.
                                    case 10: LoadHeader(section.AddHeader()); break;
                                    case 11: LoadFooter(section.AddFooter()); break;
                                    case 12: LoadStationery(section.AddStationery()); break;
                                    case 13: LoadDecoration(section.AddDecoration()); break;
                                    // Page settings are pushed to the section before each page is
                                    // added, so UpdateProperties has applied everything read so
                                    // far when AddPage runs. Settings in child elements that come
                                    // after a page still reach the section through the final
                                    // UpdateProperties call. Example: a PageSize child placed
                                    // after the first Page element changes section.PageSize at the
                                    // end, but only after that page was added.
                                    case 14: UpdateProperties(section, properties); LoadPage(section.AddPage()); break;
                                    case 15: LoadSegment(section.AddSegment()); break;
                                    // Quick text takes its content from the Content attribute,
                                    // read before LoadQuickText moves the reader.
                                    case 16: LoadQuickText(section.AddQuickText(GetAttribute("Content", null))); break;
                                    case 17:
                                        {
                                            string source = GetAttribute("Source", null);
                                            Obmevel.Graphics.Image.Converters.Converter converter = LoadImageConverter(Converter.Split(GetAttribute("Converter", null)));
                                            Obmevel.Graphics.Image.Compressors.Compressor compressor = LoadImageCompressor(Converter.Split(GetAttribute("Compressor", null)));
                                            Obmevel.Graphics.Image image = GetImage(source, converter, compressor);
                                            LoadQuickImage(section.AddQuickImage(image));
                                            break;
                                        }
                                    case 18: LoadQuickList(section.AddQuickList()); break;
                                    case 19: LoadQuickTable(section.AddQuickTable()); break;
                                    // Codes 20 to 41 mirror the body element codes 2 to 23 with
                                    // the same loaders, adding to the section instead of to
                                    // _container.
                                    case 20: LoadText(section.AddText()); break;
                                    case 21:
                                        {
                                            string source = GetAttribute("Source", null);
                                            Obmevel.Graphics.Image.Converters.Converter converter = LoadImageConverter(Converter.Split(GetAttribute("Converter", null)));
                                            Obmevel.Graphics.Image.Compressors.Compressor compressor = LoadImageCompressor(Converter.Split(GetAttribute("Compressor", null)));
                                            Obmevel.Graphics.Image image = GetImage(source, converter, compressor);
                                            LoadImage(section.AddImage(image));
                                            break;
                                        }
                                    // Condition elements below use the same _containers lookup as
                                    // in LoadBody.
                                    case 22: LoadMetafile(section.AddMetafile(GetMetafile(GetAttribute("Source", null)))); break;
                                    case 23: LoadRule(section.AddRule()); break;
                                    case 24: LoadGap(section.AddGap()); break;
                                    case 25: LoadGroup(section.AddGroup()); break;
                                    case 26: LoadChain(section.AddChain()); break;
                                    case 27: LoadBand(section.AddBand()); break;
                                    case 28: LoadTable(section.AddTable()); break;
                                    case 29: LoadGrid(section.AddGrid()); break;
                                    case 30: LoadFlow(section.AddFlow()); break;
                                    case 31: LoadList(section.AddList()); break;
                                    case 32: LoadTree(section.AddTree()); break;
                                    case 33: LoadSite(section.AddSite()); break;
                                    case 34: LoadCanvas(section.AddCanvas()); break;
                                    case 35: LoadRotator(section.AddRotator()); break;
                                    case 36: LoadContainer(section.AddContainer(GetAttribute("Name", null))); break;
                                    case 37: LoadCondition(section.AddCondition(_containers[GetAttribute("Container", null)], GetAttribute("Fit", false))); break;
                                    case 38: LoadStretcher(section.AddStretcher()); break;
                                    case 39: section.AddPageBreak(); break;
                                    case 40: LoadTOC(section.AddTOC()); break;
                                    case 41: LoadIndex(section.AddIndex()); break;
                                }
                                break;
                            case XmlNodeType.EndElement:
                                // Only the section's own end element, coded 1, stops the loop.
                                if (symbol == 1) execute = false;
                                break;
                        }
                    }
                }
            }

            // Applies the final collected page settings. This line is reached only when the
            // closing element was found, since an early end of input returns from inside the loop.
            UpdateProperties(section, properties);
        }

        /// <summary>
        /// Converts the collected page keys into objects and assigns each one that exists.
        /// Categories with no keys leave the section's current value. The method can run several
        /// times on the same properties, because each call rebuilds the objects from the keys.
        /// </summary>
        private void UpdateProperties(Section.ISection section, PropertyCollection properties)
        {
            PageSize pageSize = GetPageSize("PageSize", properties);
            ContentAlignment alignment = GetContentAlignment("PageAlignment", properties);
            Borders borders = GetBorders("PageBorders", properties);
            Spacings spacings = GetSpacings("PageSpacings", properties);
            Paddings paddings = GetPaddings("PagePaddings", properties);
            Background background = GetBackground("PageBackground", properties);

            if (pageSize != null) section.PageSize = pageSize;
            if (alignment != null) section.PageAlignment = alignment;
            if (borders != null) section.PageBorders = borders;
            if (spacings != null) section.PageSpacings = spacings;
            if (paddings != null) section.PagePaddings = paddings;
            if (background != null) section.PageBackground = background;
        }

        /// <summary>
        /// Reads the compact page size form. One value is a page size name looked up through
        /// PageSizes.GetPageSize, and a null result writes nothing. Two values are width and
        /// height, each turned into points by Converter.ToPoints. Any other count is ignored.
        /// </summary>
        private void LoadPageSize(string category, PropertyCollection properties, string[] values)
        {
            // A null or empty split result means there is nothing to record, so no keys are
            // written.
            if (values == null || values.Length == 0) return;
            category = category + ".";
            switch (values.Length)
            {
                case 1:
                    {
                        PageSize size = PageSizes.GetPageSize(values[0]);
                        if (size != null)
                        {
                            // A known name writes both keys at once, taking width and height from
                            // the named size.
                            properties.SetValue(category + "Width", size.Width);
                            properties.SetValue(category + "Height", size.Height);
                        }
                        break;
                    }
                case 2:
                    properties.SetValue(category + "Width", Converter.ToPoints(values[0]));
                    properties.SetValue(category + "Height", Converter.ToPoints(values[1]));
                    break;
            }
        }

        /// <summary>
        /// Reads width and height attributes under path. Each key is written only when its
        /// attribute exists, so a lone Width attribute leaves the Height key unset.
        /// </summary>
        private void LoadPageSize(string category, string path, PropertyCollection properties)
        {
            category = category + ".";
            if (path != "") path = path + ".";
            // PageSizes.Letter supplies the typed default for GetAttribute.
            if (ContainsAttribute(path + "Width")) properties.SetValue(category + "Width", GetAttribute(path + "Width", PageSizes.Letter.Width));
            if (ContainsAttribute(path + "Height")) properties.SetValue(category + "Height", GetAttribute(path + "Height", PageSizes.Letter.Height));
        }

        /// <summary>
        /// Builds a PageSize when either key exists, and a missing side falls back to Letter.
        /// Example: only Width = 500 gives a size 500 wide and PageSizes.Letter.Height high. With
        /// neither key it returns null.
        /// </summary>
        private PageSize GetPageSize(string category, PropertyCollection properties)
        {
            category = category + ".";
            if (properties.ContainsKey(category + "Width") || properties.ContainsKey(category + "Height"))
            {
                float width = properties.GetValue(category + "Width", PageSizes.Letter.Width);
                float height = properties.GetValue(category + "Height", PageSizes.Letter.Height);
                return new PageSize(width, height);
            }
            else return null;
        }

        #endregion

        #region Page Numbering

        /// <summary>
        /// Builds new page numbering from the current element's attributes. Each attribute defaults
        /// to the fresh object's own value, except Format, which is parsed by name with Decimal as
        /// the default. An Alignment child coded 2 may overwrite the alignment keys before they are
        /// converted.
        /// </summary>
        private Section.PageNumbering LoadPageNumbering()
        {
            Section.PageNumbering pageNumbering = new Section.PageNumbering();
            pageNumbering.Style = LoadStyle(pageNumbering.Style);
            pageNumbering.Template = GetAttribute("Template", pageNumbering.Template);
            pageNumbering.Format = (PageNumberFormat)Enum.Parse(typeof(PageNumberFormat), GetAttribute("Format", "Decimal"));
            pageNumbering.First = GetAttribute("First", pageNumbering.First);
            pageNumbering.Continue = GetAttribute("Continue", pageNumbering.Continue);
            pageNumbering.SkipFirst = GetAttribute("SkipFirst", pageNumbering.SkipFirst);
            pageNumbering.OffsetX = GetAttribute("OffsetX", pageNumbering.OffsetX);
            pageNumbering.OffsetY = GetAttribute("OffsetY", pageNumbering.OffsetY);

            PropertyCollection properties = new PropertyCollection();

            // Alignment uses the same three-source order as the section settings: compact
            // attribute, prefixed attributes, then child element.
            LoadAlignment("Alignment", properties, Converter.Split(GetAttribute("Alignment", null)));
            LoadAlignment("Alignment", "Alignment", properties);

            if (!_reader.IsEmptyElement)
            {
                bool execute = true;
                while (execute)
                {
                    // If input ends early, the object is returned as it is, without the collected
                    // alignment applied.
                    if (!Next()) return (pageNumbering);
                    if (_pageNumberingSymbols.ContainsKey(_reader.Name))
                    {
                        short symbol = _pageNumberingSymbols[_reader.Name];
                        switch (_reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                // Only code 2 is handled here; any other listed child element is
                                // skipped.
                                if (symbol != 2) break;
                                LoadAlignment("Alignment", "", properties);
                                break;
                            case XmlNodeType.EndElement:
                                if (symbol == 1) execute = false;
                                break;
                        }
                    }
                }
            }

            // Alignment is assigned only when some Alignment key was written; otherwise the
            // constructor's value stays.
            PageNumberAlignment alignment = GetPageNumberAlignment("Alignment", properties);
            if (alignment != null) pageNumbering.Alignment = alignment;

            return (pageNumbering);
        }

        #endregion

        #region Line Numbering

        /// <summary>
        /// Builds line numbering from attributes alone, each falling back to the new object's
        /// value. It does not move the reader, so any child nodes of this element are left to the
        /// calling section loop.
        /// </summary>
        private Section.LineNumbering LoadLineNumbering()
        {
            Section.LineNumbering lineNumbering = new Section.LineNumbering();
            lineNumbering.Style = LoadStyle(lineNumbering.Style);
            lineNumbering.First = GetAttribute("First", lineNumbering.First);
            lineNumbering.Continue = GetAttribute("Continue", lineNumbering.Continue);
            lineNumbering.OffsetX = GetAttribute("OffsetX", lineNumbering.OffsetX);
            lineNumbering.OffsetY = GetAttribute("OffsetY", lineNumbering.OffsetY);
            return (lineNumbering);
        }

        #endregion

        #region Header

        /// <summary>
        /// Fills a section header. Height defaults to 0, and Repeat keeps the header's current
        /// value when absent. Content children are placed using their Left, Top and Angle
        /// attributes, each 0 when absent. Shape children are added through header.Shapes.
        /// </summary>
        private void LoadHeader(Section.IHeader header)
        {
            header.Height = GetAttribute("Height", 0.0f);
            header.Repeat = GetAttribute("Repeat", header.Repeat);

            // An empty header has no children or end element, so only Height and Repeat are set.
            if (_reader.IsEmptyElement) return;
            while (true)
            {
                if (!Next()) return;
                if (_headerSymbols.ContainsKey(_reader.Name))
                {
                    short symbol = _headerSymbols[_reader.Name];
                    switch (_reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            switch (symbol)
                            {
                                // The position arguments are evaluated while the reader is still
                                // on the child element, before LoadText or any other loader
                                // advances it.
                                case 2: LoadText(header.AddText(GetAttribute("Left", 0.0f), GetAttribute("Top", 0.0f), GetAttribute("Angle", 0.0f))); break;
                                case 3:
                                    {
                                        string source = GetAttribute("Source", null);
                                        Obmevel.Graphics.Image.Converters.Converter converter = LoadImageConverter(Converter.Split(GetAttribute("Converter", null)));
                                        Obmevel.Graphics.Image.Compressors.Compressor compressor = LoadImageCompressor(Converter.Split(GetAttribute("Compressor", null)));
                                        Obmevel.Graphics.Image image = GetImage(source, converter, compressor);
                                        LoadImage(header.AddImage(image, GetAttribute("Left", 0.0f), GetAttribute("Top", 0.0f), GetAttribute("Angle", 0.0f)));
                                        break;
                                    }
                                case 4: LoadMetafile(header.AddMetafile(GetMetafile(GetAttribute("Source", null)), GetAttribute("Left", 0.0f), GetAttribute("Top", 0.0f), GetAttribute("Angle", 0.0f))); break;
                                case 5: LoadRule(header.AddRule(GetAttribute("Left", 0.0f), GetAttribute("Top", 0.0f), GetAttribute("Angle", 0.0f))); break;
                                case 6: LoadGroup(header.AddGroup(GetAttribute("Left", 0.0f), GetAttribute("Top", 0.0f), GetAttribute("Angle", 0.0f))); break;
                                case 7: LoadBand(header.AddBand(GetAttribute("Left", 0.0f), GetAttribute("Top", 0.0f), GetAttribute("Angle", 0.0f))); break;
                                case 8: LoadTable(header.AddTable(GetAttribute("Left", 0.0f), GetAttribute("Top", 0.0f), GetAttribute("Angle", 0.0f))); break;
                                case 9: LoadGrid(header.AddGrid(GetAttribute("Left", 0.0f), GetAttribute("Top", 0.0f), GetAttribute("Angle", 0.0f))); break;
                                case 10: LoadFlow(header.AddFlow(GetAttribute("Left", 0.0f), GetAttribute("Top", 0.0f), GetAttribute("Angle", 0.0f))); break;
                                case 11: LoadList(header.AddList(GetAttribute("Left", 0.0f), GetAttribute("Top", 0.0f), GetAttribute("Angle", 0.0f))); break;
                                case 12: LoadTree(header.AddTree(GetAttribute("Left", 0.0f), GetAttribute("Top", 0.0f), GetAttribute("Angle", 0.0f))); break;
                                case 13: LoadSite(header.AddSite(GetAttribute("Left", 0.0f), GetAttribute("Top", 0.0f), GetAttribute("Angle", 0.0f))); break;
                                // Shapes are added through header.Shapes without the Left, Top and
                                // Angle arguments used for the other items.
                                case 14: LoadLabel(header.Shapes.AddLabel()); break;
                                case 15: LoadLine(header.Shapes.AddLine()); break;
                                case 16: LoadPolyline(header.Shapes.AddPolyline()); break;
                                case 17: LoadPolygon(header.Shapes.AddPolygon()); break;
                                case 18: LoadRectangle(header.Shapes.AddRectangle()); break;
                                case 19: LoadEllipse(header.Shapes.AddEllipse()); break;
                                case 20: LoadArc(header.Shapes.AddArc()); break;
                                case 21: LoadPie(header.Shapes.AddPie()); break;
                                case 22: LoadPath(header.Shapes.AddPath()); break;
                                case 23: LoadCanvas(header.AddCanvas(GetAttribute("Left", 0.0f), GetAttribute("Top", 0.0f), GetAttribute("Angle", 0.0f))); break;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            // Only the end element coded 1, the header's own, finishes reading the
                            // header.
                            if (symbol == 1) return;
                            break;
                    }
                }
            }
        }

        #endregion
    }
}
