/*
 * Converts HTML comment text into a single DocBook section held as XML text. HtmlAgilityPack
 * parses the HTML. ConvertChildren then walks each node's children in block or inline mode,
 * handing structural tags to ConvertBlock and formatting tags to ConvertInline, which recurse back
 * into ConvertChildren. In block mode, runs of inline content between blocks are gathered into
 * paragraphs. Every element and role attribute is created in the DocBook namespace with the prefix
 * "d".
 */
using System;
using System.Xml;
using HtmlAgilityPack;

namespace Jaltetor.TechWriter.Common
{
    /// <summary>
    /// Turns HTML comments into DocBook. HtmlAgilityPack parses the HTML.
    /// </summary>
    public class HtmlDocument
    {
        private const string DocBookNamespace = "http://docbook.org/ns/docbook";

        /// <summary>
        /// HtmlAgilityPack treats param as an empty element by default, so in "&lt;param
        /// name="x"&gt;text&lt;/param&gt;" the text would end up outside it; removing the flag lets
        /// param hold its description. The flags table is static, so this changes parsing for every
        /// HtmlAgilityPack document in the process. It runs once, before this class is first used.
        /// </summary>
        static HtmlDocument()
        {
            // In comments <param> holds a parameter's description, not an HTML object parameter.
            HtmlNode.ElementsFlags.Remove("param");
        }

        /// <summary>
        /// Converts HTML comments into one DocBook section (prefix "d"). Loose text becomes
        /// paragraphs; the content of summary and remarks stands in the section itself; param,
        /// column and enum become sub-sections whose d:role is the tag and whose d:title is the
        /// name attribute; returns and example become sub-sections with that d:role.
        /// </summary>
        /// <param name="html">The HTML, usually wrapped in a body element.</param>
        /// <returns>The DocBook section as XML text.</returns>
        public static string ConvertHtmlToDocBookFragment(string html)
        {
            // The name is fully qualified because this class has the same name as the library's
            // document type.
            HtmlAgilityPack.HtmlDocument source = new HtmlAgilityPack.HtmlDocument();
            source.LoadHtml(html);

            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement("d", "section", DocBookNamespace);
            document.AppendChild(root);
            // Starting in block mode means loose top-level text is wrapped in paragraphs rather
            // than placed straight into the section.
            ConvertChildren(source.DocumentNode, root, true);
            // The "d" prefix is declared on the root, so the returned text is a well-formed XML
            // element on its own.
            return document.OuterXml;
        }

        private static XmlElement Append(XmlElement parent, string name)
        {
            XmlElement element = parent.OwnerDocument.CreateElement("d", name, DocBookNamespace);
            parent.AppendChild(element);
            return element;
        }

        private static void SetRole(XmlElement element, string role)
        {
            // The role goes in the DocBook namespace, giving d:role rather than a plain role
            // attribute. PdfOutput.RenderInline looks for this namespaced form first.
            XmlAttribute attribute = element.OwnerDocument.CreateAttribute("d", "role", DocBookNamespace);
            attribute.Value = role;
            element.Attributes.Append(attribute);
        }

        /// <summary>
        /// Only elements can be blocks. Text and comment nodes, and elements not listed here such
        /// as b, span or a, are treated as inline.
        /// </summary>
        private static bool IsBlock(HtmlNode node)
        {
            if (node.NodeType != HtmlAgilityPack.HtmlNodeType.Element)
            {
                return false;
            }
            switch (node.Name)
            {
                case "p": case "para": case "div": case "body": case "html": case "blockquote":
                case "summary": case "remarks": case "param": case "column": case "enum":
                case "returns": case "example": case "section": case "title":
                case "ul": case "ol": case "li": case "pre":
                case "h1": case "h2": case "h3": case "h4": case "h5": case "h6":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// In block mode, para is the paragraph currently open for inline content. A block child
        /// closes it, so inline content after a block starts a new paragraph. Whitespace-only text
        /// is skipped only while no paragraph is open. Example: "&lt;p&gt;a&lt;/p&gt; x
        /// &lt;b&gt;y&lt;/b&gt;&lt;ul&gt;…&lt;/ul&gt;" gives a para "a", then a para " x " holding
        /// an emphasis "y", then an itemizedlist. In inline mode, every child goes straight into
        /// the target.
        /// </summary>
        private static void ConvertChildren(HtmlNode html, XmlElement target, bool block)
        {
            XmlElement para = null;
            foreach (HtmlNode child in html.ChildNodes)
            {
                if (!block)
                {
                    ConvertInline(child, target);
                }
                else if (IsBlock(child))
                {
                    para = null;
                    ConvertBlock(child, target);
                }
                else if (para != null || child.NodeType != HtmlAgilityPack.HtmlNodeType.Text ||
                    HtmlEntity.DeEntitize(child.InnerText).Trim().Length > 0)
                {
                    if (para == null)
                    {
                        para = Append(target, "para");
                    }
                    ConvertInline(child, para);
                }
            }
        }

        private static void ConvertBlock(HtmlNode html, XmlElement target)
        {
            XmlElement element;
            switch (html.Name)
            {
                case "param":
                case "column":
                case "enum":
                    element = Append(target, "section");
                    SetRole(element, html.Name);
                    // A missing name attribute gives an empty title, so the sub-section still has
                    // a title element.
                    Append(element, "title").InnerText = html.GetAttributeValue("name", string.Empty);
                    ConvertChildren(html, element, true);
                    break;
                case "returns":
                case "example":
                    element = Append(target, "section");
                    SetRole(element, html.Name);
                    ConvertChildren(html, element, true);
                    break;
                case "section":
                    element = Append(target, "section");
                    // Only a role given on the HTML section is copied; without one, the section
                    // has no d:role.
                    if (html.Attributes["role"] != null)
                    {
                        SetRole(element, html.Attributes["role"].Value);
                    }
                    ConvertChildren(html, element, true);
                    break;
                case "title":
                    // Title content is converted inline, so any block tag inside a title is
                    // flattened into the title's text.
                    ConvertChildren(html, Append(target, "title"), false);
                    break;
                case "ul":
                    ConvertChildren(html, Append(target, "itemizedlist"), true);
                    break;
                case "ol":
                    ConvertChildren(html, Append(target, "orderedlist"), true);
                    break;
                case "li":
                    ConvertChildren(html, Append(target, "listitem"), true);
                    break;
                case "pre":
                    // InnerText flattens any markup inside pre to its text. The entities are
                    // decoded, so the listing holds the literal characters.
                    Append(target, "programlisting").InnerText = HtmlEntity.DeEntitize(html.InnerText);
                    break;
                case "p":
                case "para":
                case "h1": case "h2": case "h3": case "h4": case "h5": case "h6":
                    // Headings become plain paragraphs, and their level is not kept.
                    ConvertChildren(html, Append(target, "para"), false);
                    break;
                default:
                    // summary, remarks, div, body, html, blockquote: their content stands in the target.
                    ConvertChildren(html, target, true);
                    break;
            }
        }

        private static void ConvertInline(HtmlNode html, XmlElement target)
        {
            XmlElement element;
            switch (html.NodeType)
            {
                case HtmlAgilityPack.HtmlNodeType.Text:
                    // Entities are decoded here; the XmlDocument escapes "<" and "&" again when
                    // the XML text is written.
                    target.AppendChild(target.OwnerDocument.CreateTextNode(HtmlEntity.DeEntitize(html.InnerText)));
                    return;
                case HtmlAgilityPack.HtmlNodeType.Element:
                    break;
                // Comments and other non-element nodes produce nothing.
                default:
                    return;
            }
            switch (html.Name)
            {
                case "b":
                case "strong":
                    element = Append(target, "emphasis");
                    SetRole(element, "strong");
                    ConvertChildren(html, element, false);
                    break;
                case "i":
                case "em":
                    ConvertChildren(html, Append(target, "emphasis"), false);
                    break;
                case "code":
                case "tt":
                    ConvertChildren(html, Append(target, "code"), false);
                    break;
                case "a":
                    element = Append(target, "link");
                    XmlAttribute linkend = target.OwnerDocument.CreateAttribute("d", "linkend", DocBookNamespace);
                    // The href is copied unchanged as the link target. PdfOutput makes it a
                    // hyperlink only when it equals an xml:id in the book.
                    linkend.Value = html.GetAttributeValue("href", string.Empty);
                    element.Attributes.Append(linkend);
                    ConvertChildren(html, element, false);
                    break;
                case "br":
                    // A line break becomes the processing instruction <?lb?>, which
                    // PdfOutput.RenderInline turns back into a line break.
                    target.AppendChild(target.OwnerDocument.CreateProcessingInstruction("lb", string.Empty));
                    break;
                default:
                    // Unknown inline elements such as span are unwrapped: their content is kept
                    // and the tag is dropped.
                    ConvertChildren(html, target, false);
                    break;
            }
        }
    }
}
