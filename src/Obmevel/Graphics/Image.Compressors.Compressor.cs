/*
 * Compresses an Image into a MemoryStream of encoded bytes, always passing it through a Converter
 * first. The JPEG path asks the converter for a System.Drawing bitmap and saves it with the GDI+
 * JPEG codec at the stored quality. The Flate and CCITT paths ask the converter for raw bytes and
 * hand them to an engine; if no engine was passed in, one is created on the first Compress call
 * and kept. JPEG compressors are equal only when their qualities match. Flate and CCITT
 * compressors are equal to any compressor of the same Type, whatever engine they hold.
 */
using System;
using System.IO;
using System.Drawing.Imaging;

namespace Obmevel.Graphics
{
	public partial class Image
	{
		public static partial class Compressors
		{
			public abstract partial class Compressor
			{
				protected Compressor()
				{ }
			}

			public partial class JPEGCompressor : Compressor
			{
				/// <summary>
				/// Chains to the quality constructor with 75.
				/// </summary>
				public JPEGCompressor() :
					this(75)
				{ }

				/// <summary>
				/// The quality is not range-checked here; Compress passes it unchanged to the
				/// encoder's Quality parameter.
				/// </summary>
				public JPEGCompressor(int quality)
				{
					_quality = quality;
				}

				public override CompressorType Type
				{
					get { return CompressorType.JPEG; }
				}

				public int Quality
				{
					get { return _quality; }
				}

				public override bool Equals(Compressor compressor)
				{
					if (compressor == null)
						return false;

					if (compressor == this)
						return true;

					// The cast assumes that only a JPEGCompressor reports CompressorType.JPEG; any
					// other class reporting that type would make the cast throw.
					if (compressor.Type == CompressorType.JPEG)
					{
						JPEGCompressor flate = (JPEGCompressor)compressor;

						if (_quality == flate.Quality)
							return true;
					}

					return false;
				}

				/// <summary>
				/// Folds quality into the hash, so two compressors with equal quality hash alike,
				/// as Equals requires.
				/// </summary>
				public override int GetHashCode()
				{
					return CompressorType.JPEG.GetHashCode() ^ _quality.GetHashCode();
				}

				public override MemoryStream Compress(Image image, Converters.Converter converter)
				{
					if (image == null)
						throw new ArgumentNullException("image");

					if (converter == null)
						throw new ArgumentNullException("converter");

					ImageCodecInfo encoderInfo = Image.GetEncoderInfo("image/jpeg");

					Encoder encoder = Encoder.Quality;
					EncoderParameters parameters = new EncoderParameters(1);

					EncoderParameter parameter = new EncoderParameter(encoder, _quality);
					parameters.Param[0] = parameter;

					// Saving leaves the stream's Position at the end of the written data, so a
					// caller must rewind it before reading.
					MemoryStream stream = new MemoryStream();
					System.Drawing.Bitmap bitmap = converter.ToNative(image);

					bitmap.Save(stream, encoderInfo, parameters);

					return stream;
				}
			}

			public partial class FlateCompressor : Compressor
			{
				public FlateCompressor()
				{ }

				public FlateCompressor(Obmevel.Compression.Flate.Deflater.Engine engine)
				{
					_engine = engine;
				}

				public override CompressorType Type
				{
					get { return CompressorType.Flate; }
				}

				public override bool Equals(Compressor compressor)
				{
					if (compressor == null)
						return false;

					if (compressor == this)
						return true;

					// The engine is not compared, so every FlateCompressor equals every other one,
					// and all of them share one hash.
					if (compressor.Type == CompressorType.Flate)
						return true;

					return false;
				}

				public override int GetHashCode()
				{
					return CompressorType.Flate.GetHashCode();
				}

				public override MemoryStream Compress(Image image, Converters.Converter converter)
				{
					if (image == null)
						throw new ArgumentNullException("image");

					if (converter == null)
						throw new ArgumentNullException("converter");

					// A default-constructed compressor, such as the shared one in Compressors,
					// gets its engine here on first use and reuses it on later calls.
					if (_engine == null)
						_engine = new Obmevel.Compression.Flate.Deflater.Engine();

					MemoryStream source = converter.ToStream(image);
					// ToStream leaves the position after the last written byte; without this
					// rewind Deflate would start reading at the end.
					source.Position = 0;

					return _engine.Deflate(source);
				}
			}

			public partial class CCITTCompressor : Compressor
			{
				public CCITTCompressor()
				{ }

				public CCITTCompressor(Obmevel.Compression.CCITT.Engine engine)
				{
					_engine = engine;
				}

				public override CompressorType Type
				{
					get { return CompressorType.CCITT; }
				}

				public override bool Equals(Compressor compressor)
				{
					if (compressor == null)
						return false;

					if (compressor == this)
						return true;

					if (compressor.Type == CompressorType.CCITT)
						return true;

					return false;
				}

				public override int GetHashCode()
				{
					return CompressorType.CCITT.GetHashCode();
				}

				public override MemoryStream Compress(Image image, Converters.Converter converter)
				{
					if (image == null)
						throw new ArgumentNullException("image");

					if (converter == null)
						throw new ArgumentNullException("converter");

					if (_engine == null)
						_engine = new Obmevel.Compression.CCITT.Engine();

					MemoryStream source = converter.ToStream(image);
					// ToArray copies the whole buffer whatever the Position is, so unlike the
					// Flate path no rewind is needed; the engine also receives the pixel
					// dimensions.
					return _engine.Deflate(source.ToArray(), image.Width, image.Height);
				}
			}

		}
	}
}
