/*
 * Renders the build's DocBook into a PDF with the report engine. Publish loads the book and
 * records every xml:id. It then builds the styles, sets up one Letter section with a footer, an
 * optional watermark, a title page and a table of contents, and hands the preface and each part to
 * RenderTopic and RenderPart. Those walk the tree: RenderBlocks lays out block elements and
 * RenderInline fills one text with inline content, the two recursing through each other. The
 * fields hold the state of one Publish call and are read by all the render methods, so those
 * methods only work after Publish has set them.
 */
namespace Jaltetor.TechWriter.Common
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text.RegularExpressions;
    using System.Xml;
    using Obmevel.Graphics;
    using Obmevel.Report;
    using Obmevel.Report.Section;
    using Obmevel.Report.Table;
    using Obmevel.Report.Text;
    using IFooter = Obmevel.Report.Section.IFooter;
    using Path = System.IO.Path;

    /// <summary>
    /// Makes a PDF document from the build's DocBook through the report engine (Obmevel.Report), walking the
    /// DocBook as RtfOutput does: a title page, the contents, the preface, then per source its part, lists and
    /// entries, each starting a page under a heading that the contents and the bookmarks list. The footer
    /// carries the book's footer text and the page number; a trial licence puts the watermark on every page.
    /// </summary>
    public class PdfOutput : Output
    {
        /// <summary>
        /// These fields are shared per-build state: the namespace manager binding "d", the image
        /// folder, the set of every xml:id used to decide which links become hyperlinks, and the
        /// text styles.
        /// </summary>
        private XmlNamespaceManager mNsMgr;
        private string mImagePath;
        private HashSet<string> mIds;
        private Style mNormal, mBold, mItalic, mCode, mSubheading, mTitle;
        /// <summary>
        /// Heading styles by depth: index 0 is 16 points, 1 is 14 and 2 is 12. Deeper topics reuse
        /// the last one.
        /// </summary>
        private Style[] mHeadings;

        public PdfOutput()
        {
            this.OutputType = Common.OutputType.Pdf;
        }

        public PdfOutput(string name, string fileName) : this()
        {
            if (name == null)
                throw new ArgumentNullException("name");
            if (fileName == null)
                throw new ArgumentNullException("fileName");

            this.Name = name;
            // The given extension is replaced, so "Guide.xml" becomes "Guide.pdf".
            this.FileName = Path.GetFileNameWithoutExtension(fileName) + ".pdf";
        }

        public override void Publish(TechWriterLicense license, ISettings settings, string input,
            SortedDictionary<string, string> textMap, string imageFolder)
        {
            if (license == null)
                throw new ArgumentNullException("license");

            if (settings == null)
                throw new ArgumentNullException("settings");

            if (input == null)
                throw new ArgumentNullException("input");

            if (!IsFileNameValid(this.FileName))
                throw new ApplicationException("The output file name contains invalid characters.");

            XmlDocument book = new XmlDocument();
            book.Load(input);
            mNsMgr = new XmlNamespaceManager(book.NameTable);
            mNsMgr.AddNamespace("d", "http://docbook.org/ns/docbook");
            mImagePath = imageFolder;
            mIds = new HashSet<string>();
            // The xml prefix is bound in every namespace manager, so this finds xml:id attributes
            // on elements at any depth.
            foreach (XmlAttribute id in book.SelectNodes("//@xml:id", mNsMgr))
                mIds.Add(id.Value);

            Brush black = new SolidColorBrush(new Color(0, 0, 0));
            mNormal = new Style(new Font("Arial", 9), black);
            mBold = new Style(new Font("Arial", 9, FontStyle.Bold), black);
            mItalic = new Style(new Font("Arial", 9, FontStyle.Italic), black);
            mCode = new Style(new Font("Courier New", 8), black);
            mSubheading = new Style(new Font("Arial", 10, FontStyle.Bold), black);
            mTitle = new Style(new Font("Arial", 20, FontStyle.Bold), black);
            mHeadings = new Style[] { new Style(new Font("Arial", 16, FontStyle.Bold), black),
                new Style(new Font("Arial", 14, FontStyle.Bold), black), new Style(new Font("Arial", 12, FontStyle.Bold), black) };

            // The union returns the first match in document order, so a preface title wins over a
            // part title. This title heads the title page and fills the document's info.
            XmlNode title = book.SelectSingleNode("d:book/d:preface/d:title | d:book/d:part/d:title", mNsMgr);
            // The book's titleabbrev supplies the footer text. Without one, the footer shows only
            // the page number.
            XmlNode footerText = book.SelectSingleNode("d:book/d:titleabbrev", mNsMgr);

            Report report = new Report();
            report.Info.Title = title == null ? Path.GetFileNameWithoutExtension(FileName) : title.InnerText;
            report.Info.Creator = "TechWriter";
            // One bookmark level is added per heading style, so the three heading depths map onto
            // bookmark levels.
            for (int level = 0; level < mHeadings.Length; level++)
                report.Bookmarks.AddLevel(level == 0);

            ISection section = report.AddSection();
            section.PageSize = PageSizes.Letter;
            section.SetPagePaddings("54");
            // The footer holds two texts on every page: the footer text on the left and the
            // right-aligned page number.
            IFooter footer = section.AddFooter();
            footer.Height = 30;
            footer.AddText(54, 8).AddContent(footerText == null ? string.Empty : footerText.InnerText, mNormal);
            IText pageNumber = footer.AddText(504, 8);
            pageNumber.SetWidth("54");
            pageNumber.Alignment = TextAlignment.Right;
            pageNumber.AddPageNumber(PageNumberFormat.Decimal, mNormal);

            // Beta licences are treated like trial ones: both get the watermark and the title-page
            // notice.
            bool trial = (license.LicenseType == LicenseType.Trial) || (license.LicenseType == LicenseType.Beta);
            if (trial)
            {
                IDecoration watermark = section.AddDecoration();
                watermark.Rear = true;
                // the engine keeps no alpha: lay the image's transparent ground on white (a 400x200 image at 96 dpi is 300x150 points)
                System.Drawing.Bitmap flat = new System.Drawing.Bitmap(400, 200);
                using (Stream file = File.OpenRead(Path.Combine(imageFolder, "watermark.png")))
                using (System.Drawing.Image png = System.Drawing.Image.FromStream(file))
                using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(flat))
                {
                    // Clearing to white first is what replaces the transparent ground before the
                    // image is drawn on top.
                    graphics.Clear(System.Drawing.Color.White);
                    graphics.DrawImage(png, 0, 0, 400, 200);
                }
                // The decoration belongs to the section, so the watermark is drawn behind the
                // content of each of the section's pages.
                watermark.AddImage(new Image(flat), 156, 321);
            }

            // the title page (with the trial notice) and the contents
            section.AddGap().SetHeight("200");
            IText titleText = section.AddText();
            titleText.Alignment = TextAlignment.Right;
            titleText.AddContent(report.Info.Title, mTitle);
            if (trial)
                AddText(section, mNormal).AddContent("This document was created with the trial version of TechWriter.  " +
                    "This notice is removed once a valid license is purchased.  Visit www.vendor.example for purchase options.", mNormal);
            section.AddPageBreak();
            // When a text map is given, it must hold the key "ReferenceTableOfContents" or the
            // indexer throws.
            AddText(section, mHeadings[1]).AddContent(textMap == null ? "Table of Contents" : textMap["ReferenceTableOfContents"], mHeadings[1]);
            Obmevel.Report.TOC.ITOC toc = section.AddTOC();
            // The contents get one level per heading style, indented 12 points per level: depth 0
            // sits at 0 and depth 2 at 24.
            for (int level = 0; level < mHeadings.Length; level++)
            {
                Obmevel.Report.TOC.ILevel tocLevel = toc.AddLevel();
                tocLevel.Style = mNormal;
                tocLevel.Indents = new Obmevel.Report.Indents(level * 12, 18, 0, 0);
                tocLevel.Leader = LeaderFormat.Dots;
            }

            // The preface and each part begin at depth 0; references and entries sit one level
            // deeper per nesting.
            XmlNode preface = book.SelectSingleNode("d:book/d:preface", mNsMgr);
            if (preface != null)
                RenderTopic(section, preface, 0);
            foreach (XmlNode part in book.SelectNodes("d:book/d:part", mNsMgr))
                RenderPart(section, part, 0);

            // Only I/O errors are rewrapped with advice; other exceptions pass through unchanged.
            try
            {
                report.Publish(Path.Combine(OutputFolder, FileName), FileFormat.PDF);
            }
            catch (IOException e)
            {
                throw new ApplicationException(
                    "TechWriter was unable to create the PDF output file due to the following system error:\n\n" + e.Message + "\n\n" +
                    "This problem is usually caused by having the document open in your PDF viewer. Please close your PDF viewer and try the build again.");
            }
        }

        /// <summary>
        /// A part: its introduction under the part's title, then its lists (one level down) and its entries.
        /// </summary>
        private void RenderPart(ISection section, XmlNode part, int depth)
        {
            // A part has no heading of its own: its partintro renders that heading under the
            // part's title. Intros come first, then all references, then all entries, so
            // references precede entries even if the DocBook interleaves them.
            foreach (XmlNode intro in part.SelectNodes("d:partintro", mNsMgr))
                RenderTopic(section, intro, depth);
            // References recurse one level down. A reference or part with no partintro gets no
            // heading, and so no bookmark or contents line.
            foreach (XmlNode subPart in part.SelectNodes("d:reference", mNsMgr))
                RenderPart(section, subPart, depth + 1);
            foreach (XmlNode entry in part.SelectNodes("d:refentry", mNsMgr))
                RenderTopic(section, entry, depth + 1);
        }

        /// <summary>
        /// A topic on a new page: its heading (a target for the links to it), then its blocks.
        /// </summary>
        private void RenderTopic(ISection section, XmlNode topic, int depth)
        {
            // Every topic, including each part's intro, starts on a new page.
            section.AddPageBreak();
            // Depth is capped at the last heading style, so a depth of 4 renders as depth 2.
            depth = Math.Min(depth, mHeadings.Length - 1);

            // A partintro takes the enclosing part's title. Other topics use refmeta/refentrytitle
            // or their own title, whichever comes first in document order.
            XmlNode title = topic.LocalName == "partintro" ? topic.SelectSingleNode("../d:title", mNsMgr) :
                topic.SelectSingleNode("d:refmeta/d:refentrytitle | d:title", mNsMgr);
            // For an intro, the id also comes from the part, so links to a part's id land on the
            // intro's heading.
            XmlAttribute id = (topic.LocalName == "partintro" ? topic.ParentNode : topic).Attributes["xml:id"];
            if (title != null)
            {
                IText heading = AddText(section, mHeadings[depth]);
                // Offsetting the H1 level by depth ties each heading to a contents and bookmark
                // level: depth 1 gives H2.
                heading.Heading = TextHeading.H1 + depth;
                heading.AddContent(title.InnerText, mHeadings[depth]);
                // The heading becomes a target only when the topic has an xml:id; that id is what
                // a link's "#id" points to.
                if (id != null)
                    heading.AddTarget(id.Value);
            }
            // All child elements go to RenderBlocks, including title and refmeta. Those have no
            // case there and are skipped, so the title is not printed twice.
            RenderBlocks(section, topic.SelectNodes("*", mNsMgr));
        }

        /// <summary>
        /// Block elements: paragraphs, tables, code listings, lists, images and sections (titled, or an entry's
        /// purpose under the heading its annotations attribute names).
        /// </summary>
        private void RenderBlocks(ISection section, XmlNodeList nodes)
        {
            // Elements with no case below are ignored along with their content.
            foreach (XmlNode node in nodes)
            {
                switch (node.LocalName)
                {
                    case "para":
                        RenderInline(AddText(section, mNormal), node.ChildNodes, mNormal);
                        break;
                    case "informaltable":
                        RenderTable(section, node);
                        break;
                    case "programlisting":
                        IText listing = AddText(section, mCode);
                        listing.Indents = new Obmevel.Report.Text.Indents(0, 18, 0);
                        // Line endings are normalised so CRLF and LF listings split the same way,
                        // giving one content run per line.
                        string[] lines = node.InnerText.Replace("\r\n", "\n").Split('\n');
                        for (int i = 0; i < lines.Length; i++)
                        {
                            if (i > 0)
                                listing.AddLineBreak();
                            // Each space that starts the line or is followed by another space
                            // becomes a non-breaking space; the last space of a run stays
                            // ordinary. Example: "    x" becomes three non-breaking spaces, one
                            // space and "x".
                            listing.AddContent(Regex.Replace(lines[i], "^ | (?= )", "\u00A0"), mCode); // keeps the indents and runs of spaces
                        }
                        break;
                    case "itemizedlist":
                    case "orderedlist":
                    case "simplelist":
                        // With type="inline", all items share one text separated by ", ".
                        // Otherwise each item gets its own text, prefixed "1. ", "2. " for an
                        // ordered list, a bullet for an itemized one, and nothing for a simple
                        // list.
                        XmlAttribute type = node.Attributes["type"];
                        IText inline = type != null && type.Value == "inline" ? AddText(section, mNormal) : null;
                        int number = 0;
                        // "*" matches child elements in any namespace, so no namespace manager is
                        // needed here.
                        foreach (XmlNode item in node.SelectNodes("*"))
                        {
                            IText text = inline ?? AddText(section, mNormal);
                            if (inline != null && number > 0)
                                text.AddContent(", ", mNormal);
                            else if (inline == null)
                                text.AddContent(node.LocalName == "orderedlist" ? (number + 1) + ". " : node.LocalName == "itemizedlist" ? "\u2022 " : "", mNormal);
                            RenderInline(text, item.ChildNodes, mNormal);
                            number++;
                        }
                        break;
                    case "mediaobject":
                        // Only image data marked for print is used; a mediaobject without it adds
                        // nothing.
                        XmlNode image = node.SelectSingleNode("d:imageobject/d:imagedata[@role = 'print']/@fileref", mNsMgr);
                        if (image != null)
                            section.AddImage(new Image(Path.Combine(mImagePath, image.Value)));
                        break;
                    case "simplesect":
                    case "refsection":
                    case "refnamediv":
                        // A title becomes a subheading, followed by the section's other children.
                        // Without a title, a non-empty refpurpose is rendered under a subheading
                        // taken from its annotations attribute, which must then be present or
                        // reading it throws. With neither, nothing is rendered.
                        XmlNode title = node.SelectSingleNode("d:title", mNsMgr);
                        XmlNode purpose = node.SelectSingleNode("d:refpurpose[node()]", mNsMgr);
                        if (title != null)
                        {
                            AddText(section, mSubheading).AddContent(title.InnerText, mSubheading);
                            RenderBlocks(section, node.SelectNodes("*[local-name() != 'title']"));
                        }
                        else if (purpose != null)
                        {
                            AddText(section, mSubheading).AddContent(purpose.Attributes["annotations"].Value, mSubheading);
                            RenderBlocks(section, purpose.ChildNodes);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// A table with its header row repeated on each page, the columns as wide as the DocBook says, the key
        /// image before a key column's name.
        /// </summary>
        private void RenderTable(ISection section, XmlNode node)
        {
            // Column widths come from the d:col elements by position; a cell beyond the last col
            // gets no width.
            XmlNodeList cols = node.SelectNodes("d:col", mNsMgr);
            ITable table = section.AddTable();
            table.SetWidth("100%");
            table.SetBorders("Black,0.5");
            table.SetSpacings("0,6");
            // Repeating the header puts the column names at the top of every page the table spans.
            table.Header.Repeat = true;
            foreach (XmlNode row in node.SelectNodes("d:thead/d:tr | d:tbody/d:tr", mNsMgr))
            {
                // Rows under thead fill the table's header, and each row under tbody becomes a new
                // row.
                bool head = row.ParentNode.LocalName == "thead";
                XmlNodeList cells = row.SelectNodes("d:th | d:td", mNsMgr);
                IRow tableRow = head ? null : table.AddRow();
                for (int i = 0; i < cells.Count; i++)
                {
                    ICell cell = head ? table.Header.AddCell() : tableRow.AddCell();
                    if (i < cols.Count)
                        cell.SetWidth(cols[i].Attributes["width"].Value);
                    cell.SetBorders("Black,0.5");
                    cell.SetPaddings("3");
                    if (head)
                        cell.Background = new Background(new Color(211, 211, 211));
                    IText text = cell.AddText();
                    XmlAttribute cellClass = cells[i].Attributes["class"];
                    // A cell marked keyIcon gets an 8 by 8 key image from the image folder before
                    // its content.
                    if (cellClass != null && cellClass.Value == "keyIcon")
                        text.AddContent(new Image(Path.Combine(mImagePath, "PrimaryKeyPrint.gif")), new Size(8, 8));
                    // Header cells are bold and body cells normal.
                    RenderInline(text, cells[i].ChildNodes, head ? mBold : mNormal);
                }
            }
        }

        /// <summary>
        /// Inline content into one text: text, line breaks, emphasis, links to the entries' headings (a link to an id
        /// that the DocBook lacks as its text alone), and the paragraphs of a cell or a list item and the items of a
        /// list, each on a line of its own (an item after its bullet).
        /// </summary>
        private void RenderInline(IText text, XmlNodeList nodes, Style style)
        {
            // first stays true until a paragraph has been written. So the second and later
            // paragraphs each start on a new line, while the first does not.
            bool first = true;
            foreach (XmlNode node in nodes)
            {
                if (node.NodeType == XmlNodeType.Text || node.NodeType == XmlNodeType.CDATA)
                {
                    // Line breaks inside the XML text become spaces; explicit breaks arrive
                    // separately as <?lb?>.
                    text.AddContent(node.Value.Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' '), style);
                }
                else if (node.NodeType == XmlNodeType.ProcessingInstruction && node.Name == "lb")
                {
                    text.AddLineBreak();
                }
                else if (node.NodeType == XmlNodeType.Element)
                {
                    // The role is looked up in the DocBook namespace first, as HtmlDocument writes
                    // it, then as a plain attribute.
                    XmlAttribute role = node.Attributes["role", "http://docbook.org/ns/docbook"] ?? node.Attributes["role"];
                    switch (node.LocalName)
                    {
                        case "emphasis":
                            RenderInline(text, node.ChildNodes, role != null && role.Value == "strong" ? mBold : mItalic);
                            break;
                        case "link":
                            XmlAttribute linkend = node.Attributes["linkend", "http://docbook.org/ns/docbook"] ?? node.Attributes["linkend"];
                            // A link becomes a hyperlink only when its target is an xml:id in this
                            // book; "#id" points at the heading target that RenderTopic adds. The
                            // link's text is taken flat, so formatting inside a link is dropped.
                            if (linkend != null && mIds.Contains(linkend.Value))
                                text.AddContent(node.InnerText, style, new Hyperlink("#" + linkend.Value));
                            else
                                text.AddContent(node.InnerText, style);
                            break;
                        case "para":
                            if (!first)
                                text.AddLineBreak();
                            RenderInline(text, node.ChildNodes, style);
                            first = false;
                            break;
                        case "listitem":
                            // A list item starts a new line unless it is the first item of a list
                            // that is itself the first node of its parent. For example, a cell
                            // holding only a list shows its first bullet on the first line.
                            if (node.PreviousSibling != null || node.ParentNode.PreviousSibling != null)
                                text.AddLineBreak();
                            text.AddContent("\u2022 ", style);
                            RenderInline(text, node.ChildNodes, style);
                            break;
                        default:
                            // Other elements, such as the list around the items or code, are
                            // unwrapped and keep the surrounding style.
                            RenderInline(text, node.ChildNodes, style);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Every block text gets the same spacing, so paragraphs, list items and headings are
        /// spaced alike.
        /// </summary>
        private static IText AddText(ISection section, Style style)
        {
            IText text = section.AddText();
            text.Style = style;
            text.SetSpacings("0,3");
            return text;
        }
    }
}
