using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Reflection;

namespace Jaltetor.TechWriter.Common
{
    /// <summary>
    /// An API comment block that contains overview information
    /// for API member.
    /// </summary>
    public class CommentBlock
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CommentBlock"/> class.
        /// </summary>
        public CommentBlock()
        {
            // The three dictionaries are created here and never replaced. Parameters, Columns and
            // Enums are therefore never null, and callers fill them in place.
            mParameters = new Dictionary<string, DocBookFragment>();
            mColumns = new Dictionary<string, DocBookFragment>();
            mEnums = new Dictionary<string, DocBookFragment>();
        }


        /// <summary>
        /// All XPath queries in this class use the prefix d bound here to the DocBook namespace.
        /// The static manager is shared by all instances.
        /// </summary>
        private static XmlNamespaceManager InitializeNamespaceManager()
        {
            XmlNamespaceManager nsMgr = new XmlNamespaceManager(new NameTable());
            nsMgr.AddNamespace("d", "http://docbook.org/ns/docbook");
            return nsMgr;
        }
        private static XmlNamespaceManager mNsMgr = InitializeNamespaceManager();

        /// <summary>
        /// Gets the summary for this comment block. 
        /// </summary>
        /// <value>The summary for this comment block.</value>
        /// <remarks>
        /// The summary is a high-level overview of API member. 
        /// The summary should be a concise single or double sentence describing the API member. 
        /// </remarks>
        public DocBookFragment Summary
        {
            get { return mSummary; }
            set { mSummary = value; }
        }
        private DocBookFragment mSummary;

        /// <summary>
        /// Gets the remarks for this comment block. 
        /// </summary>
        /// <value>The remarks for this comment block.</value>
        /// <remarks>
        /// The remarks contain a detailed description of an API member. The remarks are 
        /// intented to elaborate the information given in the summary. Care should be 
        /// taken to avoid repeating the same information as given in the summary.
        /// </remarks>
        public DocBookFragment Remarks
        {
            get { return mRemarks; }
            set { mRemarks = value; }
        }
        private DocBookFragment mRemarks;

        /// <summary>
        /// Gets the example for this comment block. 
        /// </summary>
        /// <value>The example for this comment block.</value>
        /// <remarks>
        /// The example section of an API member typically contains sample code 
        /// showing how the API member is used in real code.
        /// </remarks>
        public DocBookFragment Example
        {
            get { return mExample; }
            set { mExample = value; }
        }
        private DocBookFragment mExample;

        /// <summary>
        /// Gets the parameter collection.
        /// </summary>
        public Dictionary<string, DocBookFragment> Parameters
        {
            get { return mParameters; }
        }
        private Dictionary<string, DocBookFragment> mParameters;

        /// <summary>
        /// Gets the columns collection.
        /// </summary>
        public Dictionary<string, DocBookFragment> Columns
        {
            get { return mColumns; }
        }
        private Dictionary<string, DocBookFragment> mColumns;

        /// <summary>
        /// Gets a collection of Enums.
        /// </summary>
        public Dictionary<string, DocBookFragment> Enums
        {
            get { return mEnums; }
        }
        private Dictionary<string, DocBookFragment> mEnums;

        /// <summary>
        /// Gets the value that this member returns.
        /// </summary>
        public DocBookFragment Returns
        {
            get { return mReturns; }
            set { mReturns = value; }
        }
        private DocBookFragment mReturns;

        #region Static Methods

        /// <summary>
        /// Performs parsing of an API comment block into a <see cref="CommentBlock"/> 
        /// instance using the given comment model.
        /// </summary>
        /// <param name="comments">The API comments to parse.</param>
        /// <param name="model">The model to interpret the comments.</param>
        /// <returns>A <see cref="CommentBlock"/> that contains the parsed API comments.</returns>
        public static CommentBlock Parse(string comments, CommentModel model)
        {
            switch (model)
            {
                case CommentModel.Html:
                    return FromHtml(comments);
                case CommentModel.JavaDoc:
                    return FromJavaDoc(comments);
                case CommentModel.PlainText:
                    return FromPlainText(comments);
                case CommentModel.XmlComments:
                    return FromXmlComments(comments);
                default:
                    // Any other value throws.
                    throw new InvalidOperationException("Invalid comment model.");
            }
        }

        /// <summary>
        /// Performs parsing of an API comment block into a <see cref="CommentBlock"/> instance 
        /// using the <see cref="CommentModel.Html"/> comment model.
        /// </summary>
        /// <param name="comments">The API comments to parse.</param>
        /// <returns>A <see cref="CommentBlock"/> that contains the parsed API comments.</returns>
        /// <remarks>
        /// Html summary tags must be wrapped inside &lt;summary&gt; tags, parameters and columns and enums must
        /// be sectioned off with the documentation tags. Section tags inside the section opening and closing tags
        /// are copied to the output. For example
        /// <code>
        /// no attributes:
        /// &lt;param&gt;Description&lt;/param&gt;
        /// with attributes:
        /// &lt;param name="Name"&gt;Description&gt;&lt;/param&gt;
        /// columns
        /// &lt;column name=""&gt;Description&gt;&lt;/column&gt;
        /// returns
        /// &lt;returns&gt;return value&lt;returns&gt;
        /// enum
        /// &lt;enum name="Enum"&gt;Description&gt;&amp;t/enum&gt;
        /// 
        /// inside a section:
        /// &lt;section role="param"&gt;&lt;title&gt;param name&lt;/title&gt;&lt;para&gt;param dsc&lt;/para&gt;&lt;section&gt;
        /// &lt;section role="column"&gt;&lt;title&gt;column name&lt;/title&gt;&lt;para&gt;column dsc&lt;/para&gt;&lt;section&gt;
        /// &lt;section role="returns"&gt;&lt;para&gt;return dsc&lt;/para&gt;&lt;section&gt;
        /// &lt;section role="enum"&gt;&lt;title&gt;enum name&lt;/title&gt;&lt;para&gt;enum dsc&lt;/para&gt;&lt;section&gt;
        /// 
        /// sample remarks:
        /// &lt;summary&gt;Summary text goes here. The first paragraph of summary and remarks is assumed 
        /// to be the summary, the remainder assumed to be remarks.&lt;/summary&gt;
        /// &lt;![CDATA[&lt;remarks&gt;
        /// &lt;para&gt;Para 1&lt;/para&gt;
        /// &lt;para&gt;Para 2&lt;/para&gt;
        /// &lt;param role="param" name="name"&gt;comments&lt;/param&gt;
        /// &lt;param&gt;Description&lt;/param&gt;
        /// &lt;/remarks&gt;]]&gt;
        /// </code>
        /// 
        /// Some notes about how content is interpreted:
        /// 
        /// * Comments not properly wrapped in &lt;section&gt; tags are discarded.
        /// * Any sections that are not param, column, returns, summary, or remarks are discarded.
        /// * The only html tags that are stripped are section, xmlns, and any tags used to 
        ///   declare a custom namespace.
        /// * The summary section MUST be before the remarks section.
        /// * The Remarks and Summary sections need not be demarcated. If no tags are present within
        ///   the api comments block, all of the comments are assumed to be remarks.
        /// </remarks>
        public static CommentBlock FromHtml(string comments)
        {
            CommentBlock block = new CommentBlock();
            // Null or whitespace-only input returns an empty block, with null fragments and empty
            // dictionaries.
            if (comments == null || comments.Trim().Length == 0)
                return block;

            XmlDocument doc = NormalizeHtmlComments(comments);
            // Only sections whose role attribute is in the DocBook namespace are visited.
            XmlNodeList sections = doc.SelectNodes("//d:section[@d:role]", mNsMgr);

            foreach (XmlNode section in sections)
            {
                // The attribute is looked up by qualified name, so the converted XML must spell it
                // with the prefix d.
                switch (section.Attributes["d:role"].Value)
                {
                    case "param":
                        // Names must be unique, because Dictionary.Add throws ArgumentException on
                        // a second section with the same title. The description is every child
                        // except the title, and the local-name test needs no namespace manager.
                        block.Parameters.Add(
                            section.SelectSingleNode("d:title", mNsMgr).InnerText,
                            new DocBookFragment(section.SelectNodes("node()[local-name() != 'title']")));
                        // Removing the section keeps it out of the root content that
                        // SplitSummaryAndRemarks later reads as summary and remarks.
                        section.ParentNode.RemoveChild(section);
                        break;
                    case "enum":
                        block.Enums.Add(
                            section.SelectSingleNode("d:title", mNsMgr).InnerText,
                            new DocBookFragment(section.SelectNodes("node()[local-name() != 'title']")));
                        section.ParentNode.RemoveChild(section);
                        break;
                    case "column":
                        block.Columns.Add(
                            section.SelectSingleNode("d:title", mNsMgr).InnerText,
                            new DocBookFragment(section.SelectNodes("node()[local-name() != 'title']")));
                        section.ParentNode.RemoveChild(section);
                        break;
                    case "returns":
                        block.Returns = new DocBookFragment(section.SelectNodes("node()"));
                        section.ParentNode.RemoveChild(section);
                        break;
                    case "example":
                        block.Example = new DocBookFragment(section.SelectNodes("node()"));
                        section.ParentNode.RemoveChild(section);
                        break;
                    // Container sections are left in place during this pass and removed after it.
                    case "params":
                        break;
                    case "columns":
                        break;
                    // Sections with the comments role are never removed.
                    case "comments":
                        break;
                    default:
                        // Every other role is removed here, summary and remarks included. Those
                        // two are rebuilt afterwards from what is left directly under the root
                        // section.
                        section.ParentNode.RemoveChild(section);
                        break;
                }
            }

            // Drops the container sections whose children were taken out above.
            sections = doc.SelectNodes("//d:section[@d:role = 'params' or @d:role = 'columns' or @d:role = 'enums']", mNsMgr);
            foreach (XmlNode section in sections)
            {
                section.ParentNode.RemoveChild(section);
            }

            // Runs last so that only content outside the removed sections counts.
            SplitSummaryAndRemarks(doc, block);

            return block;
        }

        /// <summary>
        /// Removes invalid tags and converts the DocBook fragment into XML 
        /// comments format.
        /// </summary>
        /// <param name="comments">The comments to convert.</param>
        /// <returns>A XML document that containing the html comments.</returns>
        /// <remarks>
        /// This method could throw an XmlException if the comment block
        /// is not valid XML. The calling code can watch for this exception
        /// to determine if the API comment block is properly written i.e.
        /// using valid HTML and closing all tags.
        /// </remarks>
        public static XmlDocument NormalizeHtmlComments(string comments)
        {
            // Line endings are reduced to \n before conversion.
            comments = comments.Replace("\r\n", "\n").Replace("\r", "\n"); 
            XmlDocument doc = new XmlDocument();

            try
            {
                // Wrapping in body gives the converter a single root even when the comments hold
                // several top-level elements or bare text.
                string result = HtmlDocument.ConvertHtmlToDocBookFragment("<body>" + comments + "</body>");
                doc.LoadXml(result);
            }
            catch (XmlException)
            {
            }

            // After an XmlException this document is still empty, so callers find no sections and
            // leave the block empty. Other exception types are not caught.
            return doc;
        }

        private static void SplitSummaryAndRemarks(XmlDocument doc, CommentBlock block)
        {
            // Both are reset so that when the root holds no nodes, including after a failed load,
            // summary and remarks come out null.
            block.Summary = null;
            block.Remarks = null;

            // Only direct children of a root d:section are read. A document whose root is anything
            // else yields no summary or remarks.
            XmlNodeList nodes = doc.SelectNodes("/d:section/node()", mNsMgr);
            Collection<XmlNode> summaryNodes = new Collection<XmlNode>();
            Collection<XmlNode> remarksNodes = new Collection<XmlNode>();

            if (nodes.Count > 0)
            {
                // first paragraph is always summary!
                summaryNodes.Add(nodes[0]);
                int i = 1;

                // The loop runs only when the first node is not a para, and then it adds nodes up
                // to the next para. For nodes [text, emphasis, para, para] the summary is text and
                // emphasis, and the remarks are both paras. For [para, para, para] the summary is
                // the first para alone and the remarks are the other two.
                for (; i < nodes.Count && (nodes[0].LocalName != "para" && nodes[i].LocalName != "para"); i++)
                {
                    summaryNodes.Add(nodes[i]);
                }

                block.Summary = new DocBookFragment(summaryNodes);

                if (i < nodes.Count)
                {
                    for (; i < nodes.Count; i++)
                    {
                        remarksNodes.Add(nodes[i]);
                    }
                    block.Remarks = new DocBookFragment(remarksNodes);
                }
            }
        }

        /// <summary>
        /// Performs parsing of an API comment block into a <see cref="CommentBlock"/> 
        /// instance using the <see cref="CommentModel.JavaDoc"/> comment model.
        /// </summary>
        /// <param name="comments">The API comments to parse.</param>
        /// <returns>A <see cref="CommentBlock"/> that contains the parsed API comments.</returns>
        public static CommentBlock FromJavaDoc(string comments)
        {
            CommentBlock block = new CommentBlock();
            if (comments == null || comments.Trim().Length == 0)
                return block;

            int startOfTags = comments.IndexOf('@');
            // An @ right after { starts an inline tag such as {@link ...}, not a block tag, so the
            // search moves on. Position 0 has no preceding character and is taken as it is.
            while (startOfTags > 0 && startOfTags < comments.Length - 1 && comments.Substring(startOfTags - 1, 1) == "{")
            {
                startOfTags = comments.IndexOf('@', startOfTags + 1);
            }

            // Text before the first block tag is the description, split into summary and remarks
            // like the other models.
            if (startOfTags != -1)
            {
                string tags = comments.Substring(startOfTags);
                XmlDocument doc = NormalizeJavaDocComments(comments.Substring(0, startOfTags));
                SplitSummaryAndRemarks(doc, block);

                // A split point is an @ at the start or after whitespace, so an @ inside a word or
                // an inline {@link ...} is not cut. An @ that directly follows "@param ", "@column
                // " or "@enum " is not a split point either, so a name beginning with @ stays with
                // its tag. The @ itself is consumed, so elements begin with "param ", "return "
                // and so on. Because tags begins with @, the first element is empty and matches no
                // branch below.
                string[] tagElements = System.Text.RegularExpressions.Regex.Split(tags, "(?<![^\\s])(?<!@(?:param|column|enum)\\s+)@");

                for (int i = 0; i < tagElements.Length; i++)
                {
                    // Tabs and line breaks become spaces so the prefix tests and the Split(' ')
                    // below see a single line. Return and example values are taken from the
                    // untouched element and keep their line breaks. Param, column and enum values
                    // are rebuilt from this flattened copy.
                    string tagElement = tagElements[i].Replace('\t', ' ').Replace('\n', ' ').Replace('\r', ' ');
                    string key = null;
                    string value = null;

                    if (tagElement.StartsWith("return "))
                    {
                        key = "@return";
                        // Substring(6) drops the word return, and Trim removes the space after it.
                        // Only "return" followed by whitespace is recognized, so "@returns" fails
                        // this test and is ignored.
                        value = tagElements[i].Substring(6).Trim();
                    }
                    else if (tagElement.StartsWith("example "))
                    {
                        key = "@example";
                        // Substring(7) drops the word example.
                        value = tagElements[i].Substring(7).Trim();
                    }
                    else if (tagElement.StartsWith("param ") || tagElement.StartsWith("column ") || tagElement.StartsWith("enum "))
                    {
                        int x = 1;
                        string[] split = tagElement.Split(' ');

                        // A bracketed name may contain spaces. For "param [first name] the given
                        // name" the split is [param, [first, name], the, given, name], the key
                        // becomes "first name" and the value "the given name". A one-word "[id]"
                        // never enters the loop, because TrimEnd has already stripped the bracket.
                        if (split[1].StartsWith("["))
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.Append(split[1].Substring(1).TrimEnd(']'));

                            while (x < split.Length - 1 && !(split[x].EndsWith("]")))
                            {
                                x++;
                                sb.Append(' ');

                                if (split[x].EndsWith("]"))
                                {
                                    sb.Append(split[x].Substring(0, split[x].Length - 1));
                                }
                                else
                                {
                                    sb.Append(split[x]);
                                }
                            }

                            key = sb.ToString();
                            x++;
                        }
                        else if (split[1].StartsWith("\""))
                        {
                            // Quoted names follow the same rule as bracketed ones, with a double
                            // quote as the closing mark.
                            StringBuilder sb = new StringBuilder();
                            sb.Append(split[1].Substring(1).TrimEnd('"'));

                            while (x < split.Length - 1 && !(split[x].EndsWith("\"")))
                            {
                                x++;
                                sb.Append(' ');

                                if (split[x].EndsWith("\""))
                                {
                                    sb.Append(split[x].Substring(0, split[x].Length - 1));
                                }
                                else
                                {
                                    sb.Append(split[x]);
                                }
                            }

                            key = sb.ToString();
                            x++;
                        }
                        else
                        {
                            // Without brackets or quotes, the name is the single word after the
                            // tag.
                            key = split[x];
                            x++;
                        }

                        StringBuilder valueBuilder = new StringBuilder();

                        // The rest is rejoined with single spaces, so the value is one line.
                        while (x < split.Length)
                        {
                            valueBuilder.Append(split[x++]);
                            valueBuilder.Append(' ');
                        }

                        value = valueBuilder.ToString().Trim();
                    }

                    if (key != null)
                    {
                        // "@return" and "@example" act as sentinel keys here. Named tags are
                        // dispatched by the prefix of the element instead.
                        if (key == "@return")
                        {
                            // The value passes through NormalizeJavaDocComments again, so inline
                            // link tags inside a tag description are converted too.
                            block.Returns = new DocBookFragment(NormalizeJavaDocComments(value).SelectNodes("/d:section/node()", mNsMgr));
                        }
                        else if (key == "@example")
                        {
                            block.Example  = new DocBookFragment(NormalizeJavaDocComments(value).SelectNodes("/d:section/node()", mNsMgr));
                        }
                        else
                            if (tagElement.StartsWith("param "))
                        {
                            // For a repeated name the first description wins and later ones are
                            // ignored. FromHtml and FromXmlComments differ: there Dictionary.Add
                            // throws ArgumentException on a duplicate.
                            if (!block.Parameters.ContainsKey(key))
                            {
                                block.Parameters.Add(key, new DocBookFragment(NormalizeJavaDocComments(value).SelectNodes("/d:section/node()", mNsMgr)));
                            }
                        }
                        else if (tagElement.StartsWith("enum "))
                        {
                            if (!block.Enums.ContainsKey(key))
                            {
                                block.Enums.Add(key, new DocBookFragment(NormalizeJavaDocComments(value).SelectNodes("/d:section/node()", mNsMgr)));
                            }
                        }
                        else if (tagElement.StartsWith("column "))
                        {
                            if (!block.Columns.ContainsKey(key))
                            {
                                block.Columns.Add(key, new DocBookFragment(NormalizeJavaDocComments(value).SelectNodes("/d:section/node()", mNsMgr)));
                            }
                        }
                    }
                }

            }
            else
            {
                // With no block tag, the whole text is description.
                XmlDocument doc = NormalizeJavaDocComments(comments);
                SplitSummaryAndRemarks(doc, block);
            }

            return block;
        }

        /// <summary>
        /// Cleans the java doc comments in preparation for transformation.
        /// </summary>
        /// <param name="comments">The comments.</param>
        /// <returns>An <see cref="XmlDocument"/> with clean XML.</returns>
        public static XmlDocument NormalizeJavaDocComments(string comments)
        {
            comments = comments.Replace("\r\n", "\n").Replace("\r", "\n");
            XmlDocument doc = new XmlDocument();

            //convert javadoc links into html hyperlinks
            comments = System.Text.RegularExpressions.Regex.Replace(comments, "({@link\\s+([^\\s]*)\\s+([^}]*)})", "<a href='$2'>$3</a>");
            // A {@linkplain ...} tag is not caught by the @link rule above, which needs whitespace
            // right after link, so it gets its own rule.
            comments = System.Text.RegularExpressions.Regex.Replace(comments, "({@linkplain\\s+([^\\s]*)\\s+([^}]*)})", "<a href='$2'>$3</a>");
            // This catch-all must run after the two link rules, or it would reduce {@link Target
            // text} to bare text and lose the target. For {@link Foo#bar the bar} the link rule
            // yields <a href='Foo#bar'>the bar</a>, and {@code x} becomes x here. A tag with
            // nothing after its name, such as {@inheritDoc}, needs whitespace to match and is left
            // unchanged.
            comments = System.Text.RegularExpressions.Regex.Replace(comments, "({@[^\\s]*\\s+([^}]*)})", "$2");

            try
            {
                string result = HtmlDocument.ConvertHtmlToDocBookFragment("<body>" + comments + "</body>");
                doc.LoadXml(result);
            }
            catch (XmlException)
            {
            }

            return doc;
        }

        /// <summary>
        /// Performs parsing of an API comment block into a <see cref="CommentBlock"/> instance 
        /// using the <see cref="CommentModel.PlainText"/> comment model.
        /// </summary>
        /// <param name="comments">The API comments to parse.</param>
        /// <returns>A <see cref="CommentBlock"/> that contains the parsed API comments.</returns>
        /// <remarks>
        /// The plain text comment model does not contain any parameters, enums, or columns
        /// so there will never be any of these elements in the generated CommentBlock. When
        /// parsing the comments, the first blank line is interpretted such that all comments
        /// before the first blank line are interpreted as the summary description. All comments
        /// after the first blank line are interpretted as remarks.
        /// </remarks>
        public static CommentBlock FromPlainText(string comments)
        {
            CommentBlock block = new CommentBlock();
            string ns = mNsMgr.LookupNamespace("d");

            if (comments == null || comments.Trim().Length == 0)
                return block;

            StringWriter sw = new StringWriter();
            XmlTextWriter writer = new XmlTextWriter(sw);

            // The root and its role attribute are in the DocBook namespace so the d: queries below
            // match them.
            writer.WriteStartElement("d", "section", ns);
            writer.WriteAttributeString("xmlns", ns);
            writer.WriteAttributeString("role", ns, "comments");

            string[] lines = NormalizePlainTextComments(comments).Split('\n');
            if (lines.Length > 0)
            {
                writer.WriteStartElement("d", "para", ns);

                bool firstLine = true;
                for (int i = 0; i < lines.Length; i++)
                {
                    string line = lines[i];

                    if (line.Trim().Length > 0)
                    {
                        // Lines of one paragraph are joined by an lb processing instruction, and
                        // the first line of each paragraph gets none.
                        if (!firstLine)
                            writer.WriteProcessingInstruction("lb", null); // novalue
                        writer.WriteString(line.Trim());

                        firstLine = false;
                    }
                    else // empty line
                    {
                        // A blank line closes the current paragraph and opens a new one.
                        // "A\nB\n\nC" gives <para>A<?lb?>B</para><para>C</para>, and two blank
                        // lines in a row leave an empty para between.
                        writer.WriteEndElement();
                        writer.WriteStartElement("d", "para", ns);
                        firstLine = true;
                    }
                }
                writer.WriteEndElement();

                writer.WriteEndElement();
                // Closing the writer ends the document before sw is read.
                writer.Close();
                sw.Close();

                // open a document and pull out the first paragraph as the summary
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(sw.ToString());
                // The first paragraph is the summary.
                block.Summary = new DocBookFragment(doc.SelectNodes("/d:section/d:para[1]", mNsMgr));

                // remarks are any of the additional paragraphs, not including the main one
                if (doc.DocumentElement.ChildNodes.Count > 1)
                    block.Remarks = new DocBookFragment(doc.SelectNodes("/d:section/d:para[position() > 1]", mNsMgr));
            }

            return block;
        }

        private static string NormalizePlainTextComments(string comments)
        {
            // Null gives an empty string.
            if (comments == null)
                return string.Empty;

            StringBuilder result = new StringBuilder();
            // The whole text is trimmed first, so leading and trailing blank lines disappear.
            // Blank lines inside remain as empty entries, which FromPlainText treats as paragraph
            // breaks.
            string[] lines = comments.Trim().Replace("\r\n", "\n").Replace("\r", "\n").Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                char[] values = line.Trim().ToCharArray();

                for (int z = 0; z < values.Length; z++)
                {
                    char c = values[z];
                    
                    // treat 2+ spaces as 1
                    if (c == ' ' && (z < values.Length-1) && (values[z + 1] == ' '))
                        continue;

                    // remove control characters < blank space
                    if (c > 8)
                        result.Append(c);
                }

                // only add the new line if we have more character coming,
                // this seems to help with some of the processing later on.. so treat
                // it like a little hack.
                if (i + 1 < lines.Length)
                    result.Append("\n");
            }

            // The result has no trailing newline and no run of two spaces. For example, "a   b"
            // becomes "a b".
            return result.ToString();
        }

        /// <summary>
        /// Performs parsing of an API comment block into a <see cref="CommentBlock"/> instance 
        /// using the <see cref="CommentModel.XmlComments"/> comment model.
        /// </summary>
        /// <param name="comments">The API comments to parse.</param>
        /// <returns>A <see cref="CommentBlock"/> that contains the parsed API comments.</returns>
        /// <remarks>
        /// If the comments are not valid XML, the summary will contain the XML exception and
        /// no remarks, params, columns or returns tags will be parsed.
        /// </remarks>
        public static CommentBlock FromXmlComments(string comments)
        {
            CommentBlock block = new CommentBlock();
            if (comments == null || comments.Trim().Length == 0)
                return block;

            // On malformed XML the document is empty, so every query below finds nothing and the
            // returned block is empty.
            XmlDocument doc = NormalizeXmlComments(comments);

            // Only the first section of each single-valued role is used.
            XmlNode node = doc.SelectSingleNode("//d:section[@d:role = 'summary']", mNsMgr);
            if (node != null)
                block.Summary = new DocBookFragment(node.ChildNodes);

            node = doc.SelectSingleNode("//d:section[@d:role = 'remarks']", mNsMgr);
            if (node != null)
                block.Remarks = new DocBookFragment(node.ChildNodes);

            node = doc.SelectSingleNode("//d:section[@d:role = 'returns']", mNsMgr);
            if (node != null)
                block.Returns = new DocBookFragment(node.ChildNodes);

            node = doc.SelectSingleNode("//d:section[@d:role = 'example']", mNsMgr);
            if (node != null)
                block.Example = new DocBookFragment(node.ChildNodes);

            XmlNodeList nodes = doc.SelectNodes("//d:section[@d:role = 'param']", mNsMgr);
            if (nodes != null)
            {
                foreach (XmlNode n in nodes)
                {
                    XmlNodeList children = n.SelectNodes("d:title", mNsMgr);
                    // Sections without a title are skipped. Dictionary.Add throws
                    // ArgumentException when two sections share a title.
                    if (children != null && children.Count > 0)
                        block.Parameters.Add(children[0].InnerText, new DocBookFragment(n.SelectNodes("node()[local-name() != 'title']", mNsMgr)));
                }
            }

            nodes = doc.SelectNodes("//d:section[@d:role = 'enum']", mNsMgr);
            if (nodes != null)
            {
                foreach (XmlNode n in nodes)
                {
                    XmlNodeList children = n.SelectNodes("d:title", mNsMgr);
                    if (children != null && children.Count > 0)
                        block.Enums.Add(children[0].InnerText, new DocBookFragment(n.SelectNodes("node()[local-name() != 'title']", mNsMgr)));
                }
            }

            nodes = doc.SelectNodes("//d:section[@d:role = 'column']", mNsMgr);
            if (nodes != null)
            {
                foreach (XmlNode n in nodes)
                {
                    XmlNodeList children = n.SelectNodes("d:title", mNsMgr);
                    if (children != null && children.Count > 0)
                        block.Columns.Add(children[0].InnerText, new DocBookFragment(n.SelectNodes("node()[local-name() != 'title']", mNsMgr)));
                }
            }

            return block;
        }

        /// <summary>
        /// Converts xml comments to Docbook XML format using a stylesheet.
        /// </summary>
        /// <param name="comments">The comments to convert.</param>
        /// <returns>A XML document that containing the converted XML comments.</returns>
        /// <remarks>
        /// This method could throw an XmlException if the comment block
        /// is not valid XML. The calling code can watch for this exception
        /// to determine if the API comment block is properly written i.e.
        /// using valid XML and closing all tags.
        /// </remarks>
        public static XmlDocument NormalizeXmlComments(string comments)
        {
            comments = comments.Replace("\r\n", "\n").Replace("\r", "\n"); 
            StringWriter sw = new StringWriter();
            // The xml wrapper gives the fragment one root, so several top-level tags such as
            // summary and param parse as one document.
            StringReader sr = new StringReader("<xml>" + comments + "</xml>");

            try
            {
                XmlTextReader reader = new XmlTextReader(sr);
                XmlTextWriter writer = new XmlTextWriter(sw);

                // The stylesheet is loaded and compiled on every call.
                XslCompiledTransform transform = LoadTransform("XmlCommentsToDocBook.xslt");
                transform.Transform(reader, writer);

                writer.Close();
                reader.Close();
            }
            catch (XmlException)
            {
                // Malformed input returns an empty document instead of throwing, and the finally
                // block still closes both string streams.
                return new XmlDocument(); //somehow XML was bad
            }
            finally
            {
                sw.Close();
                sr.Close();
            }

            // A StringWriter keeps its text after Close, so reading it here after the finally
            // block is valid.
            string documentText = sw.ToString();
            XmlDocument transformedDocument = new XmlDocument();
            transformedDocument.LoadXml(documentText);
            return transformedDocument;
        }

        private static XslCompiledTransform LoadTransform(string stylesheet)
        {
            XslCompiledTransform transform = new XslCompiledTransform();
            Assembly currentAssembly = Assembly.GetExecutingAssembly();
            // The stylesheet must be embedded in this assembly under the name
            // Jaltetor.TechWriter.Common followed by a dot and the file name.
            Stream xsltStream = currentAssembly.GetManifestResourceStream("Jaltetor.TechWriter.Common." + stylesheet);
            transform.Load(new XmlTextReader(xsltStream));
            xsltStream.Close();
            return transform;
        }
        #endregion

        /// <summary>
        /// Saves the contents of this <c>CommentBlock</c> in the format 
        /// defined by the given summary model.
        /// </summary>
        /// <param name="model">The Model to use to serialize the comment block.</param>
        /// <param name="summaryOnly">Indicates if only the summary should be serialized.</param>
        /// <param name="writer">The stream to write the serialized comment block to.</param>
        public void FormatToXml(CommentModel model, bool summaryOnly, XmlWriter writer)
        {
            // The block is first written to a string and then read back, because the transforms
            // take an XmlReader as input.
            StringWriter inSw = new StringWriter();
            XmlWriter inWriter = new XmlTextWriter(inSw);

            WriteContentTo(inWriter, summaryOnly);
            // Closing flushes the writer so inSw holds the complete article before it is read.
            inWriter.Close();
            inSw.Close();

            StringReader inSr = new StringReader(inSw.ToString());
            XmlTextReader inReader = new XmlTextReader(inSr);

            switch (model)
            {
                case CommentModel.Html:
                    ToHtml(summaryOnly, inReader, writer);
                    break;
                case CommentModel.JavaDoc:
                    ToJavaDoc(summaryOnly, inReader, writer);
                    break;
                case CommentModel.XmlComments:
                    ToXmlComments(summaryOnly, inReader, writer);
                    break;
                default:
                    // PlainText is not handled here, and Format returns it as a string.
                    throw new InvalidOperationException("Invalid comment model.");
            }
        }

        /// <summary>
        /// Creates a string representing the serialized comment block using
        /// the format defined by the given model.
        /// </summary>
        /// <param name="model">The Model to use to serialize the comment block.</param>
        /// <param name="summaryOnly">Indicates if only the summary should be serialized.</param>
        /// <returns>A string representation of the comment block.</returns>
        public string Format(CommentModel model, bool summaryOnly)
        {
            StringWriter inSw = new StringWriter();
            XmlWriter inWriter = new XmlTextWriter(inSw);
            
            WriteContentTo(inWriter, summaryOnly);
            inWriter.Close();
            inSw.Close();

            StringReader inSr = new StringReader(inSw.ToString());
            XmlTextReader inReader = new XmlTextReader(inSr);

            // Plain text goes through a TextWriter overload and is returned as it is. The other
            // models produce XML.
            if (model != CommentModel.PlainText)
            {
                StringWriter sw = new StringWriter();
                XmlWriter writer;

                XmlWriterSettings settings = new XmlWriterSettings();
                settings.IndentChars = " ";
                settings.Indent = true;
                settings.NewLineChars = "\r\n";
                settings.OmitXmlDeclaration = true;
                // Fragment conformance lets the transform emit several top-level nodes or bare
                // text. Output is indented by one space, with CRLF line breaks and no declaration.
                settings.ConformanceLevel = ConformanceLevel.Fragment;
                writer = XmlWriter.Create(sw, settings);

                switch (model)
                {
                    case CommentModel.Html:
                        ToHtml(summaryOnly, inReader, writer);
                        break;
                    case CommentModel.JavaDoc:
                        ToJavaDoc(summaryOnly, inReader, writer);
                        break;
                    case CommentModel.XmlComments:
                        ToXmlComments(summaryOnly, inReader, writer);
                        break;
                    default:
                        throw new InvalidOperationException("Invalid comment model.");
                }

                writer.Close();
                sw.Close();

                return sw.ToString();
            }
            else
            {
                return ToPlainText(summaryOnly, inReader);
            }
        }

        #region Private Methods

        /// <summary>
        /// Converts comments to HTML.
        /// </summary>
        /// <param name="summaryOnly">Summary Only.</param>
        /// <param name="reader">The reader.</param>
        /// <param name="writer">The writer.</param>
        public void ToHtml(bool summaryOnly, XmlTextReader reader, XmlWriter writer)
        {
            XslCompiledTransform transform = LoadTransform("DocBookFragmentToHtml.xslt");
            transform.Transform(reader, writer);
        }

        /// <summary>
        /// Converts comments to Java doc.
        /// </summary>
        /// <param name="summaryOnly">summary only.</param>
        /// <param name="reader">The reader.</param>
        /// <param name="writer">The writer.</param>
        public void ToJavaDoc(bool summaryOnly, XmlTextReader reader, XmlWriter writer)
        {
            XslCompiledTransform transform = LoadTransform("DocBookFragmentToJavaDoc.xslt");
            transform.Transform(reader, writer);
        }

        /// <summary>
        /// Converts comments to XML comment style.
        /// </summary>
        /// <param name="summaryOnly">summary only.</param>
        /// <param name="reader">The reader.</param>
        /// <param name="writer">The writer.</param>
        public void ToXmlComments(bool summaryOnly, XmlTextReader reader, XmlWriter writer)
        {
            XslCompiledTransform transform = LoadTransform("DocBookFragmentToXmlComments.xslt");
            transform.Transform(reader, writer);
        }

        /// <summary>
        /// Converts to plain text.
        /// </summary>
        /// <param name="summaryOnly">Indicates if only the sumamry should be transformed.</param>
        /// <param name="reader">The reader.</param>
        /// <returns>The transformed comments.</returns>
        public string ToPlainText(bool summaryOnly, XmlTextReader reader)
        {
            StringWriter writer = new StringWriter();
            XslCompiledTransform transform = LoadTransform("DocBookFragmentToPlainText.xslt");
            // The TextWriter overload lets the stylesheet's own output settings decide the text
            // form.
            transform.Transform(reader, null, writer);
            writer.Close();
            return writer.ToString();
        }

        /// <summary>
        /// Writes the current node and its attributes to the specified <see cref="XmlWriter"/>.  
        /// </summary>
        /// <param name="writer">An <see cref="XmlWriter"/> used for dump the comment block.</param>
        /// <param name="summaryOnly">Indicates if only the summary is written.</param>
        public void WriteContentTo(XmlWriter writer, bool summaryOnly)
        {
            string ns = mNsMgr.LookupNamespace("d");

            // Everything is wrapped in one article element in the DocBook namespace, and that
            // article is the input the DocBookFragmentTo stylesheets receive.
            writer.WriteStartElement("article", ns);
            writer.WriteAttributeString("xmlns", ns);

            // Sections are written in the order summary, remarks, example, params, enums, columns,
            // returns.
            if (mSummary != null)
            {
                writer.WriteStartElement("section", ns);
                writer.WriteAttributeString("role", ns, "summary");
                // A fragment that is a single para is unwrapped, so its children go straight into
                // the section. Any other shape is written whole.
                if (mSummary.Nodes.Count == 1 && mSummary.Nodes[0].LocalName == "para")
                    mSummary.Nodes[0].WriteContentTo(writer);
                else
                    mSummary.WriteContentTo(writer);
                writer.WriteEndElement();
            }

            // This is where summaryOnly takes effect: with it set, only the summary section is
            // written.
            if (!summaryOnly)
            {
                if (mRemarks != null)
                {
                    writer.WriteStartElement("section", ns);
                    writer.WriteAttributeString("role", ns, "remarks");
                    if (mRemarks.Nodes.Count == 1 && mRemarks.Nodes[0].LocalName == "para")
                        mRemarks.Nodes[0].WriteContentTo(writer);
                    else
                        mRemarks.WriteContentTo(writer);
                    writer.WriteEndElement();

                }

                if (mExample != null)
                {
                    writer.WriteStartElement("section", ns);
                    writer.WriteAttributeString("role", ns, "example");
                    if (mExample.Nodes.Count == 1 && mExample.Nodes[0].LocalName == "para")
                        mExample.Nodes[0].WriteContentTo(writer);
                    else
                        mExample.WriteContentTo(writer);
                    writer.WriteEndElement();

                }

                if (mParameters.Count > 0)
                {
                    writer.WriteStartElement("section", ns);
                    writer.WriteAttributeString("role", ns, "params");

                    foreach (string p in mParameters.Keys)
                    {
                        writer.WriteStartElement("section", ns);
                        writer.WriteAttributeString("role", ns, "param");
                        // Each entry is a section with a title holding the name and the
                        // description after it, the shape FromHtml and FromXmlComments read back.
                        writer.WriteElementString("title", ns, p);
                        // A null description still yields a section with its title.
                        if (mParameters[p] != null)
                        {
                            if (mParameters[p].Nodes.Count == 1 && mParameters[p].Nodes[0].LocalName == "para") 
                                mParameters[p].Nodes[0].WriteContentTo(writer);
                            else
                                mParameters[p].WriteContentTo(writer);
                        }

                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                }

                if (mEnums.Count > 0)
                {
                    writer.WriteStartElement("section", ns);
                    writer.WriteAttributeString("role", ns, "enums");

                    foreach (string e in mEnums.Keys)
                    {
                        writer.WriteStartElement("section", ns);
                        writer.WriteAttributeString("role", ns, "enum");
                        writer.WriteElementString("title", ns, e);
                        if (mEnums[e] != null)
                        {
                            if (mEnums[e].Nodes.Count == 1 && mEnums[e].Nodes[0].LocalName == "para")
                                mEnums[e].Nodes[0].WriteContentTo(writer);
                            else
                                mEnums[e].WriteContentTo(writer);
                        }
                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                }

                if (mColumns.Count > 0)
                {
                    writer.WriteStartElement("section", ns);
                    writer.WriteAttributeString("role", ns, "columns");

                    foreach (string c in mColumns.Keys)
                    {
                        writer.WriteStartElement("section", ns);
                        writer.WriteAttributeString("role", ns, "column");
                        writer.WriteElementString("title", ns, c);
                        if (mColumns[c] != null)
                        {
                            if (mColumns[c].Nodes.Count == 1 && mColumns[c].Nodes[0].LocalName == "para")
                                mColumns[c].Nodes[0].WriteContentTo(writer);
                            else
                                mColumns[c].WriteContentTo(writer);
                        }

                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                }

                if (mReturns != null)
                {
                    writer.WriteStartElement("section", ns);
                    writer.WriteAttributeString("role", ns, "returns");
                    if (mReturns.Nodes.Count == 1 && mReturns.Nodes[0].LocalName == "para")
                        mReturns.Nodes[0].WriteContentTo(writer);
                    else
                        mReturns.WriteContentTo(writer);

                    writer.WriteEndElement();
                }
            }

            writer.WriteEndElement();
        }
        #endregion
    }
}
