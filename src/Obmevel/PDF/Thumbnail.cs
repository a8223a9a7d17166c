/*
 * Writes an image as a PDF image stream object. The image's own compressor and converter produce
 * the encoded bytes. Those bytes are encrypted when the writer carries an encryptor, and Length is
 * taken after that step. The compressor type picks Filter, ColorSpace and BitsPerComponent. For
 * Flate, the converter type chooses between 8-bit RGB, 8-bit grey and 1-bit grey. For CCITT, a
 * DecodeParms dictionary describes the fax encoding using the image's width and height.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Obmevel.PDF.Atoms;
using Obmevel.Graphics;
using static Obmevel.Graphics.Image;
using static Obmevel.Graphics.Image.Compressors;
using static Obmevel.Graphics.Image.Converters;

namespace Obmevel.PDF
{
 internal class Thumbnail : Object
 {
  private Obmevel.Graphics.Image _image;

  public Thumbnail(Obmevel.Graphics.Image image)
  {
   // A null image is rejected here, so Write can read dimensions and preferences without checks.
   if(image==null) throw new ArgumentNullException("image");
   _image=image;
  }

  public override void Write(Writer writer)
  {
   writer.Write(_id);
   writer.Write(" 0 obj");
   writer.Write((byte)0x0A);
   Dictionary dictionary=new Dictionary();
   dictionary.WrapBound=1;
   dictionary.Add(new Name("Width"),new Integer(_image.Width));
   dictionary.Add(new Name("Height"),new Integer(_image.Height));
   // The bytes come from the image's preferences, so the switch below has to follow the same
   // compressor and converter types.
   MemoryStream imageStream=_image.Preferences.Compressor.Compress(_image,_image.Preferences.Converter);
   Encryptor encryptor=writer.Encryptor;
   if(encryptor!=null)
   {
    // Position is reset so the cipher reads the encoded image from its start.
    imageStream.Position=0;
    imageStream=encryptor.Cipher.Encrypt(imageStream,encryptor.Key,encryptor.Document.Cipher);
   }
   // Length counts the encrypted bytes when encryption is on, matching what is written.
   dictionary.Add(new Name("Length"),new Obmevel.PDF.Atoms.Long(imageStream.Length));
   switch(_image.Preferences.Compressor.Type)
   {
    case CompressorType.JPEG:
     dictionary.Add(new Name("Filter"),new Name("DCTDecode"));
     dictionary.Add(new Name("ColorSpace"),new Name("DeviceRGB"));
     dictionary.Add(new Name("BitsPerComponent"),new Integer(8));
     break;
    case CompressorType.CCITT:
     dictionary.Add(new Name("Filter"),new Name("CCITTFaxDecode"));
     dictionary.Add(new Name("ColorSpace"),new Name("DeviceGray"));
     dictionary.Add(new Name("BitsPerComponent"),new Integer(1));
     Dictionary decodeParms=new Dictionary();
     decodeParms.WrapBound=1;
     // In the PDF standard K below zero selects pure two-dimensional Group 4 coding, and BlackIs1
     // true makes 1 bits black.
     decodeParms.Add(new Name("K"),new Integer(-1));
     decodeParms.Add(new Name("Columns"),new Integer(_image.Width));
     decodeParms.Add(new Name("Rows"),new Integer(_image.Height));
     decodeParms.Add(new Name("EndOfLine"),new Obmevel.PDF.Atoms.Boolean(false));
     decodeParms.Add(new Name("EncodedByteAlign"),new Obmevel.PDF.Atoms.Boolean(false));
     decodeParms.Add(new Name("BlackIs1"),new Obmevel.PDF.Atoms.Boolean(true));
     dictionary.Add(new Name("DecodeParms"),decodeParms);
     break;
    case CompressorType.Flate:
     dictionary.Add(new Name("Filter"),new Name("FlateDecode"));
     // A compressor or converter type not listed here adds no matching Filter, ColorSpace or
     // BitsPerComponent entries.
     switch(_image.Preferences.Converter.Type)
     {
      case ConverterType.RGB:
       dictionary.Add(new Name("ColorSpace"),new Name("DeviceRGB"));
       dictionary.Add(new Name("BitsPerComponent"),new Integer(8));
       break;
      case ConverterType.Grey:
       dictionary.Add(new Name("ColorSpace"),new Name("DeviceGray"));
       dictionary.Add(new Name("BitsPerComponent"),new Integer(8));
       break;
      case ConverterType.BW:
       dictionary.Add(new Name("ColorSpace"),new Name("DeviceGray"));
       dictionary.Add(new Name("BitsPerComponent"),new Integer(1));
       break;
     }
     break;
   }
   dictionary.Write(writer);
   writer.Write((byte)0x0A);
   writer.Write("stream");
   writer.Write((byte)0x0D);
   writer.Write((byte)0x0A);
   writer.WriteUnchecked(imageStream.ToArray());
   writer.Write((byte)0x0D);
   writer.Write((byte)0x0A);
   writer.Write("endstream");
   writer.Write((byte)0x0A);
   writer.Write("endobj");
   writer.Write((byte)0x0A);
  }
 }
}
