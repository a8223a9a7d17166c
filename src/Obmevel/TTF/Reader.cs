/*
 * Wraps a non-null Stream and decodes big-endian integers from it one byte at a time, as Name and
 * OS2 do when they parse. Every read advances the shared stream, and the Stream property lets
 * callers seek it directly between reads.
 */
using System;
using System.IO;

namespace Obmevel.TTF
{
    class Reader
    {
        private Stream _stream;
        public Reader(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            _stream = stream;
        }
        public Stream Stream
        {
            get
            {
                return _stream;
            }
        }
        public int ReadByte()
        {
            return _stream.ReadByte();
        }
        /// <summary>
        /// Allocates a new array of exactly size bytes on each call.
        /// </summary>
        public byte[] ReadBlock(int size)
        {
            byte[] buffer = new byte[size];

            _stream.Read(buffer, 0, size);

            return buffer;
        }
        public void ReadBlock(byte[] buffer)
        {
            ReadBlock(buffer, 0, buffer.Length);
        }
        public void ReadBlock(byte[] buffer, int size)
        {
            ReadBlock(buffer, 0, size);
        }
        public void ReadBlock(byte[] buffer, int offset, int size)
        {
            _stream.Read(buffer, offset, size);
        }
        /// <summary>
        /// The first byte is the high one: bytes 0x01 0x02 give 0x0102, which is 258.
        /// </summary>
        public ushort ReadUShort()
        {
            int high = _stream.ReadByte();
            int low = _stream.ReadByte();
            high = high << 8;
            return (ushort)(high | low);
        }
        /// <summary>
        /// The 16-bit pattern is cast to short, so bit 15 becomes the sign: bytes 0xFF 0xFE give
        /// -2.
        /// </summary>
        public short ReadShort()
        {
            int high = _stream.ReadByte();
            int low = _stream.ReadByte();
            high = high << 8;
            return (short)(high | low);
        }
        /// <summary>
        /// Shifting the first byte left by 24 can make the int negative, but the cast to uint keeps
        /// the bit pattern: bytes 0x80 0x00 0x00 0x01 give 0x80000001.
        /// </summary>
        public uint ReadUInt()
        {
            int byte1 = _stream.ReadByte();
            int byte2 = _stream.ReadByte();
            int byte3 = _stream.ReadByte();
            int byte4 = _stream.ReadByte();
            byte1 = byte1 << 24;
            byte2 = byte2 << 16;
            byte3 = byte3 << 8;
            return (uint)(byte1 | byte2 | byte3 | byte4);
        }
        /// <summary>
        /// Same byte order as ReadUInt, but the pattern stays a signed int: bytes 0xFF 0xFF 0xFF
        /// 0xFE give -2.
        /// </summary>
        public int ReadInt()
        {
            int byte1 = _stream.ReadByte();
            int byte2 = _stream.ReadByte();
            int byte3 = _stream.ReadByte();
            int byte4 = _stream.ReadByte();
            byte1 = byte1 << 24;
            byte2 = byte2 << 16;
            byte3 = byte3 << 8;
            return byte1 | byte2 | byte3 | byte4;
        }
    }
}
