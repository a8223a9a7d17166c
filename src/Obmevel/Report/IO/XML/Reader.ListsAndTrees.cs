/*
 * Reads list, tree, flow-column, site and shape elements of an XML report description into the
 * report object model, with one Load method per element kind, all moving the shared _reader
 * cursor. Each method starts on its element's start tag, copies scalar attributes onto the target
 * object, and gathers style values into a local PropertyCollection from a shorthand attribute,
 * from further attributes and from child elements. It then calls Next() until its own end tag,
 * maps element names to small codes through a per-element symbol table, and hands each nested
 * element to the matching Load method. That method consumes the child's subtree up to the child's
 * own end tag. Collected styles are turned into objects and assigned only after the end tag, so
 * style children may appear before or after content children.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Xml;
using System.Drawing;
using System.Drawing.Imaging;

using Obmevel.Graphics;
using static Obmevel.Graphics.Image;
using static Obmevel.Graphics.Image.Converters;
using static Obmevel.Graphics.Image.Compressors;
using Obmevel.Report;
using Obmevel.Report.Flow;
using Obmevel.Report.List;
using Obmevel.Report.Tree;
using Obmevel.Report.Shapes;
using Obmevel.Utils;

using Converter = Obmevel.Utils.Converter;

#endregion

namespace Obmevel.Report.IO.XML
{
	internal partial class Reader
	{
		#region Internal methods

		/// <summary>
		/// Fills a flow column from the current element. Alignment, borders, spacings, paddings and
		/// background are gathered into one PropertyCollection and applied at the end.
		/// </summary>
		private void LoadFlowColumn(IColumn column)
		{
			// LoadWidth gets the column's current width as its fallback, so a column with no width
			// attribute keeps the width it already had.
			column.Width = LoadWidth(column.Width);

			// Every style source below (shorthand attribute, the second attribute pass, child
			// elements) writes into this one collection, and the Get* calls after the loop build
			// the objects from it.
			PropertyCollection properties = new PropertyCollection();
			// The shorthand attribute value is split by Converter.Split before parsing. Alignment
			// has no "Default" reset, unlike the four style groups below.
			this.LoadAlignment("Alignment", properties, Converter.Split(this.GetAttribute("Alignment", null)));
			this.LoadAlignment("Alignment", "Alignment", properties);

			// The value "Default" replaces the group with a freshly constructed object at once.
			// Otherwise the shorthand is parsed into the collection. A non-null result from the
			// final Get* can still overwrite a "Default" reset later.
			if (this.ContainsAttribute("Borders", "Default"))
				column.Borders = new Borders();
			else
				this.LoadBorders("Borders", properties, Converter.Split(this.GetAttribute("Borders", null)));
			if (this.ContainsAttribute("Spacings", "Default"))
				column.Spacings = new Spacings();
			else
				this.LoadSpacings("Spacings", properties, Converter.Split(this.GetAttribute("Spacings", null)));
			if (this.ContainsAttribute("Paddings", "Default"))
				column.Paddings = new Paddings();
			else
				this.LoadPaddings("Paddings", properties, Converter.Split(this.GetAttribute("Paddings", null)));
			if (this.ContainsAttribute("Background", "Default"))
				column.Background = new Background();
			else
				this.LoadBackground("Background", properties, Converter.Split(this.GetAttribute("Background", null)));

			// These four calls come after the shorthand pass and pass the group name as the second
			// argument. The child-element cases in the loop pass an empty string instead, because
			// the reader is then on the style element itself.
			this.LoadBorders("Borders", "Borders", properties);
			this.LoadSpacings("Spacings", "Spacings", properties);
			this.LoadPaddings("Paddings", "Paddings", properties);
			this.LoadBackground("Background", "Background", properties);

			// A self-closing element has no end tag to wait for, so the loop is skipped and the
			// method goes straight to applying styles.
			if (!_reader.IsEmptyElement)
			{
				bool read = true;
				while (read)
				{
					// If Next() reports no further node, the method returns immediately, and the
					// styles gathered so far are not assigned to the column.
					if (!Next())
						return;
					// Element names missing from _flowColumnSymbols are passed over. Their start
					// and end tags are read past without effect.
					if (_flowColumnSymbols.ContainsKey(_reader.Name))
					{
						short xsymbol = _flowColumnSymbols[_reader.Name];
						switch (_reader.NodeType)
						{
							case XmlNodeType.Element:
								{
									switch (xsymbol)
									{
										case 2:
											{
												this.LoadAlignment("Alignment", "", properties);
												break;
											}
										case 3:
											{
												this.LoadBorders("Borders", "", properties);

												break;
											}
										case 4:
											{
												this.LoadSpacings("Spacings", "", properties);
												break;
											}
										case 5:
											{
												this.LoadPaddings("Paddings", "", properties);

												break;
											}
										case 6:
											{
												this.LoadBackground("Background", "", properties);
												break;
											}

									}
									break;
								}
							case XmlNodeType.EndElement:
								{
									// Code 1 on an end tag closes this column. Nested elements are
									// consumed by their own loaders, so the end tag seen here is
									// the column's own.
									if (xsymbol == 1)
										read = false;
									break;
								}
						}
					}
				}
			}

			// Each Get* result replaces the column's value only when it is non-null. If it is
			// null, the column keeps the value set earlier, either its original value or a
			// "Default" reset.
			ContentAlignment contentAlignment = this.GetContentAlignment("Alignment", properties);
			Borders borders = this.GetBorders("Borders", properties);
			Spacings spacings = this.GetSpacings("Spacings", properties);
			Paddings paddings = this.GetPaddings("Paddings", properties);
			Background background = this.GetBackground("Background", properties);

			if (contentAlignment != null)
				column.Alignment = contentAlignment;
			if (borders != null)
				column.Borders = borders;
			if (spacings != null)
				column.Spacings = spacings;
			if (paddings != null)
				column.Paddings = paddings;
			if (background != null)
				column.Background = background;
		}

		/// <summary>
		/// Fills a list from the current element. The list's own properties are read first, then
		/// its style groups, then each item element is added and loaded in document order.
		/// </summary>
		private void LoadList(IList list)
		{
			// The named pattern is applied before any attribute is read, so explicit attributes
			// override it. A pattern name not found in _listPatterns is ignored silently.
			string pattern = this.GetAttribute("Pattern", null);
			if (pattern != null)
				if (_listPatterns.ContainsKey(pattern))
					list.ApplyPattern(_listPatterns[pattern]);

			// Each attribute's fallback is the list's current value, so values coming from the
			// pattern survive. For example, if the pattern set StartNumber to 5 and the element
			// has no StartNumber attribute, GetAttribute returns 5 and the list keeps 5.
			list.StartNumber = this.GetAttribute("StartNumber", list.StartNumber);
			list.Interval = this.GetAttribute("Interval", list.Interval);
			list.Width = LoadWidth(list.Width);
			list.Height = LoadHeight(list.Height);
			list.KeepSolid = this.GetAttribute("KeepSolid", list.KeepSolid);

			PropertyCollection properties = new PropertyCollection();

			// Bullets follow the same "Default" rule as the box styles: a new Bullets object
			// replaces the pattern's bullets at once, unless the Bullets children or attributes
			// later yield a non-null result.
			if (this.ContainsAttribute("Bullets", "Default"))
				list.Bullets = new Bullets();
			else
				this.LoadListBullets("Bullets", properties, Converter.Split(this.GetAttribute("Bullets", null)));
			if (this.ContainsAttribute("Borders", "Default"))
				list.Borders = new Borders();
			else
				this.LoadBorders("Borders", properties, Converter.Split(this.GetAttribute("Borders", null)));
			if (this.ContainsAttribute("Spacings", "Default"))
				list.Spacings = new Spacings();
			else
				this.LoadSpacings("Spacings", properties, Converter.Split(this.GetAttribute("Spacings", null)));
			if (this.ContainsAttribute("Paddings", "Default"))
				list.Paddings = new Paddings();
			else
				this.LoadPaddings("Paddings", properties, Converter.Split(this.GetAttribute("Paddings", null)));
			if (this.ContainsAttribute("Background", "Default"))
				list.Background = new Background();
			else
				this.LoadBackground("Background", properties, Converter.Split(this.GetAttribute("Background", null)));

			// This is the second attribute pass for every group, Bullets included. It runs after
			// the shorthand values and before any child element.
			this.LoadListBullets("Bullets", "Bullets", properties);
			this.LoadBorders("Borders", "Borders", properties);
			this.LoadSpacings("Spacings", "Spacings", properties);
			this.LoadPaddings("Paddings", "Paddings", properties);
			this.LoadBackground("Background", "Background", properties);

			if (!_reader.IsEmptyElement)
			{
				bool read = true;
				while (read)
				{
					if (!Next())
						return;
					// Code 7 creates a new item on the list before loading it, so items keep the
					// order of their elements in the XML.
					if (_listSymbols.ContainsKey(_reader.Name))
					{
						short lsymbol = _listSymbols[_reader.Name];
						switch (_reader.NodeType)
						{
							case XmlNodeType.Element:
								{
									switch (lsymbol)
									{
										case 2:
											{
												this.LoadListBullets("Bullets", "", properties);
												break;
											}
										case 3:
											{
												this.LoadBorders("Borders", "", properties);

												break;
											}
										case 4:
											{
												this.LoadSpacings("Spacings", "", properties);
												break;
											}
										case 5:
											{
												this.LoadPaddings("Paddings", "", properties);

												break;
											}
										case 6:
											{
												this.LoadBackground("Background", "", properties);
												break;
											}
										case 7:
											{
												// AddItem is called before LoadListItem reads the
												// item's attributes and content, so the item already
												// belongs to the list while its content is added.
												this.LoadListItem(list.AddItem());
												break;
											}
									}
									break;
								}
							case XmlNodeType.EndElement:
								{
									if (lsymbol == 1)
										read = false;
									break;
								}
						}
					}
				}
			}

			// Bullets and the box styles are applied only when non-null, which leaves pattern or
			// "Default" values in place otherwise.
			Bullets bullets = this.GetListBullets("Bullets", properties);
			Borders borders = this.GetBorders("Borders", properties);
			Spacings spacings = this.GetSpacings("Spacings", properties);
			Paddings paddings = this.GetPaddings("Paddings", properties);
			Background background = this.GetBackground("Background", properties);

			if (bullets != null)
				list.Bullets = bullets;
			if (borders != null)
				list.Borders = borders;
			if (spacings != null)
				list.Spacings = spacings;
			if (paddings != null)
				list.Paddings = paddings;
			if (background != null)
				list.Background = background;

		}

		private void LoadListItem(IItem item)
		{
			// Each flag falls back to the item's current value when the attribute is absent.
			item.KeepSolid = this.GetAttribute("KeepSolid", item.KeepSolid);
			item.KeepWithNext = this.GetAttribute("KeepWithNext", item.KeepWithNext);

			// An empty item element has no content and no end tag, so the method returns right
			// after the flags.
			if (_reader.IsEmptyElement)
				return;
			// The item has no deferred style step, so this loop returns directly on the end tag
			// instead of clearing a flag.
			while (true)
			{
				if (!Next())
					return;
				// The item's codes run from 2 to 28. Tree captions use the same sequence of
				// content kinds shifted by 5, because captions reserve codes 2 to 6 for their
				// style groups.
				if (_listItemSymbols.ContainsKey(_reader.Name))
				{
					short xsymbol = _listItemSymbols[_reader.Name];
					switch (_reader.NodeType)
					{
						case XmlNodeType.Element:
							{
								switch (xsymbol)
								{
									case 2:
										// A quick text is created from the Content attribute, and
										// LoadQuickText then reads the rest of that element.
										this.LoadQuickText(item.AddQuickText(this.GetAttribute("Content", null)));
										break;
									case 3:
										// Quick images and full images (code 7) are built the same
										// way: the Source attribute plus a converter and a
										// compressor, each parsed from its split attribute value,
										// are passed to GetImage. Only the Add and Load calls
										// differ.
										string imageSource = this.GetAttribute("Source", null);
										Obmevel.Graphics.Image.Converters.Converter imageConverter = this.LoadImageConverter(Converter.Split(this.GetAttribute("Converter", null)));
										Compressor imageCompressor = this.LoadImageCompressor(Converter.Split(this.GetAttribute("Compressor", null)));
										Obmevel.Graphics.Image imageFile = this.GetImage(imageSource, imageConverter, imageCompressor);
										this.LoadQuickImage(item.AddQuickImage(imageFile));
										break;
									case 4:
										this.LoadQuickList(item.AddQuickList());
										break;
									case 5:
										this.LoadQuickTable(item.AddQuickTable());
										break;
									case 6:
										this.LoadText(item.AddText());
										break;
									case 7:
										string source = this.GetAttribute("Source", null);
										Obmevel.Graphics.Image.Converters.Converter converter = this.LoadImageConverter(Converter.Split(this.GetAttribute("Converter", null)));
										Compressor compressor = this.LoadImageCompressor(Converter.Split(this.GetAttribute("Compressor", null)));
										Obmevel.Graphics.Image image = this.GetImage(source, converter, compressor);
										this.LoadImage(item.AddImage(image));
										break;
									case 8:
										// The metafile is resolved from its Source attribute
										// before it is added.
										this.LoadMetafile(item.AddMetafile(this.GetMetafile(this.GetAttribute("Source", null))));
										break;
									case 9:
										this.LoadRule(item.AddRule());
										break;
									case 10:
										this.LoadGap(item.AddGap());
										break;
									case 11:
										this.LoadGroup(item.AddGroup());
										break;
									case 12:
										this.LoadChain(item.AddChain());
										break;
									case 13:
										this.LoadBand(item.AddBand());
										break;
									case 14:
										this.LoadTable(item.AddTable());
										break;
									case 15:
										this.LoadGrid(item.AddGrid());
										break;
									case 16:
										this.LoadFlow(item.AddFlow());
										break;
									case 17:
										this.LoadList(item.AddList());
										break;
									case 18:
										this.LoadTree(item.AddTree());
										break;
									case 19:
										this.LoadSite(item.AddSite());
										break;
									case 20:
										this.LoadCanvas(item.AddCanvas());
										break;
									case 21:
										this.LoadRotator(item.AddRotator());
										break;
									case 22:
										// The container is created with the Name attribute as its
										// name.
										this.LoadContainer(item.AddContainer(this.GetAttribute("Name", null)));
										break;
									case 23:
										// The Container attribute is looked up in _containers, and
										// Fit defaults to false when absent. The lookup happens
										// when the condition element is read, so the referenced
										// container must already be in _containers at that point.
										this.LoadCondition(item.AddCondition(_containers[this.GetAttribute("Container", null)], this.GetAttribute("Fit", false)));
										break;
									case 24:
										this.LoadStretcher(item.AddStretcher());
										break;
									case 25:
										// A dummy and a page break take no attributes and no Load
										// call. Whatever the reader meets inside them goes to this
										// item's loop.
										item.AddDummy();
										break;
									case 26:
										item.AddPageBreak();
										break;
									case 27:
										this.LoadTOC(item.AddTOC());
										break;
									case 28:
										this.LoadIndex(item.AddIndex());
										break;
								}
								break;
							}
						case XmlNodeType.EndElement:
							{
								// Code 1 on an end tag ends the item and hands control back to
								// LoadList's loop.
								if (xsymbol == 1)
									return;
								break;
							}
					}
				}
			}
		}

		/// <summary>
		/// Fills a tree. It follows the same pattern, size, keep and style steps as LoadList, but
		/// the tree has no bullets, and its node content goes into the existing Root instead of
		/// into new items.
		/// </summary>
		private void LoadTree(ITree tree)
		{
			string pattern = this.GetAttribute("Pattern", null);
			if (pattern != null)
				if (_treePatterns.ContainsKey(pattern))
					tree.ApplyPattern(_treePatterns[pattern]);

			// Width and height fall back to the tree's current values, which may come from the
			// pattern applied just above.
			tree.Width = LoadWidth(tree.Width);
			tree.Height = LoadHeight(tree.Height);
			tree.KeepSolid = this.GetAttribute("KeepSolid", tree.KeepSolid);

			PropertyCollection properties = new PropertyCollection();

			if (this.ContainsAttribute("Borders", "Default"))
				tree.Borders = new Borders();
			else
				this.LoadBorders("Borders", properties, Converter.Split(this.GetAttribute("Borders", null)));
			if (this.ContainsAttribute("Spacings", "Default"))
				tree.Spacings = new Spacings();
			else
				this.LoadSpacings("Spacings", properties, Converter.Split(this.GetAttribute("Spacings", null)));
			if (this.ContainsAttribute("Paddings", "Default"))
				tree.Paddings = new Paddings();
			else
				this.LoadPaddings("Paddings", properties, Converter.Split(this.GetAttribute("Paddings", null)));
			if (this.ContainsAttribute("Background", "Default"))
				tree.Background = new Background();
			else
				this.LoadBackground("Background", properties, Converter.Split(this.GetAttribute("Background", null)));

			this.LoadBorders("Borders", "Borders", properties);
			this.LoadSpacings("Spacings", "Spacings", properties);
			this.LoadPaddings("Paddings", "Paddings", properties);
			this.LoadBackground("Background", "Background", properties);

			if (!_reader.IsEmptyElement)
			{
				bool read = true;
				while (read)
				{
					if (!Next())
						return;
					if (_treeSymbols.ContainsKey(_reader.Name))
					{
						short xsymbol = _treeSymbols[_reader.Name];
						switch (_reader.NodeType)
						{
							case XmlNodeType.Element:
								{
									switch (xsymbol)
									{
										case 2:
											{
												// Code 2 loads into tree.Root, not into a new node,
												// so a second root element fills the same node again
												// instead of adding a sibling.
												this.LoadTreeNode(tree.Root);
												break;
											}
										case 3:
											{
												this.LoadBorders("Borders", "", properties);

												break;
											}
										case 4:
											{
												this.LoadSpacings("Spacings", "", properties);
												break;
											}
										case 5:
											{
												this.LoadPaddings("Paddings", "", properties);

												break;
											}
										case 6:
											{
												this.LoadBackground("Background", "", properties);
												break;
											}
									}
									break;
								}
							case XmlNodeType.EndElement:
								{
									if (xsymbol == 1)
										read = false;
									break;
								}
						}
					}
				}
			}

			// Styles collected from attributes and child elements are applied only when non-null,
			// as in the other loaders.
			Borders borders = this.GetBorders("Borders", properties);
			Spacings spacings = this.GetSpacings("Spacings", properties);
			Paddings paddings = this.GetPaddings("Paddings", properties);
			Background background = this.GetBackground("Background", properties);

			if (borders != null)
				tree.Borders = borders;
			if (spacings != null)
				tree.Spacings = spacings;
			if (paddings != null)
				tree.Paddings = paddings;
			if (background != null)
				tree.Background = background;

		}

		/// <summary>
		/// Loads one tree node and its subtree. Nested node elements recurse through AddNode, and
		/// the caption goes into the node's existing Caption.
		/// </summary>
		private void LoadTreeNode(INode node)
		{
			// Indent, Interval and KeepSolid fall back to the node's current values when their
			// attributes are absent.
			node.Indent = this.GetAttribute("Indent", node.Indent);
			node.Interval = this.GetAttribute("Interval", node.Interval);
			node.KeepSolid = this.GetAttribute("KeepSolid", node.KeepSolid);

			PropertyCollection properties = new PropertyCollection();

			// Lines is the node's only style group. "Default" resets it to a new Lines object.
			// Otherwise the shorthand attribute feeds the collection.
			if (this.ContainsAttribute("Lines", "Default"))
				node.Lines = new Lines();
			else
				this.LoadTreeLines("Lines", properties, Converter.Split(this.GetAttribute("Lines", null)));

			// This is the second attribute pass for Lines, run before any child element.
			this.LoadTreeLines("Lines", "Lines", properties);

			if (!_reader.IsEmptyElement)
			{
				bool read = true;
				while (read)
				{
					if (!Next())
						return;

					// Code 1 means two different things here: on a start tag it is a nested node,
					// and on an end tag it closes this node. The recursive call consumes the
					// child's end tag, so this loop ends only on its own.
					if (_treeNodeSymbols.ContainsKey(_reader.Name))
					{
						short xsymbol = _treeNodeSymbols[_reader.Name];
						switch (_reader.NodeType)
						{
							case XmlNodeType.Element:
								{
									switch (xsymbol)
									{
										// Each nested node is added to this node before it is
										// loaded, so depth in the XML becomes depth in the tree.
										// For example, node elements nested three deep produce
										// three levels of AddNode.
										case 1:
											{
												this.LoadTreeNode(node.AddNode());
												break;
											}
										case 2:
											{
												// The caption already exists on the node. A second
												// caption element loads into the same caption again.
												this.LoadTreeCaption(node.Caption);
												break;
											}
										case 3:
											{
												this.LoadTreeLines("Lines", "", properties);
												break;
											}
									}
									break;
								}
							case XmlNodeType.EndElement:
								{
									// Reached only for this node's own closing tag, because each
									// nested node's end tag is read by its own recursive call.
									if (xsymbol == 1)
										read = false;
									break;
								}
						}
					}
				}
			}

			// Lines gathered from attributes and children replace the node's lines only when
			// GetTreeLines returns non-null.
			Lines lines = this.GetTreeLines("Lines", properties);
			if (lines != null)
				node.Lines = lines;

		}

		private void LoadTreeCaption(ICaption caption)
		{
			// The fallback is the current layout's name, so an absent attribute parses back to the
			// same value. Enum.Parse throws ArgumentException for a name that is not a Layout
			// member.
			caption.Layout = (Layout)Enum.Parse(typeof(Layout), this.GetAttribute("Layout", caption.Layout.ToString()));
			caption.Width = LoadWidth(caption.Width);
			caption.Height = LoadHeight(caption.Height);
			caption.KeepSolid = this.GetAttribute("KeepSolid", caption.KeepSolid);

			// Alignment always takes both attribute passes. The four box styles take the "Default"
			// check first.
			PropertyCollection properties = new PropertyCollection();
			this.LoadAlignment("Alignment", properties, Converter.Split(this.GetAttribute("Alignment", null)));
			this.LoadAlignment("Alignment", "Alignment", properties);

			if (this.ContainsAttribute("Borders", "Default"))
				caption.Borders = new Borders();
			else
				this.LoadBorders("Borders", properties, Converter.Split(this.GetAttribute("Borders", null)));
			if (this.ContainsAttribute("Spacings", "Default"))
				caption.Spacings = new Spacings();
			else
				this.LoadSpacings("Spacings", properties, Converter.Split(this.GetAttribute("Spacings", null)));
			if (this.ContainsAttribute("Paddings", "Default"))
				caption.Paddings = new Paddings();
			else
				this.LoadPaddings("Paddings", properties, Converter.Split(this.GetAttribute("Paddings", null)));
			if (this.ContainsAttribute("Background", "Default"))
				caption.Background = new Background();
			else
				this.LoadBackground("Background", properties, Converter.Split(this.GetAttribute("Background", null)));

			this.LoadBorders("Borders", "Borders", properties);
			this.LoadSpacings("Spacings", "Spacings", properties);
			this.LoadPaddings("Paddings", "Paddings", properties);
			this.LoadBackground("Background", "Background", properties);

			if (!_reader.IsEmptyElement)
			{
				bool read = true;
				while (read)
				{
					if (!Next())
						return;
					// Codes 2 to 6 are style groups read into the collection. Codes 7 to 33 add
					// content to the caption, in the same sequence as the list item's codes 2 to
					// 28.
					if (_treeCaptionSymbols.ContainsKey(_reader.Name))
					{
						short xsymbol = _treeCaptionSymbols[_reader.Name];
						switch (_reader.NodeType)
						{
							case XmlNodeType.Element:
								{
									switch (xsymbol)
									{
										case 2:
											{
												this.LoadAlignment("Alignment", "", properties);
												break;
											}
										case 3:
											{
												this.LoadBorders("Borders", "", properties);

												break;
											}
										case 4:
											{
												this.LoadSpacings("Spacings", "", properties);
												break;
											}
										case 5:
											{
												this.LoadPaddings("Paddings", "", properties);

												break;
											}
										case 6:
											{
												this.LoadBackground("Background", "", properties);
												break;
											}
										case 7:
											// Content is added to the caption while it is read,
											// but the caption's styles are assigned only after the
											// end tag.
											this.LoadQuickText(caption.AddQuickText(this.GetAttribute("Content", null)));
											break;
										case 8:
											string imageSource = this.GetAttribute("Source", null);
											Obmevel.Graphics.Image.Converters.Converter imageConverter = this.LoadImageConverter(Converter.Split(this.GetAttribute("Converter", null)));
											Compressor imageCompressor = this.LoadImageCompressor(Converter.Split(this.GetAttribute("Compressor", null)));
											Obmevel.Graphics.Image imageFile = this.GetImage(imageSource, imageConverter, imageCompressor);
											this.LoadQuickImage(caption.AddQuickImage(imageFile));
											break;
										case 9:
											this.LoadQuickList(caption.AddQuickList());
											break;
										case 10:
											this.LoadQuickTable(caption.AddQuickTable());
											break;
										case 11:
											this.LoadText(caption.AddText());
											break;
										case 12:
											string source = this.GetAttribute("Source", null);
											Obmevel.Graphics.Image.Converters.Converter converter = this.LoadImageConverter(Converter.Split(this.GetAttribute("Converter", null)));
											Compressor compressor = this.LoadImageCompressor(Converter.Split(this.GetAttribute("Compressor", null)));
											Obmevel.Graphics.Image image = this.GetImage(source, converter, compressor);
											this.LoadImage(caption.AddImage(image));
											break;
										case 13:
											this.LoadMetafile(caption.AddMetafile(this.GetMetafile(this.GetAttribute("Source", null))));
											break;
										case 14:
											this.LoadRule(caption.AddRule());
											break;
										case 15:
											this.LoadGap(caption.AddGap());
											break;
										case 16:
											this.LoadGroup(caption.AddGroup());
											break;
										case 17:
											this.LoadChain(caption.AddChain());
											break;
										case 18:
											this.LoadBand(caption.AddBand());
											break;
										case 19:
											this.LoadTable(caption.AddTable());
											break;
										case 20:
											this.LoadGrid(caption.AddGrid());
											break;
										case 21:
											this.LoadFlow(caption.AddFlow());
											break;
										case 22:
											this.LoadList(caption.AddList());
											break;
										case 23:
											this.LoadTree(caption.AddTree());
											break;
										case 24:
											this.LoadSite(caption.AddSite());
											break;
										case 25:
											this.LoadCanvas(caption.AddCanvas());
											break;
										case 26:
											this.LoadRotator(caption.AddRotator());
											break;
										case 27:
											this.LoadContainer(caption.AddContainer(this.GetAttribute("Name", null)));
											break;
										case 28:
											// The condition resolves its container through
											// _containers from the Container attribute. Fit
											// defaults to false.
											this.LoadCondition(caption.AddCondition(_containers[this.GetAttribute("Container", null)], this.GetAttribute("Fit", false)));
											break;
										case 29:
											this.LoadStretcher(caption.AddStretcher());
											break;
										case 30:
											caption.AddDummy();
											break;
										case 31:
											caption.AddPageBreak();
											break;
										case 32:
											this.LoadTOC(caption.AddTOC());
											break;
										case 33:
											this.LoadIndex(caption.AddIndex());
											break;
									}
									break;
								}
							case XmlNodeType.EndElement:
								{
									if (xsymbol == 1)
										read = false;
									break;
								}
						}
					}
				}
			}

			// Styles are applied last, so style children placed after content children still take
			// effect.
			ContentAlignment contentAlignment = this.GetContentAlignment("Alignment", properties);
			Borders borders = this.GetBorders("Borders", properties);
			Spacings spacings = this.GetSpacings("Spacings", properties);
			Paddings paddings = this.GetPaddings("Paddings", properties);
			Background background = this.GetBackground("Background", properties);

			if (contentAlignment != null)
				caption.Alignment = contentAlignment;
			if (borders != null)
				caption.Borders = borders;
			if (spacings != null)
				caption.Spacings = spacings;
			if (paddings != null)
				caption.Paddings = paddings;
			if (background != null)
				caption.Background = background;

		}

		/// <summary>
		/// Loads a site whose children are placed at explicit positions. Every added block reads
		/// Left, Top and Angle from its own element, and each defaults to 0. Shapes go into
		/// site.Shapes instead.
		/// </summary>
		private void LoadSite(ISite site)
		{
			// Width and height fall back to the site's current values.
			site.Width = LoadWidth(site.Width);
			site.Height = LoadHeight(site.Height);

			// Sites have no "Default" handling. For each group, the shorthand attribute and the
			// second attribute pass both run unconditionally.
			PropertyCollection properties = new PropertyCollection();
			// Attribute
			this.LoadBorders("Borders", properties, Converter.Split(this.GetAttribute("Borders", null)));
			this.LoadBorders("Borders", "Borders", properties);
			this.LoadSpacings("Spacings", properties, Converter.Split(this.GetAttribute("Spacings", null)));
			this.LoadSpacings("Spacings", "Spacings", properties);
			this.LoadPaddings("Paddings", properties, Converter.Split(this.GetAttribute("Paddings", null)));
			this.LoadPaddings("Paddings", "Paddings", properties);
			this.LoadBackground("Background", properties, Converter.Split(this.GetAttribute("Background", null)));
			this.LoadBackground("Background", "Background", properties);

			if (!_reader.IsEmptyElement)
			{
				bool read = true;
				while (read)
				{
					if (!Next())
						return;
					if (_siteSymbols.ContainsKey(_reader.Name))
					{
						short xsymbol = _siteSymbols[_reader.Name];
						switch (_reader.NodeType)
						{
							case XmlNodeType.Element:
								{
									switch (xsymbol)
									{
										case 1:
											// Nested sites recurse with their own position and
											// angle. Code 1 also closes this site on an end tag,
											// and the recursive call consumes the child site's end
											// tag.
											this.LoadSite(site.AddSite(this.GetAttribute("Left", 0f), this.GetAttribute("Top", 0f), this.GetAttribute("Angle", 0f)));
											break;
										case 2:
											{
												this.LoadBorders("Borders", "", properties);

												break;
											}
										case 3:
											{
												this.LoadSpacings("Spacings", "", properties);
												break;
											}
										case 4:
											{
												this.LoadPaddings("Paddings", "", properties);

												break;
											}
										case 5:
											{
												this.LoadBackground("Background", "", properties);
												break;
											}
										case 6:
											// Position and angle are read from the child element
											// before the Add call, and its Load method then reads
											// the rest of that element.
											this.LoadText(site.AddText(this.GetAttribute("Left", 0f), this.GetAttribute("Top", 0f), this.GetAttribute("Angle", 0f)));
											break;
										case 7:
											{
												string source = this.GetAttribute("Source", null);
												Obmevel.Graphics.Image.Converters.Converter converter = this.LoadImageConverter(Converter.Split(this.GetAttribute("Converter", null)));
												Compressor compressor = this.LoadImageCompressor(Converter.Split(this.GetAttribute("Compressor", null)));
												Obmevel.Graphics.Image image = this.GetImage(source, converter, compressor);
												this.LoadImage(site.AddImage(image, this.GetAttribute("Left", 0f), this.GetAttribute("Top", 0f), this.GetAttribute("Angle", 0f)));
												break;
											}
										case 8:
											this.LoadMetafile(site.AddMetafile(this.GetMetafile(this.GetAttribute("Source", null)), this.GetAttribute("Left", 0f), this.GetAttribute("Top", 0f), this.GetAttribute("Angle", 0f)));
											break;
										case 9:
											this.LoadRule(site.AddRule(this.GetAttribute("Left", 0f), this.GetAttribute("Top", 0f), this.GetAttribute("Angle", 0f)));
											break;
										case 10:
											this.LoadGroup(site.AddGroup(this.GetAttribute("Left", 0f), this.GetAttribute("Top", 0f), this.GetAttribute("Angle", 0f)));
											break;
										case 11:
											this.LoadBand(site.AddBand(this.GetAttribute("Left", 0f), this.GetAttribute("Top", 0f), this.GetAttribute("Angle", 0f)));
											break;
										case 12:
											this.LoadTable(site.AddTable(this.GetAttribute("Left", 0f), this.GetAttribute("Top", 0f), this.GetAttribute("Angle", 0f)));
											break;
										case 13:
											this.LoadGrid(site.AddGrid(this.GetAttribute("Left", 0f), this.GetAttribute("Top", 0f), this.GetAttribute("Angle", 0f)));
											break;
										case 14:
											this.LoadFlow(site.AddFlow(this.GetAttribute("Left", 0f), this.GetAttribute("Top", 0f), this.GetAttribute("Angle", 0f)));
											break;
										case 15:
											this.LoadList(site.AddList(this.GetAttribute("Left", 0f), this.GetAttribute("Top", 0f), this.GetAttribute("Angle", 0f)));
											break;
										case 16:
											this.LoadTree(site.AddTree(this.GetAttribute("Left", 0f), this.GetAttribute("Top", 0f), this.GetAttribute("Angle", 0f)));
											break;
										case 17:
											// Shapes are added with no position arguments. Each
											// shape loader reads its own coordinate attributes,
											// such as X and Y for a label or X1 to Y2 for a line.
											this.LoadLabel(site.Shapes.AddLabel());
											break;
										case 18:
											this.LoadLine(site.Shapes.AddLine());
											break;
										case 19:
											this.LoadPolyline(site.Shapes.AddPolyline());
											break;
										case 20:
											this.LoadPolygon(site.Shapes.AddPolygon());
											break;
										case 21:
											this.LoadRectangle(site.Shapes.AddRectangle());
											break;
										case 22:
											this.LoadEllipse(site.Shapes.AddEllipse());
											break;
										case 23:
											this.LoadArc(site.Shapes.AddArc());
											break;
										case 24:
											this.LoadPie(site.Shapes.AddPie());
											break;
										case 25:
											this.LoadPath(site.Shapes.AddPath());
											break;
										case 26:
											// Canvases are placed like the other blocks, through
											// the site with Left, Top and Angle. They do not go
											// into the Shapes collection.
											this.LoadCanvas(site.AddCanvas(this.GetAttribute("Left", 0f), this.GetAttribute("Top", 0f), this.GetAttribute("Angle", 0f)));
											break;
									}
									break;
								}
							case XmlNodeType.EndElement:
								{
									if (xsymbol == 1)
									{
										read = false;
									}
									break;
								}
						}
					}
				}
			}

			// The site's styles are applied only after its end tag, and only when non-null.
			Borders borders = this.GetBorders("Borders", properties);
			Spacings spacings = this.GetSpacings("Spacings", properties);
			Paddings paddings = this.GetPaddings("Paddings", properties);
			Background background = this.GetBackground("Background", properties);

			if (borders != null)
				site.Borders = borders;
			if (spacings != null)
				site.Spacings = spacings;
			if (paddings != null)
				site.Paddings = paddings;
			if (background != null)
				site.Background = background;

		}

		/// <summary>
		/// Loads a text label shape with position, text, angle, font and brush.
		/// </summary>
		private void LoadLabel(ILabel label)
		{
			// X, Y and Angle default to 0, and Text defaults to null when its attribute is
			// missing.
			label.X = this.GetAttribute("X", 0f);
			label.Y = this.GetAttribute("Y", 0f);
			label.Text = this.GetAttribute("Text", null);
			label.Angle = this.GetAttribute("Angle", 0f);

			// Font and Brush each take a shorthand attribute, a second attribute pass and optional
			// child elements, in that order, all into this collection.
			PropertyCollection properties = new PropertyCollection();
			// Attribute
			this.LoadFont("Font", properties, Converter.Split(this.GetAttribute("Font", null)));
			this.LoadFont("Font", "Font", properties);
			this.LoadBrush("Brush", properties, Converter.Split(this.GetAttribute("Brush", null)));
			this.LoadBrush("Brush", "Brush", properties);

			if (!_reader.IsEmptyElement)
			{
				bool read = true;
				while (read)
				{
					if (!Next())
						return;
					if (_labelSymbols.ContainsKey(_reader.Name))
					{
						short xsymbol = _labelSymbols[_reader.Name];
						switch (_reader.NodeType)
						{
							case XmlNodeType.Element:
								{
									switch (xsymbol)
									{
										case 2:
											{
												this.LoadFont("Font", "", properties);
												break;
											}
										case 3:
											{
												this.LoadBrush("Brush", "", properties);

												break;
											}
									}
									break;
								}
							case XmlNodeType.EndElement:
								{
									if (xsymbol == 1)
									{
										read = false;
									}
									break;
								}
						}
					}
				}
			}

			// Unlike the block loaders, the results are assigned without a null check, so the
			// label takes whatever GetFont and GetBrush return.
			label.Font = this.GetFont("Font", properties);
			label.Brush = this.GetBrush("Brush", properties);
		}

		/// <summary>
		/// Loads a straight line between two points, with its pen.
		/// </summary>
		private void LoadLine(ILine line)
		{
			// Each endpoint coordinate defaults to 0. For example, a line with only X2="10" runs
			// from (0,0) to (10,0).
			line.X1 = this.GetAttribute("X1", 0f);
			line.Y1 = this.GetAttribute("Y1", 0f);
			line.X2 = this.GetAttribute("X2", 0f);
			line.Y2 = this.GetAttribute("Y2", 0f);

			// The pen comes from the Pen shorthand attribute and any Pen child element. There is
			// no second attribute pass for the pen.
			PropertyCollection properties = new PropertyCollection();
			// Attribute
			this.LoadPen("Pen", properties, Converter.Split(this.GetAttribute("Pen", null)));

			// The loop looks only for Pen children (code 2) and this line's own end tag (code 1).
			if (!_reader.IsEmptyElement)
			{
				bool read = true;
				while (read)
				{
					if (!Next())
						return;
					if (_lineSymbols.ContainsKey(_reader.Name))
					{
						short xsymbol = _lineSymbols[_reader.Name];
						switch (_reader.NodeType)
						{
							case XmlNodeType.Element:
								{
									switch (xsymbol)
									{
										case 2:
											{
												this.LoadPen("Pen", "", properties);
												break;
											}
									}
									break;
								}
							case XmlNodeType.EndElement:
								{
									if (xsymbol == 1)
									{
										read = false;
									}
									break;
								}
						}
					}
				}
			}

			// The pen is assigned without a null check, after the end tag.
			line.Pen = this.GetPen("Pen", properties);
		}

		/// <summary>
		/// Loads a polyline from a Points attribute and a pen.
		/// </summary>
		private void LoadPolyline(IPolyline polyline)
		{
			// PointCollection.Parse turns the Points attribute into a collection. The polyline's
			// points are replaced only when it returns a non-null collection, and they are stored
			// as an array.
			PointCollection points = PointCollection.Parse(this.GetAttribute("Points", null));
			if (points != null)
				polyline.Points = points.ToArray();

			// The pen is collected the same way as for LoadLine: a shorthand attribute, then any
			// Pen child elements.
			PropertyCollection properties = new PropertyCollection();
			// Attribute
			this.LoadPen("Pen", properties, Converter.Split(this.GetAttribute("Pen", null)));

			if (!_reader.IsEmptyElement)
			{
				bool read = true;
				while (read)
				{
					if (!Next())
						return;
					if (_polylineSymbols.ContainsKey(_reader.Name))
					{
						short xsymbol = _polylineSymbols[_reader.Name];
						switch (_reader.NodeType)
						{
							case XmlNodeType.Element:
								{
									switch (xsymbol)
									{
										case 2:
											{
												this.LoadPen("Pen", "", properties);
												break;
											}
									}
									break;
								}
							case XmlNodeType.EndElement:
								{
									if (xsymbol == 1)
									{
										read = false;
									}
									break;
								}
						}
					}
				}
			}

			// As for lines, the pen is assigned after the end tag without a null check.
			polyline.Pen = this.GetPen("Pen", properties);
		}
		#endregion
	}
}
