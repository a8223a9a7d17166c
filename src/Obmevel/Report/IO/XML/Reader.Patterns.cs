/*
 * Reads table, grid, flow and list pattern definitions from the XML reader `_reader` and keeps
 * each one under its Id in a collection for its kind. Every loader first collects style values
 * into its own PropertyCollection, taking them from attributes on the current element and then
 * from nested style elements. It then steps through child nodes with Next() until the matching
 * closing tag and hands nested parts to sub-loaders, which fill the pattern's existing sub-objects
 * in place. Only after that does it turn the collected values into style objects. Loaders share
 * only the reader position. A loader must be entered on its start element, and when it finishes
 * normally the reader rests on that element's end tag, or on the start tag itself if the element
 * is empty.
 */
using System.Xml;
using Obmevel.Report;
using Grid = Obmevel.Report.Grid;
using Table = Obmevel.Report.Table;
using Flow = Obmevel.Report.Flow;
using List = Obmevel.Report.List;
using System;
using System.Drawing;
using System.Collections.Generic;
using Obmevel.Utils;

namespace Obmevel.Report.IO.XML
{
    /// <summary>
    /// Deserializes a report from XML file
    /// </summary>
    internal partial class Reader
    {
        #region Table pattern

        /// <summary>
        /// Entered with the reader on a table pattern start element; builds a Table.Pattern, fills
        /// its header, footer, divider and row parts from child elements, and adds it to
        /// _tablePatterns under the Id attribute.
        /// </summary>
        private void LoadTablePattern()
        {
            // The Id is read before any Next() call because attributes belong to the current start
            // element and cannot be read once the reader moves on.
            string id = GetAttribute("Id", null);

            // The pattern is created up front so its Header, Footer, Divider and Row objects exist
            // and can be passed to the sub-loaders as the loop meets them.
            Table.Pattern pattern = new Table.Pattern();
            // Gathers every style value for this element, from attributes and child elements, so
            // each style object is built once after the whole element has been read.
            PropertyCollection properties = new PropertyCollection();

            // The Borders attribute is split by Converter.Split into separate values; a missing
            // attribute gives null to Split, and what reaches LoadBorders then depends on Split.
            LoadBorders("Borders", properties,
                Converter.Split(GetAttribute("Borders", null)));
            // A second LoadBorders form with a different second argument; it runs before the loop,
            // while the reader is still on the start element.
            LoadBorders("Borders", "Borders", properties);

            // Same two-step gathering as for borders, for the Spacings attribute, stored under the
            // "Spacings" category.
            LoadSpacings("Spacings", properties,
                Converter.Split(GetAttribute("Spacings", null)));
            LoadSpacings("Spacings", "Spacings", properties);

            // Paddings are gathered the same way, with the attribute first and the two-string form
            // next.
            LoadPaddings("Paddings", properties,
                Converter.Split(GetAttribute("Paddings", null)));
            LoadPaddings("Paddings", "Paddings", properties);

            // Background is the last style read from the start element; all four categories share
            // the one properties collection.
            LoadBackground("Background", properties,
                Converter.Split(GetAttribute("Background", null)));
            LoadBackground("Background", "Background", properties);

            // An empty element such as <X/> has no end tag, so the loop is skipped; entering it
            // would make Next() run past this element into its siblings.
            if (!_reader.IsEmptyElement)
            {
                // Stays true until the end tag whose name maps to symbol 1 in
                // _tablePatternSymbols, which is this pattern's own closing tag.
                bool reading = true;
                while (reading)
                {
                    // Leaving here skips the style assignment and the Add at the end, so a pattern
                    // cut short by end of input is never registered.
                    if (false == this.Next()) { return; } // unfinished

                    // Node names not found in the symbol table are passed over, so unknown
                    // elements, text and their end tags do not stop or break the loop.
                    if (_tablePatternSymbols.ContainsKey(_reader.Name))
                    {
                        // The symbol is looked up by name alone; the node type decides below
                        // whether the code means an opening or a closing tag.
                        short symbol = _tablePatternSymbols[_reader.Name];
                        switch (_reader.NodeType)
                        {
                            // Only start tags start work; each sub-loader reads on to its own end
                            // tag, so this loop carries on from the node after that tag.
                            case XmlNodeType.Element:
                                switch (symbol)
                                {
                                    // The header sub-loader reads Repeat, its vertical spacings
                                    // and an optional cell pattern into pattern.Header.
                                    case 2:
                                        LoadTableHeaderPattern(pattern.Header);
                                        break;
                                    // The footer is handled just like the header but written into
                                    // pattern.Footer.
                                    case 3:
                                        LoadTableFooterPattern(pattern.Footer);
                                        break;
                                    // The divider sub-loader reads the Inner flag, its spacings
                                    // and a cell pattern into pattern.Divider.
                                    case 4:
                                        LoadTableDividerPattern(pattern.Divider);
                                        break;
                                    // Style child elements write into the same properties
                                    // collection as the attributes did, but with an empty second
                                    // argument, and they are read later than the attributes.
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
                                    // Row patterns hold only vertical spacings and a cell pattern.
                                    case 9:
                                        LoadTableRowPattern(pattern.Row);
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            // End tags of nested elements that share a name in the table are
                            // ignored here; only code 1 ends the loop.
                            case XmlNodeType.EndElement:
                                if (symbol == 1)
                                {
                                    reading = false;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

            // Each Get call builds one style object from the values gathered under its category; a
            // null result means the pattern keeps the default value it was created with.
            Borders borders = GetBorders("Borders", properties);
            Spacings spacings = GetSpacings("Spacings", properties);
            Paddings paddings = GetPaddings("Paddings", properties);
            Background background = GetBackground("Background", properties);

            if (borders != null) pattern.Borders = borders;
            if (spacings != null) pattern.Spacings = spacings;
            if (paddings != null) pattern.Paddings = paddings;
            if (background != null) pattern.Background = background;

            // Registers the finished pattern under the Id read at the start; an element without an
            // Id gives a null key to _tablePatterns.
            _tablePatterns.Add(id, pattern);
        }
        /// <summary>
        /// Reads a table header part into an existing HeaderPattern; called by LoadTablePattern
        /// with the reader on the header start element and returns with the reader on its end tag.
        /// </summary>
        private void LoadTableHeaderPattern(Table.Pattern.HeaderPattern header)
        {
            // Repeat falls back to false when the attribute is absent, so a header is repeated
            // only when the XML asks for it.
            header.Repeat = GetAttribute("Repeat", false);

            // A new collection, separate from the pattern-level one, so header spacings never mix
            // with the table's own Spacings values even though both use the "Spacings" category.
            PropertyCollection properties = new PropertyCollection();

            // Headers use vertical spacings only, so the Spacings attribute goes through
            // LoadVerticalSpacings, not LoadSpacings.
            LoadVerticalSpacings("Spacings", properties,
                Converter.Split(GetAttribute("Spacings", null)));
            LoadVerticalSpacings("Spacings", "Spacings", properties);

            // With an empty header element only the attributes apply and the header's Cell pattern
            // keeps its defaults.
            if (!_reader.IsEmptyElement)
            {
                bool reading = true;
                while (reading)
                {
                    // Returning here also skips the spacings assignment below, so spacings from
                    // attributes are lost when input ends early.
                    if (false == this.Next()) { return; } // unfinished

                    // Codes are looked up in _tableHeaderPatternSymbols, so the same element name
                    // can carry different codes here and in the parent table.
                    if (_tableHeaderPatternSymbols.ContainsKey(_reader.Name))
                    {
                        short symbol = _tableHeaderPatternSymbols[_reader.Name];
                        switch (_reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (symbol)
                                {
                                    // A nested Spacings element adds vertical spacing values to
                                    // the header's own collection.
                                    case 2:
                                        LoadVerticalSpacings("Spacings", "", properties);
                                        break;
                                    // The cell sub-loader fills header.Cell in place and reads up
                                    // to the cell's end tag, so that tag never reaches this loop.
                                    case 3:
                                        LoadTableCellPattern(header.Cell);
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            case XmlNodeType.EndElement:
                                // Code 1 in this table stands for the header's own closing tag;
                                // reaching it ends the header and hands control back to
                                // LoadTablePattern.
                                if (symbol == 1)
                                {
                                    reading = false;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

            // A null result leaves header.Spacings unchanged, keeping whatever the HeaderPattern
            // already held.
            VerticalSpacings spacings = GetVerticalSpacings("Spacings", properties);
            if (spacings != null) header.Spacings = spacings;
        }
        /// <summary>
        /// Reads a table footer part into an existing FooterPattern; it mirrors the header loader
        /// but looks names up in _tableFooterPatternSymbols.
        /// </summary>
        private void LoadTableFooterPattern(Table.Pattern.FooterPattern footer)
        {
            // Like the header, the footer is repeated only when the Repeat attribute asks for it;
            // false is the fallback.
            footer.Repeat = GetAttribute("Repeat", false);

            PropertyCollection properties = new PropertyCollection();

            // Footer spacings are vertical as well and go into a collection owned by this call
            // alone.
            LoadVerticalSpacings("Spacings", properties,
                Converter.Split(GetAttribute("Spacings", null)));
            LoadVerticalSpacings("Spacings", "Spacings", properties);

            // For an empty footer element the reader stays on it and the caller's Next() moves on
            // from there.
            if (!_reader.IsEmptyElement)
            {
                bool reading = true;
                while (reading)
                {
                    if (false == this.Next()) { return; } // unfinished

                    // Unknown names inside the footer are skipped, the same as in every loop here.
                    if (_tableFooterPatternSymbols.ContainsKey(_reader.Name))
                    {
                        short symbol = _tableFooterPatternSymbols[_reader.Name];
                        switch (_reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (symbol)
                                {
                                    // A nested Spacings element adds to the values taken from the
                                    // attribute.
                                    case 2:
                                        LoadVerticalSpacings("Spacings", "", properties);
                                        break;
                                    // The footer's cell pattern is loaded into footer.Cell, an
                                    // object the FooterPattern already owns.
                                    case 3:
                                        LoadTableCellPattern(footer.Cell);
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            case XmlNodeType.EndElement:
                                // Ends at the footer's own closing tag, leaving the reader on it
                                // for the parent loop.
                                if (symbol == 1)
                                {
                                    reading = false;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

            // Applied only after the loop, so nested Spacings elements are in the collection too.
            VerticalSpacings spacings = GetVerticalSpacings("Spacings", properties);
            if (spacings != null) footer.Spacings = spacings;
        }
        /// <summary>
        /// Reads a table divider part into an existing DividerPattern: the Inner flag, vertical
        /// spacings and a cell pattern.
        /// </summary>
        private void LoadTableDividerPattern(Table.Pattern.DividerPattern divider)
        {
            // Inner falls back to false when the attribute is missing.
            divider.Inner = GetAttribute("Inner", false);

            PropertyCollection properties = new PropertyCollection();

            // Divider spacings are read as vertical spacings into their own collection.
            LoadVerticalSpacings("Spacings", properties,
                Converter.Split(GetAttribute("Spacings", null)));
            LoadVerticalSpacings("Spacings", "Spacings", properties);

            // Empty divider elements take only attributes; the divider's cell keeps its defaults.
            if (!_reader.IsEmptyElement)
            {
                bool reading = true;
                while (reading)
                {
                    if (false == this.Next()) { return; } // unfinished

                    // Names are checked against _tableDividerPatternSymbols, the divider's own
                    // name-to-code table.
                    if (_tableDividerPatternSymbols.ContainsKey(_reader.Name))
                    {
                        short symbol = _tableDividerPatternSymbols[_reader.Name];
                        switch (_reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (symbol)
                                {
                                    // Nested divider spacings go into the divider's collection,
                                    // not the table's.
                                    case 2:
                                        LoadVerticalSpacings("Spacings", "", properties);
                                        break;
                                    // The divider's cell is loaded in place; the cell loader
                                    // consumes the cell's end tag.
                                    case 3:
                                        LoadTableCellPattern(divider.Cell);
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            case XmlNodeType.EndElement:
                                // Code 1 marks the divider's end tag and stops the loop.
                                if (symbol == 1)
                                {
                                    reading = false;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

            // Divider spacings are replaced only when the gathered values build a VerticalSpacings
            // object.
            VerticalSpacings spacings = GetVerticalSpacings("Spacings", properties);
            if (spacings != null) divider.Spacings = spacings;
        }
        /// <summary>
        /// Reads a table row part into an existing RowPattern; unlike header, footer and divider it
        /// reads no flag attribute.
        /// </summary>
        private void LoadTableRowPattern(Table.Pattern.RowPattern row)
        {
            // Row values are gathered apart from the table's, so a row's Spacings does not affect
            // the table-level Spacings.
            PropertyCollection properties = new PropertyCollection();

            // Rows use vertical spacings, like the header, footer and divider parts.
            LoadVerticalSpacings("Spacings", properties,
                Converter.Split(GetAttribute("Spacings", null)));
            LoadVerticalSpacings("Spacings", "Spacings", properties);

            // An empty row element gives only attribute values.
            if (!_reader.IsEmptyElement)
            {
                bool reading = true;
                while (reading)
                {
                    if (false == this.Next()) { return; } // unfinished

                    // Uses _tableRowPatternSymbols to map child names to codes.
                    if (_tableRowPatternSymbols.ContainsKey(_reader.Name))
                    {
                        short symbol = _tableRowPatternSymbols[_reader.Name];
                        switch (_reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (symbol)
                                {
                                    // Nested Spacings elements add vertical spacing values for the
                                    // row.
                                    case 2:
                                        LoadVerticalSpacings("Spacings", "", properties);
                                        break;
                                    // Fills row.Cell in place through the shared table cell
                                    // loader.
                                    case 3:
                                        LoadTableCellPattern(row.Cell);
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            case XmlNodeType.EndElement:
                                // The row ends at its own closing tag, code 1 in the row table.
                                if (symbol == 1)
                                {
                                    reading = false;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

            // A null result means no spacing values were found and the row keeps its current
            // Spacings.
            VerticalSpacings spacings = GetVerticalSpacings("Spacings", properties);
            if (spacings != null) row.Spacings = spacings;
        }
        /// <summary>
        /// Reads the cell style used inside table header, footer, divider and row parts, writing
        /// into the given CellPattern in place.
        /// </summary>
        private void LoadTableCellPattern(Table.Pattern.CellPattern cell)
        {
            // One collection per call, so each part's cell gets its own values even though all
            // four parts call this method.
            PropertyCollection properties = new PropertyCollection();

            // Alignment is read first; Converter.Split turns the attribute into parts for
            // LoadAlignment.
            LoadAlignment("Alignment", properties,
                Converter.Split(GetAttribute("Alignment", null)));
            LoadAlignment("Alignment", "Alignment", properties);

            LoadBorders("Borders", properties,
                Converter.Split(GetAttribute("Borders", null)));
            LoadBorders("Borders", "Borders", properties);

            // Table cells take horizontal spacings, while the parts holding them take vertical
            // ones.
            LoadHorizontalSpacings("Spacings", properties,
                Converter.Split(GetAttribute("Spacings", null)));
            LoadHorizontalSpacings("Spacings", "Spacings", properties);

            LoadPaddings("Paddings", properties,
                Converter.Split(GetAttribute("Paddings", null)));
            LoadPaddings("Paddings", "Paddings", properties);

            LoadBackground("Background", properties,
                Converter.Split(GetAttribute("Background", null)));
            LoadBackground("Background", "Background", properties);

            // An empty cell element has no children, so only its attributes apply.
            if (!_reader.IsEmptyElement)
            {
                bool reading = true;
                while (reading)
                {
                    // On early end of input none of the five cell styles below are applied, even
                    // ones read from attributes.
                    if (false == this.Next()) { return; } // unfinished

                    // Child names are mapped with _tableCellPatternSymbols; codes 2 to 6 cover the
                    // five style categories.
                    if (_tableCellPatternSymbols.ContainsKey(_reader.Name))
                    {
                        short symbol = _tableCellPatternSymbols[_reader.Name];
                        switch (_reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (symbol)
                                {
                                    // A nested Alignment element adds alignment values to those
                                    // taken from the attribute.
                                    case 2:
                                        LoadAlignment("Alignment", "", properties);
                                        break;
                                    case 3:
                                        LoadBorders("Borders", "", properties);
                                        break;
                                    // The nested Spacings element is read as horizontal spacings,
                                    // matching the attribute above.
                                    case 4:
                                        LoadHorizontalSpacings("Spacings", "", properties);
                                        break;
                                    case 5:
                                        LoadPaddings("Paddings", "", properties);
                                        break;
                                    case 6:
                                        LoadBackground("Background", "", properties);
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            case XmlNodeType.EndElement:
                                // Code 1 is the cell's own end tag; stopping here leaves the
                                // reader on it so the calling part loader goes on past it.
                                if (symbol == 1)
                                {
                                    reading = false;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

            // ContentAlignment is compared with null, so GetContentAlignment returns a reference
            // that stays null when no alignment was given.
            ContentAlignment alignment = GetContentAlignment("Alignment", properties);
            Borders borders = GetBorders("Borders", properties);
            HorizontalSpacings spacings = GetHorizontalSpacings("Spacings", properties);
            Paddings paddings = GetPaddings("Paddings", properties);
            Background background = GetBackground("Background", properties);

            // Each style is set only when built, so a cell with no Borders values keeps the
            // borders its CellPattern already had.
            if (alignment != null) cell.Alignment = alignment;
            if (borders != null) cell.Borders = borders;
            if (spacings != null) cell.Spacings = spacings;
            if (paddings != null) cell.Paddings = paddings;
            if (background != null) cell.Background = background;
        }

        #endregion Table pattern

        #region Grid pattern

        /// <summary>
        /// Entered on a grid pattern start element; builds a Grid.Pattern with header, footer,
        /// divider, column and row parts and adds it to _gridPatterns under its Id.
        /// </summary>
        private void LoadGridPattern()
        {
            // Read while the reader is still on the start element, before Next() moves past its
            // attributes.
            string id = GetAttribute("Id", null);

            // The new pattern's parts are filled in place by the sub-loaders as their elements
            // appear.
            Grid.Pattern pattern = new Grid.Pattern();
            PropertyCollection properties = new PropertyCollection();

            // Grid-level borders, spacings, paddings and background are gathered from attributes
            // and child elements just as for tables.
            LoadBorders("Borders", properties,
                Converter.Split(GetAttribute("Borders", null)));
            LoadBorders("Borders", "Borders", properties);

            LoadSpacings("Spacings", properties,
                Converter.Split(GetAttribute("Spacings", null)));
            LoadSpacings("Spacings", "Spacings", properties);

            LoadPaddings("Paddings", properties,
                Converter.Split(GetAttribute("Paddings", null)));
            LoadPaddings("Paddings", "Paddings", properties);

            LoadBackground("Background", properties,
                Converter.Split(GetAttribute("Background", null)));
            LoadBackground("Background", "Background", properties);

            // An empty grid element registers a pattern built from attributes only.
            if (!_reader.IsEmptyElement)
            {
                bool reading = true;
                while (reading)
                {
                    // Returning here skips the Add, so a cut-off grid pattern is not kept.
                    if (false == this.Next()) { return; } // unfinished

                    // Only names in _gridPatternSymbols are acted on; anything else is stepped
                    // over.
                    if (_gridPatternSymbols.ContainsKey(_reader.Name))
                    {
                        short symbol = _gridPatternSymbols[_reader.Name];
                        switch (_reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (symbol)
                                {
                                    // Codes 2 to 4 load the header, footer and divider parts
                                    // through the grid sub-loaders.
                                    case 2:
                                        LoadGridHeaderPattern(pattern.Header);
                                        break;
                                    case 3:
                                        LoadGridFooterPattern(pattern.Footer);
                                        break;
                                    case 4:
                                        LoadGridDividerPattern(pattern.Divider);
                                        break;
                                    // Codes 5 to 8 are style elements whose values join the
                                    // grid-level properties.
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
                                    // Code 9, the column part, exists for grids and not for
                                    // tables.
                                    case 9:
                                        LoadGridColumnPattern(pattern.Column);
                                        break;
                                    // Code 10 loads the row part, which comes after the column
                                    // code in this table.
                                    case 10:
                                        LoadGridRowPattern(pattern.Row);
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            case XmlNodeType.EndElement:
                                // The grid's own end tag, code 1, ends the loop with the reader on
                                // it.
                                if (symbol == 1)
                                {
                                    reading = false;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

            // Built after the loop so attribute and child element values are both included.
            Borders borders = GetBorders("Borders", properties);
            Spacings spacings = GetSpacings("Spacings", properties);
            Paddings paddings = GetPaddings("Paddings", properties);
            Background background = GetBackground("Background", properties);

            if (borders != null) pattern.Borders = borders;
            if (spacings != null) pattern.Spacings = spacings;
            if (paddings != null) pattern.Paddings = paddings;
            if (background != null) pattern.Background = background;

            // A null Id also reaches _gridPatterns, since the Id is not checked.
            _gridPatterns.Add(id, pattern);
        }
        /// <summary>
        /// Reads a grid header into an existing HeaderPattern; it is the table header logic with
        /// grid symbol codes and the grid cell loader.
        /// </summary>
        private void LoadGridHeaderPattern(Grid.Pattern.HeaderPattern header)
        {
            // Repeat falls back to false if absent.
            header.Repeat = GetAttribute("Repeat", false);

            PropertyCollection properties = new PropertyCollection();

            // Header spacings are vertical and stay in this call's collection.
            LoadVerticalSpacings("Spacings", properties,
                Converter.Split(GetAttribute("Spacings", null)));
            LoadVerticalSpacings("Spacings", "Spacings", properties);

            // For an empty element only the attribute values are used.
            if (!_reader.IsEmptyElement)
            {
                bool reading = true;
                while (reading)
                {
                    if (false == this.Next()) { return; } // unfinished

                    // Names go through _gridHeaderPatternSymbols, not the table header table.
                    if (_gridHeaderPatternSymbols.ContainsKey(_reader.Name))
                    {
                        short symbol = _gridHeaderPatternSymbols[_reader.Name];
                        switch (_reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (symbol)
                                {
                                    // Nested vertical spacings for the grid header.
                                    case 2:
                                        LoadVerticalSpacings("Spacings", "", properties);
                                        break;
                                    // Grid cells are loaded with LoadGridCellPattern, which reads
                                    // no spacings.
                                    case 3:
                                        LoadGridCellPattern(header.Cell);
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            case XmlNodeType.EndElement:
                                // Code 1 closes the grid header and ends the loop.
                                if (symbol == 1)
                                {
                                    reading = false;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

            // Applied after the loop; a null result keeps the existing header spacings.
            VerticalSpacings spacings = GetVerticalSpacings("Spacings", properties);
            if (spacings != null) header.Spacings = spacings;
        }
        /// <summary>
        /// Reads a grid footer into an existing FooterPattern, in the same way as the grid header.
        /// </summary>
        private void LoadGridFooterPattern(Grid.Pattern.FooterPattern footer)
        {
            // A footer is repeated only when Repeat says so; the fallback is false.
            footer.Repeat = GetAttribute("Repeat", false);

            PropertyCollection properties = new PropertyCollection();

            // Vertical spacings for the footer, gathered apart from the grid's.
            LoadVerticalSpacings("Spacings", properties,
                Converter.Split(GetAttribute("Spacings", null)));
            LoadVerticalSpacings("Spacings", "Spacings", properties);

            // An empty footer element has only its attributes.
            if (!_reader.IsEmptyElement)
            {
                bool reading = true;
                while (reading)
                {
                    if (false == this.Next()) { return; } // unfinished

                    // Uses _gridFooterPatternSymbols for its child names.
                    if (_gridFooterPatternSymbols.ContainsKey(_reader.Name))
                    {
                        short symbol = _gridFooterPatternSymbols[_reader.Name];
                        switch (_reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (symbol)
                                {
                                    // Nested Spacings element adds vertical values.
                                    case 2:
                                        LoadVerticalSpacings("Spacings", "", properties);
                                        break;
                                    // Fills footer.Cell through the grid cell loader, which reads
                                    // to the cell's end tag.
                                    case 3:
                                        LoadGridCellPattern(footer.Cell);
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            case XmlNodeType.EndElement:
                                // Stops at the footer's own closing tag.
                                if (symbol == 1)
                                {
                                    reading = false;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

            // A null result leaves footer.Spacings unchanged.
            VerticalSpacings spacings = GetVerticalSpacings("Spacings", properties);
            if (spacings != null) footer.Spacings = spacings;
        }
        /// <summary>
        /// Reads a grid divider into an existing DividerPattern: the Inner flag, vertical spacings
        /// and a grid cell pattern.
        /// </summary>
        private void LoadGridDividerPattern(Grid.Pattern.DividerPattern divider)
        {
            // Inner falls back to false when not given.
            divider.Inner = GetAttribute("Inner", false);

            PropertyCollection properties = new PropertyCollection();

            // Divider spacings are vertical, kept in this call's collection.
            LoadVerticalSpacings("Spacings", properties,
                Converter.Split(GetAttribute("Spacings", null)));
            LoadVerticalSpacings("Spacings", "Spacings", properties);

            // The loop is skipped for an empty divider element.
            if (!_reader.IsEmptyElement)
            {
                bool reading = true;
                while (reading)
                {
                    if (false == this.Next()) { return; } // unfinished

                    // Names are mapped through _gridDividerPatternSymbols.
                    if (_gridDividerPatternSymbols.ContainsKey(_reader.Name))
                    {
                        short symbol = _gridDividerPatternSymbols[_reader.Name];
                        switch (_reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (symbol)
                                {
                                    // Vertical spacings from a nested element.
                                    case 2:
                                        LoadVerticalSpacings("Spacings", "", properties);
                                        break;
                                    // The divider's cell is filled in place.
                                    case 3:
                                        LoadGridCellPattern(divider.Cell);
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            case XmlNodeType.EndElement:
                                // The divider's end tag, code 1, stops the loop.
                                if (symbol == 1)
                                {
                                    reading = false;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

            // Only a built VerticalSpacings object replaces the divider's spacings.
            VerticalSpacings spacings = GetVerticalSpacings("Spacings", properties);
            if (spacings != null) divider.Spacings = spacings;
        }
        /// <summary>
        /// Reads a grid column part, which holds only horizontal spacings; there is no cell pattern
        /// and no code 3.
        /// </summary>
        private void LoadGridColumnPattern(Grid.Pattern.ColumnPattern column)
        {
            // Column spacing values are kept apart from the grid's.
            PropertyCollection properties = new PropertyCollection();

            // Columns take horizontal spacings, while grid rows take vertical ones.
            LoadHorizontalSpacings("Spacings", properties,
                Converter.Split(GetAttribute("Spacings", null)));
            LoadHorizontalSpacings("Spacings", "Spacings", properties);

            // With an empty column element only the attribute counts.
            if (!_reader.IsEmptyElement)
            {
                bool reading = true;
                while (reading)
                {
                    if (false == this.Next()) { return; } // unfinished

                    // The column symbol table needs only codes 1 and 2.
                    if (_gridColumnPatternSymbols.ContainsKey(_reader.Name))
                    {
                        short symbol = _gridColumnPatternSymbols[_reader.Name];
                        switch (_reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (symbol)
                                {
                                    // A nested Spacings element adds horizontal spacing values.
                                    case 2:
                                        LoadHorizontalSpacings("Spacings", "", properties);
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            case XmlNodeType.EndElement:
                                // Code 1 is the column's closing tag.
                                if (symbol == 1)
                                {
                                    reading = false;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

            // The spacings are set only when values were found.
            HorizontalSpacings spacings = GetHorizontalSpacings("Spacings", properties);
            if (spacings != null) column.Spacings = spacings;
        }
        /// <summary>
        /// Reads a grid row part: vertical spacings and a grid cell pattern, filled into the
        /// existing RowPattern.
        /// </summary>
        private void LoadGridRowPattern(Grid.Pattern.RowPattern row)
        {
            // Row values stay apart from the grid-level collection.
            PropertyCollection properties = new PropertyCollection();

            // Grid rows use vertical spacings, like table rows.
            LoadVerticalSpacings("Spacings", properties,
                Converter.Split(GetAttribute("Spacings", null)));
            LoadVerticalSpacings("Spacings", "Spacings", properties);

            // An empty row element takes only its attributes.
            if (!_reader.IsEmptyElement)
            {
                bool reading = true;
                while (reading)
                {
                    if (false == this.Next()) { return; } // unfinished

                    // Uses _gridRowPatternSymbols for the row's child names.
                    if (_gridRowPatternSymbols.ContainsKey(_reader.Name))
                    {
                        short symbol = _gridRowPatternSymbols[_reader.Name];
                        switch (_reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (symbol)
                                {
                                    // Vertical spacings from a nested element.
                                    case 2:
                                        LoadVerticalSpacings("Spacings", "", properties);
                                        break;
                                    // Fills row.Cell via the grid cell loader.
                                    case 3:
                                        LoadGridCellPattern(row.Cell);
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            case XmlNodeType.EndElement:
                                // The row's end tag ends the loop.
                                if (symbol == 1)
                                {
                                    reading = false;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

            // A null result keeps the row's current spacings.
            VerticalSpacings spacings = GetVerticalSpacings("Spacings", properties);
            if (spacings != null) row.Spacings = spacings;
        }
        /// <summary>
        /// Reads a grid cell style into the given CellPattern: alignment, borders, paddings and
        /// background, but no spacings, unlike the table cell loader.
        /// </summary>
        private void LoadGridCellPattern(Grid.Pattern.CellPattern cell)
        {
            // A fresh collection per cell, so header, footer, divider and row cells do not share
            // values.
            PropertyCollection properties = new PropertyCollection();

            // Alignment attribute parts go into the "Alignment" category.
            LoadAlignment("Alignment", properties,
                Converter.Split(GetAttribute("Alignment", null)));
            LoadAlignment("Alignment", "Alignment", properties);

            LoadBorders("Borders", properties,
                Converter.Split(GetAttribute("Borders", null)));
            LoadBorders("Borders", "Borders", properties);

            LoadPaddings("Paddings", properties,
                Converter.Split(GetAttribute("Paddings", null)));
            LoadPaddings("Paddings", "Paddings", properties);

            LoadBackground("Background", properties,
                Converter.Split(GetAttribute("Background", null)));
            LoadBackground("Background", "Background", properties);

            // For an empty cell element only the attributes apply.
            if (!_reader.IsEmptyElement)
            {
                bool reading = true;
                while (reading)
                {
                    // Input ending early leaves the cell's styles unset, even those from
                    // attributes.
                    if (false == this.Next()) { return; } // unfinished

                    // Grid cell codes run from 2 to 5, one fewer than table cells because there is
                    // no Spacings code.
                    if (_gridCellPatternSymbols.ContainsKey(_reader.Name))
                    {
                        short symbol = _gridCellPatternSymbols[_reader.Name];
                        switch (_reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (symbol)
                                {
                                    // Codes 2 to 5 map to alignment, borders, paddings and
                                    // background in that order.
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
                                    default:
                                        break;
                                }
                                break;
                            case XmlNodeType.EndElement:
                                // Code 1 is the cell's own end tag; the calling part loader
                                // resumes after it.
                                if (symbol == 1)
                                {
                                    reading = false;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

            // Four style objects are built; any that come back null leave the cell's defaults.
            ContentAlignment alignment = GetContentAlignment("Alignment", properties);
            Borders borders = GetBorders("Borders", properties);
            Paddings paddings = GetPaddings("Paddings", properties);
            Background background = GetBackground("Background", properties);

            if (alignment != null) cell.Alignment = alignment;
            if (borders != null) cell.Borders = borders;
            if (paddings != null) cell.Paddings = paddings;
            if (background != null) cell.Background = background;
        }

        #endregion Grid pattern

        #region Flow pattern

        /// <summary>
        /// Entered on a flow pattern start element; builds a Flow.Pattern with its own alignment
        /// and styles plus a column part, and adds it to _flowPatterns under its Id.
        /// </summary>
        private void LoadFlowPattern()
        {
            // The Id must be read before the reader moves off the start element.
            string id = GetAttribute("Id", null);

            Flow.Pattern pattern = new Flow.Pattern();
            PropertyCollection properties = new PropertyCollection();

            // Unlike table and grid patterns, a flow pattern reads Alignment at the pattern level.
            LoadAlignment("Alignment", properties,
                Converter.Split(GetAttribute("Alignment", null)));
            LoadAlignment("Alignment", "Alignment", properties);

            // Borders, spacings, paddings and background follow the same
            // attribute-then-second-call sequence as in the other loaders.
            LoadBorders("Borders", properties,
                Converter.Split(GetAttribute("Borders", null)));
            LoadBorders("Borders", "Borders", properties);

            LoadSpacings("Spacings", properties,
                Converter.Split(GetAttribute("Spacings", null)));
            LoadSpacings("Spacings", "Spacings", properties);

            LoadPaddings("Paddings", properties,
                Converter.Split(GetAttribute("Paddings", null)));
            LoadPaddings("Paddings", "Paddings", properties);

            LoadBackground("Background", properties,
                Converter.Split(GetAttribute("Background", null)));
            LoadBackground("Background", "Background", properties);

            // An empty flow element produces a pattern from attributes only.
            if (!_reader.IsEmptyElement)
            {
                bool reading = true;
                while (reading)
                {
                    // An early return skips the Add, so no partial flow pattern is registered.
                    if (false == this.Next()) { return; } // unfinished

                    // Child names are mapped with _flowPatternSymbols.
                    if (_flowPatternSymbols.ContainsKey(_reader.Name))
                    {
                        short symbol = _flowPatternSymbols[_reader.Name];
                        switch (_reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (symbol)
                                {
                                    // Codes 2 to 6 are style elements in the order alignment,
                                    // borders, spacings, paddings, background.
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
                                    // Code 7 loads the column part into pattern.Column.
                                    case 7:
                                        LoadFlowColumnPattern(pattern.Column);
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            case XmlNodeType.EndElement:
                                // Code 1, the flow pattern's closing tag, ends the loop.
                                if (symbol == 1)
                                {
                                    reading = false;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

            // Five style objects are built from everything gathered; each is null when its
            // category has no usable values.
            ContentAlignment alignment = GetContentAlignment("Alignment", properties);
            Borders borders = GetBorders("Borders", properties);
            Spacings spacings = GetSpacings("Spacings", properties);
            Paddings paddings = GetPaddings("Paddings", properties);
            Background background = GetBackground("Background", properties);

            if (alignment != null) pattern.Alignment = alignment;
            if (borders != null) pattern.Borders = borders;
            if (spacings != null) pattern.Spacings = spacings;
            if (paddings != null) pattern.Paddings = paddings;
            if (background != null) pattern.Background = background;

            // The pattern is stored under its Id, which may be null if the attribute was missing.
            _flowPatterns.Add(id, pattern);
        }
        /// <summary>
        /// Reads a flow column into the given ColumnPattern with the same five style categories as
        /// the flow pattern itself, including full Spacings.
        /// </summary>
        private void LoadFlowColumnPattern(Flow.Pattern.ColumnPattern column)
        {
            // Column values are kept apart from the flow-level values.
            PropertyCollection properties = new PropertyCollection();

            // Alignment is gathered from the attribute and then from the two-string call.
            LoadAlignment("Alignment", properties,
                Converter.Split(GetAttribute("Alignment", null)));
            LoadAlignment("Alignment", "Alignment", properties);

            LoadBorders("Borders", properties,
                Converter.Split(GetAttribute("Borders", null)));
            LoadBorders("Borders", "Borders", properties);

            // Flow columns use full Spacings, not the horizontal-only form used by grid columns.
            LoadSpacings("Spacings", properties,
                Converter.Split(GetAttribute("Spacings", null)));
            LoadSpacings("Spacings", "Spacings", properties);

            LoadPaddings("Paddings", properties,
                Converter.Split(GetAttribute("Paddings", null)));
            LoadPaddings("Paddings", "Paddings", properties);

            LoadBackground("Background", properties,
                Converter.Split(GetAttribute("Background", null)));
            LoadBackground("Background", "Background", properties);

            // An empty column element uses only attributes.
            if (!_reader.IsEmptyElement)
            {
                bool reading = true;
                while (reading)
                {
                    // Stopping early here means none of the column's styles are applied.
                    if (false == this.Next()) { return; } // unfinished

                    // Names are mapped with _flowColumnPatternSymbols.
                    if (_flowColumnPatternSymbols.ContainsKey(_reader.Name))
                    {
                        short symbol = _flowColumnPatternSymbols[_reader.Name];
                        switch (_reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (symbol)
                                {
                                    // Codes 2 to 6 match the style order of the flow pattern
                                    // table.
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
                                    default:
                                        break;
                                }
                                break;
                            case XmlNodeType.EndElement:
                                // Code 1 is the column's end tag; the flow loop goes on after it.
                                if (symbol == 1)
                                {
                                    reading = false;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

            // Each built style replaces the column's default; a null result leaves it.
            ContentAlignment alignment = GetContentAlignment("Alignment", properties);
            Borders borders = GetBorders("Borders", properties);
            Spacings spacings = GetSpacings("Spacings", properties);
            Paddings paddings = GetPaddings("Paddings", properties);
            Background background = GetBackground("Background", properties);

            if (alignment != null) column.Alignment = alignment;
            if (borders != null) column.Borders = borders;
            if (spacings != null) column.Spacings = spacings;
            if (paddings != null) column.Paddings = paddings;
            if (background != null) column.Background = background;
        }

        #endregion Flow pattern

        #region List pattern

        /// <summary>
        /// Entered on a list pattern start element; reads numbering settings, bullets and the usual
        /// styles, and adds the List.Pattern to _listPatterns under its Id.
        /// </summary>
        private void LoadListPattern()
        {
            // Read before Next() is called, while the attributes are still available.
            string id = GetAttribute("Id", null);

            List.Pattern pattern = new List.Pattern();
            // Numbering starts at 1 unless StartNumber is given.
            pattern.StartNumber = GetAttribute("StartNumber", 1);
            // Interval falls back to 5 when the attribute is absent; it is passed as a float
            // literal, so the call receives a float fallback.
            pattern.Interval = GetAttribute("Interval", 5f);

            PropertyCollection properties = new PropertyCollection();

            // Bullet values come from the Bullets attribute split by Converter.Split and are
            // handled by LoadListBullets below.
            LoadListBullets("Bullets", properties,
                Converter.Split(GetAttribute("Bullets", null)));
            // A second call with the same category and a second string argument, as done for every
            // other style category in this file.
            LoadListBullets("Bullets", "Bullets", properties);

            LoadBorders("Borders", properties,
                Converter.Split(GetAttribute("Borders", null)));
            LoadBorders("Borders", "Borders", properties);

            LoadSpacings("Spacings", properties,
                Converter.Split(GetAttribute("Spacings", null)));
            LoadSpacings("Spacings", "Spacings", properties);

            LoadPaddings("Paddings", properties,
                Converter.Split(GetAttribute("Paddings", null)));
            LoadPaddings("Paddings", "Paddings", properties);

            LoadBackground("Background", properties,
                Converter.Split(GetAttribute("Background", null)));
            LoadBackground("Background", "Background", properties);

            // An empty list element gives a pattern built from attributes alone.
            if (!_reader.IsEmptyElement)
            {
                bool reading = true;
                while (reading)
                {
                    // Returning here skips the Add, so a cut-off list pattern is not kept.
                    if (false == this.Next()) { return; } // unfinished

                    // Child names are mapped with _listPatternSymbols.
                    if (_listPatternSymbols.ContainsKey(_reader.Name))
                    {
                        short symbol = _listPatternSymbols[_reader.Name];
                        switch (_reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (symbol)
                                {
                                    // Codes 2 to 6 cover bullets, borders, spacings, paddings and
                                    // background.
                                    case 2:
                                        LoadListBullets("Bullets", "", properties);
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
                                    default:
                                        break;
                                }
                                break;
                            case XmlNodeType.EndElement:
                                // Code 1 is the list pattern's closing tag.
                                if (symbol == 1)
                                {
                                    reading = false;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

            // Bullets are built from the "Bullets." entries written by LoadListBullets; a null
            // result keeps the pattern's own bullets.
            List.Bullets bullets = GetListBullets("Bullets", properties);
            Borders borders = GetBorders("Borders", properties);
            Spacings spacings = GetSpacings("Spacings", properties);
            Paddings paddings = GetPaddings("Paddings", properties);
            Background background = GetBackground("Background", properties);

            if (bullets != null) pattern.Bullets = bullets;
            if (borders != null) pattern.Borders = borders;
            if (spacings != null) pattern.Spacings = spacings;
            if (paddings != null) pattern.Paddings = paddings;
            if (background != null) pattern.Background = background;

            // Registered under the Id from the start element, which is not checked for null.
            _listPatterns.Add(id, pattern);
        }
        /// <summary>
        /// Turns split attribute values into keyed bullet properties by position: the first is
        /// Type, the second Style and the third Indent. For example, {"a", "b", "c"} sets
        /// Bullets.Type = "a", Bullets.Style = "b" and Bullets.Indent = Converter.ToPoints("c").
        /// </summary>
        private void LoadListBullets(string category, PropertyCollection properties, string[] values)
        {
            // Null or empty input writes nothing, which is what happens when the Bullets attribute
            // is absent and Split gives no values.
            if (values == null || values.Length == 0) { return; }

            // The dot makes the keys "Bullets.Type", "Bullets.Style" and "Bullets.Indent", the
            // same category prefix GetListBullets is given.
            category += ".";
            switch (values.Length)
            {
                // Four or more values write nothing at all, not even Type; this default label is
                // listed first but matches only lengths not covered by a case.
                default:
                    return;
                case 1:
                    properties.SetValue(category + "Type", values[0]);
                    break;
                case 2:
                    properties.SetValue(category + "Type", values[0]);
                    properties.SetValue(category + "Style", values[1]);
                    break;
                case 3:
                    properties.SetValue(category + "Type", values[0]);
                    properties.SetValue(category + "Style", values[1]);
                    // Only Indent is converted here, through Converter.ToPoints; Type and Style
                    // are stored as the raw strings.
                    properties.SetValue(category + "Indent", Converter.ToPoints(values[2]));
                    break;
            }
        }

        #endregion List pattern
    }
}
