using System.IO;
using System.IO.Compression;

namespace Obmevel.Compression.Flate.Inflater
{
	/// <summary>
	/// Decompresses what Deflater.Engine() writes: a zlib stream (RFC 1950) of flate data.
	/// </summary>
	public class Engine
	{
		/// <summary>Decompresses the source from its current position.</summary>
		public MemoryStream Inflate(Stream source)
		{
			// DeflateStream reads only raw deflate data, so the two zlib header bytes are read
			// past first; their values are not checked.
			source.ReadByte(); // CMF
			source.ReadByte(); // FLG
			MemoryStream result = new MemoryStream();
			using (DeflateStream inflater = new DeflateStream(source, CompressionMode.Decompress, true))
			{
				byte[] buffer = new byte[8192];
				int count;
				while ((count = inflater.Read(buffer, 0, buffer.Length)) > 0)
				{
					result.Write(buffer, 0, count);
				}
			}
			result.Position = 0;
			return result;
		}
	}
}
