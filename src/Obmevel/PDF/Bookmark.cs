/*
 * Builds the document outline as a tree of bookmark objects. A parameterless instance is the root
 * outline dictionary, and AddBookmark adds children that point to a page position. Each node keeps
 * its children in order and writes links to its parent, its first and last child, its siblings,
 * and a count of visible descendants.
 */
using System;
using System.Collections.Generic;

using Obmevel.PDF.Atoms;

namespace Obmevel.PDF {
    internal class Bookmark : Obmevel.PDF.Object, IBookmark {
        private Bookmark _parent;
        private Destination _destination;
        private string _title;
        private bool _opened;
        private BookmarkCollection _content;

        public Bookmark() : base() { 
            _content = new BookmarkCollection(); 
        }

        public Bookmark(Bookmark parent, Destination destination, string title, bool opened) : this() {
            _parent = parent; 
            _destination = destination; 
            _title = title; 
            _opened = opened; 
        }

        private bool Opened { get { return _opened; } }
        private BookmarkCollection Content { get { return _content; } }
        /// <summary>
        /// Counts the descendants shown while this item is open: a closed or childless child counts
        /// one, and an open child counts one plus its own count. Child A closed with two kids and
        /// child B open with three leaves give 1 + (1 + 3) = 5, which becomes -5 when this item is
        /// closed.
        /// </summary>
        private int Count { 
            get {
                int count = 0;
                for (int i = 0, l = _content.Count; i < l; i++) {
                    Bookmark b = _content[i];
                    if (!b.Opened || b.Content.Count == 0) count++;
                    else count += 1 + b.Count;
                }
                if (!_opened) count = -count;
                return count;
            } 
        }

        public IBookmark AddBookmark(int pageIndex, float x, float y, string title, bool opened) {
            if (title == null) throw new ArgumentNullException("title");

            Page page = _document.Pages[pageIndex];
            // Flips y against the page height because PDF page space has its origin at the bottom
            // left; on a 792-point page, y 100 becomes 692.
            Bookmark b = new Bookmark(this, new Destination(page, x, page.Height - y), title, opened);
            _content.Add(b);
            // Registering the new item with the document gives it an object id, so References to
            // it can be written.
            _document.Add(b);
            return b;
        }
        
        public override void Write(Writer writer) {
            // Header
            writer.Write(_id);
            writer.Write(" 0 obj");
            writer.Write((byte)'\n');

            // Dictionary
            Dictionary dict = new Dictionary();
                dict.WrapBound = 1;
                // Only the root has no parent; it is written as the Outlines dictionary, without a
                // title or destination.
                if (_parent == null) {
                    dict.Add(new Name("Type"), new Name("Outlines"));
                }
                else {
                    dict.Add(new Name("Parent"), new Reference(_parent));
                    if (_title != null) dict.Add(new Name("Title"), new Atoms.String(_title));
                    if (_destination != null) dict.Add(new Name("Dest"), _destination);
                }
                int cCount = _content.Count;
                if (cCount > 0) {
                    dict.Add(new Name("First"), new Reference(_content[0]));
                    dict.Add(new Name("Last"), new Reference(_content[cCount - 1]));
                }
                int count = Count;
                if (_parent != null) {
                    cCount = _parent.Content.Count;
                    // Prev and Next come from this item's position in its parent's list, so the
                    // first child has no Prev and the last has no Next.
                    int index = _parent.Content.IndexOf(this);
                    if (index != -1) {
                        if (index > 0) dict.Add(new Name("Prev"), new Reference(_parent.Content[index - 1]));
                        if (index < (cCount - 1)) dict.Add(new Name("Next"), new Reference(_parent.Content[index + 1]));
                    }
                    if (count != 0) dict.Add(new Name("Count"), new Integer(count));
                }
                else {
                    // The root's count is always written as positive, and a zero count is left
                    // out.
                    if (count < 0) count = -count;
                    if (count != 0) dict.Add(new Name("Count"), new Integer(count));
                }
                dict.Write(writer);

            // Footer
            writer.Write((byte)'\n');
            writer.Write("endobj");
            writer.Write((byte)'\n');
        }
    }

    internal class BookmarkCollection : List<Bookmark> {
    }
}
