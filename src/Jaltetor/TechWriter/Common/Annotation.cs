/*
 * Holds one piece of documentation text attached to a named item, optionally under a parent item,
 * and moves collections of these between memory, a seven-column CSV file and an XML comment file.
 * Each annotation is identified by Key, which joins item type, parent type, parent name, item name
 * and annotation type. ListToDictionary, GetXml and GetText look annotations up by that key.
 * Non-title annotations carry their content as a DocBook fragment, and setting AnnotationType
 * converts any plain Text into that fragment and clears Text. Export writes records through
 * WriteAsDelimited and EncodeAsDelimited, Import reads them back through ReadAsDelimited and
 * DecodeAsDelimited, and ImportXml turns parsed comment blocks into sets of annotations for each
 * source.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.IO;

namespace Jaltetor.TechWriter.Common
{
    /// <summary>
    /// Represents an annotation for a template item.
    /// </summary>
    public class Annotation
    {
        /// <summary>
        /// Identity fields: ItemType and ItemName must both be non-null for Key to return a value,
        /// while the parent fields may stay null.
        /// </summary>
        private string mItemType;
        private string mItemName;
        private string mParentName;
        private string mParentType;
        /// <summary>
        /// DocBook content used by every annotation type except Title.
        /// </summary>
        private DocBookFragment mXml;
        /// <summary>
        /// Plain text, kept for Title annotations and otherwise consumed and cleared by the
        /// AnnotationType setter.
        /// </summary>
        private string mText;
        /// <summary>
        /// The constructors assign this directly, which skips the text conversion that the property
        /// setter performs.
        /// </summary>
        private AnnotationType mAnnotationType;

        /// <summary>
        /// Gets and sets the plain text that makes up the
        /// annotation.
        /// </summary>
        public string Text
        {
            get { return mText; }
            set { mText = value; }
        }
        private string NormalizePlainText(string text)
        {
            if (text == null)
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder();
            string[] lines = text.Replace("\r\n", "\n").Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                foreach (char c in line.Trim().ToCharArray())
                {
                    if (c > 8)
                    {
                        sb.Append(c);
                    }
                }
                // No separator is added after the last line, so splitting the result on LF gives
                // back exactly as many lines as the input had.
                if (i + 1 < lines.Length)
                {
                    sb.Append("\n");
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Gets and sets the DocBook fragment for the annotation.
        /// </summary>
        public DocBookFragment Xml
        {
            get { return mXml; }
            set { mXml = value; }
        }

        /// <summary>
        /// Gets and sets the type of the annotated item.
        /// </summary>
        public string ItemType
        {
            get { return mItemType; }
            set { mItemType = value; }
        }

        /// <summary>
        /// Gets and sets the name of the annotated item.
        /// </summary>
        public string ItemName
        {
            get { return mItemName; }
            set { mItemName = value; }
        }

        /// <summary>
        /// Gets and sets the type of the annotated item's
        /// parent (if any).
        /// </summary>
        public string ParentType
        {
            get { return mParentType; }
            set { mParentType = value; }
        }

        /// <summary>
        /// Gets and sets the name of the annotated
        /// item's parent (if any).
        /// </summary>
        public string ParentName
        {
            get { return mParentName; }
            set { mParentName = value; }
        }

        /// <summary>
        /// Gets the unique identifier for this annotation.
        /// This identifier is structured as follows:
        /// 
        /// ItemType "|" ParentType "|" ParentName "|" ItemName "|" AnnotationType
        /// </summary>
        [XmlIgnore()]
        public string Key
        {
            get
            {
                // Without both identity parts there is no key. GetXml and GetText treat a null key
                // as not found, while ListToDictionary passes it straight to Dictionary.Add, which
                // throws for a null key.
                if (mItemType == null || mItemName == null)
                {
                    return null;
                }
                // Null parent parts concatenate as empty strings, so an item with no parent gives,
                // for example, "Tables|||Orders|Description". The enum contributes its name.
                return mItemType + "|" + mParentType + "|" + mParentName + "|" + mItemName + "|" + mAnnotationType;
            }
        }
        /// <summary>
        /// Gets and sets the type of the annotation. Setting an annotation
        /// type other than Title initializes the Xml property from the
        /// current value of the Text property when the Xml property is empty,
        /// and then clears the Text property.
        /// </summary>
        public AnnotationType AnnotationType
        {
            get
            {
                return mAnnotationType;
            }
            set
            {
                // The new type is stored before the Title test, so the test sees the value just
                // assigned.
                mAnnotationType = value;
                if (mAnnotationType != AnnotationType.Title)
                {
                    if (mText != null)
                    {
                        // Initialize the DocBook XML from the plain text. 
                        // Note that the order of processing is such
                        // that the Xml property will always be set
                        // if the annotation type is not Title and
                        // the Text property was not null or empty.
                        if (mXml == null || mXml.Nodes.Count == 0)
                        {
                            // Builds a DocBook fragment element holding para elements. A blank
                            // line closes the current para and opens another, and each non-blank
                            // line except the last is followed by an lb processing instruction.
                            // For "First\nSecond\n\nThird" this yields
                            // <para>First<?lb?>Second<?lb?></para><para>Third</para>.
                            StringWriter sw = new StringWriter();
                            XmlTextWriter textWriter = new XmlTextWriter(sw);
                            textWriter.WriteStartElement("fragment", "http://docbook.org/ns/docbook");
                            textWriter.WriteAttributeString("xmlns", "http://docbook.org/ns/docbook");
                            string text = NormalizePlainText(mText);
                            string[] lines = text.Split('\n');
                            // Split always returns at least one element, so a para is always
                            // opened here and closed after the loop. Empty text therefore produces
                            // empty para elements.
                            if (lines.Length > 0)
                            {
                                textWriter.WriteStartElement("para", "http://docbook.org/ns/docbook");
                            }
                            for (int i = 0; i < lines.Length; i++)
                            {
                                string line = lines[i];
                                if (line.Trim().Length > 0)
                                {
                                    textWriter.WriteString(line.Trim());
                                    if (i < lines.Length - 1)
                                    {
                                        textWriter.WriteProcessingInstruction("lb", null);
                                    }
                                }
                                else
                                {
                                    // Each blank line starts a new para, so consecutive blank
                                    // lines leave empty para elements between paragraphs.
                                    textWriter.WriteEndElement();
                                    textWriter.WriteStartElement("para", "http://docbook.org/ns/docbook");
                                }
                            }
                            if (lines.Length > 0)
                            {
                                textWriter.WriteEndElement();
                            }
                            textWriter.WriteEndElement();
                            textWriter.Close();
                            sw.Close();
                            // The markup is reparsed so the fragment holds real XmlNode objects.
                            // Only the children of the wrapper element are kept, which drops the
                            // wrapper itself.
                            XmlDocument document = new XmlDocument();
                            document.LoadXml(sw.ToString());
                            mXml = new DocBookFragment(document.DocumentElement.ChildNodes);
                        }

                        // Clear the plain text so that it is not used
                        mText = null;
                    }
                }
            }
        }

        /// <summary>
        /// Instantiates a new annotation
        /// </summary>
        public Annotation()
        {
        }

        /// <summary>
        /// Instantiates a new annotation with the given properties.
        /// </summary>
        /// <param name="itemType">The type of the item.</param>
        /// <param name="itemName">The fully-qualified name of the item.</param>
        /// <param name="annotationType">The type of annotation.</param>
        public Annotation(string itemType, string itemName, AnnotationType annotationType)
        {
            // Type and name are required because Key depends on them. The annotation type is
            // stored directly, bypassing the setter's conversion, which would have nothing to
            // convert since Text is still null.
            if (itemType == null)
            {
                throw new ArgumentNullException("itemType");
            }
            if (itemName == null)
            {
                throw new ArgumentNullException("itemName");
            }
            mItemType = itemType;
            mItemName = itemName;
            mAnnotationType = annotationType;
        }

        /// <summary>
        /// Instantiates a new annotation with the given properties.
        /// </summary>
        /// <param name="itemType">The type of the item.</param>
        /// <param name="itemName">The fully-qualified name of the item.</param>
        /// <param name="parentType">The type of the parent item.</param>
        /// <param name="parentName">The fully-qualified name of the parent item.</param>
        /// <param name="annotationType">The type of annotation.</param>
        public Annotation(string itemType, string itemName, string parentType, string parentName, AnnotationType annotationType)
        {
            // Used for child items such as columns or parameters. All four identity strings must
            // be non-null, though empty strings are accepted; ImportXml passes an empty item name
            // for return values.
            if (itemType == null)
            {
                throw new ArgumentNullException("itemType");
            }
            if (itemName == null)
            {
                throw new ArgumentNullException("itemName");
            }
            if (parentType == null)
            {
                throw new ArgumentNullException("parentType");
            }
            if (parentName == null)
            {
                throw new ArgumentNullException("parentName");
            }
            mItemType = itemType;
            mItemName = itemName;
            mParentType = parentType;
            mParentName = parentName;
            mAnnotationType = annotationType;
        }

        /// <summary>
        /// Creates a shallow copy of this Annotation object.
        /// </summary>
        /// <returns></returns>
        public Annotation Clone()
        {
            // MemberwiseClone copies field references, so the clone and the original share the
            // same DocBookFragment object. Changing its nodes affects both, while reassigning Xml
            // on one does not.
            return MemberwiseClone() as Annotation;
        }

        #region Static Methods

        /// <summary>
        /// Indexes annotations by Key. Dictionary.Add throws for a duplicate key and for the null
        /// key of an annotation missing its item type or name, so the list must hold unique, fully
        /// identified annotations.
        /// </summary>
        public static Dictionary<string, Annotation> ListToDictionary(List<Annotation> annotations)
        {
            if (annotations == null)
            {
                throw new ArgumentNullException("annotations");
            }
            Dictionary<string, Annotation> result = new Dictionary<string, Annotation>();
            foreach (Annotation annotation in annotations)
            {
                result.Add(annotation.Key, annotation);
            }
            return result;
        }

        /// <summary>
        /// The annotation argument serves only as a lookup probe: its Key selects the stored
        /// annotation, whose Xml is returned when present. A null key, an absent key or a stored
        /// null Xml all yield defaultText.
        /// </summary>
        public static DocBookFragment GetXml(Dictionary<string, Annotation> annotations, Annotation annotation, DocBookFragment defaultText)
        {
            if (annotations == null)
            {
                throw new ArgumentNullException("annotations");
            }
            if (annotation == null)
            {
                throw new ArgumentNullException("annotation");
            }
            if (annotation.Key != null && annotations.ContainsKey(annotation.Key) && annotations[annotation.Key].Xml != null)
            {
                return annotations[annotation.Key].Xml;
            }
            else
            {
                return defaultText;
            }
        }

        public static string GetText(Dictionary<string, Annotation> annotations, Annotation annotation, string defaultText)
        {
            if (annotations == null)
            {
                throw new ArgumentNullException("annotations");
            }
            if (annotation == null)
            {
                throw new ArgumentNullException("annotation");
            }
            // Unlike GetXml, a found annotation's Text is returned even when it is null.
            // defaultText is used only when the key is null or absent.
            if (annotation.Key != null && annotations.ContainsKey(annotation.Key))
            {
                return annotations[annotation.Key].Text;
            }
            else
            {
                return defaultText;
            }
        }

        /// <summary>
        /// Writes the header and then one quoted record per annotation. Project-level annotations
        /// come first with an empty Source column, then each source's annotations tagged with its
        /// name. Import relies on that empty column to put records back on the project.
        /// </summary>
        public static void Export(ISettings project, string fileName)
        {
            StreamWriter writer = null;
            try
            {
                writer = new StreamWriter(fileName);
                writer.WriteLine("Source,Item Type,Item Name,Parent Type,Parent Name,Annotation Type,Text");
                foreach (Annotation annotation in project.Annotations)
                {
                    annotation.WriteAsDelimited(writer, "");
                }
                foreach (Source source in project.Sources)
                {
                    foreach (Annotation annotation in source.Annotations)
                    {
                        annotation.WriteAsDelimited(writer, source.Name);
                    }
                }
            }
            finally
            {
                // The writer is closed even when a record throws, so the file keeps whatever was
                // written before the failure.
                if (writer != null)
                {
                    writer.Close();
                }
            }
        }

        /// <summary>
        /// Same layout as the project export, limited to one source, with every record carrying
        /// that source's name.
        /// </summary>
        public static void Export(Source source, string fileName)
        {
            StreamWriter writer = null;
            try
            {
                writer = new StreamWriter(fileName);
                writer.WriteLine("Source,Item Type,Item Name,Parent Type,Parent Name,Annotation Type,Text");
                foreach (Annotation annotation in source.Annotations)
                {
                    annotation.WriteAsDelimited(writer, source.Name);
                }
            }
            finally
            {
                if (writer != null)
                {
                    writer.Close();
                }
            }
        }

        /// <summary>
        /// Replaces, rather than merges, the annotations of the project and of all its sources with
        /// the records in the file.
        /// </summary>
        public static void Import(ISettings project, string fileName)
        {
            StreamReader reader = null;
            try
            {
                reader = new StreamReader(fileName);
                // Discards the header line written by Export.
                reader.ReadLine();
                // The lists are cleared only after the file has opened, so a file that cannot be
                // opened leaves existing annotations untouched. A record that fails to parse
                // throws after the clear, leaving only the records read before it.
                project.Annotations.Clear();
                foreach (Source overrideSource in project.Sources)
                {
                    overrideSource.Annotations.Clear();
                }
                // Dictionary.Add throws if two sources share a name.
                Dictionary<string, Source> overrideSources = new Dictionary<string, Source>();
                foreach (Source overrideSource in project.Sources)
                {
                    overrideSources.Add(overrideSource.Name, overrideSource);
                }
                while (!reader.EndOfStream)
                {
                    Annotation annotation = new Annotation();
                    string sourceName = annotation.ReadAsDelimited(reader);
                    // Records whose source name matches no source are read and dropped.
                    if (sourceName.Length == 0)
                    {
                        project.Annotations.Add(annotation);
                    }
                    else if (overrideSources.ContainsKey(sourceName))
                    {
                        overrideSources[sourceName].Annotations.Add(annotation);
                    }
                }
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Removes every non-Title annotation, walking backwards so RemoveAt never shifts an index
        /// still to be visited. Titles survive, so an imported element without a title attribute
        /// keeps the existing title.
        /// </summary>
        private static void ClearAnnotations(List<Annotation> annotations)
        {
            for (int i = annotations.Count - 1; i >= 0; i--)
            {
                if (annotations[i].AnnotationType != AnnotationType.Title)
                {
                    annotations.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Loads annotations from an XML file whose Annotations root carries a model attribute
        /// naming a CommentModel. Each Annotation element's inner XML is parsed by
        /// CommentBlock.Parse under that model and split into Description, Remarks, Example and
        /// child annotations.
        /// </summary>
        public static void ImportXml(ISettings project, string fileName)
        {
            XmlDocument document = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the file are not fetched.
            document.XmlResolver = null;
            try
            {
                document.Load(fileName);
                XmlNode root = document.SelectSingleNode("/Annotations");
                if (root == null)
                {
                    throw new InvalidOperationException("Missing Annotations root element");
                }
                XmlAttribute attribute = root.Attributes["model"];
                if (attribute == null)
                {
                    throw new InvalidOperationException("Missing model attribute");
                }
                // Enum.Parse throws ArgumentException for an unknown name, which the catch below
                // reports as an invalid model. Any other ArgumentException raised inside the try
                // block is reported the same way.
                CommentModel model = (CommentModel)Enum.Parse(typeof(CommentModel), attribute.Value);
                // An optional Annotation element directly under the root describes the project
                // itself. It is stored under item type Sources with an empty item name.
                XmlNode annotationNode = root.SelectSingleNode("Annotation");
                if (annotationNode != null)
                {
                    // Non-title project annotations are removed only when this element exists.
                    // Otherwise the project's annotations are left as they were.
                    ClearAnnotations(project.Annotations);
                    CommentBlock comment = CommentBlock.Parse(annotationNode.InnerXml, model);
                    Annotation annotation = new Annotation("Sources", string.Empty, AnnotationType.Description);
                    annotation.Xml = comment.Summary;
                    project.Annotations.Add(annotation);
                    attribute = annotationNode.Attributes["title"];
                    if (attribute != null)
                    {
                        annotation = new Annotation("Sources", string.Empty, AnnotationType.Title);
                        annotation.Text = attribute.Value;
                        // Title annotations survive ClearAnnotations, so an existing title with
                        // the same key is removed before the new one is added. RemoveAll runs
                        // immediately, while annotation still refers to the new title.
                        project.Annotations.RemoveAll(a => a.Key == annotation.Key);
                        project.Annotations.Add(annotation);
                    }
                }
                Dictionary<string, Source> sources = Source.ListToDictionary(project.Sources);
                XmlNodeList nodes = root.SelectNodes("Source");
                foreach (XmlNode sourceNode in nodes)
                {
                    // The attribute variable now holds this source's name and serves as the source
                    // key for every annotation added below.
                    attribute = sourceNode.Attributes["name"];
                    if (attribute == null)
                    {
                        throw new InvalidOperationException("Missing name attribute");
                    }
                    // The indexer throws KeyNotFoundException when no source matches the name, and
                    // neither catch clause converts that exception.
                    ClearAnnotations(sources[attribute.Value].Annotations);
                    XmlNodeList annotations = sourceNode.SelectNodes("Annotation");
                    Annotation annotation = null;
                    foreach (XmlNode item in annotations)
                    {
                        CommentBlock comment = CommentBlock.Parse(item.InnerXml, model);
                        XmlAttribute typeAttribute = item.Attributes["type"];
                        if (typeAttribute == null)
                        {
                            throw new InvalidOperationException("Missing type attribute");
                        }
                        XmlAttribute nameAttribute = item.Attributes["name"];
                        // The item name falls back to the source name for type Sources and
                        // otherwise stays empty.
                        string name = string.Empty;
                        if (nameAttribute != null)
                        {
                            name = nameAttribute.Value;
                        }
                        else if (typeAttribute.Value == "Sources")
                        {
                            name = attribute.Value;
                        }
                        XmlAttribute titleAttribute = item.Attributes["title"];
                        if (titleAttribute != null)
                        {
                            annotation = new Annotation(typeAttribute.Value, name, AnnotationType.Title);
                            annotation.Text = titleAttribute.Value;
                            sources[attribute.Value].Annotations.RemoveAll(a => a.Key == annotation.Key);
                            sources[attribute.Value].Annotations.Add(annotation);
                        }
                        // Every element yields a Description, while Remarks and Example are added
                        // only when the item has a name.
                        annotation = new Annotation(typeAttribute.Value, name, AnnotationType.Description);
                        annotation.Xml = comment.Summary;
                        sources[attribute.Value].Annotations.Add(annotation);
                        if (name.Length > 0)
                        {
                            annotation = new Annotation(typeAttribute.Value, name, AnnotationType.Remarks);
                            annotation.Xml = comment.Remarks;
                            sources[attribute.Value].Annotations.Add(annotation);
                            annotation = new Annotation(typeAttribute.Value, name, AnnotationType.Example);
                            annotation.Xml = comment.Example;
                            sources[attribute.Value].Annotations.Add(annotation);
                        }
                        // Columns and enumeration values become child annotations whose parent is
                        // the current item. For example, column OrderId of Tables dbo.Orders gets
                        // the key "Columns|Tables|dbo.Orders|OrderId|Description".
                        if (comment.Columns.Count > 0)
                        {
                            foreach (string column in comment.Columns.Keys)
                            {
                                annotation = new Annotation("Columns", column, typeAttribute.Value, name, AnnotationType.Description);
                                annotation.Xml = comment.Columns[column];
                                sources[attribute.Value].Annotations.Add(annotation);
                            }
                        }
                        if (comment.Enums.Count > 0)
                        {
                            foreach (string enumName in comment.Enums.Keys)
                            {
                                annotation = new Annotation("Enumeration Values", enumName, typeAttribute.Value, name, AnnotationType.Description);
                                annotation.Xml = comment.Enums[enumName];
                                sources[attribute.Value].Annotations.Add(annotation);
                            }
                        }
                        // Parameters are stored under Method Arguments for Methods and under
                        // Parameters otherwise. For method dbo.GetOrders with parameter @id the
                        // key is "Method Arguments|Methods|dbo.GetOrders|@id|Description". The
                        // return value uses the same child type with an empty item name.
                        if (comment.Parameters.Count > 0 || comment.Returns != null)
                        {
                            string childType = "Parameters";
                            if (typeAttribute.Value == "Methods")
                            {
                                childType = "Method Arguments";
                            }
                            foreach (string parameterName in comment.Parameters.Keys)
                            {
                                annotation = new Annotation(childType, parameterName, typeAttribute.Value, name, AnnotationType.Description);
                                annotation.Xml = comment.Parameters[parameterName];
                                sources[attribute.Value].Annotations.Add(annotation);
                            }
                            if (comment.Returns != null)
                            {
                                annotation = new Annotation(childType, string.Empty, typeAttribute.Value, name, AnnotationType.Description);
                                annotation.Xml = comment.Returns;
                                sources[attribute.Value].Annotations.Add(annotation);
                            }
                        }
                    }
                }
            }
            catch (ArgumentException)
            {
                throw new InvalidOperationException("Invalid model");
            }
            catch (XmlException)
            {
                // XML parse errors are reported as an invalid file format.
                throw new InvalidOperationException("Invalid file format");
            }
        }

        #endregion

        /// <summary>
        /// Fills this annotation from the next CSV record and returns the record's source column,
        /// which is empty for project-level annotations. Text must be assigned before
        /// AnnotationType, because the setter then turns the text into a DocBook fragment and
        /// clears Text for every type except Title.
        /// </summary>
        public string ReadAsDelimited(TextReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }
            string[] fields = DecodeAsDelimited(reader);
            // A record with missing or extra fields is rejected, including the empty array
            // returned at end of input.
            if (fields.Length != 7)
            {
                throw new InvalidDataException(
                    string.Format("Wrong number of columns found in annotation file. " +
                    "Expected 7 columns but found {0} columns.", fields.Length));
            }
            string sourceName = fields[0];
            this.ItemType = fields[1];
            this.ItemName = fields[2];
            this.ParentType = fields[3];
            this.ParentName = fields[4];
            this.Text = fields[6];
            try
            {
                this.AnnotationType = (AnnotationType)Enum.Parse(typeof(AnnotationType), fields[5]);
            }
            catch (ArgumentException)
            {
                throw new InvalidDataException(string.Format("Invalid AnnotationType value: {0}", fields[5]));
            }
            // Xml is then replaced: the text is parsed behind a fixed first line and a blank line,
            // and only the Remarks section is kept. For Title annotations this sets Xml while Text
            // also stays set.
            CommentBlock comment = CommentBlock.FromPlainText("placeholder\r\n\r\n" + fields[6]);
            this.Xml = comment.Remarks;
            return sourceName;
        }

        /// <summary>
        /// Emits one seven-field record in the column order of the Export header. Title annotations
        /// export their plain Text. Other types render Xml as plain text through a CommentBlock
        /// whose Summary holds the fragment, so their Text is not consulted.
        /// </summary>
        public void WriteAsDelimited(TextWriter writer, string sourceName)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }
            CommentBlock comment = new CommentBlock();
            string text = string.Empty;
            switch (this.AnnotationType)
            {
                case AnnotationType.Title:
                    text = this.Text;
                    break;
                default:
                    comment.Summary = this.Xml;
                    text = comment.Format(CommentModel.PlainText, false);
                    break;
            }
            // Every field is quoted, so commas and line breaks inside values survive a round trip
            // through DecodeAsDelimited.
            string value = string.Format(
                "{0},{1},{2},{3},{4},{5},{6}",
                EncodeAsDelimited(sourceName),
                EncodeAsDelimited(this.ItemType),
                EncodeAsDelimited(this.ItemName),
                EncodeAsDelimited(this.ParentType),
                EncodeAsDelimited(this.ParentName),
                EncodeAsDelimited(this.AnnotationType.ToString()),
                EncodeAsDelimited(text)
            );
            writer.WriteLine(value);
        }

        /// <summary>
        /// Encodes the given value to be compatible with the standard
        /// rules for CSV (comma-separated value) files.
        /// </summary>
        /// <param name="value">The value to encode.</param>
        /// <returns>The encoded value.</returns>
        public static string EncodeAsDelimited(string value)
        {
            // Always wraps the value in quotes and doubles embedded quotes, so He said "hi"
            // becomes "He said ""hi""". Null encodes as an empty quoted field.
            if (value == null)
            {
                value = string.Empty;
            }
            return '"' + value.Replace("\"", "\"\"") + '"';
        }

        /// <summary>
        /// Parses one CSV record from the given text reader. Quoted fields
        /// may span several lines.
        /// </summary>
        /// <param name="reader">The text reader to parse from.</param>
        /// <returns>The next set of fields in the CSV record.</returns>
        public static string[] DecodeAsDelimited(TextReader reader)
        {
            // Reads as many lines as one record needs. The record ends at the end of a line whose
            // last field completed. A quoted field that reaches the end of a line keeps the record
            // open, with a line feed added to the buffer.
            List<string> fields = new List<string>();
            bool complete = false;
            bool inQuotes = false;
            StringBuilder buffer = new StringBuilder();
            while (!complete)
            {
                string line = reader.ReadLine();
                // At end of input the fields gathered so far are returned and any partial quoted
                // field is dropped, so an exhausted reader yields an empty array. Blank lines
                // outside quotes leave complete false and are skipped.
                if (line == null)
                {
                    return fields.ToArray();
                }
                char[] chars = line.ToCharArray();
                if (inQuotes && chars.Length == 0)
                {
                    // An empty line inside a quoted field is a line break.
                    buffer.Append("\n");
                }
                int i = 0;
                while (i < chars.Length)
                {
                    complete = false;
                    // A field is quoted only if its first character is a quote. A quote later in
                    // an unquoted field is kept literally by the branch below.
                    if (inQuotes || (buffer.Length == 0 && chars[i] == '"'))
                    {
                        if (!inQuotes)
                        {
                            inQuotes = true;
                            i++;
                        }
                        // Each doubled quote is appended once, and a single quote ends the field.
                        // For "a ""b""" the loop appends a, space, quote, b, quote, and the last
                        // quote closes the field, giving a "b".
                        while (i < chars.Length && (chars[i] != '"' || (i + 1 < chars.Length && chars[i + 1] == '"')))
                        {
                            // The current character is inside quotes.
                            // Append it, taking a doubled quote only once.
                            buffer.Append(chars[i++]);
                            if (i < chars.Length && chars[i - 1] == '"' && chars[i] == '"')
                            {
                                i++;
                            }
                        }
                        if (i < chars.Length && chars[i] == '"')
                        {
                            // Skip the closing quote; the field is complete.
                            i++;
                            complete = true;
                        }
                        else
                        {
                            // The quoted field continues on the next line.
                            buffer.Append("\n");
                        }
                    }
                    else
                    {
                        // The current character is not inside quotes. Append
                        // characters until we hit a separator.
                        inQuotes = false;
                        while (i < chars.Length && chars[i] != ',')
                        {
                            buffer.Append(chars[i++]);
                        }
                        // An unquoted field always completes on its own line.
                        complete = true;
                    }
                    if (complete)
                    {
                        // A comma at the very end of a line is skipped without adding an empty
                        // field, so x, yields one field.
                        if (i < chars.Length)
                        {
                            // Skip past the separator after we've accepted
                            // the field
                            i++;
                        }
                        fields.Add(buffer.ToString());
                        // Clearing the buffer lets the next field's first character decide whether
                        // that field is quoted.
                        buffer.Length = 0;
                        inQuotes = false;
                    }
                }
            }
            return fields.ToArray();
        }
    }
}
