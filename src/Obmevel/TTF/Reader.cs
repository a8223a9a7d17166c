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
        public ushort ReadUShort()
        {
            int high = _stream.ReadByte();
            int low = _stream.ReadByte();
            high = high << 8;
            return (ushort)(high | low);
        }
        public short ReadShort()
        {
            int high = _stream.ReadByte();
            int low = _stream.ReadByte();
            high = high << 8;
            return (short)(high | low);
        }
        public uint ReadUInt()
        {
            int num1 = _stream.ReadByte();
            int num2 = _stream.ReadByte();
            int num3 = _stream.ReadByte();
            int num4 = _stream.ReadByte();
            num1 = num1 << 24;
            num2 = num2 << 16;
            num3 = num3 << 8;
            return (uint)(num1 | num2 | num3 | num4);
        }
        public int ReadInt()
        {
            int num1 = _stream.ReadByte();
            int num2 = _stream.ReadByte();
            int num3 = _stream.ReadByte();
            int num4 = _stream.ReadByte();
            num1 = num1 << 24;
            num2 = num2 << 16;
            num3 = num3 << 8;
            return num1 | num2 | num3 | num4;
        }
    }
}
