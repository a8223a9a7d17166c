using System.Collections.ObjectModel;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Jaltetor.TechWriter.Common
{
    /// <summary>
    /// A piece of DocBook (paragraphs, links, line breaks) that describes an item. In the project
    /// file it is written as the DocBook nodes themselves, inside the property's element.
    /// </summary>
    public class DocBookFragment : IXmlSerializable
    {
        private const string DocBookNamespace = "http://docbook.org/ns/docbook";

        private Collection<XmlNode> mNodes = new Collection<XmlNode>();

        public DocBookFragment()
        {
        }

        /// <summary>
        /// Makes a fragment of one paragraph holding the given text.
        /// </summary>
        public DocBookFragment(string text)
        {
            XmlDocument document = new XmlDocument();
            XmlElement para = document.CreateElement("para", DocBookNamespace);
            para.InnerText = text;
            mNodes.Add(para);
        }

        /// <summary>
        /// The nodes are stored as given, not cloned, so they keep their owner document.
        /// </summary>
        public DocBookFragment(XmlNodeList nodes)
        {
            foreach (XmlNode node in nodes)
            {
                mNodes.Add(node);
            }
        }

        public DocBookFragment(Collection<XmlNode> nodes)
        {
            foreach (XmlNode node in nodes)
            {
                mNodes.Add(node);
            }
        }

        /// <summary>
        /// Gets the DocBook nodes of the fragment.
        /// </summary>
        public Collection<XmlNode> Nodes
        {
            get { return mNodes; }
        }

        /// <summary>
        /// Writes the nodes of the fragment to the given writer.
        /// </summary>
        public void WriteContentTo(XmlWriter writer)
        {
            foreach (XmlNode node in mNodes)
            {
                node.WriteTo(writer);
            }
        }

        #region IXmlSerializable Members

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            mNodes.Clear();
            // An empty element such as <Description/> has no end tag for ReadEndElement to
            // consume, so step past it and leave the fragment with no nodes.
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }
            XmlDocument document = new XmlDocument();
            // Move from the property's start tag to its first child.
            reader.Read();
            while (reader.NodeType != XmlNodeType.EndElement && !reader.EOF)
            {
                // ReadNode consumes a whole node with its subtree and leaves the reader on the
                // next sibling, so the loop needs no Read call of its own.
                XmlNode node = document.ReadNode(reader);
                // Whitespace between the nodes is dropped so that indentation in the project file
                // does not pile up on each load and save.
                if (node != null && node.NodeType != XmlNodeType.Whitespace)
                {
                    mNodes.Add(node);
                }
            }
            // Consume the property's end tag so that the serializer carries on after this element.
            reader.ReadEndElement();
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            // Only the nodes are written; the serializer writes the property's own element around
            // them.
            WriteContentTo(writer);
        }

        #endregion
    }
}
