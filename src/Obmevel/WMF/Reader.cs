namespace Obmevel.WMF
{
	using System.IO;
	using Obmevel.Graphics;

	/// <summary>
	/// Reads the little-endian values of metafile records.
	/// </summary>
	internal class Reader
	{
		private Stream _stream;

		public Reader(Stream stream)
		{
			if (stream == null) throw new System.ArgumentNullException("stream");
			_stream = stream;
		}

		public Stream Stream
		{
			get { return _stream; }
		}

		/// <summary>Next byte, or -1 at the end of the stream.</summary>
		public int ReadByte()
		{
			return _stream.ReadByte();
		}

		public short ReadShort()
		{
			int b0 = _stream.ReadByte();
			int b1 = _stream.ReadByte();
			// The low byte comes first, and the cast to short keeps 16 bits with the sign. Bytes
			// 34 12 give 0x1234; bytes FE FF give -2.
			return (short)((b1 << 8) | (b0 & 0xFF));
		}

		public int ReadInt()
		{
			int b0 = _stream.ReadByte();
			int b1 = _stream.ReadByte();
			int b2 = _stream.ReadByte();
			int b3 = _stream.ReadByte();
			// Only b3 goes unmasked, because the shift by 24 drops its upper bits. Bytes 01 00 00
			// 80 give -2147483647.
			return (b3 << 24) | ((b2 & 0xFF) << 16) | ((b1 & 0xFF) << 8) | (b0 & 0xFF);
		}

		/// <summary>COLORREF: red, green, blue, reserved.</summary>
		public Color ReadRGBColor()
		{
			byte r = (byte)_stream.ReadByte();
			byte g = (byte)_stream.ReadByte();
			byte b = (byte)_stream.ReadByte();
			// The reserved byte is read only to move on to the next field.
			_stream.ReadByte();
			return new Color(r, g, b);
		}

		/// <summary>RGBQUAD: blue, green, red, reserved.</summary>
		public Color ReadBGRColor()
		{
			byte b = (byte)_stream.ReadByte();
			byte g = (byte)_stream.ReadByte();
			byte r = (byte)_stream.ReadByte();
			_stream.ReadByte();
			return new Color(r, g, b);
		}
	}
}
