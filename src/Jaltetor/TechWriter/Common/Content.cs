/*
 * Serves as the base for generators that turn parsed sources into DocBook output. Derived classes
 * implement Map to write the output and GenerateItemId to name items. This class supplies XPath
 * lookups, writers for table cells, links and description paragraphs, title formatting, language
 * text loading and topic reference mapping. Ids flow through GenerateId for definitions and
 * GenerateIdRef for references, which share dictionaries on the instance, including an
 * autonumbering map when AutonumberTopics is set. Links inside DocBook descriptions are rewritten
 * on output through MapLinkReference, which records them as references, so VerifyReferences
 * belongs after all output and definitions are complete.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.IO;
using System.Text;
using System.ComponentModel;

namespace Jaltetor.TechWriter.Common
{
    /// <summary>
    /// Base class for generated content.
    /// </summary>
    public abstract class Content
    {
        private string mName;
        private string mTitle;
        private ISettings mSettings;
        /// <summary>
        /// Item ids defined through GenerateId, used as a set; the values are always null.
        /// </summary>
        private Dictionary<string, string> mIds;
        /// <summary>
        /// Item ids referenced through GenerateIdRef, checked against mIds by VerifyReferences.
        /// </summary>
        private Dictionary<string, string> mIdRefs;
        /// <summary>
        /// Maps an item id to a short id t0, t1 and so on. Definitions and references share it when
        /// AutonumberTopics is on.
        /// </summary>
        private Dictionary<string, string> mIdMap;
        private bool mAutonumberTopics;

        /// <summary>
        /// Generates the DocBook XML map based on the
        /// source code that has been parsed for the content.
        /// </summary>
        /// <param name="sources">The source code parsed for the content.</param>
        /// <param name="writer">The XML writer to write the map to</param>
        public abstract void Map(List<Source> sources, XmlWriter writer);

        /// <summary>
        /// Generates the XML ID to use for the current item.
        /// </summary>
        /// <param name="itemName">The name of the annotated item</param>
        /// <param name="itemType">The type of the annotated item</param>
        /// <returns>The XML ID</returns>
        public abstract string GenerateItemId(string itemName, string itemType);

        /// <summary>
        /// Gets and sets whether topics are automatically numbered.
        /// </summary>
        public bool AutonumberTopics
        {
            get { return mAutonumberTopics; }
            set { mAutonumberTopics = value; }
        }
        /// <summary>
        /// Gets and sets the name of the content.
        /// </summary>
        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        /// <summary>
        /// Gets and sets the title of the content.
        /// </summary>
        public string Title
        {
            get { return mTitle; }
            set { mTitle = value; }
        }

        /// <summary>
        /// Gets and sets the project that defines this content
        /// </summary>
        [Browsable(false), XmlIgnore()]
        public ISettings Settings
        {
            get { return mSettings; }
            set { mSettings = value; }
        }

        /// <summary>
        /// Initializes this content with default field values.
        /// </summary>
        public Content()
        {
            // Nothing in this class clears these dictionaries, so ids recorded during generation
            // stay for the life of the instance.
            mIds = new Dictionary<string, string>();
            mIdRefs = new Dictionary<string, string>();
            mIdMap = new Dictionary<string, string>();
        }

        #region Serialization Logic

        public override string ToString()
        {
            return Name;
        }

        #endregion

        #region XML Parsing Helpers

        /// <summary>
        /// Returns the first node the expression selects, or null when it selects nothing.
        /// </summary>
        protected static XPathNavigator SelectSingleNode(XPathNavigator node, string xpath)
        {
            XPathNodeIterator iterator = node.Select(xpath);
            return iterator.MoveNext() ? iterator.Current : null;
        }

        protected static string SelectNodeText(XPathNavigator node, string xpath)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }
            // Only the first text node under the first match is returned, so for <a>x<b/>y</a> the
            // result is "x". No match or no text gives an empty string.
            XPathNodeIterator iterator = node.Select(xpath + "/text()");
            if (iterator.MoveNext())
            {
                return iterator.Current.Value;
            }
            else
            {
                return "";
            }
        }

        #endregion

        #region XML Rendering Helpers

        public static string FormatLinkElement(string text, string target)
        {
            // Both values are escaped. The linkend attribute carries the DocBook namespace through
            // a d prefix declared on the element itself.
            return string.Format("<link xmlns:d='http://docbook.org/ns/docbook' d:linkend=\"{0}\">{1}</link>", XmlEncode(target), XmlEncode(text));
        }

        public static string XmlEncode(string text)
        {
            if (text == null)
            {
                return string.Empty;
            }
            // Ampersands are replaced first, so the entities introduced for < and quotes are not
            // escaped a second time. The > character and apostrophes pass through unchanged.
            return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace("\"", "&quot;");
        }

        #endregion

        #region DocBook XML Rendering Helpers

        public static void WriteLinkElement(XmlWriter writer, string text, string target)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }
            writer.WriteStartElement("link");
            // The link element takes the writer's current default namespace, while linkend is
            // placed in the DocBook namespace. The writer therefore declares a prefix for that
            // namespace when none is in scope.
            writer.WriteAttributeString("linkend", "http://docbook.org/ns/docbook", target);
            writer.WriteString(text);
            writer.WriteEndElement();
        }

        public static void WriteLinkMember(XmlWriter writer, string text, string target)
        {
            writer.WriteStartElement("member");
            WriteLinkElement(writer, text, target);
            writer.WriteEndElement();
        }

        public static void WriteLinkCell(XmlWriter writer, string text, string target)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }
            writer.WriteStartElement("td");
            WriteLinkElement(writer, text, target);
            writer.WriteEndElement();
        }

        public static void WriteColumnHeadingElement(XmlWriter writer, string text)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }
            writer.WriteStartElement("th");
            writer.WriteString(text);
            writer.WriteEndElement();
        }

        public static void WriteColumnWidthElement(XmlWriter writer, string width)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }
            writer.WriteStartElement("col");
            writer.WriteAttributeString("width", width);
            writer.WriteEndElement();
        }

        public static void WritePlainCell(XmlWriter writer, string text)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }
            writer.WriteStartElement("td");
            writer.WriteString(text);
            writer.WriteEndElement();
        }

        public static void WriteDescriptionCell(XmlWriter writer, string text)
        {
            writer.WriteStartElement("td");
            // Null text leaves an empty cell.
            if (text != null)
            {
                string normalized = NormalizeDescription(text);
                string[] lines = normalized.Split('\n');
                for (int i = 0; i < lines.Length; i++)
                {
                    string line = lines[i];
                    if (line.Trim().Length > 0)
                    {
                        writer.WriteStartElement("para");
                        // && binds tighter than ||, so role break is set when the next or the
                        // previous line is non-blank. Lines of a multi-line block are marked; a
                        // line standing alone between blank lines is not. For example "A\nB\n\nC"
                        // gives break paras A and B and a plain para C.
                        if (i < lines.Length - 1 && lines[i + 1].Trim().Length != 0 ||
                            i > 0 && lines[i - 1].Trim().Length != 0)
                        {
                            writer.WriteAttributeString("role", "break");
                        }
                        writer.WriteString(line.Trim());
                        writer.WriteEndElement();
                    }
                }
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// An instance method because link targets inside the fragment are rewritten by the virtual
        /// MapLinkReference.
        /// </summary>
        public void WriteDescriptionCell(XmlWriter writer, DocBookFragment fragment)
        {
            writer.WriteStartElement("td");
            WriteDescription(writer, fragment);
            writer.WriteEndElement();
        }

        public static void WriteImageCell(XmlWriter writer, string source)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }
            writer.WriteStartElement("td");
            writer.WriteStartElement("mediaobject");
            writer.WriteStartElement("imageobject");
            writer.WriteStartElement("imagedata");
            writer.WriteAttributeString("format", "GIF");
            // Two renditions of the same picture are written: a screen image named source plus
            // Screen.gif, and a print image named source plus Print.gif with fixed print sizing
            // and scalefit.
            writer.WriteAttributeString("fileref", source + "Screen.gif");
            writer.WriteAttributeString("role", "screen");
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteStartElement("imageobject");
            writer.WriteStartElement("imagedata");
            writer.WriteAttributeString("format", "GIF");
            writer.WriteAttributeString("fileref", source + "Print.gif");
            writer.WriteAttributeString("role", "print");
            writer.WriteAttributeString("contentdepth", "11");
            writer.WriteAttributeString("contentwidth", "54");
            writer.WriteAttributeString("scalefit", "1");
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        public static void WriteErrorCell(XmlWriter writer, string text)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }
            writer.WriteStartElement("td");
            writer.WriteAttributeString("class", "error");
            writer.WriteString(text);
            writer.WriteEndElement();
        }

        public void WriteDescription(XmlWriter writer, DocBookFragment description)
        {
            if (description != null)
            {
                foreach (XmlNode node in description.Nodes)
                {
                    // Each node is deep-cloned before its links are rewritten, so the stored
                    // fragment keeps its topic references and can be written again.
                    XmlNode clone = node.CloneNode(true);
                    // Link elements are matched by local name so any namespace counts, and the
                    // node itself is included when it is a link.
                    XmlNodeList links = clone.SelectNodes("self::*[local-name()='link']|//*[local-name()='link']");
                    foreach (XmlNode link in links)
                    {
                        XmlNode linkend = link.Attributes.GetNamedItem("linkend", "http://docbook.org/ns/docbook");
                        // MapLinkReference leaves http and https targets alone. It turns topic
                        // references into ids through GenerateIdRef, which also records them for
                        // VerifyReferences.
                        linkend.Value = MapLinkReference(linkend.Value);
                    }
                    clone.WriteTo(writer);
                }
            }
        }

        /// <summary>
        /// Same paragraph splitting and break marking as the string overload of
        /// WriteDescriptionCell, without the surrounding cell.
        /// </summary>
        public static void WriteDescription(XmlWriter writer, string description)
        {
            if (description != null)
            {
                string normalized = NormalizeDescription(description);
                string[] lines = normalized.Split('\n');
                for (int i = 0; i < lines.Length; i++)
                {
                    string line = lines[i];
                    if (line.Trim().Length > 0)
                    {
                        writer.WriteStartElement("para");
                        if (i < lines.Length - 1 && lines[i + 1].Trim().Length != 0 ||
                            i > 0 && lines[i - 1].Trim().Length != 0)
                        {
                            writer.WriteAttributeString("role", "break");
                        }
                        writer.WriteString(line.Trim());
                        writer.WriteEndElement();
                    }
                }
            }
        }

        /// <summary>
        /// Trims every line, drops characters with codes 0 to 8, converts CRLF to LF and rejoins
        /// with LF, keeping blank lines so paragraph breaks survive. Null gives an empty string.
        /// </summary>
        public static string NormalizeDescription(string description)
        {
            if (description == null)
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder();
            string[] lines = description.Replace("\r\n", "\n").Split('\n');
            for (int i = 0; i < lines.Length; i ++)
            {
                string line = lines[i];
                foreach (char c in line.Trim().ToCharArray())
                {
                    if (c > 8)
                    {
                        sb.Append(c);
                    }
                }
                if (i + 1 < lines.Length)
                {
                    sb.Append("\n");
                }
            }
            return sb.ToString();
        }

        #endregion

        #region Title Serialization Methods

        public static string FormatReferenceTitle(string type, string name)
        {
            // For example, Table and dbo.Orders give "Table: dbo.Orders".
            return string.Format("{0}: {1}", type, name);
        }

        public static string FormatItemTitle(string type, string name)
        {
            if (name != null)
            {
                // Drops the last character of a plural type, so Tables with dbo.Orders gives
                // "Table: dbo.Orders". The type must be non-empty, and a null name gives null.
                return string.Format("{0}: {1}", type.Substring(0, type.Length - 1), name);
            }
            return null;
        }
        #endregion 

        /// <summary>
        /// Registers a definition. GenerateItemId produces the item id, and a second definition of
        /// the same id throws. With AutonumberTopics on, every type except Sources is renamed to t
        /// plus the map's size at first sight, so the third distinct id seen becomes t2. If a
        /// reference already mapped the id, the definition reuses that short name.
        /// </summary>
        public string GenerateId(string itemName, string itemType)
        {
            string id = GenerateItemId(itemName, itemType);
            if (mIds.ContainsKey(id))
            {
                throw new InvalidOperationException("Duplicate id defined: " + id);
            }
            // mIds stores the unmapped item id, so VerifyReferences compares ids from before
            // autonumbering.
            mIds.Add(id, null);
            if (mAutonumberTopics && itemType != "Sources")
            {
                if (!mIdMap.ContainsKey(id))
                {
                    mIdMap.Add(id, "t" + mIdMap.Count);
                }
                id = mIdMap[id];
            }
            return id;
        }

        /// <summary>
        /// Registers a reference, and repeated references are allowed. The mapping shares mIdMap
        /// with GenerateId, so a reference produced before its target's definition still receives
        /// the same short id.
        /// </summary>
        public string GenerateIdRef(string itemName, string itemType)
        {
            string id = GenerateItemId(itemName, itemType);
            if (!mIdRefs.ContainsKey(id))
            {
                mIdRefs.Add(id, null);
            }
            if (mAutonumberTopics && itemType != "Sources")
            {
                if (!mIdMap.ContainsKey(id))
                {
                    mIdMap.Add(id, "t" + mIdMap.Count);
                }
                id = mIdMap[id];
            }
            return id;
        }

        /// <summary>
        /// Must run after every definition has been generated. It throws on the first recorded
        /// reference whose item id was never defined.
        /// </summary>
        public void VerifyReferences()
        {
            foreach (string id in mIdRefs.Keys)
            {
                if (!mIds.ContainsKey(id))
                {
                    throw new InvalidOperationException("Reference to undefined id: " + id);
                }
            }
        }

        /// <summary>
        /// Overlays a custom language file on the default text map. A null or empty file name
        /// returns defaultMap itself. Otherwise the result is a new map holding every custom entry
        /// plus the default entries for ids the file omits.
        /// </summary>
        public static SortedDictionary<string, string> LoadCustomTextMap(SortedDictionary<string, string> defaultMap, string customFile)
        {
            if (customFile == null || customFile.Length == 0)
            {
                return defaultMap;
            }
            Stream stream = null;
            try
            {
                stream = new FileStream(customFile, FileMode.Open, FileAccess.Read, FileShare.Read);
                SortedDictionary<string, string> customMap = LoadTextMap(stream);
                foreach (string id in customMap.Keys)
                {
                    if (!defaultMap.ContainsKey(id))
                    {
                        // Custom files may only redefine ids the default map already has.
                        throw new InvalidOperationException("Custom language file contains an undefined text identifier: " + id);
                    }
                    try
                    {
                        string formatString = customMap[id];
                        // Each custom text is test-formatted with as many arguments as the highest
                        // placeholder from {0} to {3} found in the default text, checked from {3}
                        // down. For a default "Page {0} of {1}" the custom text gets two
                        // arguments, so a custom "{2}" throws FormatException and is reported as
                        // an invalid parameter reference.
                        if (defaultMap[id].Contains("{3}"))
                        {
                            string.Format(formatString, "0", "1", "2", "3");
                        }
                        else if (defaultMap[id].Contains("{2}"))
                        {
                            string.Format(formatString, "0", "1", "2");
                        }
                        else if (defaultMap[id].Contains("{1}"))
                        {
                            string.Format(formatString, "0", "1");
                        }
                        else if (defaultMap[id].Contains("{0}"))
                        {
                            string.Format(formatString, "0");
                        }
                        else
                        {
                            string.Format(formatString);
                        }
                    }
                    catch (FormatException ex)
                    {
                        throw new InvalidOperationException("Custom language text contains an invalid parameter reference: " + ex.Message);
                    }
                }
                foreach (string id in defaultMap.Keys)
                {
                    if (!customMap.ContainsKey(id))
                    {
                        customMap.Add(id, defaultMap[id]);
                    }
                }
                return customMap;
            }
            catch (XmlException ex)
            {
                throw new InvalidOperationException("Unable to parse the custom language file: " + ex.Message);
            }
            catch (IOException ex)
            {
                // FileNotFoundException is an IOException, so a missing file is reported here as
                // well.
                throw new InvalidOperationException("Unable to read the custom language file: " + ex.Message);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
        }

        /// <summary>
        /// Parses a LanguageText document into id-to-text entries, taking every Text element at any
        /// depth with its InnerText, so any markup inside is flattened. External resources are not
        /// resolved. At least one Text element is required, each needs an id, and a repeated id
        /// keeps the last text.
        /// </summary>
        public static SortedDictionary<string, string> LoadTextMap(Stream stream)
        {
            SortedDictionary<string, string> result = new SortedDictionary<string, string>();
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(stream);
            if (document.DocumentElement.LocalName != "LanguageText")
            {
                throw new XmlException("Missing LanguageText root element");
            }
            XmlNodeList nodes = document.SelectNodes("//Text");
            if (nodes.Count == 0)
            {
                throw new XmlException("Language file does not contain any Text elements");
            }
            foreach (XmlNode node in nodes)
            {
                XmlAttribute idNode = node.Attributes["id"];
                if (idNode != null)
                {
                    if (result.ContainsKey(idNode.Value))
                    {
                        result[idNode.Value] = node.InnerText;
                    }
                    else
                    {
                        result.Add(idNode.Value, node.InnerText);
                    }
                }
                else
                {
                    throw new XmlException("Text element is missing required id attribute");
                }
            }
            return result;
        }

        /// <summary>
        /// Transforms a topic reference of the form "Type.Name" or
        /// "Type.Name#Member" to an id reference. Plus signs in the
        /// reference are decoded as spaces.
        /// </summary>
        /// <param name="reference">The topic reference.</param>
        /// <returns>The id reference.</returns>
        public virtual string MapTopicReference(string reference)
        {
            // Splits at the first dot, so the item type cannot contain a dot while the topic name
            // can. For "Tables.dbo.Orders#Order+Id" the type is Tables, the item dbo.Orders and
            // the member Order Id, giving GenerateIdRef("dbo.Orders-Order Id", "Tables").
            int index = reference.IndexOf('.');
            if (index != -1)
            {
                try
                {
                    string itemType = DecodeTopic(reference.Substring(0, index));
                    string topicName = reference.Substring(index + 1);
                    index = topicName.IndexOf('#');
                    if (index != -1)
                    {
                        string itemName = DecodeTopic(topicName.Substring(0, index));
                        string member = DecodeTopic(topicName.Substring(index + 1));
                        return GenerateIdRef(itemName + '-' + member, itemType);
                    }
                    return GenerateIdRef(DecodeTopic(topicName), itemType);
                }
                catch (InvalidOperationException)
                {
                }
            }
            // Reached when there is no dot or when id generation throws InvalidOperationException.
            // Other exceptions propagate unchanged.
            throw new InvalidOperationException("Invalid topic reference: " + reference);
        }

        /// <summary>
        /// Absolute http and https targets pass through untouched and are not recorded as
        /// references. Anything else must be a topic reference.
        /// </summary>
        public virtual string MapLinkReference(string reference)
        {
            if (reference.StartsWith("http:") || reference.StartsWith("https:"))
            {
                return reference;
            }

            return MapTopicReference(reference);
        }

        /// <summary>
        /// Applies simple suffix rules. A final y becomes ies ("Category" to "Categories"), endings
        /// sh, ch, s, zz and o add es ("Process" to "Processes"), and anything else adds s. Derived
        /// content can override these rules.
        /// </summary>
        protected virtual string MakePlural(string singular)
        {
            if (singular.EndsWith("y"))
            {
                return singular.Substring(0, singular.Length - 1) + "ies";
            }
            if (singular.EndsWith("sh") || singular.EndsWith("ch") || singular.EndsWith("s") || 
                singular.EndsWith("zz") || singular.EndsWith("o"))
            {
                return singular + "es";
            }
            return singular + "s";
        }

        /// <summary>
        /// Trims the name and removes one surrounding pair of brackets or double quotes, so "
        /// [Order Details] " gives "Order Details". Other names are returned trimmed.
        /// </summary>
        protected string Unquote(string name)
        {
            name = name.Trim();
            if ((name.StartsWith("[") && name.EndsWith("]")) || (name.StartsWith("\"") && name.EndsWith("\"")))
            {
                return name.Substring(1, name.Length - 2);
            }
            return name;
        }

        /// <summary>
        /// Reverses the plus-for-space encoding used in topic references.
        /// </summary>
        protected string DecodeTopic(string topic)
        {
            return topic.Replace('+', ' ');
        }
    }
}
