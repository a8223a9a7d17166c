/*
 * Fills segment footers and the quick report objects (quick text, image, list and table, with the
 * table's header, footer, divider, rows and cells) from the XML element that the shared `_reader`
 * currently sits on. Each loader first reads the element's attributes. Unless the element is
 * self-closing, it then walks the child nodes with Next(), maps each node name to a small code
 * through that element's own symbol table, and passes child elements on to the matching loader,
 * which works on the same reader. Style groups are gathered into a PropertyCollection and turned
 * into objects only after the element's closing tag is reached, so attribute and child-element
 * forms of a style end up in one result.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Obmevel.Graphics;
using Obmevel.Report;
using Obmevel.Report.QuickList;
using Obmevel.Report.QuickTable;
using Obmevel.Report.QuickText;
using Obmevel.Report.Segment;
using Obmevel.Utils;

namespace Obmevel.Report.IO.XML {
	internal partial class Reader {
		/// <summary>
		/// Reads a segment footer: layout, repeat and height first, then style groups, then child
		/// content in document order, and finally assigns the collected styles. The reader must be
		/// on the footer's start tag when this is called.
		/// </summary>
		private void LoadSegmentFooter(Obmevel.Report.Segment.IFooter footer) {
			// Enum.Parse matches the attribute text against the Layout member names and throws
			// ArgumentException for an unknown name. When the attribute is missing, "Vertical" is
			// parsed, so a bare footer gets that layout.
			footer.Layout = (Layout)Enum.Parse(typeof(Layout), GetAttribute("Layout", "Vertical"));
			// Passing the current value as the default leaves Repeat unchanged when the attribute
			// is absent. The other GetAttribute calls with two arguments in this file follow the
			// same pattern.
			footer.Repeat = GetAttribute("Repeat", footer.Repeat);
			footer.Height = LoadHeight(footer.Height);
			PropertyCollection properties = new PropertyCollection();
			// Each style group is collected twice while the reader is still on the start tag.
			// First it is read from the attribute's value, split by Converter.Split; then it is
			// read again through the overload that takes a prefix equal to the group name. Both
			// calls write into the same collection.
			LoadAlignment("Alignment", properties, Converter.Split(GetAttribute("Alignment")));
			LoadAlignment("Alignment", "Alignment", properties);
			LoadBorders("Borders", properties, Converter.Split(GetAttribute("Borders")));
			LoadBorders("Borders", "Borders", properties);
			LoadSpacings("Spacings", properties, Converter.Split(GetAttribute("Spacings")));
			LoadSpacings("Spacings", "Spacings", properties);
			LoadPaddings("Paddings", properties, Converter.Split(GetAttribute("Paddings")));
			LoadPaddings("Paddings", "Paddings", properties);
			LoadBackground("Background", properties, Converter.Split(GetAttribute("Background")));
			LoadBackground("Background", "Background", properties);
			// XmlReader gives no EndElement for a self-closing tag such as <Footer/>. Without this
			// check the loop would read on into the parent's content.
			if (!_reader.IsEmptyElement) {
				bool reading = true;
				while (reading) {
					// When Next() reports no further node, the method returns at once and the
					// assignment of collected styles below is skipped.
					if (!Next()) {
						return;
					}
					// Names missing from the footer's symbol table are passed over, whatever their
					// node type.
					if (!_segmentFooterSymbols.ContainsKey(_reader.Name)) {
						continue;
					}
					// Code 1 stands for the footer's own element name and is acted on only as an
					// end tag. Codes from 2 upward are child elements.
					short symbol = _segmentFooterSymbols[_reader.Name];
					switch (_reader.NodeType) {
						case XmlNodeType.Element: {
							switch (symbol) {
								// The style child elements use an empty prefix, unlike the
								// attribute pass above, and add to the same collection that the
								// attributes filled.
								case 2: {
									LoadAlignment("Alignment", "", properties);
									break;
								}
								case 3: {
									LoadBorders("Borders", "", properties);
									break;
								}
								case 4: {
									LoadSpacings("Spacings", "", properties);
									break;
								}
								case 5: {
									LoadPaddings("Paddings", "", properties);
									break;
								}
								case 6: {
									LoadBackground("Background", "", properties);
									break;
								}
								case 7: {
									// Each content child is appended through the matching Add
									// method on the footer, and the returned object is then filled
									// by its own loader. Children therefore keep their document
									// order.
									LoadQuickText(footer.AddQuickText(GetAttribute("Content")));
									break;
								}
								case 8: {
									// An image element names its Source and may name a Converter
									// and a Compressor, each split by Converter.Split. All three
									// are read before GetImage builds the image that is added.
									string source = GetAttribute("Source");
									Obmevel.Graphics.Image.Converters.Converter converter = LoadImageConverter(Converter.Split(GetAttribute("Converter")));
									Obmevel.Graphics.Image.Compressors.Compressor compressor = LoadImageCompressor(Converter.Split(GetAttribute("Compressor")));
									Obmevel.Graphics.Image image = GetImage(source, converter, compressor);
									LoadQuickImage(footer.AddQuickImage(image));
									break;
								}
								case 9: {
									LoadQuickList(footer.AddQuickList());
									break;
								}
								case 10: {
									LoadQuickTable(footer.AddQuickTable());
									break;
								}
								case 11: {
									LoadText(footer.AddText());
									break;
								}
								case 12: {
									string source = GetAttribute("Source");
									Obmevel.Graphics.Image.Converters.Converter converter = LoadImageConverter(Converter.Split(GetAttribute("Converter")));
									Obmevel.Graphics.Image.Compressors.Compressor compressor = LoadImageCompressor(Converter.Split(GetAttribute("Compressor")));
									Obmevel.Graphics.Image image = GetImage(source, converter, compressor);
									LoadImage(footer.AddImage(image));
									break;
								}
								case 13: {
									// The metafile comes from GetMetafile on the Source attribute
									// before it is added to the footer.
									LoadMetafile(footer.AddMetafile(GetMetafile(GetAttribute("Source"))));
									break;
								}
								case 14: {
									LoadRule(footer.AddRule());
									break;
								}
								case 15: {
									LoadGap(footer.AddGap());
									break;
								}
								case 16: {
									LoadGroup(footer.AddGroup());
									break;
								}
								case 17: {
									LoadBand(footer.AddBand());
									break;
								}
								case 18: {
									LoadTable(footer.AddTable());
									break;
								}
								case 19: {
									LoadGrid(footer.AddGrid());
									break;
								}
								case 20: {
									LoadFlow(footer.AddFlow());
									break;
								}
								case 21: {
									LoadList(footer.AddList());
									break;
								}
								case 22: {
									LoadTree(footer.AddTree());
									break;
								}
								case 23: {
									LoadSite(footer.AddSite());
									break;
								}
								case 24: {
									LoadCanvas(footer.AddCanvas());
									break;
								}
								case 25: {
									LoadRotator(footer.AddRotator());
									break;
								}
								case 26: {
									// A container is created with the value of its Name attribute.
									LoadContainer(footer.AddContainer(GetAttribute("Name")));
									break;
								}
							}
							break;
						}
						case XmlNodeType.EndElement: {
							// Only the end tag whose name maps to code 1 stops the loop. Other
							// known end tags are passed over.
							if (symbol == 1) {
								reading = false;
							}
							break;
						}
					}
				}
			}
			// Each Get call builds one object from the collected entries. A null result means
			// nothing was given for that group, and the footer keeps its current value.
			ContentAlignment contentAlignment = this.GetContentAlignment("Alignment", properties);
			Borders borders = this.GetBorders("Borders", properties);
			Spacings spacings = this.GetSpacings("Spacings", properties);
			Paddings paddings = this.GetPaddings("Paddings", properties);
			Background background = this.GetBackground("Background", properties);
			if (contentAlignment != null) {
				footer.Alignment = contentAlignment;
			}
			if (borders != null) {
				footer.Borders = borders;
			}
			if (spacings != null) {
				footer.Spacings = spacings;
			}
			if (paddings != null) {
				footer.Paddings = paddings;
			}
			if (background != null) {
				footer.Background = background;
			}
		}

		/// <summary>
		/// Reads a quick text item: indent, interval and keep-solid flags, then font, brush,
		/// alignment and spacings. These come from attributes and from Font, Brush, Alignment and
		/// Spacings child elements.
		/// </summary>
		private void LoadQuickText(IQuickText text) {
			PropertyCollection properties = new PropertyCollection();
			text.Indent = GetAttribute("Indent", text.Indent);
			text.Interval = GetAttribute("Interval", text.Interval);
			text.KeepSolid = GetAttribute("KeepSolid", text.KeepSolid);
			// The attribute forms go in before the reader moves off the start tag. Child elements
			// read in the loop then add to the same collection.
			LoadFont("Font", properties, Converter.Split(GetAttribute("Font")));
			LoadFont("Font", "Font", properties);
			LoadBrush("Brush", properties, Converter.Split(GetAttribute("Brush")));
			LoadBrush("Brush", "Brush", properties);
			LoadAlignment("Alignment", properties, Converter.Split(GetAttribute("Alignment")));
			LoadAlignment("Alignment", "Alignment", properties);
			LoadSpacings("Spacings", properties, Converter.Split(GetAttribute("Spacings")));
			LoadSpacings("Spacings", "Spacings", properties);
			if (!_reader.IsEmptyElement) {
				bool reading = true;
				while (reading) {
					// When the input ends early, this returns without assigning the font, brush,
					// alignment or spacings collected so far.
					if (!Next()) {
						return;
					}
					if (!_quickTextSymbols.ContainsKey(_reader.Name)) {
						continue;
					}
					short symbol = _quickTextSymbols[_reader.Name];
					switch (_reader.NodeType) {
						case XmlNodeType.Element: {
							switch (symbol) {
								case 2: {
									LoadFont("Font", "", properties);
									break;
								}
								case 3: {
									LoadBrush("Brush", "", properties);
									break;
								}
								case 4: {
									LoadAlignment("Alignment", "", properties);
									break;
								}
								case 5: {
									LoadSpacings("Spacings", "", properties);
									break;
								}
							}
							break;
						}
						case XmlNodeType.EndElement: {
							if (symbol == 1) {
								reading = false;
							}
							break;
						}
					}
				}
			}
			// Text uses TextAlignment here, while footers and table cells build ContentAlignment
			// from the same "Alignment" group.
			Obmevel.Graphics.Font _font = GetFont("Font", properties);
			Obmevel.Graphics.Brush _brush = GetBrush("Brush", properties);
			TextAlignment _alignment = GetTextAlignment("Alignment", properties);
			Spacings _spacings = GetSpacings("Spacings", properties);
			// Null means that group was never given, so the quick text keeps the value it already
			// had.
			if (_font != null) {
				text.Font = _font;
			}
			if (_brush != null) {
				text.Brush = _brush;
			}
			if (_alignment != null) {
				text.Alignment = _alignment;
			}
			if (_spacings != null) {
				text.Spacings = _spacings;
			}
		}

		/// <summary>
		/// Reads a quick image: transparency, alpha, stretch and spacings. The image data itself
		/// was read earlier by the caller from Source, Converter and Compressor.
		/// </summary>
		private void LoadQuickImage(IQuickImage image) {
			string transparentColor = GetAttribute("TransparentColor");
			// SetTransparentColor is called only when the attribute is present. Without it, the
			// image's transparent color is not touched.
			if (transparentColor != null) {
				image.SetTransparentColor(transparentColor);
			}
			image.Alpha = GetAttribute("Alpha", image.Alpha);
			image.Stretch = GetAttribute("Stretch", image.Stretch);
			PropertyCollection properties = new PropertyCollection();
			LoadSpacings("Spacings", properties, Converter.Split(GetAttribute("Spacings")));
			LoadSpacings("Spacings", "Spacings", properties);
			if (!_reader.IsEmptyElement) {
				bool reading = true;
				while (reading) {
					if (!Next()) {
						return;
					}
					if (!_quickImageSymbols.ContainsKey(_reader.Name)) {
						continue;
					}
					short symbol = _quickImageSymbols[_reader.Name];
					// Spacings is the only child element used here. Any other known element name
					// is passed over.
					if (_reader.NodeType == XmlNodeType.Element) {
						if (symbol == 2) {
							LoadSpacings("Spacings", "", properties);
						}
					}
					else if (_reader.NodeType == XmlNodeType.EndElement && symbol == 1) {
						reading = false;
					}
				}
			}
			// Spacings are assigned only when something was collected, so an image with no spacing
			// data keeps its current spacings.
			Spacings spacings = GetSpacings("Spacings", properties);
			if (spacings != null) {
				image.Spacings = spacings;
			}
		}

		/// <summary>
		/// Reads a quick list: numbering, interval and keep-solid flags, font, brush and spacings,
		/// plus its items in document order.
		/// </summary>
		private void LoadQuickList(IQuickList list) {
			PropertyCollection properties = new PropertyCollection();
			list.Numbered = GetAttribute("Numbered", list.Numbered);
			list.Interval = GetAttribute("Interval", list.Interval);
			list.KeepSolid = GetAttribute("KeepSolid", list.KeepSolid);
			LoadFont("Font", properties, Converter.Split(GetAttribute("Font")));
			LoadFont("Font", "Font", properties);
			LoadBrush("Brush", properties, Converter.Split(GetAttribute("Brush")));
			LoadBrush("Brush", "Brush", properties);
			LoadSpacings("Spacings", properties, Converter.Split(GetAttribute("Spacings")));
			LoadSpacings("Spacings", "Spacings", properties);
			if (!_reader.IsEmptyElement) {
				bool reading = true;
				while (reading) {
					if (!Next()) {
						return;
					}
					if (!_quickListSymbols.ContainsKey(_reader.Name)) {
						continue;
					}
					short symbol = _quickListSymbols[_reader.Name];
					switch (_reader.NodeType) {
						case XmlNodeType.Element: {
							switch (symbol) {
								case 2: {
									LoadFont("Font", "", properties);
									break;
								}
								case 3: {
									LoadBrush("Brush", "", properties);
									break;
								}
								case 4: {
									LoadSpacings("Spacings", "", properties);
									break;
								}
								case 5: {
									// Each item element is added with its Content attribute as the
									// text, then its own flags are read from the same element.
									LoadQuickListItem(list.AddItem(GetAttribute("Content")));
									break;
								}
							}
							break;
						}
						case XmlNodeType.EndElement: {
							if (symbol == 1) {
								reading = false;
							}
							break;
						}
					}
				}
			}
			// Font, brush and spacings apply to the whole list. They are assigned only when
			// present and only after all items have been read.
			Obmevel.Graphics.Font _font = GetFont("Font", properties);
			Obmevel.Graphics.Brush _brush = GetBrush("Brush", properties);
			Spacings _spacings = GetSpacings("Spacings", properties);
			if (_font != null) {
				list.Font = _font;
			}
			if (_brush != null) {
				list.Brush = _brush;
			}
			if (_spacings != null) {
				list.Spacings = _spacings;
			}
		}

		/// <summary>
		/// Reads only the item's two attributes and never advances the reader, so the list's loop
		/// goes on from the item's start tag.
		/// </summary>
		private void LoadQuickListItem(IItem item) {
			item.KeepSolid = GetAttribute("KeepSolid", item.KeepSolid);
			item.KeepWithNext = GetAttribute("KeepWithNext", item.KeepWithNext);
		}

		/// <summary>
		/// Reads a quick table: keep-solid and stretch flags, box styles, header, footer and
		/// divider, column widths and rows.
		/// </summary>
		private void LoadQuickTable(IQuickTable table) {
			table.KeepSolid = GetAttribute("KeepSolid", table.KeepSolid);
			table.Stretch = GetAttribute("Stretch", table.Stretch);
			PropertyCollection properties = new PropertyCollection();
			LoadBorders("Borders", properties, Converter.Split(GetAttribute("Borders")));
			LoadBorders("Borders", "Borders", properties);
			LoadSpacings("Spacings", properties, Converter.Split(GetAttribute("Spacings")));
			LoadSpacings("Spacings", "Spacings", properties);
			LoadPaddings("Paddings", properties, Converter.Split(GetAttribute("Paddings")));
			LoadPaddings("Paddings", "Paddings", properties);
			LoadBackground("Background", properties, Converter.Split(GetAttribute("Background")));
			LoadBackground("Background", "Background", properties);
			if (!_reader.IsEmptyElement) {
				bool reading = true;
				while (reading) {
					if (!Next()) {
						return;
					}
					if (!_quickTableSymbols.ContainsKey(_reader.Name)) {
						continue;
					}
					short symbol = _quickTableSymbols[_reader.Name];
					switch (_reader.NodeType) {
						case XmlNodeType.Element: {
							switch (symbol) {
								case 2: {
									// Header, footer and divider already exist on the table and
									// are filled in place. Rows and columns are created by the Add
									// calls below.
									LoadQuickTableHeader(table.Header);
									break;
								}
								case 3: {
									LoadQuickTableFooter(table.Footer);
									break;
								}
								case 4: {
									LoadQuickTableDivider(table.Divider);
									break;
								}
								case 5: {
									LoadBorders("Borders", "", properties);
									break;
								}
								case 6: {
									LoadSpacings("Spacings", "", properties);
									break;
								}
								case 7: {
									LoadPaddings("Paddings", "", properties);
									break;
								}
								case 8: {
									LoadBackground("Background", "", properties);
									break;
								}
								case 9: {
									// A column element without a Width attribute adds a column of
									// width 0.
									table.AddColumn(GetAttribute("Width", 0f));
									break;
								}
								case 10: {
									// Rows are appended in document order, and each row reads its
									// own cells.
									LoadQuickTableRow(table.AddRow());
									break;
								}
							}
							break;
						}
						case XmlNodeType.EndElement: {
							if (symbol == 1) {
								reading = false;
							}
							break;
						}
					}
				}
			}
			// Only the box styles are assigned at table level. Fonts and alignment live on the
			// text and image cells.
			Borders _borders = GetBorders("Borders", properties);
			Spacings _spacings = GetSpacings("Spacings", properties);
			Paddings _paddings = GetPaddings("Paddings", properties);
			Background _background = GetBackground("Background", properties);
			if (_borders != null) {
				table.Borders = _borders;
			}
			if (_spacings != null) {
				table.Spacings = _spacings;
			}
			if (_paddings != null) {
				table.Paddings = _paddings;
			}
			if (_background != null) {
				table.Background = _background;
			}
		}

		/// <summary>
		/// Reads a quick table header: the repeat flag, the height and its cells. The AddCell
		/// overload picks the cell kind: a string gives a text cell, an Image gives an image cell,
		/// and no argument gives a container cell.
		/// </summary>
		private void LoadQuickTableHeader(Obmevel.Report.QuickTable.IHeader header) {
			header.Repeat = GetAttribute("Repeat", header.Repeat);
			// LoadHeight receives the current height and returns the value to store, so a header
			// without height data can keep what it had.
			header.Height = LoadHeight(header.Height);
			PropertyCollection properties = new PropertyCollection();
			if (!_reader.IsEmptyElement) {
				bool reading = true;
				while (reading) {
					if (!Next()) {
						return;
					}
					if (!_quickTableHeaderSymbols.ContainsKey(_reader.Name)) {
						continue;
					}
					short symbol = _quickTableHeaderSymbols[_reader.Name];
					switch (_reader.NodeType) {
						case XmlNodeType.Element: {
							switch (symbol) {
								case 2: {
									// Text cells take their Content attribute as the text, then
									// read their own styles from the same element.
									LoadQuickTableTextCell(header.AddCell(GetAttribute("Content")));
									break;
								}
								case 3: {
									string source = GetAttribute("Source");
									Obmevel.Graphics.Image.Converters.Converter converter = LoadImageConverter(Converter.Split(GetAttribute("Converter")));
									Obmevel.Graphics.Image.Compressors.Compressor compressor = LoadImageCompressor(Converter.Split(GetAttribute("Compressor")));
									// The image is built from Source, Converter and Compressor
									// before the cell is added, in the same way as for footers.
									Obmevel.Graphics.Image image = GetImage(source, converter, compressor);
									LoadQuickTableImageCell(header.AddCell(image));
									break;
								}
								case 4: {
									// Container cells are created empty and filled by
									// LoadQuickTableContainerCell from the reader.
									LoadQuickTableContainerCell(header.AddCell());
									break;
								}
							}
							break;
						}
						case XmlNodeType.EndElement: {
							if (symbol == 1) {
								reading = false;
							}
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Reads a quick table footer with the same repeat, height and three cell kinds as the
		/// header, using the footer's own symbol table for names.
		/// </summary>
		private void LoadQuickTableFooter(Obmevel.Report.QuickTable.IFooter footer) {
			footer.Repeat = GetAttribute("Repeat", footer.Repeat);
			footer.Height = LoadHeight(footer.Height);
			PropertyCollection properties = new PropertyCollection();
			if (!_reader.IsEmptyElement) {
				bool reading = true;
				while (reading) {
					if (!Next()) {
						return;
					}
					if (!_quickTableFooterSymbols.ContainsKey(_reader.Name)) {
						continue;
					}
					short symbol = _quickTableFooterSymbols[_reader.Name];
					switch (_reader.NodeType) {
						case XmlNodeType.Element: {
							switch (symbol) {
								case 2: {
									LoadQuickTableTextCell(footer.AddCell(GetAttribute("Content")));
									break;
								}
								case 3: {
									string source = GetAttribute("Source");
									Obmevel.Graphics.Image.Converters.Converter converter = LoadImageConverter(Converter.Split(GetAttribute("Converter")));
									Obmevel.Graphics.Image.Compressors.Compressor compressor = LoadImageCompressor(Converter.Split(GetAttribute("Compressor")));
									Obmevel.Graphics.Image image = GetImage(source, converter, compressor);
									LoadQuickTableImageCell(footer.AddCell(image));
									break;
								}
								case 4: {
									LoadQuickTableContainerCell(footer.AddCell());
									break;
								}
							}
							break;
						}
						case XmlNodeType.EndElement: {
							if (symbol == 1) {
								reading = false;
							}
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Reads a quick table divider: the Inner flag, the height, and cells of the same three
		/// kinds as header and footer.
		/// </summary>
		private void LoadQuickTableDivider(IDivider divider) {
			divider.Inner = GetAttribute("Inner", divider.Inner);
			divider.Height = LoadHeight(divider.Height);
			PropertyCollection properties = new PropertyCollection();
			if (!_reader.IsEmptyElement) {
				bool reading = true;
				while (reading) {
					if (!Next()) {
						return;
					}
					if (!_quickTableDividerSymbols.ContainsKey(_reader.Name)) {
						continue;
					}
					short symbol = _quickTableDividerSymbols[_reader.Name];
					switch (_reader.NodeType) {
						case XmlNodeType.Element: {
							switch (symbol) {
								case 2: {
									LoadQuickTableTextCell(divider.AddCell(GetAttribute("Content")));
									break;
								}
								case 3: {
									string source = GetAttribute("Source");
									Obmevel.Graphics.Image.Converters.Converter converter = LoadImageConverter(Converter.Split(GetAttribute("Converter")));
									Obmevel.Graphics.Image.Compressors.Compressor compressor = LoadImageCompressor(Converter.Split(GetAttribute("Compressor")));
									Obmevel.Graphics.Image image = GetImage(source, converter, compressor);
									LoadQuickTableImageCell(divider.AddCell(image));
									break;
								}
								case 4: {
									LoadQuickTableContainerCell(divider.AddCell());
									break;
								}
							}
							break;
						}
						case XmlNodeType.EndElement: {
							if (symbol == 1) {
								reading = false;
							}
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Reads a single table row: height, keep-solid and keep-with-next flags, then its text,
		/// image and container cells in document order.
		/// </summary>
		private void LoadQuickTableRow(IRow row) {
			row.Height = LoadHeight(row.Height);
			row.KeepSolid = GetAttribute("KeepSolid", row.KeepSolid);
			row.KeepWithNext = GetAttribute("KeepWithNext", row.KeepWithNext);
			PropertyCollection properties = new PropertyCollection();
			if (!_reader.IsEmptyElement) {
				bool reading = true;
				while (reading) {
					if (!Next()) {
						return;
					}
					if (!_quickTableRowSymbols.ContainsKey(_reader.Name)) {
						continue;
					}
					short symbol = _quickTableRowSymbols[_reader.Name];
					switch (_reader.NodeType) {
						case XmlNodeType.Element: {
							switch (symbol) {
								case 2: {
									LoadQuickTableTextCell(row.AddCell(GetAttribute("Content")));
									break;
								}
								case 3: {
									string source = GetAttribute("Source");
									Obmevel.Graphics.Image.Converters.Converter converter = LoadImageConverter(Converter.Split(GetAttribute("Converter")));
									Obmevel.Graphics.Image.Compressors.Compressor compressor = LoadImageCompressor(Converter.Split(GetAttribute("Compressor")));
									Obmevel.Graphics.Image image = GetImage(source, converter, compressor);
									LoadQuickTableImageCell(row.AddCell(image));
									break;
								}
								case 4: {
									LoadQuickTableContainerCell(row.AddCell());
									break;
								}
							}
							break;
						}
						case XmlNodeType.EndElement: {
							if (symbol == 1) {
								reading = false;
							}
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Reads a text cell: column span, indent and interval, then every style group a cell
		/// supports. Any group may be given as an attribute, as a child element, or both.
		/// </summary>
		private void LoadQuickTableTextCell(ITextCell cell) {
			PropertyCollection properties = new PropertyCollection();
			cell.ColSpan = GetAttribute("ColSpan", cell.ColSpan);
			cell.Indent = GetAttribute("Indent", cell.Indent);
			cell.Interval = GetAttribute("Interval", cell.Interval);
			LoadFont("Font", properties, Converter.Split(GetAttribute("Font")));
			LoadFont("Font", "Font", properties);
			LoadBrush("Brush", properties, Converter.Split(GetAttribute("Brush")));
			LoadBrush("Brush", "Brush", properties);
			LoadAlignment("Alignment", properties, Converter.Split(GetAttribute("Alignment")));
			LoadAlignment("Alignment", "Alignment", properties);
			LoadBorders("Borders", properties, Converter.Split(GetAttribute("Borders")));
			LoadBorders("Borders", "Borders", properties);
			LoadSpacings("Spacings", properties, Converter.Split(GetAttribute("Spacings")));
			LoadSpacings("Spacings", "Spacings", properties);
			LoadPaddings("Paddings", properties, Converter.Split(GetAttribute("Paddings")));
			LoadPaddings("Paddings", "Paddings", properties);
			LoadBackground("Background", properties, Converter.Split(GetAttribute("Background")));
			LoadBackground("Background", "Background", properties);
			// The loop reads only style children. The cell's text came from the Content attribute
			// when the caller added the cell.
			if (!_reader.IsEmptyElement) {
				bool reading = true;
				while (reading) {
					if (!Next()) {
						return;
					}
					if (!_quickTableTextCellSymbols.ContainsKey(_reader.Name)) {
						continue;
					}
					short symbol = _quickTableTextCellSymbols[_reader.Name];
					switch (_reader.NodeType) {
						case XmlNodeType.Element: {
							switch (symbol) {
								case 2: {
									LoadFont("Font", "", properties);
									break;
								}
								case 3: {
									LoadBrush("Brush", "", properties);
									break;
								}
								case 4: {
									LoadAlignment("Alignment", "", properties);
									break;
								}
								case 5: {
									LoadBorders("Borders", "", properties);
									break;
								}
								case 6: {
									LoadSpacings("Spacings", "", properties);
									break;
								}
								case 7: {
									LoadPaddings("Paddings", "", properties);
									break;
								}
								case 8: {
									LoadBackground("Background", "", properties);
									break;
								}
							}
							break;
						}
						case XmlNodeType.EndElement: {
							if (symbol == 1) {
								reading = false;
							}
							break;
						}
					}
				}
			}
			// All seven groups are built and then assigned one by one. A group that was never
			// given leaves the cell's current value in place.
			Obmevel.Graphics.Font _font = GetFont("Font", properties);
			Obmevel.Graphics.Brush _brush = GetBrush("Brush", properties);
			ContentAlignment _alignment = GetContentAlignment("Alignment", properties);
			Borders _borders = GetBorders("Borders", properties);
			Spacings _spacings = GetSpacings("Spacings", properties);
			Paddings _paddings = GetPaddings("Paddings", properties);
			Background _background = GetBackground("Background", properties);
			if (_font != null) {
				cell.Font = _font;
			}
			if (_brush != null) {
				cell.Brush = _brush;
			}
			if (_alignment != null) {
				cell.Alignment = _alignment;
			}
			if (_borders != null) {
				cell.Borders = _borders;
			}
			if (_spacings != null) {
				cell.Spacings = _spacings;
			}
			if (_paddings != null) {
				cell.Paddings = _paddings;
			}
			if (_background != null) {
				cell.Background = _background;
			}
		}

		/// <summary>
		/// Reads an image cell: column span, transparency and alpha, then alignment and box styles.
		/// The image data was read by the caller before the cell was added.
		/// </summary>
		private void LoadQuickTableImageCell(IImageCell cell) {
			cell.ColSpan = GetAttribute("ColSpan", cell.ColSpan);
			string transparentColor = GetAttribute("TransparentColor");
			// The transparent color is changed only when the attribute exists.
			if (transparentColor != null) {
				cell.SetTransparentColor(transparentColor);
			}
			cell.Alpha = GetAttribute("Alpha", cell.Alpha);
			PropertyCollection properties = new PropertyCollection();
			LoadAlignment("Alignment", properties, Converter.Split(GetAttribute("Alignment")));
			LoadAlignment("Alignment", "Alignment", properties);
			LoadBorders("Borders", properties, Converter.Split(GetAttribute("Borders")));
			LoadBorders("Borders", "Borders", properties);
			LoadSpacings("Spacings", properties, Converter.Split(GetAttribute("Spacings")));
			LoadSpacings("Spacings", "Spacings", properties);
			LoadPaddings("Paddings", properties, Converter.Split(GetAttribute("Paddings")));
			LoadPaddings("Paddings", "Paddings", properties);
			LoadBackground("Background", properties, Converter.Split(GetAttribute("Background")));
			LoadBackground("Background", "Background", properties);
			if (!_reader.IsEmptyElement) {
				bool reading = true;
				while (reading) {
					if (!Next()) {
						return;
					}
					if (!_quickTableImageCellSymbols.ContainsKey(_reader.Name)) {
						continue;
					}
					short symbol = _quickTableImageCellSymbols[_reader.Name];
					switch (_reader.NodeType) {
						case XmlNodeType.Element: {
							switch (symbol) {
								case 2: {
									LoadAlignment("Alignment", "", properties);
									break;
								}
								case 3: {
									LoadBorders("Borders", "", properties);
									break;
								}
								case 4: {
									LoadSpacings("Spacings", "", properties);
									break;
								}
								case 5: {
									LoadPaddings("Paddings", "", properties);
									break;
								}
								case 6: {
									LoadBackground("Background", "", properties);
									break;
								}
							}
							break;
						}
						case XmlNodeType.EndElement: {
							if (symbol == 1) {
								reading = false;
							}
							break;
						}
					}
				}
			}
			// Image cells use ContentAlignment like text cells, but have no font or brush. Each
			// group is assigned only when it was given.
			ContentAlignment _alignment = GetContentAlignment("Alignment", properties);
			Borders _borders = GetBorders("Borders", properties);
			Spacings _spacings = GetSpacings("Spacings", properties);
			Paddings _paddings = GetPaddings("Paddings", properties);
			Background _background = GetBackground("Background", properties);
			if (_alignment != null) {
				cell.Alignment = _alignment;
			}
			if (_borders != null) {
				cell.Borders = _borders;
			}
			if (_spacings != null) {
				cell.Spacings = _spacings;
			}
			if (_paddings != null) {
				cell.Paddings = _paddings;
			}
			if (_background != null) {
				cell.Background = _background;
			}
		}
	}
}
