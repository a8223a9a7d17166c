/*
 * Writes the document catalog, the root object that references the page tree, the outline, the
 * viewer preferences, and optionally the embedded files and form dictionary. The document creates
 * it with the required parts and sets EmbeddedFiles and AcroForm during generation, before any
 * object is written.
 */
using System;
using System.Collections.Generic;

using Obmevel.PDF.Atoms;

namespace Obmevel.PDF {
    internal class Catalog : Obmevel.PDF.Object {
        private PageCollection _pages;
        private Bookmark _bookmarks;
        private ViewerPreferences _vp;
        private EmbeddedFiles _ef;
        private AcroForm _af;

        /// <summary>
        /// Pages, bookmarks and viewer preferences are required because Write always references
        /// them.
        /// </summary>
        public Catalog(PageCollection pages, Bookmark bookmarks, ViewerPreferences vp) {
            if (pages == null) throw new ArgumentNullException("pages");
            if (bookmarks == null) throw new ArgumentNullException("bookmarks");
            if (vp == null) throw new ArgumentNullException("vp");

            _pages = pages; 
            _bookmarks = bookmarks; 
            _vp = vp;
        }

        public EmbeddedFiles EmbeddedFiles { get { return _ef; } set { _ef = value; } }
        public AcroForm AcroForm { get { return _af; } set { _af = value; } }
        
        public override void Write(Writer writer) {
            // Header
            writer.Write(_id);
            writer.Write(" 0 obj");
            writer.Write((byte)'\n');

            Dictionary dict = new Dictionary();
                dict.WrapBound = 1;
                dict.Add(new Name("Type"), new Name("Catalog"));
                // Maps the document's display mode to a PageMode name; a value outside these five
                // cases writes no PageMode entry.
                switch (_document.DisplayMode) {
                    case DisplayMode.Default: {
                        dict.Add(new Name("PageMode"), new Name("UseNone")); 
                        break;
                    }
                    case DisplayMode.Bookmarks: {
                        dict.Add(new Name("PageMode"), new Name("UseOutlines")); 
                        break;
                    }
                    case DisplayMode.Thumbnails: {
                        dict.Add(new Name("PageMode"), new Name("UseThumbs")); 
                        break;
                    }
                    case DisplayMode.Attachments: {
                        dict.Add(new Name("PageMode"), new Name("UseAttachments")); 
                        break;
                    }
                    case DisplayMode.FullScreen: {
                        dict.Add(new Name("PageMode"), new Name("FullScreen")); 
                        break;
                    }
                }
                // Each Reference needs its target's object id, which the document assigns when the
                // object is added.
                dict.Add(new Name("Pages"), new Reference(_pages));
                dict.Add(new Name("Outlines"), new Reference(_bookmarks));
                // Embedded files go in an inline Names dictionary rather than a separate object,
                // with its EmbeddedFiles entry pointing at the EmbeddedFiles object.
                if (_ef != null) {
                    Dictionary dictNames = new Dictionary();
                        dictNames.Add(new Name("EmbeddedFiles"), new Reference(_ef));
                        dict.Add(new Name("Names"), dictNames);
                }
                dict.Add(new Name("ViewerPreferences"), new Reference(_vp));
                // AcroForm is present only when the document is signed, because generation sets it
                // only in that case.
                if (_af != null) dict.Add(new Name("AcroForm"), new Reference(_af));
                dict.Write(writer);

            // Footer
            writer.Write((byte)'\n');
            writer.Write("endobj");
            writer.Write((byte)'\n');
        }
    }
}
