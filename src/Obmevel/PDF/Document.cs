/*
 * Gathers the document's PDF objects in one ordered list and writes them out as a complete file.
 * Add gives each object a 1-based id from its position and lets it register dependent objects. The
 * Get methods cache fonts, images, graphics states, patterns and URI actions, so repeated requests
 * share one object. Generate adds embedded-file, form and encryption objects as needed, writes
 * each object while recording its byte offset, and ends with the cross-reference table and
 * trailer, then releases the document's state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Permissions;

using Obmevel.Graphics;
using Obmevel.PDF.Atoms;

namespace Obmevel.PDF {
    public partial class Document : IPageCollection {
        // Main settings
        private DisplayMode _displayMode;
        private CipherType _cipher;
        private Permissions _permissions;
        private string _owner;
        private string _user;

        // Hierarchy
        private ObjectCollection _content;
        /// <summary>
        /// These are running counters for resource numbering: [0] fonts, [1] images, [2] graphics
        /// states, [3] patterns, [4] attachments. Each is pre-incremented, so the first resource of
        /// each kind gets 1.
        /// </summary>
        private int[] _indexes;
        private List<Font> _fonts;
        private Dictionary<Obmevel.Graphics.Image, PDF.Image> _imageHash;
        private Dictionary<Obmevel.Graphics.Brush, Pattern> _patternHash;
        private Dictionary<string, URIAction> _uriHash;
        private Info _info;
        private PageCollection _pages;
        private Bookmark _bookmarks;
        private AttachmentCollection _attachments;
        private ViewerPreferences _vp;
        private Catalog _catalog;
        private Signature _signature;

        // Compressors
        private Compression.Flate.Deflater.Engine _flateCompressor;
        private Compression.CCITT.Engine _ccittCompressor;

        // Custom file buffer
        private Obmevel.Utils.FileBuffer _fb;
        
        public Document() {
            // Main settings
            _displayMode = DisplayMode.Default;
            _cipher = CipherType.Default;
            _permissions = new Permissions();

            // Hierarchy
            _content = new ObjectCollection();
            _indexes = new int[5];
            _fonts = new List<Font>(25);
            _fontHash = new Dictionary<Obmevel.Graphics.Font.ShortHashKey, Font>(100);
            _imageHash = new Dictionary<Obmevel.Graphics.Image, PDF.Image>(100);
            _egStateHash = new Dictionary<ExtGState.HashKey, ExtGState>(100);
            _patternHash = new Dictionary<Obmevel.Graphics.Brush, Pattern>(100);
            _uriHash = new Dictionary<string, URIAction>(100);
            _info = new Info();
            _pages = new PageCollection();
            _bookmarks = new Bookmark();
            _attachments = new AttachmentCollection();
            _vp = new ViewerPreferences();
            _catalog = new Catalog(_pages, _bookmarks, _vp);

            // Adding objects to document
            Add(_catalog);
            Add(_info);
            Add(_pages);
            Add(_bookmarks);
            Add(_vp);
        }

        public DisplayMode DisplayMode { get { return _displayMode; } set { _displayMode = value; } }
        public CipherType Cipher { get { return _cipher; } set { _cipher = value; } }
        public IPermissions Permissions { get { return _permissions; } }
        public string Owner { get { return _owner; } set { _owner = value; } }
        public string User { get { return _user; } set { _user = value; } }

        public IInfo Info { get { return _info; } }
        internal PageCollection Pages { get { return _pages; } }
        int IPageCollection.Count { get { return _pages.Count; } }
        IPage IPageCollection.this[int index] { get { return _pages[index]; } }

        System.Collections.Generic.IEnumerator<IPage> System.Collections.Generic.IEnumerable<IPage>.GetEnumerator() {
            return new PageEnumerator(_pages);
        }
        IEnumerator IEnumerable.GetEnumerator() {
            return new PageEnumerator(_pages);
        }

        public IViewerPreferences ViewerPreferences { get { return _vp; } }

        /// <summary>
        /// Both compressors are created on first use and kept until Generate releases them.
        /// </summary>
        internal Compression.Flate.Deflater.Engine FlateCompressor { get { if (_flateCompressor == null) _flateCompressor = new Compression.Flate.Deflater.Engine(); return _flateCompressor; } }
        internal Compression.CCITT.Engine CCITTCompressor { get { if (_ccittCompressor == null) _ccittCompressor = new Compression.CCITT.Engine(); return _ccittCompressor; } }

        public Obmevel.Utils.FileBuffer FileBuffer { get { return _fb; } set { _fb = value; } }

        public IPage AddPage() {
            return AddPage(612.0f, 792.0f); // Letter: 8.5in x 11in
        }
        public IPage AddPage(float width, float height) {
            if (width <= 0) throw new ArgumentOutOfRangeException("width", "(0.0, ...]");
            if (height <= 0) throw new ArgumentOutOfRangeException("height", "(0.0, ...]");

            Page p = new Page(_pages, width, height);
            _pages.Add(p);
            Add(p);
            return p;
        }
        public IBookmark AddBookmark(int pageIndex, float x, float y, string title, bool opened) {
            if (title == null) throw new ArgumentNullException("title");

            return _bookmarks.AddBookmark(pageIndex, x, y, title, opened);
        }
        public void AttachFile(string fileName, string name, string mimeType, string description) {
            if (fileName == null) throw new ArgumentNullException("fileName");
            if (name == null) throw new ArgumentNullException("name");

            // The whole file is read into memory when it is attached.
            FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            int size = (int)fs.Length;
            byte[] buffer = new byte[size];
            fs.Read(buffer, 0, size);
            fs.Close();

            _attachments.Add(new Attachment(++_indexes[4], name, mimeType, description, new MemoryStream(buffer)));
        }
        public void AttachFile(System.IO.Stream stream, string name, string mimeType, string description) {
            if (stream == null) throw new ArgumentNullException("stream");
            if (name == null) throw new ArgumentNullException("name");

            // The stream itself is kept and read only when the attachment is written, which
            // rewinds it, so it must stay open and seekable until Generate.
            _attachments.Add(new Attachment(++_indexes[4], name, mimeType, description, stream));
        }
        public void Sign(X509Certificate2 certificate, string reason, string location, string contactInfo) {
            if (certificate == null) throw new ArgumentNullException("certificate");

            // Only the first call takes effect; later certificates are ignored.
            if (_signature == null)
                _signature = new Signature(certificate, reason, location, contactInfo);
        }

        /// <summary>
        /// Looks up a font in two steps: first by the font's short hash key, then by the internal
        /// name of a freshly built font among those already known. A match in either step returns
        /// the existing font, and embed and subset flags are only ever switched on. A name match
        /// does not add the key to the hash, and the counter still advances for the discarded font,
        /// so font numbers can skip.
        /// </summary>
        internal Font GetFont(Obmevel.Graphics.Font font, bool embed, bool subset) {
            Obmevel.Graphics.Font.ShortHashKey key = font.GetShortHashKey();
            Font f;
            if (_fontHash.ContainsKey(key)) {
                f = _fontHash[key];
                if (embed) f.Embed = true;
                if (subset) f.Subset = true;
                return f;
            }
        
            f = new Font(++_indexes[0], font.ToStream());
            f.Document = this;
            string internalName = f.InternalName;
            foreach (Font o in _fonts) {
                if (internalName == o.InternalName) {
                    if (embed) o.Embed = true;
                    if (subset) o.Subset = true;
                    return o;
                }
            }
            if (embed) f.Embed = true;
            if (subset) f.Subset = true;
            _fonts.Add(f);
            _fontHash.Add(key, f);
            return f;
        }

        /// <summary>
        /// Images are cached by image instance, so passing the same object twice yields one PDF
        /// image.
        /// </summary>
        internal PDF.Image GetImage(Obmevel.Graphics.Image image) {
            if (_imageHash.ContainsKey(image)) return _imageHash[image];

            PDF.Image i = new PDF.Image(++_indexes[1], image);
            _imageHash.Add(image, i);
            Add(i);
            return i;
        }
        /// <summary>
        /// One graphics state object exists for each distinct pair of stroke and fill opacity.
        /// </summary>
        internal ExtGState GetExtGState(float strokeOpacity, float fillOpacity) {
            ExtGState.HashKey key = new ExtGState.HashKey(strokeOpacity, fillOpacity);
            if (_egStateHash.ContainsKey(key)) return _egStateHash[key];
        
            ExtGState eg = new ExtGState(++_indexes[2], strokeOpacity, fillOpacity);
            _egStateHash.Add(key, eg);
            Add(eg);
            return eg;
        }
        /// <summary>
        /// Patterns are cached by brush, and the matrix includes the page transformation in effect
        /// at the first request; later requests for the same brush return that pattern unchanged.
        /// </summary>
        internal Pattern GetPattern(Obmevel.Graphics.Brush brush, Page page) {
            if (_patternHash.ContainsKey(brush)) return _patternHash[brush];

            Pattern p = null;
            switch (brush.Type) {
                case BrushType.LinearGradientDirect: {
                    LinearGradientDirectBrush b = (LinearGradientDirectBrush)brush;

                    // The axial shading runs along the x axis from the rectangle's left edge
                    // across its width; the brush transform and the page transformation then place
                    // it.
                    Obmevel.Graphics.Rectangle rect = new Obmevel.Graphics.Rectangle(b.Rectangle.X, 0.0f, b.Rectangle.Width, 0.0f);
                    AxialShading sh = new AxialShading(rect, b.Blend.Complete());
                        Matrix m = new Matrix();
                        m.Multiply(b.Transform, MatrixOrder.Append);
                        m.Multiply(page.Graphics.Transformation, MatrixOrder.Append);
                    p = new ShadingPattern(++_indexes[3], sh);
                    p.Matrix = m;
                    break;
                }
                case BrushType.RadialGradientDirect: {
                    RadialGradientDirectBrush b = (RadialGradientDirectBrush)brush;

                    // An elliptical gradient is drawn as a circle of the larger radius and
                    // squashed by the matrix below. The focus offset is divided by the same ratios
                    // so the scaling brings it back. RadiusX 20 and RadiusY 10 give r 20, hr 1 and
                    // vr 0.5, so a focus 3 above the centre moves to 6, which the 0.5 scale
                    // returns to 3.
                    float r = Math.Max(b.RadiusX, b.RadiusY);
                    float hr = b.RadiusX / r;
                    float vr = b.RadiusY / r;
                    Point f = b.Focus.Clone();
                    f.X = b.Center.X + ((f.X - b.Center.X) / hr);
                    f.Y = b.Center.Y + ((f.Y - b.Center.Y) / vr);
                    RadialShading sh = new RadialShading(b.Center, r, f, b.Blend.Complete());
                        Matrix m = new Matrix();
                            // Moves the centre to the origin, scales by hr and vr, moves back,
                            // then applies the brush transform and the page transformation.
                            m.Multiply(new Matrix(1.0f, 0.0f, 0.0f, 1.0f, -b.Center.X, -b.Center.Y), MatrixOrder.Append);
                            m.Multiply(new Matrix(hr, 0.0f, 0.0f, vr, 0.0f, 0.0f), MatrixOrder.Append);
                            m.Multiply(new Matrix(1.0f, 0.0f, 0.0f, 1.0f, b.Center.X, b.Center.Y), MatrixOrder.Append);
                            m.Multiply(b.Transform, MatrixOrder.Append);
                            m.Multiply(page.Graphics.Transformation, MatrixOrder.Append);
                    p = new ShadingPattern(++_indexes[3], sh);
                    p.Matrix = m;
                    break;
                }
                case BrushType.TextureDirect: {
                    TextureDirectBrush b = (TextureDirectBrush)brush;
                        Matrix m = new Matrix();
                        m.Multiply(b.Transform, MatrixOrder.Append);
                        m.Multiply(page.Graphics.Transformation, MatrixOrder.Append);
                    p = new TilingPattern(++_indexes[3], b.Image);
                    p.Matrix = m;
                    break;
                }
                case BrushType.Hatch: {
                    HatchBrush b = (HatchBrush)brush;
                        Obmevel.Graphics.Color bc = b.BackColor;
                        Obmevel.Graphics.Color fc = b.ForeColor;
                        // Each byte of the style pattern is one row of an 8-pixel-wide tile, read
                        // from the high bit: a set bit paints the fore color and a clear bit the
                        // back color. So 0x81 gives one fore pixel, six back pixels and one fore
                        // pixel.
                        byte[] stylePattern = b.GetStylePattern();
                        int rows = stylePattern.Length;
                    Obmevel.Graphics.Image output = new Obmevel.Graphics.Image(8, rows);
                        output.Preferences.Compressor = Obmevel.Graphics.Image.Compressors.Flate;
                        for (int y = 0; y < rows; y++) {
                            byte t = stylePattern[y];
                            for (int x = 0; x < 8; x++) {
                                if ((t & 0x80) == 0) output.SetPixel(x, y, bc);
                                else output.SetPixel(x, y, fc);
                                t <<= 1;
                            }
                        }
                    p = new TilingPattern(++_indexes[3], output);
                    break;
                }
                    
            }
            _patternHash.Add(brush, p);
            Add(p);
            return p;
        }
        /// <summary>
        /// There is one action object for each distinct URI string.
        /// </summary>
        internal URIAction GetURI(string reference) {
            if (_uriHash.ContainsKey(reference)) return _uriHash[reference];
        
            URIAction action = new URIAction(reference);
            _uriHash.Add(reference, action);
            Add(action);
            return action;
        }

        internal void Add(IObject obj) {
            // Ids start at 1 because cross-reference entry 0 is the free-list head that Generate
            // writes. AddNotify runs after the object is stored, so anything it adds gets the
            // following ids.
            obj.Id = _content.Count + 1;
            obj.Document = this;
            _content.Add(obj);
            obj.AddNotify();
        }

        public MemoryStream Generate() {
            MemoryStream outputStream = new MemoryStream();
            Generate(outputStream);
            return outputStream;
        }

        public void Generate(string fileName) {
            if (fileName == null) throw new ArgumentNullException("fileName");

            // FileMode.Create replaces an existing file.
            FileStream fs = new FileStream(fileName, FileMode.Create);
            Generate(fs);
            fs.Close();
        }

        public void Generate(System.IO.Stream stream) {
            if (stream == null) throw new ArgumentNullException("stream");

            // The version starts at 1.4 and is raised to 1.6 when attachments, a signature or AES
            // encryption are used.
            string v = "1.4";

            // Fonts marked for embedding load their data before the header is written.
            foreach (Font f in _fonts) {
                if (f.Embed) f.EmbedData();
            }

            // The embedded-files object is added only now, once all attachments are known, and the
            // catalog points to it before it is written.
            if (_attachments.Count > 0) {
                EmbeddedFiles ef = new EmbeddedFiles(_attachments);
                Add(ef);
                _catalog.EmbeddedFiles = ef;
                v = "1.6";
            }

            AcroForm af;
            Writer writer;
            if (_signature != null) {
                af = new AcroForm(_signature);
                Add(af);
                _catalog.AcroForm = af;
                // A signed document is first written to memory, so the signature can be applied to
                // the finished bytes before they are copied to the caller's stream.
                writer = new Writer(new MemoryStream());
                v = "1.6";
            }
            else {
                writer = new Writer(stream);
            }

            Encrypt encrypt = null;
            Encryptor encryptor = null;
            // Encryption is used when either password is set or any permission is restricted. The
            // Encrypt object is added before writing, so it gets an id and is written with the
            // rest.
            if (_owner != null || _user != null || _permissions.Restricted()) {
                encrypt = new Encrypt(_owner, _user);
                encryptor = new Encryptor(this);
                Add(encrypt);
                encrypt.CreateKeys(encryptor);
                writer.Encryptor = encryptor;
                if (_cipher == CipherType.AES) v = "1.6";
            }
        
            List<XRef> xref = new List<XRef>();

            // Writing document
            writer.Write("%PDF-" + v);
            writer.Write((byte)'\n');
            writer.Write((byte)'%');
            // Non-ASCII bytes in a comment after the header mark the file as binary, as PDF files
            // usually do.
            writer.Write((byte)0xe2); writer.Write((byte)0xe3); writer.Write((byte)0xcf); writer.Write((byte)0xd3);
            writer.Write((byte)'\n');
            // The assembly version is read under an asserted unrestricted file permission, which
            // is reverted right after.
            FileIOPermission iop = new FileIOPermission(PermissionState.Unrestricted);
            iop.Assert();
            Version ver = Assembly.GetExecutingAssembly().GetName().Version;
            CodeAccessPermission.RevertAssert();
            writer.Write("%--------------------------------------------"); writer.Write((byte)'\n');
            writer.Write("%");
            writer.Write(" Created with Obmevel Report Writer ");
                writer.Write(ver.Major); writer.Write("."); 
                writer.Write(ver.Minor); writer.Write(".");
                writer.Write(ver.Build);
                writer.Write((byte)'\n');
            writer.Write("%--------------------------------------------"); writer.Write((byte)'\n');

            // Counter is the number of bytes written so far, so offset is where the first object
            // starts.
            int offset = writer.Counter;

            // Entry 0 is the head of the free list, with generation 65535.
            xref.Add(new XRef(0, 65535));

            foreach (IObject o in _content) {
                // The key is updated for each object id before that object is written, because
                // standard PDF security derives each object's key from its number.
                if (encryptor != null) encryptor.UpdateKey(o.Id);
                // Each entry records the offset before its object is written, so the entries line
                // up with ids 1, 2, 3 and so on, in _content order.
                xref.Add(new XRef(offset, 0));
                o.Write(writer);
                // After the loop, offset is the start of the xref table, which startxref uses
                // later.
                offset = writer.Counter;
            }

            writer.Write("xref");
            writer.Write((byte)'\n');
            // A single subsection covers ids 0 to xref.Count - 1.
            writer.Write("0 ");
            writer.Write(xref.Count);
            writer.Write((byte)'\n');
            foreach (XRef x in xref) {
                writer.Write(x.ResourceName());
                writer.Write((byte)'\n');
            }

            writer.Write("trailer");
            writer.Write((byte)'\n');
            writer.Write("<<");
            writer.Write((byte)'\n');
            writer.Write("/Size ");
            writer.Write(xref.Count);
            writer.Write((byte)'\n');
            writer.Write("/Root ");
            Reference r = new Reference(_catalog);
            r.Write(writer);
            writer.Write((byte)'\n');
            writer.Write("/Info ");
            r = new Reference(_info);
            r.Write(writer);
            writer.Write((byte)'\n');
            if (encrypt != null) {
                writer.Write("/Encrypt ");
                r = new Reference(encrypt);
                r.Write(writer);
                writer.Write((byte)'\n');
                // The file identifier from the Encrypt object is written twice, as both elements
                // of the ID array.
                writer.Write("/ID [");
                new Literal(encrypt.FileId).Write(writer);
                new Literal(encrypt.FileId).Write(writer);
                writer.Write("]");
                writer.Write((byte)'\n');
            }
            writer.Write(">>");
            writer.Write((byte)'\n');
            writer.Write("startxref");
            writer.Write((byte)'\n');
            writer.Write(offset);
            writer.Write((byte)'\n');
            writer.Write("%%EOF");        
        
            // Apply works on the buffered bytes, and only after that is the whole file copied to
            // the caller's stream.
            if (_signature != null) {
                _signature.Apply(writer);
                byte[] buffer = ((MemoryStream)writer.Stream).ToArray();
                stream.Write(buffer, 0, buffer.Length);
            }
            
            // Release memory
            _content = null;
            _fonts = null;
            _fontHash = null;
            _imageHash = null;
            _egStateHash = null;
            _patternHash = null;
            _uriHash = null;
            _catalog = null;
            _info = null;
            _pages = null;
            _bookmarks = null;
            _attachments = null;
            _vp = null;
            _flateCompressor = null;
            _ccittCompressor = null;
            _signature = null;
        }
    }
}
