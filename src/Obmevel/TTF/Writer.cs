/*
 * Mirrors Reader by writing bytes and big-endian 16-bit and 32-bit integers to a Stream, so a
 * value written here reads back unchanged through the matching Reader method. The stream is stored
 * as given, with no null check, and each call writes straight through at the stream's current
 * position.
 */
using System.IO;

namespace Obmevel.TTF
{
    class Writer
    {
        private Stream _stream;
        public Writer(Stream stream)
        {
            _stream = stream;
        }
        public Stream Stream
        {
            get
            {
                return _stream;
            }
        }
        public void WriteByte(byte b)
        {
            _stream.WriteByte(b);
        }
        public void WriteBlock(byte[] buffer)
        {
            _stream.Write(buffer, 0, buffer.Length);
        }
        public void WriteBlock(byte[] buffer, int size)
        {
            _stream.Write(buffer, 0, size);
        }
        public void WriteBlock(byte[] buffer, int offset, int size)
        {
            _stream.Write(buffer, offset, size);
        }
        /// <summary>
        /// Writes the high byte first: 0x0102 goes out as 0x01 and then 0x02.
        /// </summary>
        public void WriteUShort(ushort value)
        {
            byte high = (byte)(value >> 8);
            byte low = (byte)(value);
            _stream.WriteByte(high);
            _stream.WriteByte(low);
        }
        /// <summary>
        /// The shift sign-extends, but the byte cast keeps only the low eight bits, so -2 is
        /// written as 0xFF 0xFE.
        /// </summary>
        public void WriteShort(short value)
        {
            byte high = (byte)(value >> 8);
            byte low = (byte)(value);
            _stream.WriteByte(high);
            _stream.WriteByte(low);
        }
        /// <summary>
        /// Writes bytes from bit 31 downward, the order ReadUInt expects.
        /// </summary>
        public void WriteUInt(uint value)
        {
            byte highest = (byte)(value >> 24);
            byte high = (byte)(value >> 16);
            byte low = (byte)(value >> 8);
            byte lowest = (byte)(value);
            _stream.WriteByte(highest);
            _stream.WriteByte(high);
            _stream.WriteByte(low);
            _stream.WriteByte(lowest);
        }
        /// <summary>
        /// Uses the same order as WriteUInt; for negative values the byte casts keep only the low
        /// bits of each shift.
        /// </summary>
        public void WriteInt(int value)
        {
            byte highest = (byte)(value >> 24);
            byte high = (byte)(value >> 16);
            byte low = (byte)(value >> 8);
            byte lowest = (byte)(value);
            _stream.WriteByte(highest);
            _stream.WriteByte(high);
            _stream.WriteByte(low);
            _stream.WriteByte(lowest);
        }
    }
}
