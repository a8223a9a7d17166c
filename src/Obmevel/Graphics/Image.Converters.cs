/*
 * Converts an Image whose Data is packed RGB, three bytes per pixel in r, g, b order, row after
 * row with no padding. Each converter can return a new Image, a raw byte stream (which the Flate
 * and CCITT compressors consume) or a 24-bit Bitmap (which the JPEG compressor saves). RGB keeps
 * the colours. Grey and BW reduce each pixel to k = (3r + 6g + b) / 10, and BW then sets it to 0
 * or 0xFF by comparing k with a level, optionally inverted. Converters are equal by Type; BW also
 * compares level and invert.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using Obmevel.Utils;

namespace Obmevel.Graphics
{
	public partial class Image
	{
		public static partial class Converters
		{
			public abstract partial class Converter
			{
				protected Converter()
				{ }
			}

			public class RGBConverter : Converter
			{
				public override ConverterType Type
				{
					get { return ConverterType.RGB; }
				}

				public override bool Equals(Converter converter)
				{
					if (converter == null)
						return false;

					if (converter == this)
						return true;

					if (converter.Type == ConverterType.RGB)
						return true;

					return false;
				}

				public override int GetHashCode()
				{
					return ConverterType.RGB.GetHashCode();
				}

				public override Image ToImage(Image image)
				{
					if (image == null)
						throw new ArgumentNullException("image");

					return ToImage(image.Width, image.Height, image.Data);
				}

				private static Image ToImage(int width, int height, byte[] data)
				{
					// Only width*height*3 bytes are copied, so any extra bytes in Data are
					// dropped, and Array.Copy throws if Data is shorter. For example, a 4x2 image
					// copies 24 bytes.
					int length = width * height * 3;
					byte[] n_data = new byte[length];

					Array.Copy(data, n_data, length);
					return new Image(width, height, n_data);
				}

				public override MemoryStream ToStream(Image image)
				{
					if (image == null)
						throw new ArgumentNullException("image");

					return ToStream(image.Width, image.Height, image.Data);
				}

				/// <summary>
				/// The stream holds three bytes per pixel in r, g, b order and is returned with its
				/// Position at the end.
				/// </summary>
				private static MemoryStream ToStream(int width, int height, byte[] data)
				{
					MemoryStream stream = new MemoryStream();

					int length = width * height * 3;
					stream.Write(data, 0, length);

					return stream;
				}

				public override Bitmap ToNative(Image image)
				{
					if (image == null)
						throw new ArgumentNullException("image");

					return ToNative(image.Width, image.Height, image.Data);
				}

				unsafe private static Bitmap ToNative(int width, int height, byte[] data)
				{
					Bitmap bitmap = new Bitmap(width, height);
					// The lock asks for a 24-bit layout, so each pixel in the locked buffer takes
					// three bytes, whatever format the new bitmap itself has.
					BitmapData bd = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, width, height),
						ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);

					byte* pHead = (byte*)(void*)bd.Scan0;
					// Stride is the byte length of one locked row and can exceed width*3 because
					// rows are padded; a 5-pixel row holds 15 pixel bytes but a 16-byte stride.
					// Each row pointer is therefore taken from the stride, while the source data
					// is read straight through.
					int stride = bd.Stride;
					int n_data = 0;

					for (int y = 0; y < height; y++)
					{
						int n_line = 0;
						byte* pLine = pHead + y * stride;

						for (int x = 0; x < width; x++)
						{
							byte r = data[n_data++];
							byte g = data[n_data++];
							byte b = data[n_data++];

							// Format24bppRgb stores a pixel in memory as blue, green, red, so the
							// channels are written in reverse order.
							pLine[n_line++] = b;
							pLine[n_line++] = g;
							pLine[n_line++] = r;
						}
					}

					// The pixels written through the pointer are committed to the bitmap only once
					// it is unlocked.
					bitmap.UnlockBits(bd);
					return bitmap;
				}
			}

			public class GreyConverter : Converter
			{
				public override ConverterType Type
				{
					get { return ConverterType.Grey; }
				}

				public override bool Equals(Converter converter)
				{
					if (converter == null)
						return false;

					if (converter == this)
						return true;

					if (converter.Type == ConverterType.Grey)
						return true;

					return false;
				}

				public override int GetHashCode()
				{
					return ConverterType.Grey.GetHashCode();
				}

				public override Image ToImage(Image image)
				{
					if (image == null)
						throw new ArgumentNullException("image");

					return ToImage(image.Width, image.Height, image.Data);
				}

				private static Image ToImage(int width, int height, byte[] data)
				{
					int length = width * height * 3;
					byte[] n_data = new byte[length];

					for (int i = 0; i < length; )
					{
						byte r = data[i++];
						byte g = data[i++];
						byte b = data[i++];

						// The weights add up to 10, so the largest result is 255*10/10 = 255 and
						// it fits in a byte. For example, r=100, g=200, b=50 gives
						// (300+1200+50)/10 = 155.
						byte k = (byte)((r * 3 + g * 6 + b) / 10);

						// Steps back to the start of the pixel, so the three grey bytes land at
						// the same offsets in n_data that the colour bytes were read from.
						i -= 3;

						n_data[i++] = k;
						n_data[i++] = k;
						n_data[i++] = k;
					}

					return new Image(width, height, n_data);
				}

				public override MemoryStream ToStream(Image image)
				{
					if (image == null)
						throw new ArgumentNullException("image");

					return ToStream(image.Width, image.Height, image.Data);
				}

				/// <summary>
				/// Writes one byte per pixel, a third of the RGB stream's size; a 4x2 image gives 8
				/// bytes.
				/// </summary>
				private static MemoryStream ToStream(int width, int height, byte[] data)
				{
					MemoryStream stream = new MemoryStream();

					int n_data = 0;
					int length = width * height * 3;
					while (n_data < length)
					{
						byte r = data[n_data++];
						byte g = data[n_data++];
						byte b = data[n_data++];

						byte k = (byte)((r * 3 + g * 6 + b) / 10);
						stream.WriteByte(k);
					}

					return stream;
				}

				public override Bitmap ToNative(Image image)
				{
					if (image == null)
						throw new ArgumentNullException("image");

					return ToNative(image.Width, image.Height, image.Data);
				}

				unsafe private static Bitmap ToNative(int width, int height, byte[] data)
				{
					Bitmap bitmap = new Bitmap(width, height);
					BitmapData bd = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, width, height),
						ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);

					byte* pHead = (byte*)(void*)bd.Scan0;
					int stride = bd.Stride;
					int n_data = 0;

					for (int y = 0; y < height; y++)
					{
						int n_line = 0;
						byte* pLine = pHead + y * stride;

						for (int x = 0; x < width; x++)
						{
							byte r = data[n_data++];
							byte g = data[n_data++];
							byte b = data[n_data++];
							byte k = (byte)((r * 3 + g * 6 + b) / 10);

							pLine[n_line++] = k;
							pLine[n_line++] = k;
							pLine[n_line++] = k;

						}
					}

					bitmap.UnlockBits(bd);
					return bitmap;
				}
			}

			public partial class BWConverter : Converter
			{
				/// <summary>
				/// Default threshold 120, not inverted.
				/// </summary>
				public BWConverter() :
					this(120, false)
				{ }

				public BWConverter(int level) :
					this(level, false)
				{ }

				public BWConverter(int level, bool invert)
				{
					_level = level;
					_invert = invert;
				}

				public override ConverterType Type
				{
					get { return ConverterType.BW; }
				}

				public int Level
				{
					get { return _level; }
				}

				public bool Invert
				{
					get { return _invert; }
				}

				public override bool Equals(Converter converter)
				{
					if (converter == null)
						return false;

					if (converter == this)
						return true;

					if (converter.Type == ConverterType.BW)
					{
						// Two BW converters are equal only when both level and invert match;
						// GetHashCode combines the same two fields.
						BWConverter k = (BWConverter)converter;

						if ((_level == k.Level) && (_invert == k.Invert))
							return true;
					}

					return false;
				}

				public override int GetHashCode()
				{
					return ConverterType.BW.GetHashCode() ^ _level.GetHashCode() ^ _invert.GetHashCode();
				}

				public override Image ToImage(Image image)
				{
					if (image == null)
						throw new ArgumentNullException("image");

					return ToImage(image.Width, image.Height, image.Data, _level, _invert);
				}

				private static Image ToImage(int width, int height, byte[] data, int level, bool invert)
				{
					int length = width * height * 3;
					byte[] n_data = new byte[length];

					for (int i = 0; i < length; )
					{
						byte r = data[i++];
						byte g = data[i++];
						byte b = data[i++];

						byte k = (byte)((r * 3 + g * 6 + b) / 10);
						byte n = 0;

						if (invert)
						{
							// Inverted, a pixel at or below the level becomes 0xFF; otherwise only
							// a pixel above the level does. With level 120, k=120 gives 0 normally
							// and 0xFF when inverted.
							if (k <= level)
								n = 0xFF;
						}
						else
						{
							if (k > level)
								n = 0xFF;
						}

						i -= 3;

						n_data[i++] = n;
						n_data[i++] = n;
						n_data[i++] = n;
					}

					return new Image(width, height, n_data);
				}

				public override MemoryStream ToStream(Image image)
				{
					if (image == null)
						throw new ArgumentNullException("image");

					return ToStream(image.Width, image.Height, image.Data, _level, _invert);
				}

				/// <summary>
				/// Packs one bit per pixel, first pixel in the high bit, and starts each row on a
				/// new byte, so a row takes ceil(width/8) bytes; width 10 gives 2. A bit is 1
				/// exactly where ToImage would write 0xFF.
				/// </summary>
				private static MemoryStream ToStream(int width, int height, byte[] data, int level, bool invert)
				{
					MemoryStream stream = new MemoryStream();

					byte n_data = 0;
					byte n_count = 0;

					int index_data = 0;

					for (int y = 0; y < height; y++)
					{
						for (int x = 0; x < width; x++)
						{
							byte r = data[index_data++];
							byte g = data[index_data++];
							byte b = data[index_data++];

							int k = (r * 3 + g * 6 + b) / 10;

							if (invert)
							{
								if (k <= level)
									n_data |= 0x01;
							}
							else
							{
								if (k > level)
									n_data |= 0x01;
							}

							n_count++;

							// Each bit is set in bit 0 and then shifted up, so after eight pixels
							// the first one sits in bit 7 and the byte is complete.
							if (n_count == 8)
							{
								stream.WriteByte(n_data);

								n_data = 0;
								n_count = 0;
							}
							else
							{
								// Shifting a byte with <<= drops bits above bit 7, and n_count is
								// always reset at 8, so no pixel bit is lost.
								n_data <<= 1;
							}
						}

						// A partial byte at the end of a row is shifted so its pixels reach the
						// top bits; with 3 leftover pixels the loop runs 4 times, moving them to
						// bits 7 to 5 and setting bits 3 to 0 to 1. When the width is a multiple
						// of 8, n_count is already 0 and no extra byte is written.
						if (n_count > 0)
						{
							for (int extra = 7; extra > n_count; extra--)
							{
								n_data <<= 1;
								n_data |= 0x01;
							}

							stream.WriteByte(n_data);

							n_data = 0;
							n_count = 0;
						}
					}

					return stream;
				}

				public override Bitmap ToNative(Image image)
				{
					if (image == null)
						throw new ArgumentNullException("image");

					return ToNative(image.Width, image.Height, image.Data, _level, _invert);
				}

				unsafe private static Bitmap ToNative(int width, int height, byte[] data, int level, bool invert)
				{
					Bitmap bitmap = new Bitmap(width, height);
					BitmapData bd = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, width, height),
						ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);

					byte* pHead = (byte*)(void*)bd.Scan0;
					int stride = bd.Stride;
					int n_data = 0;

					for (int y = 0; y < height; y++)
					{
						int n_line = 0;
						byte* pLine = pHead + y * stride;

						for (int x = 0; x < width; x++)
						{
							byte r = data[n_data++];
							byte g = data[n_data++];
							byte b = data[n_data++];

							// Uses the same luminance and threshold as ToImage, so the bitmap
							// matches the converted Image pixel for pixel.
							int k = (r * 3 + g * 6 + b) / 10;
							byte n = 0x00;

							if (invert)
							{
								if (k <= level)
									n = 0xFF;
							}
							else
							{
								if (k > level)
									n = 0xFF;
							}

							pLine[n_line++] = n;
							pLine[n_line++] = n;
							pLine[n_line++] = n;
						}
					}

					bitmap.UnlockBits(bd);
					return bitmap;
				}
			}
		}
	}
}
