/*
 * Collects what one fixed page needs: its size, the markup stream its Graphics object writes into,
 * the fonts, images and targets the page uses, its hyperlinks and an optional thumbnail. Fonts,
 * images and targets come from the Document, which shares them across pages; the page keeps its
 * own set so that its list names each one once. Attach moves the markup into the document's file
 * buffer to save memory, and Detach brings it back. FixContent needs the markup in memory, because
 * it splices target and link Paths in front of the closing tags. Cleanup drops every reference.
 */
using System;
using System.Collections.Generic;

using Obmevel.Graphics;
using static Obmevel.Utils.FileBuffer;

namespace Obmevel.XPS
{
    /// <summary>
    /// Page.
    /// </summary>
    internal partial class Page : IPage
    {
        private Document                _document;
        private float                   _width;
        private float                   _height;
        private Graphics                _graphics;
        private System.IO.MemoryStream  _stream;
        private Obmevel.Graphics.Image  _thumbnail;
        
        private Utils.HashSet<Font>     _fonts;
        private Utils.HashSet<Image>    _images;
        private Utils.HashSet<Target>   _targets;
        private List<Hyperlink>         _hyperlinks;
        /// <summary>
        /// The most recent hyperlink, and the only one a new rectangle is tried against, so a
        /// rectangle that doesn't merge starts a new entry.
        /// </summary>
        private Hyperlink               _hyperlink;
        
        
        public Page(Document document, float width, float height)
        {
            _document   = document;
            _width      = width;
            _height     = height;
            _stream     = new System.IO.MemoryStream();
            
            _fonts      = new Utils.HashSet<Font>();
            _images     = new Utils.HashSet<Image>();
            _targets    = new Utils.HashSet<Target>();
            _hyperlinks = new List<Hyperlink>();
            
            _graphics = new Graphics(this);
        }

        
        public Document Document
        {
            get { return _document; }
        }
        

        public float Width
        {
            get { return _width; }
        }
        
        
        public float Height
        {
            get { return _height; }
        }
        
        
        public System.IO.MemoryStream Stream
        {
            get { return _stream; }
        }
        
        
        public IGraphics Graphics
        {
            get { return _graphics; }
        }
        
        
        public List<Font> Fonts
        {
            get { return _fonts.Items; }
        }
        
        
        public List<Image> Images
        {
            get { return _images.Items; }
        }
        
        
        public List<Target> Targets
        {
            get { return _targets.Items; }
        }
        
        
        public Obmevel.Graphics.Image Thumbnail
        {
            get { return _thumbnail; }
        }
        

        public void AttachThumbnail(Obmevel.Graphics.Image image)
        {
            _thumbnail = image;
        }
        
        
        public void AddHyperlink(Rectangle rectangle, Action action)
        {
            // A null _hyperlink means the page has no link yet. After a failed merge, the new
            // Hyperlink becomes the candidate for the next call.
            if (_hyperlink == null || !_hyperlink.TryMerge(rectangle, action))
            {
                _hyperlink = new Hyperlink(rectangle, action);
                _hyperlinks.Add(_hyperlink);
            }
        }
        
        
        public Font GetFont(Obmevel.Graphics.Font font)
        {
            Font res = _document.GetFont(font);
            // The Contains check keeps the page's list free of duplicates when a font is used many
            // times; GetImage and GetTarget follow the same pattern.
            if (!_fonts.Contains(res))
            {
                _fonts.Add(res);
            }
            return res;
        }


        public Image GetImage(Obmevel.Graphics.Image image, Obmevel.Graphics.Color transparentColor)
        {
            Image res = _document.GetImage(image, transparentColor);
            if (!_images.Contains(res))
            {
                _images.Add(res);
            }
            return res;
        }

        
        public Target GetTarget(float x, float y)
        {
            Target res = _document.GetTarget(this, x, y);
            if (!_targets.Contains(res))
            {
                _targets.Add(res);
            }
            return res;
        }
        
        
        /// <summary>
        /// Attach page to file buffer to prevent high memory usage.
        /// </summary>
        public void Attach()
        {
            // Does nothing without a file buffer or when already attached; a set marker is what
            // marks the page as attached.
            if (_document.FileBuffer != null && _marker == null)
            {
                // The length prefix lets Detach read back exactly this page's block, and Close
                // returns the marker that locates the block in the buffer.
                IWriter writer = _document.FileBuffer.GetWriter();

                // read all stream data
                byte[] data = _stream.ToArray();

                // first - write page length
                writer.WriteInt(data.Length);
                // then write page data
                writer.WriteBlock(data);

                // set back stream to null
                _stream = null;

                // create stream marker
                _marker = writer.Close();
            }
        }


        public void Detach()
        {
            if (_marker != null)
            {
                IReader reader = _marker.FileBuffer.GetReader(_marker);

                int dataLength = reader.ReadInt();
                byte[] data = reader.ReadBlock(dataLength);

                // The restored stream is left at its end, so later writes append after the old
                // markup, just as before Attach.
                _stream = new System.IO.MemoryStream();
                _stream.Write(data, 0, data.Length);

                _marker = null;
            }
        }


        /// <summary>
        /// Fix content of page.
        /// </summary>
        public void FixContent()
        {
            if (_targets.Count == 0 && _hyperlinks.Count == 0)
            {
                return;
            }
            // the markup's line breaks are the platform's (\r\n on Windows, where "\r\n\t</Canvas>\r\n</FixedPage>" is 0x1a bytes)
            int nl = System.Environment.NewLine.Length;
            // 0x16 counts the tab and both closing tags (1 + 9 + 12 characters); each of the two
            // line breaks adds nl more bytes.
            int tailLength = 0x16 + 2 * nl;

            // target stream
            System.IO.MemoryStream target = new System.IO.MemoryStream();
            Writer                 writer = new Writer(target);

            // A and B are throwaway wrappers. Nesting the Paths two levels deep makes the writer
            // indent them like children of the page's Canvas, and the wrapper bytes are cut off
            // before splicing.
            writer.StartElement("A");
            writer.StartElement("B");

            // for each target write rectangle path
            foreach (Target tg in _targets.Items)
            {
                // Each target becomes a 1×1 square at its point, named so that goto links can
                // address it by fragment.
                Path path = new Path();

                path.MoveTo(tg.X, tg.Y);
                path.LineTo(tg.X + 1, tg.Y);
                path.LineTo(tg.X + 1, tg.Y + 1);
                path.LineTo(tg.X, tg.Y + 1);
                path.ClosePath();
                
                writer.StartElement("Path");
                writer.SetAttribute("Name", tg.ResourceName());
                writer.SetAttribute("Data", Utils.Converter.ToString(path));
                // #00000000 has zero alpha, so the square is not visible.
                writer.SetAttribute("Stroke", "#00000000");
                writer.SetAttribute("StrokeThickness", "1");
                writer.EndElement();
            }
            
            // for each hyperlink - way same
            foreach (Hyperlink hl in _hyperlinks)
            {
                Path path = new Path();

                Rectangle rectangle = hl.Rectangle;
                Action    action    = hl.Action;
                
                path.MoveTo(rectangle.X, rectangle.Y);
                path.LineTo(rectangle.X + rectangle.Width, rectangle.Y);
                path.LineTo(rectangle.X + rectangle.Width, rectangle.Y + rectangle.Height);
                path.LineTo(rectangle.X, rectangle.Y + rectangle.Height);
                path.ClosePath();
                
                writer.StartElement("Path");
                
                // A goto link points at the target's name inside the fixed document. Any other
                // action type is read as a URIAction and its URI is used directly.
                if (action.Type == ActionType.Goto)
                {
                    writer.SetAttribute("FixedPage.NavigateUri", "../FixedDocument.fdoc#" + ((GotoAction)hl.Action).Target.ResourceName());
                }
                else
                {
                    writer.SetAttribute("FixedPage.NavigateUri", ((URIAction)hl.Action).URI);
                }
                
                writer.SetAttribute("Data", Utils.Converter.ToString(path));
                // The fully transparent fill keeps the area clickable while drawing nothing.
                writer.SetAttribute("Fill", "#00000000");
                
                writer.EndElement();
            }

            writer.EndElement();
            writer.EndElement();

            writer.Flush();

            // The tail is read out, the Paths are written from where it began, and the tail is
            // written again after them, so the Paths end up just before the closing Canvas tag.
            int marker = (int)_stream.Length - tailLength;

            byte[] footer = new byte[tailLength];

            _stream.Position = marker;
            _stream.Read(footer, 0, tailLength);
            _stream.Position = marker;
            // Skipping 10 + nl bytes drops the UTF-8 byte-order mark, <A>, a line break and the
            // tabbed <B>. Cutting 9 + 2 × nl bytes drops two line breaks, the tabbed </B> and
            // </A>. With nl = 2 that is 12 leading and 13 trailing bytes, and each Path keeps its
            // own leading line break and two-tab indent.
            _stream.Write(target.ToArray(), 10 + nl, (int)target.Length - (10 + nl) - (9 + 2 * nl));
            _stream.Write(footer, 0, tailLength);
        }


        public void Cleanup()
        {
            // After this, Stream, Graphics and Thumbnail return null, and Fonts, Images and
            // Targets throw NullReferenceException.
            _stream      = null;
            _graphics    = null;
            _thumbnail   = null;
            _fonts       = null;
            _images      = null;
            _targets     = null;
            _hyperlinks  = null;
        }
    }
}
