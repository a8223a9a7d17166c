/*
 * Decodes a bitmap from the reader into a graphics image. The header gives width, height and bit
 * depth. For 1, 4 and 8 bits a color table comes next, then the pixel rows. Rows are filled from
 * the bottom row up, and the padding that brings each row to a multiple of four bytes is skipped
 * after the row. Depths other than 1, 4, 8 and 24 leave the image blank. An image whose photo
 * factor is below 25 is set to use Flate compression.
 */
namespace Obmevel.WMF
{
	using System;
	using System.IO;

	using Obmevel.Graphics;
	using Obmevel.Utils;

	internal partial class Image : Object
	{
		private Obmevel.Graphics.Image _image;

		public override ObjectType Type
		{
			get { return ObjectType.Image; }
		}

		public override void Load(Reader reader)
		{
			Header header = new Header();
			header.Load(reader);

			int width = header.Width;
			int height = header.Height;
			_image = new Obmevel.Graphics.Image(width, height);

			// Load bitmap data

			switch (header.BitCount)
			{
				case 1:
					{
						Color color0 = reader.ReadBGRColor();
						Color color1 = reader.ReadBGRColor();

						int byteWidth = (width + 7) / 8;
						// For example, width 10 needs 2 bytes per row. Rounded up to 4, that
						// leaves 2 padding bytes to skip.
						int rest = (byteWidth + 3) / 4 * 4 - byteWidth;

						byte bitMask = 0x80;
						for (int row = height - 1; row >= 0; row--) // горизонтальные тракты в изображении
						{
							for (int col = 0; col < width; ) // столбцы
							{
								byte bit = 0;
								byte buf = (byte)reader.ReadByte();

								// Bits are taken from the high end by shifting the byte left, so
								// the first pixel uses the top bit. A set bit picks the second
								// color read.
								for (; bit < 8 && col < width; bit++, col++)
								{
									if ((buf & bitMask) == bitMask)
									{
										_image.SetPixel(col, row, color1);
									}
									else
									{
										_image.SetPixel(col, row, color0);
									}

									buf <<= 1;
								}
							}
							reader.Stream.Position += rest;
						}
						break;
					}

				case 4:
					{
						int byteWidth = (width + 1) / 2;
						// Each byte holds two pixels, high nibble first. Width 5 uses 3 bytes and
						// skips 1.
						int rest = (byteWidth + 3) / 4 * 4 - byteWidth;

						int clrUsed = header.ClrUsed;
						if (clrUsed == 0)
						{
							// A ClrUsed of zero means a full table for the depth: 16 here, and 256
							// for 8 bits.
							clrUsed = 16;
						}

						Color[] colors = new Color[clrUsed];
						for (int i = 0; i < clrUsed; i++)
						{
							colors[i] = reader.ReadBGRColor();
						}

						for (int row = height - 1; row >= 0; row--) // горизонтальные тракты в изображении
						{
							for (int col = 0; col < width; ) // столбцы
							{
								int buf = reader.ReadByte();

								int idx = (byte)(buf >> 4);
								if (idx < 0) idx = 0;
								// An index past the end of the color table that was read is
								// clamped to its last color.
								if (idx > clrUsed - 1) idx = clrUsed - 1;
								_image.SetPixel(col, row, colors[idx]);
								col++;

								if (col < width)
								{
									idx = (byte)(buf & 0x0f);
									if (idx < 0) idx = 0;
									if (idx > clrUsed - 1) idx = clrUsed - 1;
									_image.SetPixel(col, row, colors[idx]);
									col++;
								}
							}

							reader.Stream.Position += rest;
						}

						break;
					}

				case 8:
					{
						int byteWidth = width;
						int rest = (byteWidth + 3) / 4 * 4 - byteWidth;

						int clrUsed = header.ClrUsed;
						if (clrUsed == 0)
						{
							clrUsed = 256;
						}

						Color[] colors = new Color[clrUsed];
						for (int i = 0; i < clrUsed; i++)
						{
							colors[i] = reader.ReadBGRColor();
						}

						for (int row = height - 1; row >= 0; row--) // горизонтальные тракты в изображении
						{
							for (int col = 0; col < width; col++) // столбцы
							{
								int buf = reader.ReadByte();

								int idx = buf;
								if (idx < 0) idx = 0;
								if (idx > clrUsed - 1) idx = clrUsed - 1;
								_image.SetPixel(col, row, colors[idx]);
							}

							reader.Stream.Position += rest;
						}

						break;
					}

				case 24:
					{
						int byteWidth = width * 3;
						int rest = (byteWidth + 3) / 4 * 4 - byteWidth;

						for (int row = height - 1; row >= 0; row--) // горизонтальные тракты в изображении
						{
							for (int col = 0; col < width; col++) // столбцы
							{
								// Each pixel is stored as blue, green, red. Width 5 uses 15 bytes
								// and skips 1.
								byte blue = (byte)reader.ReadByte();
								byte green = (byte)reader.ReadByte();
								byte red = (byte)reader.ReadByte();
								_image.SetPixel(col, row, new Color(red, green, blue));
							}

							reader.Stream.Position += rest;
						}

						break;
					}
			}
			
			if (_image.GetPhotoFactor() < 25.0f)
			{
				_image.Preferences.Compressor = Obmevel.Graphics.Image.Compressors.Flate;
			}
		}

		public Obmevel.Graphics.Image GetImage()
		{
			return _image;
		}
	}
}
