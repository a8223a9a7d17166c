/*
 * Converts a DocBook XML file into a Word-readable RTF document with iTextSharp's RTF writer.
 * Publish loads the XML and sets page size, header, footer, a cover title and an optional
 * table-of-contents field. It then walks the book's preface, chapters and parts through
 * RenderTopic and RenderPart, which recurse with a growing depth that selects the heading style.
 * Block content goes through RenderNodes, which hands paragraphs, tables, listings, lists and
 * images to the Render methods and adds inline text and emphasis as chunks. The constructor's
 * styles and the image folder, license and text map stored by Publish are shared fields, so
 * rendering only works inside a Publish call.
 */
using iTextSharp.text;
using iTextSharp.text.rtf;
using iTextSharp.text.rtf.direct;
using iTextSharp.text.rtf.table;
using iTextSharp.text.rtf.headerfooter;
using iTextSharp.text.rtf.style;
using iTextSharp.text.rtf.field;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Jaltetor.TechWriter.Common
{

	/// <summary>
	/// Output target that writes the book as RTF to a file ending in .doc.
	/// </summary>
	public class RtfOutput : Output
	{
		private bool mIncludeIndex;
		private bool mIncludeToc;
		private TechWriterLicense mLicense;
		/// <summary>
		/// Folder that image file references are resolved against; set by Publish before any
		/// rendering.
		/// </summary>
		private string mImagePath;
		private XmlNamespaceManager mNsMgr;
		private RtfParagraphStyle mSubheadingStyle;
		/// <summary>
		/// Heading styles indexed by topic depth; the fourth slot is filled in the constructor
		/// because no predefined style is used for it.
		/// </summary>
		private RtfParagraphStyle[] mHeadingStyles = new RtfParagraphStyle[] { RtfParagraphStyle.StyleHeading1, 
			RtfParagraphStyle.StyleHeading2, RtfParagraphStyle.StyleHeading3, null };
		private RtfParagraphStyle[] mTocStyles = new RtfParagraphStyle[4];
		private RtfParagraphStyle mTitleStyle;
		private RtfParagraphStyle mTocTitleStyle;
		private RtfParagraphStyle mTableStyle;
		private RtfParagraphStyle mTableCellStyle;
		private RtfParagraphStyle mNormalStyle;
		private RtfParagraphStyle mExampleStyle;
		private RtfParagraphStyle mFooterStyle;
		private RtfParagraphStyle mFooterRightStyle;
		private RtfParagraphStyle mListStyle;
		/// <summary>
		/// Localized strings looked up by key during rendering; a missing key makes the indexer
		/// throw KeyNotFoundException.
		/// </summary>
		private SortedDictionary<string, string> mTextMap;
		/// <summary>
		/// When false, table cells get only outer borders: left on the first column, right on the
		/// last, top on the header and bottom on the last visible row.
		/// </summary>
		private bool mIncludeTableCellBorders = true;

		#region Constructors

		public RtfOutput()
		{
			OutputType = OutputType.Rtf;
			this.mIncludeIndex = true;
			this.mIncludeToc = true;
			// Every XPath query in this class uses the "d" prefix, so it must be bound to the
			// DocBook namespace before any query runs.
			mNsMgr = new XmlNamespaceManager(new NameTable());
			mNsMgr.AddNamespace("d", "http://docbook.org/ns/docbook");

			// Paragraph Styles
			// ---------------------------------------------
			mNormalStyle = RtfParagraphStyle.StyleNormal;
			mNormalStyle.SetIndentLeft(18);
			mNormalStyle.SetSpacingBefore(5);
			mNormalStyle.SetSpacingAfter(4);
			mNormalStyle.SetFontName("Arial");
			mNormalStyle.Size = 9;

			mListStyle = new RtfParagraphStyle("List", "Arial", 9, Font.NORMAL, BaseColor.Black);
			mListStyle.SetIndentLeft(18);
			mListStyle.SetSpacingBefore(0);
			mListStyle.SetSpacingAfter(0);

			mExampleStyle = new RtfParagraphStyle("Example", "Arial", 9, Font.NORMAL, BaseColor.Black);
			mExampleStyle.SetIndentLeft(18);

			mTitleStyle = new RtfParagraphStyle("Title", "Arial", 20, Font.BOLD, BaseColor.Black);

			mTocTitleStyle = new RtfParagraphStyle("TocTitle", "Arial", 14, Font.BOLD, BaseColor.Black);
			mTocTitleStyle.SetAlignment(Element.ALIGN_RIGHT);
			mTocTitleStyle.SetSpacingAfter(9);

			mTableStyle = new RtfParagraphStyle("Table", "Arial", 9, Font.NORMAL, BaseColor.Black);
			mTableCellStyle = new RtfParagraphStyle("Table Cell", "Arial", 9, Font.NORMAL, BaseColor.Black);

			mFooterRightStyle = new RtfParagraphStyle("Footer Right", "Arial", 9, Font.NORMAL, BaseColor.Black);
			mFooterRightStyle.SetAlignment(Element.ALIGN_RIGHT);
			mFooterStyle = new RtfParagraphStyle("Footer", "Arial", 9, Font.NORMAL, BaseColor.Black);

			mSubheadingStyle = new RtfParagraphStyle("Subheading", "Arial", 10, Font.BOLD, BaseColor.Black);
			mSubheadingStyle.SetSpacingBefore(9);

			// Must be assigned before the loop below, which calls methods on all four heading
			// styles and would fail on a null slot.
			mHeadingStyles[3] = new RtfParagraphStyle("Heading 4", "Arial", 11, Font.BOLD, BaseColor.Black);

			foreach (RtfParagraphStyle style in mHeadingStyles)
			{
				style.SetIndentLeft(0);
				style.SetSpacingBefore(9);
			}

			for (int i = 0; i < mTocStyles.Length; i++)
			{
				mTocStyles[i] = new RtfParagraphStyle("TOC " + (i + 1),
					"Arial", 9, Font.NORMAL, BaseColor.Black);
				// Each TOC level is indented 9 more than the one before: TOC 1 at 0, TOC 2 at 9,
				// TOC 3 at 18, TOC 4 at 27.
				mTocStyles[i].SetIndentLeft(i * 9);
			}
		}

		public RtfOutput(string name, string fileName) : this()
		{
			if (name == null) throw new ArgumentNullException("name");
			if (fileName == null) throw new ArgumentNullException("fileName");

			Name = name;
			// The directory and extension are dropped and .doc added, so "out/guide.rtf" becomes
			// "guide.doc".
			FileName = Path.GetFileNameWithoutExtension(fileName) + ".doc";
		}

		#endregion

		#region Properties

		public bool IncludeIndex
		{
			get { return mIncludeIndex; }
			set { mIncludeIndex = value; }
		}

		public bool IncludeToc
		{
			get { return mIncludeToc; }
			set { mIncludeToc = value; }
		}

		public bool IncludeTableCellBorders
		{
			get { return mIncludeTableCellBorders; }
			set { mIncludeTableCellBorders = value; }
		}

		public override string FileName
		{
			get
			{
				return base.FileName;
			}
			set
			{
				base.FileName = value;
			}
		}

		#endregion

		/// <summary>
		/// Builds a table from a DocBook informaltable: row 0 holds the th headings, one per d:col,
		/// and each tbody row follows. Column widths come from the col width attributes. Rows whose
		/// class starts with "endGroup" are laid out and then deleted, and they never receive the
		/// closing bottom border.
		/// </summary>
		private Paragraph RenderTable(XmlNode tableNode)
		{
			XmlNodeList cols = tableNode.SelectNodes("d:col", mNsMgr);
			XmlNodeList headings = tableNode.SelectNodes("d:thead/d:tr/d:th", mNsMgr);
			XmlNodeList rows = tableNode.SelectNodes("d:tbody/d:tr", mNsMgr);

			// One extra row is reserved for the heading row, which becomes table row 0.
			Table table = new Table(cols.Count, rows.Count + 1);
			// Row 0 is marked as the header row.
			table.LastHeaderRow = 0;
			int[] widths = new int[cols.Count];

			XmlNode col, heading;
			string width;
			RtfCell tableCell;
			RtfBorderGroup borders;
			for (int i = 0; i < cols.Count; i++)
			{
				col = cols[i];
				heading = headings[i];
				width = col.Attributes["width"].Value;
				// The width attribute ends in a one-character unit that is cut off, so "30%" gives
				// 30; the numbers are relative weights passed to SetWidths.
				widths[i] = Convert.ToInt32(width.Substring(0, width.Length - 1));

				tableCell = new RtfCell(new Paragraph(heading.InnerText, mTableCellStyle));
				tableCell.BackgroundColor = BaseColor.LightGray;
				tableCell.VerticalAlignment = Element.ALIGN_TOP;
				borders = new RtfBorderGroup();

				if (mIncludeTableCellBorders || i == 0)
				{
					borders.AddBorder(Rectangle.LEFT_BORDER, RtfBorder.BORDER_SINGLE,
						1, BaseColor.Black);
				}

				if (mIncludeTableCellBorders || i == cols.Count - 1)
				{
					borders.AddBorder(Rectangle.RIGHT_BORDER, RtfBorder.BORDER_SINGLE,
						1, BaseColor.Black);
				}

				if (mIncludeTableCellBorders)
				{
					borders.AddBorder(Rectangle.BOTTOM_BORDER, RtfBorder.BORDER_SINGLE,
						1, BaseColor.Black);
				}

				borders.AddBorder(Rectangle.TOP_BORDER, RtfBorder.BORDER_SINGLE,
					1, BaseColor.Black);

				tableCell.SetBorders(borders);

				table.AddCell(tableCell);
			}
			table.Alignment = Element.ALIGN_CENTER;
			// Table width, given as a percentage of the available width.
			table.Width = 93;
			table.SetWidths(widths);

			// Finds the last row that is not an "endGroup" row by skipping trailing endGroup rows.
			// With five rows where rows 3 and 4 are endGroup, bottom ends as 2, so row 2 gets the
			// closing border when inner borders are off.
			int bottom = rows.Count - 1;
			XmlNode lastRow;
			for (int i = rows.Count - 1; i >= 0; i--)
			{
				lastRow = rows[i];
				if (lastRow.Attributes["class"] != null &&
					lastRow.Attributes["class"].Value.StartsWith("endGroup"))
				{
					bottom = i - 1;
				}
				else {
					break;
				}
			}

			XmlNode row;
			XmlNodeList rowWords;
			RtfCell wordCell;
			XmlNode word;
			int indent;
			string rowClass;
			for (int i = 0; i < rows.Count; i++)
			{
				row = rows[i];
				rowWords = row.SelectNodes("d:td", mNsMgr);

				for (int j = 0; j < rowWords.Count; j++)
				{
					wordCell = new RtfCell();
					wordCell.VerticalAlignment = Element.ALIGN_TOP;

					word = rowWords[j];

					indent = 0;
					if (word.Attributes["indent"] != null)
					{
						indent = Convert.ToInt32(word.Attributes["indent"].Value);
					}
					else if (j == 0 && (row.Attributes["class"] != null))
					{
						rowClass = row.Attributes["class"].Value;
						if (rowClass.StartsWith("startGroup"))
						{
							// "startGroup" is ten characters, so a class of "startGroup2" gives an
							// indent of 2.
							indent = Convert.ToInt32(rowClass.Substring(10));
						}
						else if (rowClass.StartsWith("group"))
						{
							// "group" is five characters, so "group2" gives 2 + 1 = 3, placing
							// group members one level deeper than their startGroup row.
							indent = Convert.ToInt32(rowClass.Substring(5)) + 1;
						}
					}
					RenderCell(wordCell, word, indent);

					borders = new RtfBorderGroup();

					if (mIncludeTableCellBorders || j == 0)
					{
						borders.AddBorder(Rectangle.LEFT_BORDER, RtfBorder.BORDER_SINGLE,
							1, BaseColor.Black);
					}

					if (mIncludeTableCellBorders || j == rowWords.Count - 1)
					{
						borders.AddBorder(Rectangle.RIGHT_BORDER, RtfBorder.BORDER_SINGLE,
							1, BaseColor.Black);
					}

					if (mIncludeTableCellBorders || i == bottom)
					{
						borders.AddBorder(Rectangle.BOTTOM_BORDER, RtfBorder.BORDER_SINGLE,
							1, BaseColor.Black);
					}

					if (mIncludeTableCellBorders)
					{
						borders.AddBorder(Rectangle.TOP_BORDER, RtfBorder.BORDER_SINGLE,
							1, BaseColor.Black);
					}

					wordCell.SetBorders(borders);

					table.AddCell(wordCell);
				}
			}

			// Walks from the end so deleting a row does not shift the indices still to be checked.
			// Body row i-1 sits at table row i because the heading occupies row 0. Any endGroup
			// row is removed, not only trailing ones.
			for (int i = rows.Count; i > 0; i--)
			{
				lastRow = rows[i - 1];
				if (lastRow.Attributes["class"] != null &&
					lastRow.Attributes["class"].Value.StartsWith("endGroup"))
				{
					table.DeleteRow(i);
				}
			}

			table.Padding = 5;

			// The placeholder text is cleared so the paragraph carries mTableStyle but contains
			// only the table.
			Paragraph tablePara = new Paragraph("x", mTableStyle);
			tablePara.Clear();
			tablePara.Add(table);
			return tablePara;
		}

		/// <summary>
		/// Fills one table cell: two spaces per indent level, an optional key icon for class
		/// "keyIcon", then the cell's inline content in the table cell style.
		/// </summary>
		private void RenderCell(Cell docCell, XmlNode cell, int indent)
		{
			Paragraph param = new Paragraph("", mTableCellStyle);
			for (int j = 0; j < indent; j++)
			{
				param.Add(new Chunk("  "));
			}

			if (cell.Attributes["class"] != null && cell.Attributes["class"].Value == "keyIcon")
			{
				Image i = Image.GetInstance(mImagePath + "\\PrimaryKeyPrint.gif");
				i.ScaleToFit(90, 8);
				i.Alignment = Image.TEXTWRAP;
				param.Add(i);
			}

			if (cell.InnerText.Length == 0)
			{
				// An empty cell gets a non-breaking space so the paragraph is not left without
				// content.
				param.Add(new Chunk("\u00A0"));
			}

			RenderNodes(param, cell.ChildNodes);
			docCell.Add(param);
		}

		/// <summary>
		/// Renders the node's children as inline content of a single normal-style paragraph.
		/// </summary>
		private Paragraph RenderParagraph(XmlNode contents)
		{
			Paragraph para = new Paragraph(string.Empty, mNormalStyle);
			para.Clear();
			RenderNodes(para, contents.ChildNodes);
			return para;
		}

		/// <summary>
		/// Uses only the imagedata whose role is 'print', resolved against mImagePath, and returns
		/// null when there is none. With scalefit="1" the image is fitted to contentwidth by
		/// contentdepth when both are given, otherwise to 432 by 324 points (6 by 4.5 inches at 72
		/// points per inch).
		/// </summary>
		private Image RenderImage(XmlNode node)
		{
			XmlNode imgContents = node.SelectSingleNode("d:imageobject/d:imagedata[@role = 'print']", mNsMgr);
			if (imgContents != null) {
				Image image = Image.GetInstance(mImagePath + "\\" + imgContents.Attributes["fileref"].Value);
				if (imgContents.Attributes["scalefit"] != null && imgContents.Attributes["scalefit"].Value == "1")
				{
					if (imgContents.Attributes["contentwidth"] != null &&
						imgContents.Attributes["contentdepth"] != null)
					{
						image.ScaleToFit(Convert.ToSingle(imgContents.Attributes["contentwidth"].Value), 
							Convert.ToSingle(imgContents.Attributes["contentdepth"].Value));
					}
					else
					{
						image.ScaleToFit(432f, 324f);
					}
				}
				return image;
			}
			return null;
		}

		/// <summary>
		/// Renders a programlisting in the example style, starting with a soft line break.
		/// </summary>
		private Paragraph RenderListing(XmlNode contents)
		{
			Paragraph para = new Paragraph(string.Empty, mExampleStyle);
			para.Clear();
			para.Add(RtfDirectContent.DirectSoftLinebreak);
			// A listing whose only child is a para is unwrapped, so its content goes straight into
			// this paragraph instead of into a nested one.
			if (contents.ChildNodes.Count == 1 && contents.ChildNodes[0].LocalName == "para")
			{
				RenderNodes(para, contents.ChildNodes[0].ChildNodes);
			}
			else
			{
				RenderNodes(para, contents.ChildNodes);
			}
			return para;
		}

		/// <summary>
		/// Document-level dispatch: only block elements are handled, and text nodes and other
		/// elements are skipped. A mediaobject with no print image adds nothing.
		/// </summary>
		private void RenderNodes(Document doc, XmlNodeList nodes)
		{
			foreach (XmlNode node in nodes)
			{
				switch (node.LocalName)
				{
					case "para":
						doc.Add(RenderParagraph(node));
						break;
					case "informaltable":
						doc.Add(RenderTable(node));
						break;
					case "programlisting":
						doc.Add(RenderListing(node));
						break;
					case "itemizedlist":
						doc.Add(RenderList(false, node));
						break;
					case "orderedlist":
						doc.Add(RenderList(true, node));
						break;
					case "simplelist":
						doc.Add(RenderSimpleList(node));
						break;
					case "mediaobject":
						Image image = RenderImage(node);
						if (image != null)
							doc.Add(image);
						break;
				}
			}
		}

		/// <summary>
		/// Turns every line break into one space. "\r\n" is replaced first, so "a\r\nb" becomes "a
		/// b" and not "a  b".
		/// </summary>
		private string NormalizeText(string text)
		{
			return text.Replace("\r\n", " ").Replace("\n", " ").Replace("\r", " ");
		}

		/// <summary>
		/// Inline dispatch into a paragraph, list item or cell. Text becomes chunks, an "lb"
		/// processing instruction becomes a soft line break, and emphasis and links become styled
		/// or plain chunks. Nested block elements are rendered and added as children.
		/// </summary>
		private void RenderNodes(ITextElementArray para, XmlNodeList nodes)
		{
			foreach (XmlNode node in nodes)
			{
				if (node.NodeType == XmlNodeType.Text)
				{
					// Inside a list item the text gets an explicit font taken from the normal
					// style's family and size.
					if (para is ListItem)
					{
						para.Add(new Chunk(NormalizeText(node.Value), 
							FontFactory.GetFont(mNormalStyle.Familyname, mNormalStyle.Size, Font.NORMAL)));
					}
					else
					{
						para.Add(new Chunk(NormalizeText(node.Value)));
					}
				}
				else if (node.NodeType == XmlNodeType.ProcessingInstruction)
				{
					if (node.Name == "lb")
					{
						para.Add(RtfDirectContent.DirectSoftLinebreak);
					}
				}
				else if (node.NodeType == XmlNodeType.Element)
				{
					switch (node.LocalName)
					{
						case "emphasis":
							// The attribute is looked up by the qualified name "d:role", so only a
							// role written with that prefix selects bold; any other emphasis is
							// italic.
							if (node.Attributes["d:role"] != null &&
							node.Attributes["d:role"].Value == "strong")
							{
								para.Add(new Chunk(NormalizeText(node.InnerText),
								FontFactory.GetFont(mNormalStyle.Familyname, mNormalStyle.Size, Font.BOLD)));
							}
							else
							{
								para.Add(new Chunk(NormalizeText(node.InnerText),
								FontFactory.GetFont(mNormalStyle.Familyname, mNormalStyle.Size, Font.ITALIC)));
							}
							break;
						case "link":
							// Only the link's text is kept; no hyperlink is written.
							para.Add(new Chunk(NormalizeText(node.InnerText)));
							break;
						case "mediaobject":
							para.Add(RenderImage(node));
							break;
						case "para":
							para.Add(RenderParagraph(node));
							break;
						case "informaltable":
							para.Add(RenderTable(node));
							break;
						case "programlisting":
							para.Add(RenderListing(node));
							break;
						case "itemizedlist":
							para.Add(RenderList(false, node));
							break;
						case "orderedlist":
							para.Add(RenderList(true, node));
							break;
						case "simplelist":
							para.Add(RenderSimpleList(node));
							break;
					}
				}
			}
		}

		/// <summary>
		/// Builds a bulleted or numbered list, with each child rendered as one list-style paragraph
		/// inside a ListItem.
		/// </summary>
		private ITextElementArray RenderList(bool numbered, XmlNode node)
		{
			List list = new List(numbered);

			if (node.Attributes["d:startingnumber"] != null)
			{
				// First is set to startingnumber minus one, and to 0 when there is no such
				// attribute, which is looked up by the qualified name "d:startingnumber".
				list.First = Convert.ToInt32(node.Attributes["d:startingnumber"].Value) - 1;
			}
			else
			{
				list.First = 0;
			}
			list.SymbolIndent = 10;
			list.IndentationLeft = 28;

			foreach (XmlNode item in node.ChildNodes)
			{
				ListItem listitem = new ListItem();

				Paragraph para = new Paragraph(string.Empty, mListStyle);
				para.Clear();
				RenderNodes(para, item.ChildNodes);
				listitem.Add(para);
				list.Add(listitem);
			}
			return list;
		}

		/// <summary>
		/// A simplelist of type "vert" becomes a list with a blank symbol and list-style items. Any
		/// other simplelist uses a dash symbol in the Symbol font and renders each member through
		/// RenderParagraph in the normal style.
		/// </summary>
		private ITextElementArray RenderSimpleList(XmlNode node)
		{
			if (node.Attributes["d:type"] != null &&
				node.Attributes["d:type"].Value == "vert")
			{
				List list = new List(false);
				list.Symbol = new Chunk(" ");
				list.SymbolIndent = 10f;
				list.IndentationLeft = 18f;

				foreach (XmlNode item in node.ChildNodes)
				{
					ListItem listitem = new ListItem();

					Paragraph para = new Paragraph(string.Empty, mListStyle);
					para.Clear();
					RenderNodes(para, item.ChildNodes);
					listitem.Add(para);
					list.Add(listitem);
				}

				return list;
			}
			else
			{
				List list = new List(false);
				Font f = new Font(Font.SYMBOL);
				list.Symbol = new Chunk("-", f);
				list.SymbolIndent = 10;
				list.IndentationLeft = 18;

				foreach (XmlNode item in node.ChildNodes)
				{
					Paragraph p = RenderParagraph(item);
					ListItem li = new ListItem(p);
					list.Add(li);
				}

				return list;
			}
		}

		/// <summary>
		/// Adds a subheading and the section's body. A section with a title uses that title and
		/// renders every other child. Otherwise a non-empty refpurpose supplies the heading from
		/// its "annotations" attribute and its children as the body. A section with neither adds
		/// nothing.
		/// </summary>
		private void RenderSection(Document doc, XmlNode section)
		{
			XmlNode title = section.SelectSingleNode("d:title", mNsMgr);
			if (title != null)
			{
				Paragraph para = new Paragraph(title.InnerText, mSubheadingStyle);
				doc.Add(para);

				XmlNodeList children = section.SelectNodes("*[local-name() != 'title']", mNsMgr);
				RenderNodes(doc, children);
			}
			else
			{
				XmlNode purpose = section.SelectSingleNode("d:refpurpose", mNsMgr);
				if (purpose != null && purpose.ChildNodes.Count > 0)
				{
					Paragraph para = new Paragraph(purpose.Attributes["annotations"].Value, mSubheadingStyle);
					doc.Add(para);
					RenderNodes(doc, purpose.ChildNodes);
				}
			}
		}

		/// <summary>
		/// Starts each topic on a new page. It then picks a heading, renders the body, then the
		/// sections and, for trial or beta licenses, the notice. After that come nested references
		/// and subtopics, both one level deeper. This order fixes where each piece appears in the
		/// output.
		/// </summary>
		private void RenderTopic(Document doc, XmlNode topic, int depth)
		{
			doc.NewPage();

			XmlNode title = topic.SelectSingleNode("d:title", mNsMgr);
			XmlNode refmeta = topic.SelectSingleNode("d:refmeta/d:refentrytitle", mNsMgr);
			// The path is absolute, so it reads the title of a root "body" element, not the
			// topic's own ancestors.
			XmlNode bodytitle = topic.SelectSingleNode("/d:body/d:title", mNsMgr);

			string heading = null;
			if (title != null && bodytitle != null && title.InnerText == bodytitle.InnerText)
			{
				// A topic whose title matches that body title is headed with the localized
				// "ReferenceOverview" text instead.
				heading = mTextMap["ReferenceOverview"];
			}
			else if (topic.LocalName == "partintro")
			{
				// A partintro has no heading of its own and borrows its parent part's title.
				title = topic.SelectSingleNode("../d:title", mNsMgr);
				if (title != null)
					heading = title.InnerText;
			}
			else if (refmeta != null)
			{
				heading = refmeta.InnerText;
			}
			else if (title != null)
			{
				heading = title.InnerText;
			}

			// Without a heading the topic's direct body content is skipped, though its sections
			// and subtopics are still rendered.
			if (heading != null)
			{
				// Depth is clamped to the last heading style: depth 0 uses Heading 1, and depth 3
				// or more uses Heading 4.
				Paragraph para = new Paragraph(heading, mHeadingStyles[Math.Min(depth, mHeadingStyles.Length - 1)]);
				doc.Add(para);

				// Sections are left out here because the loop below renders them after the body.
				XmlNodeList children = topic.SelectNodes("*[local-name() != 'title' and local-name() != 'refsection' and local-name() != 'simplesect']", mNsMgr);
				RenderNodes(doc, children);
			}

			XmlNodeList sections = topic.SelectNodes("d:simplesect|d:refsection|d:refnamediv", mNsMgr);
			foreach (XmlNode section in sections)
			{
				RenderSection(doc, section);
			}

			if (mLicense.LicenseType == LicenseType.Trial || 
				mLicense.LicenseType == LicenseType.Beta)
			{
				RenderTrialNotice(doc);
			}

			XmlNodeList parts = topic.SelectNodes("d:reference", mNsMgr);
			foreach (XmlNode part in parts)
			{
				RenderPart(doc, part, depth + 1);
			}

			XmlNodeList topics = topic.SelectNodes("d:section|d:refentry", mNsMgr);
			foreach (XmlNode subTopic in topics)
			{
				RenderTopic(doc, subTopic, depth + 1);
			}
		}

		/// <summary>
		/// A part gets no heading of its own. Its partintro is rendered as a topic at the part's
		/// depth, and its nested references and refentries are rendered one level deeper.
		/// </summary>
		private void RenderPart(Document doc, XmlNode part, int depth)
		{
			XmlNodeList intros = part.SelectNodes("d:partintro", mNsMgr);
			foreach (XmlNode intro in intros)
			{
				RenderTopic(doc, intro, depth);
			}

			XmlNodeList parts = part.SelectNodes("d:reference", mNsMgr);
			foreach (XmlNode subPart in parts)
			{
				RenderPart(doc, subPart, depth + 1);
			}

			XmlNodeList topics = part.SelectNodes("d:refentry", mNsMgr);
			foreach (XmlNode subTopic in topics)
			{
				RenderTopic(doc, subTopic, depth + 1);
			}
		}

		/// <summary>
		/// Adds a "Notice" subheading and a fixed paragraph saying the document was made with a
		/// trial version.
		/// </summary>
		private void RenderTrialNotice(Document doc)
		{
			// This empty paragraph is replaced on the next line before it is used.
			Paragraph notice = new Paragraph();

			notice = new Paragraph("Notice", mSubheadingStyle);
			doc.Add(notice);

			notice = new Paragraph("This document was created with the trial version of TechWriter.  This notice is " +
				"removed once a valid license is purchased.  Visit www.vendor.example for purchase options.", mNormalStyle);
			doc.Add(notice);
		}

		/// <summary>
		/// Writes the whole RTF file: it validates inputs, registers styles, opens the document and
		/// builds the header, footer, cover and optional TOC. It then renders the body and closes
		/// the document. The text map must contain "ReferenceTableOfContents" when the TOC is
		/// enabled and "ReferenceOverview" when a topic title matches the body title.
		/// </summary>
		public override void Publish(TechWriterLicense license, ISettings settings, string input, SortedDictionary<string, string> textMap, string imageFolder)
		{
			if (license == null) throw new ArgumentNullException("license");
			if (settings == null) throw new ArgumentNullException("settings");
			if (input == null) throw new ArgumentNullException("input");
			if (!IsFileNameValid(FileName)) throw new ApplicationException("The output file name contains invalid characters.");

			string tempFolder = null;
			mTextMap = textMap;
			try
			{
				// A unique temporary path is reserved by creating a temp file, deleting it and
				// creating a directory with the same name; the finally block removes it
				// recursively.
				tempFolder = Path.GetTempFileName();
				File.Delete(tempFolder);
				Directory.CreateDirectory(tempFolder);

				mImagePath = imageFolder;
				mLicense = license;
				Document doc = new Document();
				// FileMode.Create replaces any existing file at the output path.
				RtfWriter2 doctree = RtfWriter2.GetInstance(doc, new FileStream(OutputFolder + "\\" + FileName,
					FileMode.Create, FileAccess.Write));

				// Register styles
				doctree.GetDocumentSettings().RegisterParagraphStyle(mListStyle);
				doctree.GetDocumentSettings().RegisterParagraphStyle(mExampleStyle);
				doctree.GetDocumentSettings().RegisterParagraphStyle(mSubheadingStyle);
				doctree.GetDocumentSettings().RegisterParagraphStyle(mTableCellStyle);
				doctree.GetDocumentSettings().RegisterParagraphStyle(mTableStyle);
				doctree.GetDocumentSettings().RegisterParagraphStyle(mFooterStyle);
				doctree.GetDocumentSettings().RegisterParagraphStyle(mFooterRightStyle);
				doctree.GetDocumentSettings().RegisterParagraphStyle(mTitleStyle);
				doctree.GetDocumentSettings().RegisterParagraphStyle(mTocTitleStyle);
				// Of the heading styles, only the fourth is created in this class, so it is the
				// only one registered here.
				doctree.GetDocumentSettings().RegisterParagraphStyle(mHeadingStyles[3]);

				for (int i = 0; i < mTocStyles.Length; i++)
				{
					doctree.GetDocumentSettings().RegisterParagraphStyle(mTocStyles[i]);
				}

				doc.Open();
				doc.SetPageSize(PageSize.Letter);
				// 54 points on every side is three quarters of an inch.
				doc.SetMargins(54, 54, 54, 54);

				XmlDocument xdoc = new XmlDocument();
				xdoc.Load(input);

				// Prepare the headers and footers
				// ---------------------------------------------

				XmlNode title = xdoc.SelectSingleNode("d:book/d:titleabbrev", mNsMgr);

				// Two-column footer with a 90:10 split: the book's abbreviated title on the left
				// (empty if absent) and the page number on the right.
				Table footerTable = new Table(2);
				footerTable.Border = Rectangle.NO_BORDER;
				footerTable.DefaultCellBorder = 0;
				footerTable.Width = 100;
				Paragraph footer;
				if (title != null)
				{
					footer = new Paragraph(title.InnerText, mFooterStyle);
				}
				else
				{
					footer = new Paragraph(string.Empty, mFooterStyle);
				}
				footerTable.SetWidths(new int[] { 90, 10 });
				footerTable.AddCell(new Cell(footer));

				footer = new Paragraph("x", mFooterRightStyle);
				footer.Clear();
				footer.Add(new RtfPageNumber());
				footerTable.AddCell(new Cell(footer));

				RtfHeaderFooterGroup footerGroup = new RtfHeaderFooterGroup();
				// Every page gets an empty footer, while left and right pages get the title and
				// page number table.
				footerGroup.SetHeaderFooter(new RtfHeaderFooter(
					new Paragraph(string.Empty, mNormalStyle)), RtfHeaderFooter.DISPLAY_ALL_PAGES);
				footerGroup.SetHeaderFooter(new RtfHeaderFooter(footerTable), RtfHeaderFooter.DISPLAY_LEFT_PAGES);
				footerGroup.SetHeaderFooter(new RtfHeaderFooter(footerTable), RtfHeaderFooter.DISPLAY_RIGHT_PAGES);
				doc.Footer = footerGroup;

				XmlNode preface = xdoc.SelectSingleNode("d:book/d:preface", mNsMgr);
				XmlNode chapterName = xdoc.SelectSingleNode("d:book/d:preface/d:title", mNsMgr);
				// The running header uses the preface title, or else the first part title, or else
				// the first chapter title. Falling back clears preface, so the body is then
				// rendered from chapters and parts. One of these titles must exist, since
				// InnerText is read without a null check.
				if (chapterName == null)
				{
					chapterName = xdoc.SelectSingleNode("d:book/d:part/d:title", mNsMgr);
					preface = null;
				}
				if (chapterName == null)
				{
					chapterName = xdoc.SelectSingleNode("d:book/d:chapter/d:title", mNsMgr);
					preface = null;
				}
				footer = new Paragraph(chapterName.InnerText, mNormalStyle);

				RtfHeaderFooterGroup header = new RtfHeaderFooterGroup();
				header.SetHeaderFooter(new RtfHeaderFooter(
					new Paragraph(string.Empty, mNormalStyle)), RtfHeaderFooter.DISPLAY_ALL_PAGES);
				header.SetHeaderFooter(new RtfHeaderFooter(footer), RtfHeaderFooter.DISPLAY_LEFT_PAGES);
				header.SetHeaderFooter(new RtfHeaderFooter(footer), RtfHeaderFooter.DISPLAY_RIGHT_PAGES);
				doc.Header = header;

				// Render the front cover page.
				// ---------------------------------------------
				for (int i = 0; i < 12; i++)
				{
					doc.Add(new Paragraph("", mSubheadingStyle));
				}

				footer = new Paragraph(chapterName.InnerText, mTitleStyle);
				footer.Alignment = Element.ALIGN_RIGHT;
				doc.Add(footer);

				// Render the table of contents
				// ---------------------------------------------
				if (IncludeToc)
				{
					doc.NewPage();
					footer = new Paragraph(mTextMap["ReferenceTableOfContents"], mTocTitleStyle);
					doc.Add(footer);

					footer = new Paragraph("x", mNormalStyle);
					footer.Clear();
					// Inserts a TOC field whose text asks the reader to update it, since the
					// entries are built by the word processor from the heading and TOC styles.
					RtfTableOfContents toc = new RtfTableOfContents(
						"Right-click here and select \"Update Field\" to see the table of contents.");
					footer.Add(toc);
					doc.Add(footer);
				}

				if (preface != null)
				{
					// With a preface, it is the top-level topic at depth 0 and the parts follow at
					// depth 1.
					RenderTopic(doc, preface, 0);
					XmlNodeList chapters = xdoc.SelectNodes("d:book/d:part", mNsMgr);
					foreach (XmlNode part in chapters)
					{
						RenderPart(doc, part, 1);
					}
				}
				else
				{
					// Without one, all chapters are rendered before all parts, each at depth 1,
					// whatever their order in the XML.
					XmlNodeList chapters = xdoc.SelectNodes("d:book/d:chapter", mNsMgr);
					foreach (XmlNode chapter in chapters)
					{
						RenderTopic(doc, chapter, 1);
					}
					XmlNodeList parts = xdoc.SelectNodes("d:book/d:part", mNsMgr);
					foreach (XmlNode part in parts)
					{
						RenderPart(doc, part, 1);
					}
				}

				doc.Close();
			}
			catch (FileNotFoundException)
			{
				throw;
			}
			catch (IOException e)
			{
				throw new ApplicationException(
					"TechWriter was unable to create the Word/RTF output file due to the following system error:\n\n" + e.Message + "\n\n" + 
					"This problem is usually caused by having the document open in your word processor. Please close your word processor and try the build again.");
			}
			finally
			{
				if (tempFolder != null)
					Directory.Delete(tempFolder, true);
			}
		}

	}
}
