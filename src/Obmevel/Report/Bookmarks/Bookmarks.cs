/*
 * Builds a bookmark tree and the list of outline levels it refers to. Each Bookmark links back to
 * its parent and holds a Level, a Text and its own child collection, and AddBookmark grows the
 * tree by creating a child already linked to the node it is called on. GetTitle reduces a
 * bookmark's rich text to a plain one-line string. Bookmarks holds the tree's root and the ordered
 * level list, where AddLevel appends a new Level and returns it.
 */
using System;
using System.Collections.Generic;

using Obmevel.Report.Text;
using Obmevel.Report.Text.Atoms;
using Obmevel.Utils;

namespace Obmevel.Report.Bookmarks {
    internal class Bookmark {
        private Bookmark _parent;
        private Level _level;
        private Text.Text _text;
        private BookmarkCollection _content;

        /// <summary>
        /// Leaves parent, level and text null and only creates the child collection, as suits a
        /// root node; the other constructor chains here so every bookmark has a non-null Content.
        /// </summary>
        public Bookmark() {
            _content = new BookmarkCollection();
        }
        public Bookmark(Bookmark parent, Level level, Text.Text text)
            : this() {
            _parent = parent;
            _level = level;
            _text = text;
        }

        public Bookmark Parent {
            get {
                return _parent;
            }
        }
        public Level Level {
            get {
                return _level;
            }
        }
        public Text.Text Text {
            get {
                return _text;
            }
        }
        public BookmarkCollection Content {
            get {
                return _content;
            }
        }

        #region Main methods.
        /// <summary>
        /// The new child is linked back to this node and appended at the end, so children keep the
        /// order of the calls; returning it lets callers nest further with
        /// bookmark.AddBookmark(...).
        /// </summary>
        public Bookmark AddBookmark(Level level, Text.Text text) {
            Bookmark bookmark = new Bookmark(this, level, text);
            _content.Add(bookmark);
            return bookmark;
        }
        /// <summary>
        /// An explicit Caption wins as it is. Otherwise the title is built from the atoms:
        /// characters are copied, Target atoms add nothing, and any other atom adds one space. For
        /// example, atoms 'A', '\n', 'B' give "A B".
        /// </summary>
        public string GetTitle() {
            if (_text.Caption != null) return _text.Caption;
            CharBuffer buffer = new CharBuffer();
            foreach (Atom atom in _text.Atoms) {
                switch (atom.Type) {
                case AtomType.Char: {
                        char c = ((Text.Atoms.Char)atom).Value;
                        // Line breaks and tabs become spaces so the title stays on one line.
                        if (c == '\n' || c == '\t') c = ' ';
                        buffer.Add(c);
                    } break;
                // Target atoms contribute nothing to the title.
                case AtomType.Target: break;
                default: {
                        buffer.Add(' ');
                    } break;
                }
            }
            return buffer.ToString();
        }
        #endregion
    }

    internal class BookmarkCollection : List<Bookmark> {
        public BookmarkCollection() : base () {}
    }

    internal class Bookmarks : IBookmarks {
        private LevelCollection _levels;
        private Bookmark _root;

        public Bookmarks() {
            _levels = new LevelCollection();
        }

        public LevelCollection Levels {
            get {
                return _levels;
            }
        }
        public Bookmark Root {
            get {
                return _root;
            }
            set {
                _root = value;
            }
        }

        #region Main methods.
        /// <summary>
        /// A level made this way starts with Opened false, the bool default. Levels are appended in
        /// call order, so a level's position in Levels matches the order it was added.
        /// </summary>
        public ILevel AddLevel() {
            Level level = new Level();
            _levels.Add(level);
            return level;
        }
        /// <summary>
        /// Same as AddLevel(), but sets Opened from the argument.
        /// </summary>
        public ILevel AddLevel(bool opened) {
            Level level  = new Level(opened);
            _levels.Add(level);
            return level;
        }
        #endregion
    }

    internal class Level : ILevel {
        private bool _opened;

        public Level() {}
        public Level(bool opened) {
            _opened = opened;
        }

        public bool Opened {
            get {
                return _opened;
            }
            set {
                _opened = value;
            }
        }
    }

    internal class LevelCollection : List<Level> {
        public LevelCollection() : base() {}
    }
}
