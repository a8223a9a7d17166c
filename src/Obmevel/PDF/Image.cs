/*
 * Turns a graphics image into a PDF image XObject. The image's own compressor and converter
 * produce the stream bytes, which are encrypted when the writer carries an encryptor. The
 * compressor and converter types then choose the Filter, ColorSpace, BitsPerComponent and
 * DecodeParms entries. An optional transparent color becomes a color-key Mask in the same color
 * space as the stored samples. Pages get images through the document and list them under
 * ResourceName in their XObject resources.
 */
namespace Obmevel.PDF {
	using System;
	using Obmevel.Graphics;
	using static Obmevel.Graphics.Image.Compressors;
	using static Obmevel.Graphics.Image.Converters;
	using Obmevel.PDF.Atoms;

	internal class Image: Object {
		private int                             _index;
		private Obmevel.Graphics.Image          _image;
		private Obmevel.Graphics.Color          _transparentColor;

		public Image(int index, Obmevel.Graphics.Image image) {
			if(image == null) {
				throw new ArgumentNullException("image");
			}
			_index = index;
			_image = image;
		}

		public Obmevel.Graphics.Color TransparentColor {
			set {
				_transparentColor = value;
			}
		}

		/// <summary>
		/// Resource name that pages use to refer to this image; for example, index 4 gives "I4".
		/// </summary>
		public string ResourceName() {
			return "I" + _index.ToString();
		}

		public override void Write(Writer writer) {
			// The object header uses generation number 0, followed by a line feed.
			writer.Write(_id);
			writer.Write(" 0 obj");
			writer.Write((byte)0x0A);
			// Dictionary
			Dictionary dictionary = new Dictionary();
			dictionary.WrapBound = 1;
			dictionary.Add(
				new Name("Name"),
				new Name(this.ResourceName())
			);
			dictionary.Add(
				new Name("Type"),
				new Name("XObject")
			);
			dictionary.Add(
				new Name("Subtype"),
				new Name("Image")
			);
			dictionary.Add(
				new Name("Width"),
				new Integer(_image.Width)
			);
			dictionary.Add(
				new Name("Height"),
				new Integer(_image.Height)
			);
			// The data must be fully compressed, and encrypted if needed, before the dictionary is
			// finished, because Length has to give the byte count actually written after "stream".
			System.IO.MemoryStream compressed = _image.Preferences.Compressor.Compress(_image, _image.Preferences.Converter);
			Encryptor encryptor = writer.Encryptor;
			if(encryptor != null) {
				// Rewinds so the cipher reads the compressed data from its start.
				compressed.Position = 0;
				compressed = encryptor.Cipher.Encrypt(compressed, encryptor.Key, encryptor.Document.Cipher);
			}
			dictionary.Add(
				new Name("Length"),
				new Long(compressed.Length)
			);
			// JPEG data is always described as 8-bit DeviceRGB, whatever converter is set.
			switch(_image.Preferences.Compressor.Type) {
				case CompressorType.JPEG:
					dictionary.Add(
						new Name("Filter"),
						new Name("DCTDecode")
					);
					dictionary.Add(
						new Name("ColorSpace"),
						new Name("DeviceRGB")
					);
					dictionary.Add(
						new Name("BitsPerComponent"),
						new Integer(8)
					);
					break;
				case CompressorType.CCITT:
					dictionary.Add(
						new Name("Filter"),
						new Name("CCITTFaxDecode")
					);
					dictionary.Add(
						new Name("ColorSpace"),
						new Name("DeviceGray")
					);
					dictionary.Add(
						new Name("BitsPerComponent"),
						new Integer(1)
					);
					// A K of -1 selects pure two-dimensional (Group 4) CCITT coding. Columns and
					// Rows repeat the image size, and BlackIs1 makes 1 bits black.
					Dictionary decodeParms = new Dictionary();
					decodeParms.WrapBound = 1;
					decodeParms.Add(
						new Name("K"),
						new Integer(-1)
					);
					decodeParms.Add(
						new Name("Columns"),
						new Integer(_image.Width)
					);
					decodeParms.Add(
						new Name("Rows"),
						new Integer(_image.Height)
					);
					decodeParms.Add(
						new Name("EndOfLine"),
						new Atoms.Boolean(false)
					);
					decodeParms.Add(
						new Name("EncodedByteAlign"),
						new Atoms.Boolean(false)
					);
					decodeParms.Add(
						new Name("BlackIs1"),
						new Atoms.Boolean(true)
					);
					dictionary.Add(
						new Name("DecodeParms"),
						decodeParms
					);
					break;
				case CompressorType.Flate:
					dictionary.Add(
						new Name("Filter"),
						new Name("FlateDecode")
					);
					// With Flate the converter decides the stored samples: 8-bit RGB, 8-bit grey,
					// or 1-bit black and white.
					switch(_image.Preferences.Converter.Type) {
						case ConverterType.RGB:
							dictionary.Add(
								new Name("ColorSpace"),
								new Name("DeviceRGB")
							);
							dictionary.Add(
								new Name("BitsPerComponent"),
								new Integer(8)
							);
							break;
						case ConverterType.Grey:
							dictionary.Add(
								new Name("ColorSpace"),
								new Name("DeviceGray")
							);
							dictionary.Add(
								new Name("BitsPerComponent"),
								new Integer(8)
							);
							break;
						case ConverterType.BW:
							dictionary.Add(
								new Name("ColorSpace"),
								new Name("DeviceGray")
							);
							dictionary.Add(
								new Name("BitsPerComponent"),
								new Integer(1)
							);
							break;
					}
					break;
			}
			if(_transparentColor != null) {
				byte r = _transparentColor.R;
				byte g = _transparentColor.G;
				byte b = _transparentColor.B;
				// Weighted grey level of the key color, with weights 0.3, 0.6 and 0.1. Pure red
				// (255,0,0) gives 765/10 = 76, and white gives 2550/10 = 255.
				int ghost = (r*3+g*6+b)/10;
				// Color-key mask: a min/max pair per color component, both set to the same value
				// so only that exact color is hidden.
				Atoms.Array mask = new Atoms.Array();
				// JPEG samples are RGB, so the key always uses the three RGB components here.
				if(_image.Preferences.Compressor.Type == CompressorType.JPEG) {
					mask.Add(new Integer(r));
					mask.Add(new Integer(r));
					mask.Add(new Integer(g));
					mask.Add(new Integer(g));
					mask.Add(new Integer(b));
					mask.Add(new Integer(b));
				} else {
					switch(_image.Preferences.Converter.Type) {
						case ConverterType.RGB:
							mask.Add(new Integer(r));
							mask.Add(new Integer(r));
							mask.Add(new Integer(g));
							mask.Add(new Integer(g));
							mask.Add(new Integer(b));
							mask.Add(new Integer(b));
							break;
						case ConverterType.Grey:
							mask.Add(new Integer(ghost));
							mask.Add(new Integer(ghost));
							break;
						case ConverterType.BW:
							BWConverter bw = (BWConverter)_image.Preferences.Converter;
							// Tests the key color's grey level against the converter's Level. With
							// Level 128 and no Invert, ghost 200 gives 1 and ghost 76 gives 0;
							// Invert swaps the two results.
							int bit = (bw.Invert ? ghost <= bw.Level : ghost > bw.Level) ? 1 : 0;
							mask.Add(new Integer(bit));
							mask.Add(new Integer(bit));
							break;
					}
				}
				dictionary.Add(
					new Name("Mask"),
					mask
				);
			}
			dictionary.Write(writer);
			writer.Write((byte)0x0A);
			// The "stream" keyword ends with CR LF before the raw data, and CR LF also precedes
			// "endstream".
			writer.Write("stream");
			writer.Write((byte)0x0D);
			writer.Write((byte)0x0A);
			writer.WriteUnchecked(compressed.ToArray());
			writer.Write((byte)0x0D);
			writer.Write((byte)0x0A);
			writer.Write("endstream");
			writer.Write((byte)0x0A);
			writer.Write("endobj");
			writer.Write((byte)0x0A);
		}
	}
}
