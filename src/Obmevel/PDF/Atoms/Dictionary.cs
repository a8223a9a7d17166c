/*
 * Serializes a PDF dictionary kept as an ordered list of key/value entries, so keys are written in
 * insertion order and duplicates are kept. Write places the entries between the dictionary
 * delimiters and uses WrapBound to decide where line feeds go. Each Entry refuses null keys and
 * values and writes the key, a space, then the value.
 */
using System.Collections.Generic;

namespace Obmevel.PDF.Atoms
{
    /// <summary>
    /// Represents a dictionary object.
    /// </summary>
    partial class Dictionary : List<Dictionary.Entry>, IAtom
    {
        /// <summary>
        /// Number of entries per line; zero or less keeps everything on one line.
        /// </summary>
        public int WrapBound
        {
            get { return _wrapBound; }
            set { _wrapBound = value; }
        }

        public void Add(Name key, IAtom value)
        {
            Add(new Entry(key, value));
        }

        /// <summary>
        /// Trace with WrapBound 2 and four entries: "&lt;&lt; e0 e1", a line feed, "e2 e3", a line
        /// feed, then " &gt;&gt;". With WrapBound 1 every entry ends its own line and the
        /// delimiters stand alone on theirs.
        /// </summary>
        public void Write(Writer writer)
        {
            if (_wrapBound == 1)
            {
                writer.Write("<<");
                writer.Write((byte)0x0a);
            }
            else
            {
                writer.Write("<< ");
            }

            for (int k = Count, i = 0; i < k; i++)
            {
                Entry entry = this[i];
                entry.Write(writer);

                if (_wrapBound > 0)
                {
                    // A line feed follows every WrapBound-th entry; otherwise a single space
                    // separates entries, and none is written after the last.
                    if ((i + 1) % _wrapBound == 0)
                    {
                        writer.Write((byte)0x0a);
                    }
                    else if (i < k - 1)
                    {
                        writer.Write(" ");
                    }
                }
                else if (i < k - 1)
                {
                    writer.Write(" ");
                }
            }

            if (_wrapBound == 1)
            {
                writer.Write(">>");
            }
            else
            {
                writer.Write(" >>");
            }
        }

        /// <summary>
        /// Dictionary entry.
        /// </summary>
        internal partial class Entry : IAtom
        {
            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="key">The key.</param>
            /// <param name="value">The value.</param>
            public Entry(Name key, IAtom value)
            {
                // Both values are checked here, so Write can call them without null checks.
                if (key == null)
                {
                    throw new System.ArgumentNullException("key");
                }
                if (value == null)
                {
                    throw new System.ArgumentNullException("value");
                }

                _key = key;
                _value = value;
            }

            public void Write(Writer writer)
            {
                _key.Write(writer);
                writer.Write(" ");
                _value.Write(writer);
            }
        }
    }
}
