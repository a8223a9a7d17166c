using System.IO;
using System.IO.Compression;

namespace Obmevel.Compression.Flate.Deflater
{
	/// <summary>
	/// Flate (RFC 1951) compression, by default wrapped as a zlib stream (RFC 1950) as PDF's
	/// /FlateDecode reads it; without the wrapper (raw deflate) as a zip entry holds it.
	/// </summary>
	public class Engine
	{
		private bool _zlib;

		public Engine() : this(true)
		{
		}

		/// <param name="zlib">true: zlib header and Adler-32 trailer around the data; false: raw deflate.</param>
		public Engine(bool zlib)
		{
			_zlib = zlib;
		}

		/// <summary>Compresses the source from its current position to its end.</summary>
		public MemoryStream Deflate(Stream source)
		{
			MemoryStream result = new MemoryStream();
			if (_zlib)
			{
				// zlib header: deflate with a 32 KB window, and a check value that makes 0x789C
				// divisible by 31.
				result.WriteByte(0x78);
				result.WriteByte(0x9C);
			}
			// Adler-32 of the uncompressed bytes; taking % 65521 at each byte keeps a and b below
			// 65521, so the uint never overflows.
			uint a = 1, b = 0;
			byte[] buffer = new byte[8192];
			// leaveOpen keeps result usable once the deflater is disposed, which writes the final
			// block before the trailer.
			using (DeflateStream deflater = new DeflateStream(result, CompressionMode.Compress, true))
			{
				int count;
				while ((count = source.Read(buffer, 0, buffer.Length)) > 0)
				{
					deflater.Write(buffer, 0, count);
					for (int i = 0; i < count; i++)
					{
						a = (a + buffer[i]) % 65521;
						b = (b + a) % 65521;
					}
				}
			}
			if (_zlib)
			{
				// The trailer is big-endian, b in the high half.
				uint adler = (b << 16) | a;
				result.WriteByte((byte)(adler >> 24));
				result.WriteByte((byte)(adler >> 16));
				result.WriteByte((byte)(adler >> 8));
				result.WriteByte((byte)adler);
			}
			result.Position = 0;
			return result;
		}
	}
}
