/*
 * Exposes one shared instance of each compressor, built once by the static constructor: JPEG at
 * the default quality of 75, and Flate and CCITT without an engine until their first Compress
 * call.
 */
using System.Drawing.Imaging;
using Obmevel.Compression.Flate.Deflater;
using Obmevel.Compression.CCITT;

namespace Obmevel.Graphics
{
	public partial class Image
	{
		public static partial class Compressors
		{
			public static Compressors.JPEGCompressor JPEG
			{
				get { return _jpeg; }
			}

			public static Compressors.FlateCompressor Flate
			{
				get { return _flate; }
			}

			public static Compressors.CCITTCompressor CCITT
			{
				get { return _ccitt; }
			}

			static Compressors()
			{
				_jpeg = new Compressors.JPEGCompressor();
				_flate = new Compressors.FlateCompressor();
				_ccitt = new Compressors.CCITTCompressor();
			}
		}
	}
}
