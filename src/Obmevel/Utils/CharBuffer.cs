/*
 * Keeps a growable char array plus a count of how many entries are in use, and works with them as
 * text or as bytes. Every Add first makes room by calling Grow, which multiplies the capacity by
 * four, and then appends at the count. Reads, searches and conversions look only at the first
 * Count chars. Bytes go in as one char each with the same code, and Bytes turns chars back into
 * one or two bytes each. Name.Load uses the byte constructor and ToString to turn decoded name
 * bytes into strings.
 */
using System;
using System.Collections.Generic;
using Obmevel;

namespace Obmevel.Utils
{
    public partial class CharBuffer : IEnumerable<char>
    {
        /// <summary>
        /// Only the first _count entries hold data; entries past that may be zero or left over from
        /// before a Clear.
        /// </summary>
        private char[] _buffer;
        private int _count;
        /// <summary>
        /// Kept equal to _buffer.Length by every constructor and by Grow.
        /// </summary>
        private int _capacity;
        public CharBuffer()
            : this(10)
        {
        }
        /// <summary>
        /// A capacity of 0 is allowed; the first Add then grows it to 10.
        /// </summary>
        public CharBuffer(int capacity)
        {
            _capacity = capacity;
            _buffer = new char[capacity];
        }
        public CharBuffer(byte[] buffer)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            _capacity = buffer.Length;
            if (_capacity > 0)
            {
                _buffer = new char[_capacity];
                _count = _capacity;
                Array.Copy(buffer, _buffer, _count);
            }
            else
            {
                _capacity = 10;
                _buffer = new char[_capacity];
            }
        }
        /// <summary>
        /// Copies the chars into a new array, so later changes to the argument do not affect this
        /// buffer.
        /// </summary>
        public CharBuffer(char[] buffer)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            _capacity = buffer.Length;
            if (_capacity > 0)
            {
                _buffer = new char[_capacity];
                _count = _capacity;
                Array.Copy(buffer, _buffer, _count);
            }
            else
            {
                _capacity = 10;
                _buffer = new char[_capacity];
            }
        }
        /// <summary>
        /// Returns the internal array itself. It is usually longer than Count, and Grow replaces
        /// it, so a reference held before an Add can go stale.
        /// </summary>
        public char[] Buffer
        {
            get
            {
                return _buffer;
            }
        }
        public int Count
        {
            get
            {
                return _count;
            }
        }
        #region IEnumerable<char> Members

        /// <summary>
        /// Hands the live array and the count to Enumerator without copying either.
        /// </summary>
        IEnumerator<char> IEnumerable<char>.GetEnumerator()
        {
            return new Enumerator(_buffer, _count);
        }

        #endregion
        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return new Enumerator(_buffer, _count);
        }

        #endregion
        /// <summary>
        /// Bounds come from the array, not from Count, so keep the index below Count to stay within
        /// the text.
        /// </summary>
        public char this[int index]
        {
            get
            {
                return _buffer[index];
            }
            set
            {
                _buffer[index] = value;
            }
        }
        /// <summary>
        /// Grow must be called if count reaches capacity.
        /// </summary>
        private void Grow()
        {
            // Example: a capacity of 10 grows to 40, then to 160. A capacity of 0 becomes 10, so
            // growth can never stall at zero.
            _capacity = _capacity > 0 ? _capacity << 2 : 10;
            char[] buffer = new char[_capacity];
            Array.Copy(_buffer, buffer, _count);
            _buffer = buffer;
        }
        public override string ToString()
        {
            return new string(_buffer, 0, _count);
        }
        /// <summary>
        /// The copy starts with capacity equal to Count, so its first Add already has to grow it.
        /// </summary>
        public CharBuffer Clone()
        {
            CharBuffer buffer = new CharBuffer(_count);
            buffer.Add(_buffer, _count);
            return buffer;
        }
        /// <summary>
        /// HighFirst writes two bytes per char with the high byte first, and LowFirst writes the
        /// low byte first. HighOnly and LowOnly keep one byte per char. For 'A' (0x0041) these give
        /// 00 41, 41 00, 00 and 41. An order that matches no case returns null.
        /// </summary>
        public byte[] Bytes(Defs.ByteOrder order)
        {
            byte[] result = null;
            switch (order)
            {
                case Defs.ByteOrder.HighFirst:
                    {
                        result = new byte[_count * 2];
                        int index = 0;
                        for (int i = 0; i < _count; i++)
                        {
                            char c = _buffer[i];
                            result[index++] = (byte)(c >> 8);
                            result[index++] = (byte)(c);
                        }
                    }
                    break;
                case Defs.ByteOrder.LowFirst:
                    {
                        result = new byte[_count * 2];
                        int index = 0;
                        for (int i = 0; i < _count; i++)
                        {
                            char c = _buffer[i];
                            result[index++] = (byte)(c);
                            result[index++] = (byte)(c >> 8);
                        }
                    }
                    break;
                case Defs.ByteOrder.HighOnly:
                    {
                        result = new byte[_count];
                        for (int i = 0; i < _count; i++)
                        {
                            result[i] = (byte)(_buffer[i] >> 8);
                        }
                    }
                    break;
                case Defs.ByteOrder.LowOnly:
                    {
                        result = new byte[_count];
                        for (int i = 0; i < _count; i++)
                        {
                            result[i] = (byte)(_buffer[i]);
                        }
                    }
                    break;
            }
            return result;
        }
        #region Add functions
        public void Add(byte b)
        {
            if (_count >= _capacity)
            {
                Grow();
            }
            _buffer[_count] = (char)b;
            _count++;
        }
        public void Add(byte[] buffer)
        {
            Add(buffer, buffer.Length);
        }
        /// <summary>
        /// A size above the array's length is cut down to it. The loop then grows until everything
        /// fits: with Count 8 and capacity 10, adding 50 bytes grows to 40, which is still short of
        /// 58, and then to 160.
        /// </summary>
        public void Add(byte[] buffer, int size)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            if (size > buffer.Length)
            {
                size = buffer.Length;
            }
            while (_count + size > _capacity)
            {
                Grow();
            }
            int index = 0;
            while (index < size)
            {
                _buffer[_count++] = (char)buffer[index++];
            }
        }
        public void Add(char ch)
        {
            if (_count >= _capacity)
            {
                Grow();
            }
            _buffer[_count] = ch;
            _count++;
        }
        public void Add(char[] buffer)
        {
            Add(buffer, buffer.Length);
        }
        public void Add(char[] buffer, int size)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            if (size > buffer.Length)
            {
                size = buffer.Length;
            }
            while (_count + size > _capacity)
            {
                Grow();
            }
            int index = 0;
            while (index < size)
            {
                _buffer[_count++] = buffer[index++];
            }
        }
        public void Add(string buffer)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            while (_count + buffer.Length > _capacity)
            {
                Grow();
            }
            foreach (char ch in buffer)
            {
                _buffer[_count] = ch;
                _count++;
            }
        }
        /// <summary>
        /// Copies only the other buffer's first Count chars, not its whole backing array.
        /// </summary>
        public void Add(CharBuffer buffer)
        {
            Add(buffer.Buffer, buffer.Count);
        }
        #endregion
        #region Other functions
        /// <summary>
        /// Only the count goes back to zero; the capacity and the old chars are kept.
        /// </summary>
        public void Clear()
        {
            _count = 0;
        }
        /// <summary>
        /// IndexOf returns -1 if not found.
        /// </summary>
        public int IndexOf(byte b, int index)
        {
            // The byte is widened to a char first, so only chars 0 to 255 can match. The search
            // starts at index and stops at Count.
            char c = (char)b;
            while (index < _count)
            {
                if (c == _buffer[index])
                {
                    return index;
                }
                index++;
            }
            return -1;
        }
        public int IndexOf(char ch, int index)
        {
            while (index < _count)
            {
                if (ch == _buffer[index])
                {
                    return index;
                }
                index++;
            }
            return -1;
        }
        /// <summary>
        /// Replace all src chars to the dst.
        /// </summary>
        public void Replace(byte src, byte dst)
        {
            // Matches chars whose code equals the byte value, and only within Count.
            for (int index = 0; index < _count; index++)
            {
                if (_buffer[index] == src)
                {
                    _buffer[index] = (char)dst;
                }
            }
        }
        public void Replace(char src, char dst)
        {
            for (int index = 0; index < _count; index++)
            {
                if (_buffer[index] == src)
                {
                    _buffer[index] = dst;
                }
            }
        }
        public void ToUpper()
        {
            for (int i = 0; i < _count; i++)
            {
                // char.ToUpper uses the current culture, so the result can depend on the machine's
                // settings.
                _buffer[i] = char.ToUpper(_buffer[i]);
            }
        }
        public void ToLower()
        {
            for (int i = 0; i < _count; i++)
            {
                _buffer[i] = char.ToLower(_buffer[i]);
            }
        }
        #endregion
    }
}
