/*
 * Declares the kinds of image compression, the abstract Compressor contract (its kind, an equality
 * test, and compression of an image's converted pixels into a stream), and private static fields
 * holding one JPEG, Flate and CCITT compressor.
 */
using System.IO;

namespace Obmevel.Graphics
{
	public partial class Image
	{
		public static partial class Compressors
		{
			/// <summary>Kind of compression an image is written with.</summary>
			public enum CompressorType
			{
				JPEG,
				Flate,
				CCITT
			}

			private static JPEGCompressor _jpeg;
			private static FlateCompressor _flate;
			private static CCITTCompressor _ccitt;

			public abstract partial class Compressor
			{
				public abstract CompressorType Type { get; }

				/// <summary>
				/// Equality is abstract, so each compressor kind decides which of its settings
				/// count.
				/// </summary>
				public abstract bool Equals(Compressor compressor);

				/// <summary>Compresses the image's pixels as the converter gives them.</summary>
				public abstract MemoryStream Compress(Image image, Converters.Converter converter);
			}

			public partial class JPEGCompressor
			{
				private int _quality;
			}

			public partial class FlateCompressor
			{
				private Obmevel.Compression.Flate.Deflater.Engine _engine;
			}

			public partial class CCITTCompressor
			{
				private Obmevel.Compression.CCITT.Engine _engine;
			}
		}
	}
}
