/*
 * Thin wrapper over XmlTextWriter that writes UTF-8, tab-indented XML with double-quoted
 * attributes into a caller's MemoryStream. The typed SetAttribute overloads turn values into
 * attribute text; null or empty strings and null colours or matrices write nothing, so optional
 * attributes simply don't appear. The XmlTextWriter buffers its output, so Flush must run before
 * the stream's bytes are read, as Page.FixContent does.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;

using Obmevel.Graphics;
using Obmevel.Utils;

namespace Obmevel.XPS
{
    /// <summary>
    /// DOM Writer.
    /// </summary>
    internal class Writer
    {
        private MemoryStream  _stream;
        private XmlTextWriter _writer;
        
        
        public Writer(MemoryStream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }
            
            _stream             = stream;
            _writer             = new XmlTextWriter(_stream, System.Text.Encoding.UTF8);
            _writer.Formatting  = Formatting.Indented;
            _writer.IndentChar  = '\t';
            // One tab per nesting level; Page.FixContent's byte offsets depend on this indentation
            // and on the byte-order mark written for Encoding.UTF8.
            _writer.Indentation = 1;
            _writer.QuoteChar   = '"';
        }
        
        
        public MemoryStream Stream
        {
            get { return _stream; }
        }


        /// <summary>
        /// Start document.
        /// </summary>
        public void StartDocument()
        {
            _writer.WriteStartDocument();
        }
        
        
        /// <summary>
        /// End document.
        /// </summary>
        public void EndDocument()
        {
            _writer.WriteEndDocument();
        }
        
        
        public void StartElement(string name)
        {
            _writer.WriteStartElement(name);
        }
        
        
        public void EndElement()
        {
            _writer.WriteEndElement();
        }
        
        
        public void SetAttribute(string name, String value)
        {
            // An empty string is treated like null: the attribute is left out entirely rather than
            // written with an empty value.
            if (!String.IsNullOrEmpty(value))
            {
                _writer.WriteAttributeString(name, value);
            }
        }
        
        
        public void SetAttribute(string name, int value)
        {
            _writer.WriteAttributeString(name, value.ToString());
        }
        
        
        public void SetAttribute(string name, float value)
        {
            _writer.WriteAttributeString(name, Converter.ToString(value, 3));
        }
        
        
        public void SetAttribute(string name, bool value)
        {
            // XmlConvert writes lowercase true or false, the same in every culture.
            _writer.WriteAttributeString(name, XmlConvert.ToString(value));
        }
    

        public void SetAttribute(string name, DateTime value)
        {
            // Formatted with Converter.DateTimeFormatInfo and without conversion to UTC, unlike
            // WriteContent(DateTime).
            _writer.WriteAttributeString(name, Convert.ToString(value, Converter.DateTimeFormatInfo));
        }


        public void SetAttribute(string name, Color value)
        {
            if (value != null)
            {
                _writer.WriteAttributeString(name, value.ToHex());
            }
        }


        public void SetAttribute(string name, Matrix value)
        {
            if (value != null)
            {
                _writer.WriteAttributeString(name, Converter.ToString(value));
            }
        }


        public void WriteContent(String value)
        {
            if(value != null)
            {
                _writer.WriteString(value);
            }
        }
        
        
        public void WriteContent(DateTime value)
        {
            // Converts to UTC before formatting; ToUniversalTime treats a value whose Kind is
            // Unspecified as local time. The trailing Z marks the text as UTC.
            _writer.WriteString(value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ"));
        }
        
        
        public void WriteComment(String value)
        {
            if(value != null)
            {
                _writer.WriteComment(value);
            }
        }
        
        
        public void Flush()
        {
            _writer.Flush();
        }
    }
}
