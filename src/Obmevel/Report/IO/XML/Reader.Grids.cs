/*
 * Reads the XML for table cells, for grids with their columns, header, footer, divider, rows and
 * cells, and for flows, and fills the layout objects the caller passes in. Each loader first reads
 * its own element's attributes and gathers style values into a local PropertyCollection. It then
 * walks child nodes with the shared _reader until it meets an end tag whose symbol key is 1. Child
 * elements either add more style values to that collection or create nested content through
 * further loaders, and nested grids and flows lead back into these same methods. Only after the
 * loop are the gathered styles built into objects and assigned, and a null result keeps the
 * existing value.
 */
using System;
using System.Xml;

namespace Obmevel.Report.IO.XML
{
    internal partial class Reader
    {
        #region TableCell

        /// <summary>
        /// Fills one table cell from the element under the reader. The reader must be on the cell's
        /// start tag when this is called. For a non-empty element the loop stops on the cell's own
        /// end tag, so the caller's loop goes on with the next sibling. Style values are not
        /// assigned as they are read. They are gathered first, so the compact attribute, the prefix
        /// form and child elements can all contribute before one object per style is built at the
        /// end.
        /// </summary>
        private void LoadTableCell(Table.ICell cell)
        {
            // The current width and height are passed in and the results assigned back, so
            // LoadWidth and LoadHeight choose between the element's value and the one the cell
            // already has.
            cell.Width = LoadWidth(cell.Width);
            cell.Height = LoadHeight(cell.Height);
            // Each loader creates its own collection, so styles gathered here stay apart from
            // those of the parent element and of any nested element.
            var properties = new PropertyCollection();

            // Alignment is gathered twice under the same key: first from the single Alignment
            // attribute, split into parts by Utils.Converter.Split, then through the overload that
            // takes a prefix string. GetContentAlignment reads the combined result only after the
            // child loop.
            LoadAlignment("Alignment", properties, Utils.Converter.Split(GetAttribute("Alignment", null)));
            LoadAlignment("Alignment", "Alignment", properties);

            // An attribute value of Default resets the style to a newly constructed object instead
            // of parsing anything. The collection can still gather Borders values from the prefix
            // form and from child elements. If GetBorders later returns non-null, that result
            // replaces this fresh default.
            if (ContainsAttribute("Borders", "Default"))
                cell.Borders = new Borders();
            else
                LoadBorders("Borders", properties, Utils.Converter.Split(GetAttribute("Borders", null)));
            // A table cell takes HorizontalSpacings, not the full Spacings that grids and flows
            // use, so every Spacings step in this method uses the horizontal loaders and getters.
            if (ContainsAttribute("Spacings", "Default"))
                cell.Spacings = new HorizontalSpacings();
            else
                LoadHorizontalSpacings("Spacings", properties, Utils.Converter.Split(GetAttribute("Spacings", null)));
            if (ContainsAttribute("Paddings", "Default"))
                cell.Paddings = new Paddings();
            else
                LoadPaddings("Paddings", properties, Utils.Converter.Split(GetAttribute("Paddings", null)));
            if (ContainsAttribute("Background", "Default"))
                cell.Background = new Background();
            else
                LoadBackground("Background", properties, Utils.Converter.Split(GetAttribute("Background", null)));

            // These prefix-form calls run after the compact attributes and before the child loop.
            // Each key therefore receives contributions in this order: compact attribute, prefix
            // form, then child elements.
            LoadBorders("Borders", "Borders", properties);
            LoadHorizontalSpacings("Spacings", "Spacings", properties);
            LoadPaddings("Paddings", "Paddings", properties);
            LoadBackground("Background", "Background", properties);

            // A self-closing cell has no children and no end tag. Entering the loop would make
            // Next read past the cell into its siblings, so the loop is skipped and the gathered
            // styles are applied at once.
            if (!(_reader.IsEmptyElement))
            {
                // The @ prefix allows the C# keyword continue to be used as the loop flag's name.
                var @continue = true;
                while (@continue)
                {
                    // Reading stops when Next reports that no node is left.
                    if (!Next())
                        return;

                    // Nodes whose name is not in _tableCellSymbols are passed over with no effect,
                    // whether they are unknown elements or other named nodes. The numbers belong
                    // to this dictionary alone, and the same number means something different in
                    // each loader. Every case label here must match the value that
                    // _tableCellSymbols gives to that name.
                    if (_tableCellSymbols.ContainsKey(_reader.Name))
                    {
                        var key = _tableCellSymbols[_reader.Name];

                        // Only start and end tags are handled. Any other node type with a known
                        // name matches neither case and is skipped.
                        switch (_reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                // Keys 2 to 6 are style children; they add to the collection with
                                // an empty prefix, so their values come from the child element
                                // itself. Keys 7 and above create content in the cell and hand the
                                // new object to its loader. A start tag whose key has no case
                                // here, such as 1, is ignored.
                                switch (key)
                                {
                                    case 2:
                                        LoadAlignment("Alignment", "", properties);
                                        break;
                                    case 3:
                                        LoadBorders("Borders", "", properties);
                                        break;
                                    case 4:
                                        LoadHorizontalSpacings("Spacings", "", properties);
                                        break;
                                    case 5:
                                        LoadPaddings("Paddings", "", properties);
                                        break;
                                    case 6:
                                        LoadBackground("Background", "", properties);
                                        break;
                                    case 7:
                                        // The child's Content attribute is passed to AddQuickText,
                                        // so the text is set when the object is created, and
                                        // LoadQuickText then reads the rest of the element.
                                        LoadQuickText(cell.AddQuickText(GetAttribute("Content", null)));
                                        break;
                                    case 8:
                                        // Source, Converter and Compressor are read from the image
                                        // element before GetImage builds the image, because
                                        // AddQuickImage needs the finished image object. Converter
                                        // and Compressor are split the same way as the compact
                                        // style attributes.
                                        var filenameA = GetAttribute("Source", null);
                                        var converterA = LoadImageConverter(Utils.Converter.Split(GetAttribute("Converter", null)));
                                        var compressorA = LoadImageCompressor(Utils.Converter.Split(GetAttribute("Compressor", null)));
                                        var imageA = GetImage(filenameA, converterA, compressorA);

                                        LoadQuickImage(cell.AddQuickImage(imageA));
                                        break;
                                    case 9:
                                        LoadQuickList(cell.AddQuickList());
                                        break;
                                    case 10:
                                        LoadQuickTable(cell.AddQuickTable());
                                        break;
                                    case 11:
                                        LoadText(cell.AddText());
                                        break;
                                    case 12:
                                        // Same attribute set as the quick image above; only the
                                        // add method and the loader that reads the rest of the
                                        // element differ.
                                        var filenameB = GetAttribute("Source", null);
                                        var converterB = LoadImageConverter(Utils.Converter.Split(GetAttribute("Converter", null)));
                                        var compressorB = LoadImageCompressor(Utils.Converter.Split(GetAttribute("Compressor", null)));
                                        var imageB = GetImage(filenameB, converterB, compressorB);

                                        LoadImage(cell.AddImage(imageB));
                                        break;
                                    case 13:
                                        // GetMetafile resolves the Source attribute into a
                                        // metafile object before it is added to the cell.
                                        LoadMetafile(cell.AddMetafile(GetMetafile(GetAttribute("Source", null))));
                                        break;
                                    case 14:
                                        LoadRule(cell.AddRule());
                                        break;
                                    case 15:
                                        LoadGap(cell.AddGap());
                                        break;
                                    case 16:
                                        LoadGroup(cell.AddGroup());
                                        break;
                                    case 17:
                                        LoadChain(cell.AddChain());
                                        break;
                                    case 18:
                                        LoadBand(cell.AddBand());
                                        break;
                                    case 19:
                                        LoadTable(cell.AddTable());
                                        break;
                                    case 20:
                                        // A grid inside a table cell recurses into LoadGrid and,
                                        // through its rows, into LoadGridCell, so these loaders
                                        // nest as deeply as the XML does.
                                        LoadGrid(cell.AddGrid());
                                        break;
                                    case 21:
                                        LoadFlow(cell.AddFlow());
                                        break;
                                    case 22:
                                        LoadList(cell.AddList());
                                        break;
                                    case 23:
                                        LoadTree(cell.AddTree());
                                        break;
                                    case 24:
                                        LoadSite(cell.AddSite());
                                        break;
                                    case 25:
                                        LoadCanvas(cell.AddCanvas());
                                        break;
                                    case 26:
                                        LoadRotator(cell.AddRotator());
                                        break;
                                    case 27:
                                        // The container is created under the name given in its
                                        // Name attribute. Condition elements refer back to a
                                        // container by that name.
                                        LoadContainer(cell.AddContainer(GetAttribute("Name", null)));
                                        break;
                                    case 28:
                                        // The Container attribute is used as a key into
                                        // _containers, so the named container must already be in
                                        // that collection when this element is read. Fit is read
                                        // as a flag that falls back to false.
                                        LoadCondition(cell.AddCondition(_containers[GetAttribute("Container", null)], GetAttribute("Fit", false)));
                                        break;
                                    case 29:
                                        LoadStretcher(cell.AddStretcher());
                                        break;
                                    case 30:
                                        // Dummy and page-break elements get no loader call, so no
                                        // attribute or child they carry is read here.
                                        cell.AddDummy();
                                        break;
                                    case 31:
                                        cell.AddPageBreak();
                                        break;
                                    case 32:
                                        LoadTOC(cell.AddTOC());
                                        break;
                                    case 33:
                                        LoadIndex(cell.AddIndex());
                                        break;
                                }
                                break;
                            case XmlNodeType.EndElement:
                                // Key 1 is the cell element's own name. Its end tag ends the loop
                                // and leads on to the style assignments.
                                if (key == 1)
                                    @continue = false;
                                break;
                        }
                    }
                }
            }

            // Each Get call builds one style object from what the collection gathered under its
            // key. A null result leaves the cell's current value in place, which is either the
            // value it had on entry or the fresh default set by a Default attribute.
            var alignment = GetContentAlignment("Alignment", properties);
            var borders = GetBorders("Borders", properties);
            var spacings = GetHorizontalSpacings("Spacings", properties);
            var paddings = GetPaddings("Paddings", properties);
            var background = GetBackground("Background", properties);

            if (alignment != null)
                cell.Alignment = alignment;
            if (borders != null)
                cell.Borders = borders;
            if (spacings != null)
                cell.Spacings = spacings;
            if (paddings != null)
                cell.Paddings = paddings;
            if (background != null)
                cell.Background = background;
        }

        #endregion

        #region Grid

        /// <summary>
        /// Fills a grid: first an optional named pattern, then size, flags and grid-level styles,
        /// then the header, footer, divider, column and row children. Header, footer and divider
        /// are members the grid already owns, while a new column or row is created for each
        /// matching child element. The gathered styles are applied only after every child has been
        /// read.
        /// </summary>
        private void LoadGrid(Grid.IGrid grid)
        {
            // The pattern is applied before any attribute is read, so every attribute on the
            // element overrides the pattern's value. Nothing is applied when the Pattern attribute
            // is missing or its name is not in _gridPatterns.
            var pattern = GetAttribute("Pattern", null);
            if ((pattern != null) && _gridPatterns.ContainsKey(pattern))
                grid.ApplyPattern(_gridPatterns[pattern]);

            grid.Width = LoadWidth(grid.Width);
            grid.Height = LoadHeight(grid.Height);
            // KeepSolid and Stretch fall back to the grid's current values, which may already come
            // from the pattern applied above.
            grid.KeepSolid = GetAttribute("KeepSolid", grid.KeepSolid);
            grid.Stretch = GetAttribute("Stretch", grid.Stretch);

            // This collection holds only grid-level styles; each row, column and cell gathers its
            // own.
            var properties = new PropertyCollection();

            if (ContainsAttribute("Borders", "Default"))
                grid.Borders = new Borders();
            else
                LoadBorders("Borders", properties, Utils.Converter.Split(GetAttribute("Borders", null)));
            // A grid uses the full Spacings type, unlike its columns and rows, which take
            // horizontal and vertical spacings.
            if (ContainsAttribute("Spacings", "Default"))
                grid.Spacings = new Spacings();
            else
                LoadSpacings("Spacings", properties, Utils.Converter.Split(GetAttribute("Spacings", null)));
            if (ContainsAttribute("Paddings", "Default"))
                grid.Paddings = new Paddings();
            else
                LoadPaddings("Paddings", properties, Utils.Converter.Split(GetAttribute("Paddings", null)));
            if (ContainsAttribute("Background", "Default"))
                grid.Background = new Background();
            else
                LoadBackground("Background", properties, Utils.Converter.Split(GetAttribute("Background", null)));

            // Same order as in the cells: compact attribute, prefix form, then child elements, all
            // into one collection.
            LoadBorders("Borders", "Borders", properties);
            LoadSpacings("Spacings", "Spacings", properties);
            LoadPaddings("Paddings", "Paddings", properties);
            LoadBackground("Background", "Background", properties);

            // A self-closing grid has no header content, columns or rows to read, so the loop is
            // skipped.
            if (!(_reader.IsEmptyElement))
            {
                var @continue = true;
                while (@continue)
                {
                    if (!Next())
                        return;

                    // Names outside _gridSymbols are skipped. Its keys differ from those of the
                    // cell dictionaries: style children here are 5 to 8, not 2 to 6.
                    if (_gridSymbols.ContainsKey(_reader.Name))
                    {
                        var key = _gridSymbols[_reader.Name];

                        switch (_reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (key)
                                {
                                    // Header, footer and divider are taken from the grid, not
                                    // created. A repeated Header element therefore loads into the
                                    // same header object again, overwriting its attributes and
                                    // appending more cells.
                                    case 2:
                                        LoadGridHeader(grid.Header);
                                        break;
                                    case 3:
                                        LoadGridFooter(grid.Footer);
                                        break;
                                    case 4:
                                        LoadGridDivider(grid.Divider);
                                        break;
                                    case 5:
                                        LoadBorders("Borders", "", properties);
                                        break;
                                    case 6:
                                        LoadSpacings("Spacings", "", properties);
                                        break;
                                    case 7:
                                        LoadPaddings("Paddings", "", properties);
                                        break;
                                    case 8:
                                        LoadBackground("Background", "", properties);
                                        break;
                                    case 9:
                                        // Each Column or Row element appends one new column or
                                        // row, in document order.
                                        LoadGridColumn(grid.AddColumn());
                                        break;
                                    case 10:
                                        LoadGridRow(grid.AddRow());
                                        break;
                                }
                                break;
                            case XmlNodeType.EndElement:
                                // Key 1 is the grid element's own name. A nested grid inside a
                                // cell has already consumed its own end tag in the recursive call.
                                if (key == 1)
                                    @continue = false;
                                break;
                        }
                    }
                }
            }

            // A null style keeps the grid's current value, which may come from the pattern or from
            // a Default attribute.
            var borders = GetBorders("Borders", properties);
            var spacings = GetSpacings("Spacings", properties);
            var paddings = GetPaddings("Paddings", properties);
            var background = GetBackground("Background", properties);

            if (borders != null)
                grid.Borders = borders;
            if (spacings != null)
                grid.Spacings = spacings;
            if (paddings != null)
                grid.Paddings = paddings;
            if (background != null)
                grid.Background = background;
        }

        /// <summary>
        /// Reads one grid column: its width and its horizontal spacings. Inside the column only a
        /// Spacings child with key 2 is acted on, and an end tag with key 1 closes it.
        /// </summary>
        private void LoadGridColumn(Grid.IColumn column)
        {
            column.Width = LoadWidth(column.Width);
            var properties = new PropertyCollection();

            // Default resets the column's spacings to a new HorizontalSpacings. Otherwise the
            // compact attribute is split and gathered.
            if (ContainsAttribute("Spacings", "Default"))
                column.Spacings = new HorizontalSpacings();
            else
                LoadHorizontalSpacings("Spacings", properties, Utils.Converter.Split(GetAttribute("Spacings", null)));

            LoadHorizontalSpacings("Spacings", "Spacings", properties);

            if (!(_reader.IsEmptyElement))
            {
                var @continue = true;
                while (@continue)
                {
                    // Stops when Next has no further node.
                    if (!Next())
                        return;

                    if (_gridColumnSymbols.ContainsKey(_reader.Name))
                    {
                        var key = _gridColumnSymbols[_reader.Name];

                        switch (_reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (key)
                                {
                                    case 2:
                                        LoadHorizontalSpacings("Spacings", "", properties);
                                        break;
                                }
                                break;
                            case XmlNodeType.EndElement:
                                if (key == 1)
                                    @continue = false;
                                break;
                        }
                    }
                }
            }

            // A null result keeps the column's current spacings, including a reset made by
            // Default.
            var spacings = GetHorizontalSpacings("Spacings", properties);
            if (spacings != null)
                column.Spacings = spacings;
        }

        /// <summary>
        /// Reads the grid header: its Repeat flag, height, vertical spacings and cells. The cells
        /// go through LoadGridCell, the same loader that footer, divider and rows use.
        /// </summary>
        private void LoadGridHeader(Grid.IHeader header)
        {
            // Repeat is read with the header's current value as fallback, so a Repeat value that
            // comes from the pattern stays when the attribute is missing.
            header.Repeat = GetAttribute("Repeat", header.Repeat);
            header.Height = LoadHeight(header.Height);
            var properties = new PropertyCollection();

            // Header, footer, divider and rows take VerticalSpacings, the counterpart of the
            // horizontal spacings used by columns and table cells.
            if (ContainsAttribute("Spacings", "Default"))
                header.Spacings = new VerticalSpacings();
            else
                LoadVerticalSpacings("Spacings", properties, Utils.Converter.Split(GetAttribute("Spacings", null)));

            LoadVerticalSpacings("Spacings", "Spacings", properties);

            if (!(_reader.IsEmptyElement))
            {
                var @continue = true;
                while (@continue)
                {
                    if (!Next())
                        return;

                    // Names outside _gridHeaderSymbols are skipped; key 2 is a Spacings child and
                    // key 3 a cell.
                    if (_gridHeaderSymbols.ContainsKey(_reader.Name))
                    {
                        var key = _gridHeaderSymbols[_reader.Name];

                        switch (_reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (key)
                                {
                                    case 2:
                                        LoadVerticalSpacings("Spacings", "", properties);
                                        break;
                                    case 3:
                                        // Each child with key 3 appends a new cell to the header
                                        // and passes it to LoadGridCell.
                                        LoadGridCell(header.AddCell());
                                        break;
                                }
                                break;
                            case XmlNodeType.EndElement:
                                if (key == 1)
                                    @continue = false;
                                break;
                        }
                    }
                }
            }

            // A null result keeps the header's current spacings.
            var spacings = GetVerticalSpacings("Spacings", properties);
            if (spacings != null)
                header.Spacings = spacings;
        }

        /// <summary>
        /// Reads the grid footer in the same steps as LoadGridHeader, with the keys of
        /// _gridFooterSymbols: a Repeat flag, height, vertical spacings and cells.
        /// </summary>
        private void LoadGridFooter(Grid.IFooter footer)
        {
            // Repeat falls back to the footer's current value when the attribute is missing.
            footer.Repeat = GetAttribute("Repeat", footer.Repeat);
            footer.Height = LoadHeight(footer.Height);
            var properties = new PropertyCollection();

            if (ContainsAttribute("Spacings", "Default"))
                footer.Spacings = new VerticalSpacings();
            else
                LoadVerticalSpacings("Spacings", properties, Utils.Converter.Split(GetAttribute("Spacings", null)));

            LoadVerticalSpacings("Spacings", "Spacings", properties);

            if (!(_reader.IsEmptyElement))
            {
                var @continue = true;
                while (@continue)
                {
                    if (!Next())
                        return;

                    // Key 2 adds vertical spacings and key 3 appends a cell; other known names are
                    // ignored.
                    if (_gridFooterSymbols.ContainsKey(_reader.Name))
                    {
                        var key = _gridFooterSymbols[_reader.Name];

                        switch (_reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (key)
                                {
                                    case 2:
                                        LoadVerticalSpacings("Spacings", "", properties);
                                        break;
                                    case 3:
                                        LoadGridCell(footer.AddCell());
                                        break;
                                }
                                break;
                            case XmlNodeType.EndElement:
                                if (key == 1)
                                    @continue = false;
                                break;
                        }
                    }
                }
            }

            // A null result keeps the footer's current spacings.
            var spacings = GetVerticalSpacings("Spacings", properties);
            if (spacings != null)
                footer.Spacings = spacings;
        }

        /// <summary>
        /// Reads the grid divider: it reads an Inner flag where header and footer read Repeat, and
        /// otherwise follows the same steps, including cells read by LoadGridCell.
        /// </summary>
        private void LoadGridDivider(Grid.IDivider divider)
        {
            // Inner falls back to the divider's current value.
            divider.Inner = GetAttribute("Inner", divider.Inner);
            divider.Height = LoadHeight(divider.Height);
            var properties = new PropertyCollection();

            if (ContainsAttribute("Spacings", "Default"))
                divider.Spacings = new VerticalSpacings();
            else
                LoadVerticalSpacings("Spacings", properties, Utils.Converter.Split(GetAttribute("Spacings", null)));

            LoadVerticalSpacings("Spacings", "Spacings", properties);

            if (!(_reader.IsEmptyElement))
            {
                var @continue = true;
                while (@continue)
                {
                    if (!Next())
                        return;

                    // Keys come from _gridDividerSymbols: 2 is a Spacings child, 3 a cell, and 1
                    // the divider's own end tag.
                    if (_gridDividerSymbols.ContainsKey(_reader.Name))
                    {
                        var key = _gridDividerSymbols[_reader.Name];

                        switch (_reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (key)
                                {
                                    case 2:
                                        LoadVerticalSpacings("Spacings", "", properties);
                                        break;
                                    case 3:
                                        LoadGridCell(divider.AddCell());
                                        break;
                                }
                                break;
                            case XmlNodeType.EndElement:
                                if (key == 1)
                                    @continue = false;
                                break;
                        }
                    }
                }
            }

            // A null result keeps the divider's current spacings.
            var spacings = GetVerticalSpacings("Spacings", properties);
            if (spacings != null)
                divider.Spacings = spacings;
        }

        /// <summary>
        /// Reads one grid row: its height, the KeepSolid and KeepWithNext flags, vertical spacings
        /// and its cells. Both flags fall back to the row's current values.
        /// </summary>
        private void LoadGridRow(Grid.IRow row)
        {
            row.Height = LoadHeight(row.Height);
            row.KeepSolid = GetAttribute("KeepSolid", row.KeepSolid);
            row.KeepWithNext = GetAttribute("KeepWithNext", row.KeepWithNext);
            var properties = new PropertyCollection();

            if (ContainsAttribute("Spacings", "Default"))
                row.Spacings = new VerticalSpacings();
            else
                LoadVerticalSpacings("Spacings", properties, Utils.Converter.Split(GetAttribute("Spacings", null)));

            LoadVerticalSpacings("Spacings", "Spacings", properties);

            if (!(_reader.IsEmptyElement))
            {
                var @continue = true;
                while (@continue)
                {
                    if (!Next())
                        return;

                    // Names outside _gridRowSymbols are skipped; key 2 adds spacings and key 3
                    // appends a cell.
                    if (_gridRowSymbols.ContainsKey(_reader.Name))
                    {
                        var key = _gridRowSymbols[_reader.Name];

                        switch (_reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (key)
                                {
                                    case 2:
                                        LoadVerticalSpacings("Spacings", "", properties);
                                        break;
                                    case 3:
                                        LoadGridCell(row.AddCell());
                                        break;
                                }
                                break;
                            case XmlNodeType.EndElement:
                                if (key == 1)
                                    @continue = false;
                                break;
                        }
                    }
                }
            }

            // A null result keeps the row's current spacings.
            var spacings = GetVerticalSpacings("Spacings", properties);
            if (spacings != null)
                row.Spacings = spacings;
        }

        /// <summary>
        /// Reads one grid cell, for header, footer, divider and row cells alike. Unlike
        /// LoadTableCell it reads ColSpan and RowSpan and has no Spacings, so its symbol keys are
        /// shifted down by one: style children are 2 to 5 and content starts at key 6, not 7.
        /// </summary>
        private void LoadGridCell(Grid.ICell cell)
        {
            // ColSpan and RowSpan are taken as written, with the cell's current spans as fallback.
            cell.ColSpan = GetAttribute("ColSpan", cell.ColSpan);
            cell.RowSpan = GetAttribute("RowSpan", cell.RowSpan);
            cell.Height = LoadHeight(cell.Height);
            var properties = new PropertyCollection();

            LoadAlignment("Alignment", properties, Utils.Converter.Split(GetAttribute("Alignment", null)));
            LoadAlignment("Alignment", "Alignment", properties);

            // As in the table cell, Default installs a fresh object that a later non-null style
            // from the collection can still replace.
            if (ContainsAttribute("Borders", "Default"))
                cell.Borders = new Borders();
            else
                LoadBorders("Borders", properties, Utils.Converter.Split(GetAttribute("Borders", null)));
            if (ContainsAttribute("Paddings", "Default"))
                cell.Paddings = new Paddings();
            else
                LoadPaddings("Paddings", properties, Utils.Converter.Split(GetAttribute("Paddings", null)));
            if (ContainsAttribute("Background", "Default"))
                cell.Background = new Background();
            else
                LoadBackground("Background", properties, Utils.Converter.Split(GetAttribute("Background", null)));

            LoadBorders("Borders", "Borders", properties);
            LoadPaddings("Paddings", "Paddings", properties);
            LoadBackground("Background", "Background", properties);

            // A self-closing grid cell skips the loop, and its gathered styles are applied at
            // once.
            if (!(_reader.IsEmptyElement))
            {
                var @continue = true;
                while (@continue)
                {
                    if (!Next())
                        return;

                    // Names outside _gridCellSymbols are skipped. Case labels must follow that
                    // dictionary, not _tableCellSymbols, even though both lists hold the same
                    // content.
                    if (_gridCellSymbols.ContainsKey(_reader.Name))
                    {
                        var key = _gridCellSymbols[_reader.Name];

                        switch (_reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                // Same content set as the table cell, with each key one lower
                                // because there is no Spacings child.
                                switch (key)
                                {
                                    case 2:
                                        LoadAlignment("Alignment", "", properties);
                                        break;
                                    case 3:
                                        LoadBorders("Borders", "", properties);
                                        break;
                                    case 4:
                                        LoadPaddings("Paddings", "", properties);
                                        break;
                                    case 5:
                                        LoadBackground("Background", "", properties);
                                        break;
                                    case 6:
                                        LoadQuickText(cell.AddQuickText(GetAttribute("Content", null)));
                                        break;
                                    case 7:
                                        // Source, Converter and Compressor are read from the child
                                        // element before GetImage creates the image that
                                        // AddQuickImage needs.
                                        var filenameA = GetAttribute("Source", null);
                                        var converterA = LoadImageConverter(Utils.Converter.Split(GetAttribute("Converter", null)));
                                        var compressorA = LoadImageCompressor(Utils.Converter.Split(GetAttribute("Compressor", null)));
                                        var imageA = GetImage(filenameA, converterA, compressorA);

                                        LoadQuickImage(cell.AddQuickImage(imageA));
                                        break;
                                    case 8:
                                        LoadQuickList(cell.AddQuickList());
                                        break;
                                    case 9:
                                        LoadQuickTable(cell.AddQuickTable());
                                        break;
                                    case 10:
                                        LoadText(cell.AddText());
                                        break;
                                    case 11:
                                        var filenameB = GetAttribute("Source", null);
                                        var converterB = LoadImageConverter(Utils.Converter.Split(GetAttribute("Converter", null)));
                                        var compressorB = LoadImageCompressor(Utils.Converter.Split(GetAttribute("Compressor", null)));
                                        var imageB = GetImage(filenameB, converterB, compressorB);

                                        LoadImage(cell.AddImage(imageB));
                                        break;
                                    case 12:
                                        LoadMetafile(cell.AddMetafile(GetMetafile(GetAttribute("Source", null))));
                                        break;
                                    case 13:
                                        LoadRule(cell.AddRule());
                                        break;
                                    case 14:
                                        LoadGap(cell.AddGap());
                                        break;
                                    case 15:
                                        LoadGroup(cell.AddGroup());
                                        break;
                                    case 16:
                                        LoadChain(cell.AddChain());
                                        break;
                                    case 17:
                                        LoadBand(cell.AddBand());
                                        break;
                                    case 18:
                                        LoadTable(cell.AddTable());
                                        break;
                                    case 19:
                                        // A grid inside a grid cell recurses into LoadGrid. The
                                        // inner grid's loop reads up to its own end tag, whose key
                                        // in _gridSymbols is 1, before control comes back to this
                                        // loop.
                                        LoadGrid(cell.AddGrid());
                                        break;
                                    case 20:
                                        LoadFlow(cell.AddFlow());
                                        break;
                                    case 21:
                                        LoadList(cell.AddList());
                                        break;
                                    case 22:
                                        LoadTree(cell.AddTree());
                                        break;
                                    case 23:
                                        LoadSite(cell.AddSite());
                                        break;
                                    case 24:
                                        LoadCanvas(cell.AddCanvas());
                                        break;
                                    case 25:
                                        LoadRotator(cell.AddRotator());
                                        break;
                                    case 26:
                                        LoadContainer(cell.AddContainer(GetAttribute("Name", null)));
                                        break;
                                    case 27:
                                        // The container named by the Container attribute must
                                        // already be in _containers when this element is read; Fit
                                        // falls back to false.
                                        LoadCondition(cell.AddCondition(_containers[GetAttribute("Container", null)], GetAttribute("Fit", false)));
                                        break;
                                    case 28:
                                        LoadStretcher(cell.AddStretcher());
                                        break;
                                    case 29:
                                        // Dummy and page break take no further reading of their
                                        // element.
                                        cell.AddDummy();
                                        break;
                                    case 30:
                                        cell.AddPageBreak();
                                        break;
                                    case 31:
                                        LoadTOC(cell.AddTOC());
                                        break;
                                    case 32:
                                        LoadIndex(cell.AddIndex());
                                        break;
                                }
                                break;
                            case XmlNodeType.EndElement:
                                // Key 1 is the grid cell's own name; its end tag ends the loop.
                                if (key == 1)
                                    @continue = false;
                                break;
                        }
                    }
                }
            }

            // A null style keeps the cell's current value, including a fresh default set by a
            // Default attribute.
            var alignment = GetContentAlignment("Alignment", properties);
            var borders = GetBorders("Borders", properties);
            var paddings = GetPaddings("Paddings", properties);
            var background = GetBackground("Background", properties);

            if (alignment != null)
                cell.Alignment = alignment;
            if (borders != null)
                cell.Borders = borders;
            if (paddings != null)
                cell.Paddings = paddings;
            if (background != null)
                cell.Background = background;
        }

        #endregion

        #region Flow

        /// <summary>
        /// Reads a flow: pattern, size and KeepSolid, the full set of styles including Alignment,
        /// then columns, breaks and content. Unlike the other loaders, key 1 is also handled as a
        /// start tag. A nested flow element is read by a recursive call, and only an end tag with
        /// key 1 that reaches this loop closes the flow.
        /// </summary>
        private void LoadFlow(Flow.IFlow flow)
        {
            // As in LoadGrid, the pattern is applied first, so the element's own attributes take
            // precedence; the lookup uses _flowPatterns.
            var pattern = GetAttribute("Pattern", null);
            if ((pattern != null) && _flowPatterns.ContainsKey(pattern))
                flow.ApplyPattern(_flowPatterns[pattern]);

            flow.Width = LoadWidth(flow.Width);
            flow.Height = LoadHeight(flow.Height);
            flow.KeepSolid = GetAttribute("KeepSolid", flow.KeepSolid);

            var properties = new PropertyCollection();

            // Flows gather Alignment like cells do, in addition to the borders, spacings, paddings
            // and background that grids have.
            LoadAlignment("Alignment", properties, Utils.Converter.Split(GetAttribute("Alignment", null)));
            LoadAlignment("Alignment", "Alignment", properties);

            if (ContainsAttribute("Borders", "Default"))
                flow.Borders = new Borders();
            else
                LoadBorders("Borders", properties, Utils.Converter.Split(GetAttribute("Borders", null)));
            // Flows use the full Spacings type, like grids.
            if (ContainsAttribute("Spacings", "Default"))
                flow.Spacings = new Spacings();
            else
                LoadSpacings("Spacings", properties, Utils.Converter.Split(GetAttribute("Spacings", null)));
            if (ContainsAttribute("Paddings", "Default"))
                flow.Paddings = new Paddings();
            else
                LoadPaddings("Paddings", properties, Utils.Converter.Split(GetAttribute("Paddings", null)));
            if (ContainsAttribute("Background", "Default"))
                flow.Background = new Background();
            else
                LoadBackground("Background", properties, Utils.Converter.Split(GetAttribute("Background", null)));

            LoadBorders("Borders", "Borders", properties);
            LoadSpacings("Spacings", "Spacings", properties);
            LoadPaddings("Paddings", "Paddings", properties);
            LoadBackground("Background", "Background", properties);

            // A self-closing flow has no children or end tag, so the loop is skipped.
            if (!(_reader.IsEmptyElement))
            {
                var @continue = true;
                while (@continue)
                {
                    if (!Next())
                        return;

                    // Names outside _flowSymbols are skipped, and case labels must match that
                    // dictionary's numbers.
                    if (_flowSymbols.ContainsKey(_reader.Name))
                    {
                        var key = _flowSymbols[_reader.Name];

                        switch (_reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (key)
                                {
                                    // Key 1 is the flow element's own name. On a start tag it
                                    // means a nested flow, which the recursive call reads through
                                    // its own end tag, so that end tag does not close this flow.
                                    case 1:
                                        LoadFlow(flow.AddFlow());
                                        break;
                                    case 2:
                                        LoadAlignment("Alignment", "", properties);
                                        break;
                                    case 3:
                                        LoadBorders("Borders", "", properties);
                                        break;
                                    case 4:
                                        LoadSpacings("Spacings", "", properties);
                                        break;
                                    case 5:
                                        LoadPaddings("Paddings", "", properties);
                                        break;
                                    case 6:
                                        LoadBackground("Background", "", properties);
                                        break;
                                    case 7:
                                        // A Column child adds a flow column read by
                                        // LoadFlowColumn. Column-break and row-break elements only
                                        // insert a break, and nothing else of them is read.
                                        LoadFlowColumn(flow.AddColumn());
                                        break;
                                    case 8:
                                        flow.AddColumnBreak();
                                        break;
                                    case 9:
                                        flow.AddRowBreak();
                                        break;
                                    case 10:
                                        LoadQuickText(flow.AddQuickText(GetAttribute("Content", null)));
                                        break;
                                    case 11:
                                        // Source, Converter and Compressor are read before
                                        // GetImage, because AddQuickImage needs the finished
                                        // image.
                                        var filenameA = GetAttribute("Source", null);
                                        var converterA = LoadImageConverter(Utils.Converter.Split(GetAttribute("Converter", null)));
                                        var compressorA = LoadImageCompressor(Utils.Converter.Split(GetAttribute("Compressor", null)));
                                        var imageA = GetImage(filenameA, converterA, compressorA);

                                        LoadQuickImage(flow.AddQuickImage(imageA));
                                        break;
                                    case 12:
                                        LoadQuickList(flow.AddQuickList());
                                        break;
                                    case 13:
                                        LoadQuickTable(flow.AddQuickTable());
                                        break;
                                    case 14:
                                        LoadText(flow.AddText());
                                        break;
                                    case 15:
                                        var filenameB = GetAttribute("Source", null);
                                        var converterB = LoadImageConverter(Utils.Converter.Split(GetAttribute("Converter", null)));
                                        var compressorB = LoadImageCompressor(Utils.Converter.Split(GetAttribute("Compressor", null)));
                                        var imageB = GetImage(filenameB, converterB, compressorB);

                                        LoadImage(flow.AddImage(imageB));
                                        break;
                                    case 16:
                                        LoadMetafile(flow.AddMetafile(GetMetafile(GetAttribute("Source", null))));
                                        break;
                                    case 17:
                                        LoadRule(flow.AddRule());
                                        break;
                                    case 18:
                                        LoadGap(flow.AddGap());
                                        break;
                                    case 19:
                                        LoadGroup(flow.AddGroup());
                                        break;
                                    case 20:
                                        LoadChain(flow.AddChain());
                                        break;
                                    case 21:
                                        LoadBand(flow.AddBand());
                                        break;
                                    case 22:
                                        LoadTable(flow.AddTable());
                                        break;
                                    case 23:
                                        LoadGrid(flow.AddGrid());
                                        break;
                                    case 24:
                                        LoadList(flow.AddList());
                                        break;
                                    case 25:
                                        LoadTree(flow.AddTree());
                                        break;
                                    case 26:
                                        LoadSite(flow.AddSite());
                                        break;
                                    case 27:
                                        LoadCanvas(flow.AddCanvas());
                                        break;
                                    case 28:
                                        LoadRotator(flow.AddRotator());
                                        break;
                                    case 29:
                                        LoadContainer(flow.AddContainer(GetAttribute("Name", null)));
                                        break;
                                    case 30:
                                        // The container named by the Container attribute must
                                        // already be in _containers; Fit falls back to false.
                                        LoadCondition(flow.AddCondition(_containers[GetAttribute("Container", null)], GetAttribute("Fit", false)));
                                        break;
                                    case 31:
                                        LoadStretcher(flow.AddStretcher());
                                        break;
                                    case 32:
                                        flow.AddDummy();
                                        break;
                                    case 33:
                                        flow.AddPageBreak();
                                        break;
                                    case 34:
                                        LoadTOC(flow.AddTOC());
                                        break;
                                    case 35:
                                        LoadIndex(flow.AddIndex());
                                        break;
                                }
                                break;
                            case XmlNodeType.EndElement:
                                // Only the end tag of this flow reaches here with key 1, so the
                                // loop ends and the gathered styles are applied.
                                if (key == 1)
                                    @continue = false;
                                break;
                        }
                    }
                }
            }

            // A null style keeps the flow's current value, which may come from the pattern or from
            // a Default attribute.
            var alignment = GetContentAlignment("Alignment", properties);
            var borders = GetBorders("Borders", properties);
            var spacings = GetSpacings("Spacings", properties);
            var paddings = GetPaddings("Paddings", properties);
            var background = GetBackground("Background", properties);

            if (alignment != null)
                flow.Alignment = alignment;
            if (borders != null)
                flow.Borders = borders;
            if (spacings != null)
                flow.Spacings = spacings;
            if (paddings != null)
                flow.Paddings = paddings;
            if (background != null)
                flow.Background = background;
        }

        #endregion
    }
}
