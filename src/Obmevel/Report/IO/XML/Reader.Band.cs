/*
 * Builds report objects from XML: a band with its header, footer and divider, and a table with its
 * header, footer, divider and rows. All of it reads from the shared _reader as it moves forward
 * through the document. Each Load method copies scalar attributes onto an existing target, then
 * gathers style values into a local PropertyCollection. These come from the attribute, from the
 * overload taking a second name, and from style child elements; the style objects are built and
 * the non-null ones assigned only after the children loop. Child elements are dispatched by
 * looking up the node name in a per-kind symbol table and switching on the short code it returns.
 * Nested content is loaded by passing the object returned by an Add method, or an existing header,
 * footer or divider, to the matching Load method, so LoadBand and the band header, footer and
 * divider loaders recurse into one another. Each loop stops on the end tag coded 1 in its own
 * table.
 */
using System;
using System.Windows;
using System.Xml;
using System.ComponentModel;
using static Obmevel.Graphics.Image;
using ImageConverter = Obmevel.Graphics.Image.Converters.Converter;
using static Obmevel.Graphics.Image.Compressors;
using Obmevel.Report.Band;
using Obmevel.Report.Table;
using Obmevel.Utils;

namespace Obmevel.Report.IO.XML {
	using Image = Obmevel.Graphics.Image;
    internal partial class Reader {
        #region Private methods
        /// <summary>
        /// Fills an existing band from the element the reader is on. Sizes and flags are read
        /// first, while this start tag's attributes are current, then styles and children. Styles
        /// are assigned last so child elements can still add to them. The method returns as soon as
        /// Next() yields false, and in that case the style assignments at the end are not reached.
        /// </summary>
        private void LoadBand(IBand band) {
            // LoadWidth and LoadHeight receive the band's present value and their result replaces
            // it; KeepSolid and Stretch likewise pass the band's current value as the second
            // argument of GetAttribute, so the existing setting is what is handed in as the
            // fallback.
            band.Width = LoadWidth(band.Width);
            band.Height = LoadHeight(band.Height);
            band.KeepSolid = GetAttribute("KeepSolid", band.KeepSolid);
            band.Stretch = GetAttribute("Stretch", band.Stretch);
            #region Load tags and attributes
            // Local store shared by every style step of this element: the attribute parse, the
            // overload with a second name and any style child elements all write into it, and the
            // Get calls after the loop read it back to build the style objects.
            PropertyCollection tags = new PropertyCollection();
            // Each style is fed in a fixed order: the attribute split by Converter.Split, then the
            // overload taking a second name, and later any style child elements with an empty
            // second name. This Alignment pair sets the pattern repeated for Borders, Spacings,
            // Paddings and Background.
            LoadAlignment("Alignment", tags, Converter.Split(GetAttribute("Alignment", null)));
            LoadAlignment("Alignment", "Alignment", tags);
            LoadBorders("Borders", tags, Converter.Split(GetAttribute("Borders", null)));
            LoadBorders("Borders", "Borders", tags);
            LoadSpacings("Spacings", tags, Converter.Split(GetAttribute("Spacings", null)));
            LoadSpacings("Spacings", "Spacings", tags);
            LoadPaddings("Paddings", tags, Converter.Split(GetAttribute("Paddings", null)));
            LoadPaddings("Paddings", "Paddings", tags);
            LoadBackground("Background", tags, Converter.Split(GetAttribute("Background", null)));
            LoadBackground("Background", "Background", tags);
            // A self-closing element has no children and XmlReader produces no separate end tag
            // for it, so the loop is skipped; entering it would keep reading past this element
            // into its siblings, since no code-1 end tag would arrive for it.
            if (!_reader.IsEmptyElement)
                for (bool _cycle = true; _cycle;) {
                    // Next() moves the reader on; when it returns false the method leaves at once,
                    // so the styles collected in tags are never assigned to the band.
                    if (!Next()) return;
                    // Nodes whose name is not a key of _bandSymbols fall through and are skipped.
                    // So do node types other than start and end tags, which leaves text,
                    // whitespace and unknown elements ignored.
                    if (_bandSymbols.ContainsKey(_reader.Name)) {
                        short _symbol = _bandSymbols[_reader.Name];
                        switch (_reader.NodeType) {
                            case XmlNodeType.Element: {
                                switch (_symbol) {
                                    // Code 1 names the band element itself. As a start tag it is a
                                    // nested band, added and loaded recursively; that call reads
                                    // up to its own code-1 end tag, so the next code-1 end tag
                                    // this loop sees belongs to the outer band.
                                    case 1: LoadBand(band.AddBand()); break;
                                    // Header, footer and divider already exist on the band and are
                                    // filled in place rather than added; a second such element
                                    // loads into the same object again.
                                    case 2: LoadBandHeader(band.Header); break;
                                    case 3: LoadBandFooter(band.Footer); break;
                                    case 4: LoadBandDivider(band.Divider); break;
                                    // Style child elements write into the same tags with an empty
                                    // second name, after the attribute values gathered before the
                                    // loop.
                                    case 5: LoadAlignment("Alignment", "", tags); break;
                                    case 6: LoadBorders("Borders", "", tags); break;
                                    case 7: LoadSpacings("Spacings", "", tags); break;
                                    case 8: LoadPaddings("Paddings", "", tags); break;
                                    case 9: LoadBackground("Background", "", tags); break;
                                    // The Content attribute is read and handed to AddQuickText
                                    // before LoadQuickText runs, while the reader is still on this
                                    // start tag.
                                    case 10: LoadQuickText(band.AddQuickText(GetAttribute("Content", null))); break;
                                    case 11: {
                                        // Source, Converter and Compressor are all read from this
                                        // start tag before GetImage builds the image; the
                                        // converter and compressor specifications are split with
                                        // Converter.Split like the style attributes.
                                        string source = GetAttribute("Source", null);
                                        ImageConverter converter = LoadImageConverter(Converter.Split(GetAttribute("Converter", null)));
                                        Compressor compressor = LoadImageCompressor(Converter.Split(GetAttribute("Compressor", null)));
                                        // The image is built first because AddQuickImage takes it
                                        // as an argument; LoadQuickImage then reads the rest of
                                        // the element.
                                        Image image = GetImage(source, converter, compressor);
                                        LoadQuickImage(band.AddQuickImage(image));
                                        break;
                                    }
                                    case 12: LoadQuickList(band.AddQuickList()); break;
                                    case 13: LoadQuickTable(band.AddQuickTable()); break;
                                    // Ordinary text, unlike quick text, is added empty and filled
                                    // by LoadText.
                                    case 14: LoadText(band.AddText()); break;
                                    case 15: {
                                        string source = GetAttribute("Source", null);
                                        ImageConverter converter = LoadImageConverter(Converter.Split(GetAttribute("Converter", null)));
                                        Compressor compressor = LoadImageCompressor(Converter.Split(GetAttribute("Compressor", null)));
                                        Image image = GetImage(source, converter, compressor);
                                        LoadImage(band.AddImage(image));
                                        break;
                                    }
                                    // A metafile is built from its Source attribute alone and
                                    // added before LoadMetafile reads the rest of the element.
                                    case 16: LoadMetafile(band.AddMetafile(GetMetafile(GetAttribute("Source", null)))); break;
                                    case 17: LoadRule(band.AddRule()); break;
                                    case 18: LoadGap(band.AddGap()); break;
                                    case 19: LoadGroup(band.AddGroup()); break;
                                    case 20: LoadChain(band.AddChain()); break;
                                    case 21: LoadTable(band.AddTable()); break;
                                    case 22: LoadGrid(band.AddGrid()); break;
                                    case 23: LoadFlow(band.AddFlow()); break;
                                    case 24: LoadList(band.AddList()); break;
                                    case 25: LoadTree(band.AddTree()); break;
                                    case 26: LoadSite(band.AddSite()); break;
                                    case 27: LoadCanvas(band.AddCanvas()); break;
                                    case 28: LoadRotator(band.AddRotator()); break;
                                    // The container is created with its Name attribute read from
                                    // this start tag.
                                    case 29: LoadContainer(band.AddContainer(GetAttribute("Name", null))); break;
                                    // The condition is tied to the entry of _containers keyed by
                                    // the Container attribute, so that entry has to be present
                                    // when this element is reached; Fit is read as a boolean with
                                    // false passed as the fallback.
                                    case 30: LoadCondition(band.AddCondition(_containers[GetAttribute("Container", null)], GetAttribute("Fit", false))); break;
                                    case 31: LoadStretcher(band.AddStretcher()); break;
                                    // Dummy and page-break elements only add an item; no Load
                                    // method follows, so their attributes are not read here.
                                    case 32: band.AddDummy(); break;
                                    case 33: band.AddPageBreak(); break;
                                    case 34: LoadTOC(band.AddTOC()); break;
                                    case 35: LoadIndex(band.AddIndex()); break;
                                }
                                break;
                            }
                            case XmlNodeType.EndElement: {
                            // Only the code-1 end tag stops the loop; end tags of other listed
                            // elements are passed over. For a self-closing code-1 element nested
                            // in a band, the inner call returns without looping, and the one
                            // code-1 end tag that follows closes the outer band.
                            if (_symbol == 1) _cycle = false;
                                break;
                            }
                        }
                    }
                }
            // Each Get call builds a style object from what tags collected; a null result is not
            // assigned below, so the band keeps its current value for that style.
            ContentAlignment alignment = GetContentAlignment("Alignment", tags);
            Borders borders = GetBorders("Borders", tags);
            Spacings spacings = GetSpacings("Spacings", tags);
            Paddings paddings = GetPaddings("Paddings", tags);
            Background background = GetBackground("Background", tags);
            #endregion
            #region Validate tags and attributes
            if (alignment != null) band.Alignment = alignment;
            if (borders != null) band.Borders = borders;
            if (spacings != null) band.Spacings = spacings;
            if (paddings != null) band.Paddings = paddings;
            if (background != null) band.Background = background;
            #endregion
        }
        /// <summary>
        /// Loads a band header the same way as a band but with _bandHeaderSymbols. There code 1 has
        /// no start-tag case and only its end tag closes the header, while style elements start at
        /// code 2.
        /// </summary>
        private void LoadBandHeader(Obmevel.Report.Band.IHeader header) {
            // Layout is parsed by name with "Vertical" passed as the fallback instead of the
            // header's current value, so whenever GetAttribute returns that fallback the layout
            // becomes Vertical. Enum.Parse is case-sensitive in this form, and a string that is
            // not a Layout member name makes it throw.
            header.Layout = (Layout)Enum.Parse(typeof(Layout), GetAttribute("Layout", "Vertical"));
            // Repeat, unlike Layout, passes the header's own value as its fallback.
            header.Repeat = GetAttribute("Repeat", header.Repeat);
            header.Height = LoadHeight(header.Height);
            #region Load tags and attributes
            PropertyCollection tags = new PropertyCollection();
            LoadAlignment("Alignment", tags, Converter.Split(GetAttribute("Alignment", null)));
            LoadAlignment("Alignment", "Alignment", tags);
            LoadBorders("Borders", tags, Converter.Split(GetAttribute("Borders", null)));
            LoadBorders("Borders", "Borders", tags);
            LoadSpacings("Spacings", tags, Converter.Split(GetAttribute("Spacings", null)));
            LoadSpacings("Spacings", "Spacings", tags);
            LoadPaddings("Paddings", tags, Converter.Split(GetAttribute("Paddings", null)));
            LoadPaddings("Paddings", "Paddings", tags);
            LoadBackground("Background", tags, Converter.Split(GetAttribute("Background", null)));
            LoadBackground("Background", "Background", tags);
            // Skipped for a self-closing header, leaving tags with only attribute-sourced values.
            if (!_reader.IsEmptyElement)
                for (bool _cycle = true; _cycle;) {
                    // Running out of nodes returns before the header's styles are assigned.
                    if (!Next()) return;
                    // The header's table lists inline content, layout items and nested bands; no
                    // case here loads another header, footer or divider, and codes without a case
                    // do nothing.
                    if (_bandHeaderSymbols.ContainsKey(_reader.Name)) {
                        short _symbol = _bandHeaderSymbols[_reader.Name];
                        switch (_reader.NodeType) {
                            case XmlNodeType.Element: {
                                switch (_symbol) {
                                    case 2: LoadAlignment("Alignment", "", tags); break;
                                    case 3: LoadBorders("Borders", "", tags); break;
                                    case 4: LoadSpacings("Spacings", "", tags); break;
                                    case 5: LoadPaddings("Paddings", "", tags); break;
                                    case 6: LoadBackground("Background", "", tags); break;
                                    case 7: LoadQuickText(header.AddQuickText(GetAttribute("Content", null))); break;
                                    case 8: {
                                        string source = GetAttribute("Source", null);
                                        ImageConverter converter = LoadImageConverter(Converter.Split(GetAttribute("Converter", null)));
                                        Compressor compressor = LoadImageCompressor(Converter.Split(GetAttribute("Compressor", null)));
                                        Image image = GetImage(source, converter, compressor);
                                        LoadQuickImage(header.AddQuickImage(image));
                                        break;
                                    }
                                    case 9: LoadQuickList(header.AddQuickList()); break;
                                    case 10: LoadQuickTable(header.AddQuickTable()); break;
                                    case 11: LoadText(header.AddText()); break;
                                    case 12: {
                                        string source = GetAttribute("Source", null);
                                        ImageConverter converter = LoadImageConverter(Converter.Split(GetAttribute("Converter", null)));
                                        Compressor compressor = LoadImageCompressor(Converter.Split(GetAttribute("Compressor", null)));
                                        Image image = GetImage(source, converter, compressor);
                                        LoadImage(header.AddImage(image));
                                        break;
                                    }
                                    case 13: LoadMetafile(header.AddMetafile(GetMetafile(GetAttribute("Source", null)))); break;
                                    case 14: LoadRule(header.AddRule()); break;
                                    case 15: LoadGap(header.AddGap()); break;
                                    case 16: LoadGroup(header.AddGroup()); break;
                                    // A band inside a header goes back into LoadBand, which can
                                    // load another header in turn, so nesting depth follows the
                                    // document.
                                    case 17: LoadBand(header.AddBand()); break;
                                    case 18: LoadTable(header.AddTable()); break;
                                    case 19: LoadGrid(header.AddGrid()); break;
                                    case 20: LoadFlow(header.AddFlow()); break;
                                    case 21: LoadList(header.AddList()); break;
                                    case 22: LoadTree(header.AddTree()); break;
                                    case 23: LoadSite(header.AddSite()); break;
                                    case 24: LoadCanvas(header.AddCanvas()); break;
                                    case 25: LoadRotator(header.AddRotator()); break;
                                    case 26: LoadContainer(header.AddContainer(GetAttribute("Name", null))); break;
                                }
                                break;
                            }
                            case XmlNodeType.EndElement: {
                            // Only the code-1 end tag of _bandHeaderSymbols ends the loop.
                            if (_symbol == 1) _cycle = false;
                                break;
                            }
                        }
                    }
                }
            // As in LoadBand, style objects are built only after the children, and a null result
            // keeps the header's existing value.
            ContentAlignment alignment = GetContentAlignment("Alignment", tags);
            Borders borders = GetBorders("Borders", tags);
            Spacings spacings = GetSpacings("Spacings", tags);
            Paddings paddings = GetPaddings("Paddings", tags);
            Background background = GetBackground("Background", tags);
            #endregion
            #region Validate tags and attributes
            if (alignment != null) header.Alignment = alignment;
            if (borders != null) header.Borders = borders;
            if (spacings != null) header.Spacings = spacings;
            if (paddings != null) header.Paddings = paddings;
            if (background != null) header.Background = background;
            #endregion
        }
        /// <summary>
        /// Footer counterpart of LoadBandHeader, with the same code layout in _bandFooterSymbols
        /// and the same dispatch and style handling.
        /// </summary>
        private void LoadBandFooter(Obmevel.Report.Band.IFooter footer) {
            // Same parse as the header: "Vertical" is the fallback rather than the footer's
            // current layout, and a name outside Layout throws.
            footer.Layout = (Layout)Enum.Parse(typeof(Layout), GetAttribute("Layout", "Vertical"));
            footer.Repeat = GetAttribute("Repeat", footer.Repeat);
            footer.Height = LoadHeight(footer.Height);
            #region Load tags and attributes
            PropertyCollection tags = new PropertyCollection();
            LoadAlignment("Alignment", tags, Converter.Split(GetAttribute("Alignment", null)));
            LoadAlignment("Alignment", "Alignment", tags);
            LoadBorders("Borders", tags, Converter.Split(GetAttribute("Borders", null)));
            LoadBorders("Borders", "Borders", tags);
            LoadSpacings("Spacings", tags, Converter.Split(GetAttribute("Spacings", null)));
            LoadSpacings("Spacings", "Spacings", tags);
            LoadPaddings("Paddings", tags, Converter.Split(GetAttribute("Paddings", null)));
            LoadPaddings("Paddings", "Paddings", tags);
            LoadBackground("Background", tags, Converter.Split(GetAttribute("Background", null)));
            LoadBackground("Background", "Background", tags);
            // Skipped for a self-closing footer, whose tags then hold only attribute-sourced
            // values.
            if (!_reader.IsEmptyElement)
                for (bool _cycle = true; _cycle;) {
                    // Running out of nodes returns before the footer's styles are assigned.
                    if (!Next()) return;
                    if (_bandFooterSymbols.ContainsKey(_reader.Name)) {
                        short _symbol = _bandFooterSymbols[_reader.Name];
                        switch (_reader.NodeType) {
                            case XmlNodeType.Element: {
                                switch (_symbol) {
                                    case 2: LoadAlignment("Alignment", "", tags); break;
                                    case 3: LoadBorders("Borders", "", tags); break;
                                    case 4: LoadSpacings("Spacings", "", tags); break;
                                    case 5: LoadPaddings("Paddings", "", tags); break;
                                    case 6: LoadBackground("Background", "", tags); break;
                                    case 7: LoadQuickText(footer.AddQuickText(GetAttribute("Content", null))); break;
                                    case 8: {
                                        string source = GetAttribute("Source", null);
                                        ImageConverter converter = LoadImageConverter(Converter.Split(GetAttribute("Converter", null)));
                                        Compressor compressor = LoadImageCompressor(Converter.Split(GetAttribute("Compressor", null)));
                                        Image image = GetImage(source, converter, compressor);
                                        LoadQuickImage(footer.AddQuickImage(image));
                                        break;
                                    }
                                    case 9: LoadQuickList(footer.AddQuickList()); break;
                                    case 10: LoadQuickTable(footer.AddQuickTable()); break;
                                    case 11: LoadText(footer.AddText()); break;
                                    case 12: {
                                        string source = GetAttribute("Source", null);
                                        ImageConverter converter = LoadImageConverter(Converter.Split(GetAttribute("Converter", null)));
                                        Compressor compressor = LoadImageCompressor(Converter.Split(GetAttribute("Compressor", null)));
                                        Image image = GetImage(source, converter, compressor);
                                        LoadImage(footer.AddImage(image));
                                        break;
                                    }
                                    case 13: LoadMetafile(footer.AddMetafile(GetMetafile(GetAttribute("Source", null)))); break;
                                    case 14: LoadRule(footer.AddRule()); break;
                                    case 15: LoadGap(footer.AddGap()); break;
                                    case 16: LoadGroup(footer.AddGroup()); break;
                                    // Nested bands recurse through LoadBand exactly as from a
                                    // header.
                                    case 17: LoadBand(footer.AddBand()); break;
                                    case 18: LoadTable(footer.AddTable()); break;
                                    case 19: LoadGrid(footer.AddGrid()); break;
                                    case 20: LoadFlow(footer.AddFlow()); break;
                                    case 21: LoadList(footer.AddList()); break;
                                    case 22: LoadTree(footer.AddTree()); break;
                                    case 23: LoadSite(footer.AddSite()); break;
                                    case 24: LoadCanvas(footer.AddCanvas()); break;
                                    case 25: LoadRotator(footer.AddRotator()); break;
                                    case 26: LoadContainer(footer.AddContainer(GetAttribute("Name", null))); break;
                                }
                                break;
                            }
                            case XmlNodeType.EndElement: {
                            // Only the code-1 end tag of _bandFooterSymbols ends the loop.
                            if (_symbol == 1) _cycle = false;
                                break;
                            }
                        }
                    }
                }
            ContentAlignment alignment = GetContentAlignment("Alignment", tags);
            Borders borders = GetBorders("Borders", tags);
            Spacings spacings = GetSpacings("Spacings", tags);
            Paddings paddings = GetPaddings("Paddings", tags);
            Background background = GetBackground("Background", tags);
            #endregion
            #region Validate tags and attributes
            // Non-null styles replace the footer's; a null one leaves the existing setting
            // untouched.
            if (alignment != null) footer.Alignment = alignment;
            if (borders != null) footer.Borders = borders;
            if (spacings != null) footer.Spacings = spacings;
            if (paddings != null) footer.Paddings = paddings;
            if (background != null) footer.Background = background;
            #endregion
        }
        /// <summary>
        /// Divider loader with the same structure as the band header and footer, but it reads Inner
        /// instead of Repeat and dispatches on _bandDividerSymbols.
        /// </summary>
        private void LoadBandDivider(Obmevel.Report.Band.IDivider divider) {
            // "Vertical" is passed as the fallback here too, not the divider's current layout.
            divider.Layout = (Layout)Enum.Parse(typeof(Layout), GetAttribute("Layout", "Vertical"));
            // Inner passes the divider's present value as its fallback.
            divider.Inner = GetAttribute("Inner", divider.Inner);
            divider.Height = LoadHeight(divider.Height);
            #region Load tags and attributes
            PropertyCollection tags = new PropertyCollection();
            LoadAlignment("Alignment", tags, Converter.Split(GetAttribute("Alignment", null)));
            LoadAlignment("Alignment", "Alignment", tags);
            LoadBorders("Borders", tags, Converter.Split(GetAttribute("Borders", null)));
            LoadBorders("Borders", "Borders", tags);
            LoadSpacings("Spacings", tags, Converter.Split(GetAttribute("Spacings", null)));
            LoadSpacings("Spacings", "Spacings", tags);
            LoadPaddings("Paddings", tags, Converter.Split(GetAttribute("Paddings", null)));
            LoadPaddings("Paddings", "Paddings", tags);
            LoadBackground("Background", tags, Converter.Split(GetAttribute("Background", null)));
            LoadBackground("Background", "Background", tags);
            if (!_reader.IsEmptyElement)
                for (bool _cycle = true; _cycle;) {
                    // Running out of nodes returns before the divider's styles are assigned.
                    if (!Next()) return;
                    if (_bandDividerSymbols.ContainsKey(_reader.Name)) {
                        short _symbol = _bandDividerSymbols[_reader.Name];
                        switch (_reader.NodeType) {
                            case XmlNodeType.Element: {
                                switch (_symbol) {
                                    case 2: LoadAlignment("Alignment", "", tags); break;
                                    case 3: LoadBorders("Borders", "", tags); break;
                                    case 4: LoadSpacings("Spacings", "", tags); break;
                                    case 5: LoadPaddings("Paddings", "", tags); break;
                                    case 6: LoadBackground("Background", "", tags); break;
                                    case 7: LoadQuickText(divider.AddQuickText(GetAttribute("Content", null))); break;
                                    case 8: {
                                        string source = GetAttribute("Source", null);
                                        ImageConverter converter = LoadImageConverter(Converter.Split(GetAttribute("Converter", null)));
                                        Compressor compressor = LoadImageCompressor(Converter.Split(GetAttribute("Compressor", null)));
                                        Image image = GetImage(source, converter, compressor);
                                        LoadQuickImage(divider.AddQuickImage(image));
                                        break;
                                    }
                                    case 9: LoadQuickList(divider.AddQuickList()); break;
                                    case 10: LoadQuickTable(divider.AddQuickTable()); break;
                                    case 11: LoadText(divider.AddText()); break;
                                    case 12: {
                                        string source = GetAttribute("Source", null);
                                        ImageConverter converter = LoadImageConverter(Converter.Split(GetAttribute("Converter", null)));
                                        Compressor compressor = LoadImageCompressor(Converter.Split(GetAttribute("Compressor", null)));
                                        Image image = GetImage(source, converter, compressor);
                                        LoadImage(divider.AddImage(image));
                                        break;
                                    }
                                    case 13: LoadMetafile(divider.AddMetafile(GetMetafile(GetAttribute("Source", null)))); break;
                                    case 14: LoadRule(divider.AddRule()); break;
                                    case 15: LoadGap(divider.AddGap()); break;
                                    case 16: LoadGroup(divider.AddGroup()); break;
                                    // A band nested in the divider is loaded recursively like any
                                    // other band.
                                    case 17: LoadBand(divider.AddBand()); break;
                                    case 18: LoadTable(divider.AddTable()); break;
                                    case 19: LoadGrid(divider.AddGrid()); break;
                                    case 20: LoadFlow(divider.AddFlow()); break;
                                    case 21: LoadList(divider.AddList()); break;
                                    case 22: LoadTree(divider.AddTree()); break;
                                    case 23: LoadSite(divider.AddSite()); break;
                                    case 24: LoadCanvas(divider.AddCanvas()); break;
                                    case 25: LoadRotator(divider.AddRotator()); break;
                                    case 26: LoadContainer(divider.AddContainer(GetAttribute("Name", null))); break;
                                }
                                break;
                            }
                            case XmlNodeType.EndElement: {
                            // Only the code-1 end tag of _bandDividerSymbols ends the loop.
                            if (_symbol == 1) _cycle = false;
                                break;
                            }
                        }
                    }
                }
            ContentAlignment alignment = GetContentAlignment("Alignment", tags);
            Borders borders = GetBorders("Borders", tags);
            Spacings spacings = GetSpacings("Spacings", tags);
            Paddings paddings = GetPaddings("Paddings", tags);
            Background background = GetBackground("Background", tags);
            #endregion
            #region Validate tags and attributes
            // Non-null styles replace the divider's; a null one leaves the existing setting.
            if (alignment != null) divider.Alignment = alignment;
            if (borders != null) divider.Borders = borders;
            if (spacings != null) divider.Spacings = spacings;
            if (paddings != null) divider.Paddings = paddings;
            if (background != null) divider.Background = background;
            #endregion
        }
        /// <summary>
        /// Loads a table. A named pattern is applied first, then explicit attributes, styles and
        /// children can override it. Tables take Borders, Spacings, Paddings and Background but no
        /// Alignment.
        /// </summary>
        private void LoadTable(ITable table) {
            string style = GetAttribute("Pattern", null);
            // The pattern is applied only when the attribute is present and is a key of
            // _tablePatterns; any other name is ignored without error. It must come before the
            // next lines: Width, Height, KeepSolid and Stretch pass the table's current values as
            // fallback, so a pattern's values survive unless an attribute supplies its own.
            if ((style != null) && (_tablePatterns.ContainsKey(style))) table.ApplyPattern(_tablePatterns[style]);
            table.Width = LoadWidth(table.Width);
            table.Height = LoadHeight(table.Height);
            table.KeepSolid = GetAttribute("KeepSolid", table.KeepSolid);
            table.Stretch = GetAttribute("Stretch", table.Stretch);
            #region Load tags and attributes
            PropertyCollection tags = new PropertyCollection();
            // A Default value replaces whatever the pattern set with a fresh Borders and skips
            // parsing the attribute into tags. Prefixed and child-element values can still win at
            // the end: with Borders="Default" and a Borders child element, new Borders() is set
            // here, then the non-null GetBorders result replaces it.
            if (ContainsAttribute("Borders", "Default"))
                table.Borders = new Borders();
            else
                LoadBorders("Borders", tags, Converter.Split(GetAttribute("Borders", null)));
            // Spacings, Paddings and Background follow the same Default rule as Borders.
            if (ContainsAttribute("Spacings", "Default"))
                table.Spacings = new Spacings();
            else
                LoadSpacings("Spacings", tags, Converter.Split(GetAttribute("Spacings", null)));
            if (ContainsAttribute("Paddings", "Default"))
                table.Paddings = new Paddings();
            else
                LoadPaddings("Paddings", tags, Converter.Split(GetAttribute("Paddings", null)));
            if (ContainsAttribute("Background", "Default"))
                table.Background = new Background();
            else
                LoadBackground("Background", tags, Converter.Split(GetAttribute("Background", null)));
            // The overloads with a second name run after the Default checks and whatever their
            // outcome.
            LoadBorders("Borders", "Borders", tags);
            LoadSpacings("Spacings", "Spacings", tags);
            LoadPaddings("Paddings", "Paddings", tags);
            LoadBackground("Background", "Background", tags);
            if (!_reader.IsEmptyElement)
                for (bool _cycle = true; _cycle;) {
                    // Running out of nodes returns before the table's styles are assigned.
                    if (!Next()) return;
                    // The table's symbol table lists header, footer, divider, style elements and
                    // rows; code 1 only marks the closing tag, and unlisted names are ignored.
                    if (_tableSymbols.ContainsKey(_reader.Name)) {
                        short _symbol = _tableSymbols[_reader.Name];
                        switch (_reader.NodeType) {
                            case XmlNodeType.Element: {
                                switch (_symbol) {
                                    // Header, footer and divider are the table-specific types, and
                                    // like the band's they are filled in place rather than added.
                                    case 2: LoadTableHeader(table.Header); break;
                                    case 3: LoadTableFooter(table.Footer); break;
                                    case 4: LoadTableDivider(table.Divider); break;
                                    case 5: LoadBorders("Borders", "", tags); break;
                                    case 6: LoadSpacings("Spacings", "", tags); break;
                                    case 7: LoadPaddings("Paddings", "", tags); break;
                                    case 8: LoadBackground("Background", "", tags); break;
                                    // Each row element adds one row, in document order.
                                    case 9: LoadTableRow(table.AddRow()); break;
                                }
                                break;
                            }
                            case XmlNodeType.EndElement: {
                            // Only the code-1 end tag of _tableSymbols ends the loop.
                            if (_symbol == 1) _cycle = false;
                                break;
                            }
                        }
                    }
                }
            // Built after the rows, so style child elements placed anywhere among the rows still
            // count; a null result leaves the Default reset or the pattern value in place.
            Borders borders = GetBorders("Borders", tags);
            Spacings spacings = GetSpacings("Spacings", tags);
            Paddings paddings = GetPaddings("Paddings", tags);
            Background background = GetBackground("Background", tags);
            #endregion
            #region Validate tags and attributes
            if (borders != null) table.Borders = borders;
            if (spacings != null) table.Spacings = spacings;
            if (paddings != null) table.Paddings = paddings;
            if (background != null) table.Background = background;
            #endregion
        }
        /// <summary>
        /// Table header: reads only Repeat, Height and vertical spacings, and its children are
        /// spacing elements and cells.
        /// </summary>
        private void LoadTableHeader(Obmevel.Report.Table.IHeader header) {
            header.Repeat = GetAttribute("Repeat", header.Repeat);
            header.Height = LoadHeight(header.Height);
            #region Load tags and attributes
            PropertyCollection tags = new PropertyCollection();
            // Default resets the header to a new VerticalSpacings and skips parsing the attribute,
            // as in LoadTable.
            if (ContainsAttribute("Spacings", "Default"))
                header.Spacings = new VerticalSpacings();
            else
                LoadVerticalSpacings("Spacings", tags, Converter.Split(GetAttribute("Spacings", null)));
            LoadVerticalSpacings("Spacings", "Spacings", tags);
            if (!_reader.IsEmptyElement)
                for (bool _cycle = true; _cycle;) {
                    // Running out of nodes returns before the header's spacings are assigned.
                    if (!Next()) return;
                    if (_tableHeaderSymbols.ContainsKey(_reader.Name)) {
                        short _symbol = _tableHeaderSymbols[_reader.Name];
                        switch (_reader.NodeType) {
                            case XmlNodeType.Element: {
                                switch (_symbol) {
                                    case 2: LoadVerticalSpacings("Spacings", "", tags); break;
                                    // Each cell element adds a cell to the header, in order.
                                    case 3: LoadTableCell(header.AddCell()); break;
                                }
                                break;
                            }
                            case XmlNodeType.EndElement: {
                            // Only the code-1 end tag of _tableHeaderSymbols ends the loop.
                            if (_symbol == 1) _cycle = false;
                                break;
                            }
                        }
                    }
                }
            // A null result keeps the Default reset or the existing spacings.
            VerticalSpacings spacings = GetVerticalSpacings("Spacings", tags);
            #endregion
            #region Validate tags and attributes
            if (spacings != null) header.Spacings = spacings;
            #endregion
        }
        /// <summary>
        /// Table footer, identical in form to the table header but dispatching on
        /// _tableFooterSymbols.
        /// </summary>
        private void LoadTableFooter(Obmevel.Report.Table.IFooter footer) {
            footer.Repeat = GetAttribute("Repeat", footer.Repeat);
            footer.Height = LoadHeight(footer.Height);
            #region Load tags and attributes
            PropertyCollection tags = new PropertyCollection();
            // Default resets the footer's spacings and skips the attribute parse.
            if (ContainsAttribute("Spacings", "Default"))
                footer.Spacings = new VerticalSpacings();
            else
                LoadVerticalSpacings("Spacings", tags, Converter.Split(GetAttribute("Spacings", null)));
            LoadVerticalSpacings("Spacings", "Spacings", tags);
            if (!_reader.IsEmptyElement)
                for (bool _cycle = true; _cycle;) {
                    // Running out of nodes returns before the footer's spacings are assigned.
                    if (!Next()) return;
                    if (_tableFooterSymbols.ContainsKey(_reader.Name)) {
                        short _symbol = _tableFooterSymbols[_reader.Name];
                        switch (_reader.NodeType) {
                            case XmlNodeType.Element: {
                                switch (_symbol) {
                                    case 2: LoadVerticalSpacings("Spacings", "", tags); break;
                                    // Cells are added to the footer in the order their elements
                                    // appear.
                                    case 3: LoadTableCell(footer.AddCell()); break;
                                }
                                break;
                            }
                            case XmlNodeType.EndElement: {
                            if (_symbol == 1) _cycle = false;
                                break;
                            }
                        }
                    }
                }
            // A null result keeps the Default reset or the existing spacings.
            VerticalSpacings spacings = GetVerticalSpacings("Spacings", tags);
            #endregion
            #region Validate tags and attributes
            if (spacings != null) footer.Spacings = spacings;
            #endregion
        }
        /// <summary>
        /// Table divider: same form as the table header and footer, with Inner in place of Repeat
        /// and _tableDividerSymbols for dispatch.
        /// </summary>
        private void LoadTableDivider(Obmevel.Report.Table.IDivider divider) {
            // Inner passes the divider's present value as its fallback.
            divider.Inner = GetAttribute("Inner", divider.Inner);
            divider.Height = LoadHeight(divider.Height);
            #region Load tags and attributes
            PropertyCollection tags = new PropertyCollection();
            if (ContainsAttribute("Spacings", "Default"))
                divider.Spacings = new VerticalSpacings();
            else
                LoadVerticalSpacings("Spacings", tags, Converter.Split(GetAttribute("Spacings", null)));
            LoadVerticalSpacings("Spacings", "Spacings", tags);
            if (!_reader.IsEmptyElement)
                for (bool _cycle = true; _cycle;) {
                    // Running out of nodes returns before the divider's spacings are assigned.
                    if (!Next()) return;
                    if (_tableDividerSymbols.ContainsKey(_reader.Name)) {
                        short _symbol = _tableDividerSymbols[_reader.Name];
                        switch (_reader.NodeType) {
                            case XmlNodeType.Element: {
                                switch (_symbol) {
                                    case 2: LoadVerticalSpacings("Spacings", "", tags); break;
                                    // Cells are added to the divider in document order.
                                    case 3: LoadTableCell(divider.AddCell()); break;
                                }
                                break;
                            }
                            case XmlNodeType.EndElement: {
                            if (_symbol == 1) _cycle = false;
                                break;
                            }
                        }
                    }
                }
            VerticalSpacings spacings = GetVerticalSpacings("Spacings", tags);
            #endregion
            #region Validate tags and attributes
            // Non-null spacings replace the divider's; otherwise the current value stays.
            if (spacings != null) divider.Spacings = spacings;
            #endregion
        }
        /// <summary>
        /// Loads one table row: its height, the KeepSolid and KeepWithNext flags, and vertical
        /// spacings, then its cells in order.
        /// </summary>
        private void LoadTableRow(IRow row) {
            row.Height = LoadHeight(row.Height);
            row.KeepSolid = GetAttribute("KeepSolid", row.KeepSolid);
            // Both flags pass the row's present values as the fallback of GetAttribute.
            row.KeepWithNext = GetAttribute("KeepWithNext", row.KeepWithNext);
            #region Load tags and attributes
            PropertyCollection tags = new PropertyCollection();
            // Default replaces the row's spacings with a new VerticalSpacings, and the attribute
            // is not parsed into tags.
            if (ContainsAttribute("Spacings", "Default"))
                row.Spacings = new VerticalSpacings();
            else
                LoadVerticalSpacings("Spacings", tags, Converter.Split(GetAttribute("Spacings", null)));
            LoadVerticalSpacings("Spacings", "Spacings", tags);
            if (!_reader.IsEmptyElement)
                for (bool _cycle = true; _cycle;) {
                    // Running out of nodes returns before the row's spacings are assigned.
                    if (!Next()) return;
                    if (_tableRowSymbols.ContainsKey(_reader.Name)) {
                        short _symbol = _tableRowSymbols[_reader.Name];
                        switch (_reader.NodeType) {
                            case XmlNodeType.Element: {
                                switch (_symbol) {
                                    case 2: LoadVerticalSpacings("Spacings", "", tags); break;
                                    // Cells are added to the row in the order their elements
                                    // appear.
                                    case 3: LoadTableCell(row.AddCell()); break;
                                }
                                break;
                            }
                            case XmlNodeType.EndElement: {
                            // The code-1 end tag of _tableRowSymbols closes the row, and control
                            // goes back to the loop in LoadTable.
                            if (_symbol == 1) _cycle = false;
                                break;
                            }
                        }
                    }
                }
            VerticalSpacings spacings = GetVerticalSpacings("Spacings", tags);
            #endregion
            #region Validate tags and attributes
            // Non-null spacings replace the row's; a null result keeps the Default reset or the
            // existing value.
            if (spacings != null) row.Spacings = spacings;
            #endregion
        }

        #endregion
    }
}
