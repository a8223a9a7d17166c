/*
 * Holds one embedded file and writes it as a PDF embedded-file stream object. The content stream
 * is kept until Write, which deflates it, encrypts it when the writer has an encryptor, and then
 * emits the dictionary and the bytes. When the document adds the attachment, AddNotify adds its
 * file specification as well.
 */
using System;
using System.IO;
using System.Collections.Generic;

using Obmevel.PDF.Atoms;

namespace Obmevel.PDF {
    internal class Attachment : Obmevel.PDF.Object {
        private int _index;
        private string _name;
        private string _mimeType;
        private string _description;
        private System.IO.Stream _content;
        private FileSpecification _fs;

        /// <summary>
        /// Name and content are required; mime type and description may be null, and a null or
        /// empty mime type just leaves out Subtype on write.
        /// </summary>
        public Attachment(int index, string name, string mimeType, string description, System.IO.Stream content) {
            if (name == null) throw new ArgumentNullException("name");
            if (content == null) throw new ArgumentNullException("content");

            _index = index; 
            _name = name; 
            _mimeType = mimeType; 
            _description = description; 
            _content = content; 
            _fs = new FileSpecification(this); 
        }

        public string Name { get { return _name; } }
        public string MimeType { get { return _mimeType; } }
        public string Description { get { return _description; } }
        public FileSpecification FileSpecification { get { return _fs; } }

        public override void AddNotify() {
            base._document.Add(_fs);
        }

        /// <summary>
        /// Index 3 gives "Attachment3".
        /// </summary>
        public string ResourceName() {
            return "Attachment" + _index.ToString();
        }

        public override void Write(Writer writer) {
            // Header
            writer.Write(_id);
            writer.Write(" 0 obj");
            writer.Write((byte)'\n');

            // Main dictionary
            Dictionary dMain = new Dictionary();
                dMain.WrapBound = 1;
                dMain.Add(new Name("Type"), new Name("EmbeddedFile"));
                if (!string.IsNullOrEmpty(_mimeType)) 
                    dMain.Add(new Name("Subtype"), new Name(_mimeType));
                    
                // Params
                _content.Position = 0;
                    Dictionary dParams = new Dictionary();
                        // Size records the uncompressed length, while Length below holds the
                        // stored bytes after compression and encryption.
                        dParams.Add(new Name("Size"), new Integer((int)_content.Length));
                    dMain.Add(new Name("Params"), dParams);

                // Content
                MemoryStream msContent = _document.FlateCompressor.Deflate(_content);
                Encryptor encryptor = writer.Encryptor;
                if (encryptor != null) { 
                    // The cipher reads from the current position, so the freshly deflated stream
                    // is rewound first.
                    msContent.Position = 0;
                    msContent = encryptor.Cipher.Encrypt(msContent, encryptor.Key, encryptor.Document.Cipher); 
                }
                // The content is dropped after use, so Write can run only once per attachment.
                _content = null;

                dMain.Add(new Name("Length"), new Long(msContent.Length));
                dMain.Add(new Name("Filter"), new Name("FlateDecode"));

                dMain.Write(writer);

            // Stream
            writer.Write((byte)'\n');
            writer.Write("stream");
            // The stream keyword and the data each end in a carriage return and line feed, which
            // Length does not count.
            writer.Write((byte)0x0d);
            writer.Write((byte)'\n');
            writer.WriteUnchecked(msContent.ToArray());
            writer.Write((byte)0x0d);
            writer.Write((byte)'\n');
            writer.Write("endstream");
            writer.Write((byte)'\n');

            // Footer
            writer.Write("endobj");
            writer.Write((byte)'\n');
        }
    }

    internal class AttachmentCollection : List<Attachment> {
    }
}
