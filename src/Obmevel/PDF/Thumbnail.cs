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
   if(image==null) throw new ArgumentNullException("image");
   _image=image;
  }

  public override void Write(Writer writer)
  {
   writer.Write(_id);
   writer.Write(" 0 obj");
   writer.Write((byte)0x0A);
   Dictionary d1=new Dictionary();
   d1.WrapBound=1;
   d1.Add(new Name("Width"),new Integer(_image.Width));
   d1.Add(new Name("Height"),new Integer(_image.Height));
   MemoryStream imageStream=_image.Preferences.Compressor.Compress(_image,_image.Preferences.Converter);
   Encryptor encryptor=writer.Encryptor;
   if(encryptor!=null)
   {
    imageStream.Position=0;
    imageStream=encryptor.Cipher.Encrypt(imageStream,encryptor.Key,encryptor.Document.Cipher);
   }
   d1.Add(new Name("Length"),new Obmevel.PDF.Atoms.Long(imageStream.Length));
   switch(_image.Preferences.Compressor.Type)
   {
    case CompressorType.JPEG:
     d1.Add(new Name("Filter"),new Name("DCTDecode"));
     d1.Add(new Name("ColorSpace"),new Name("DeviceRGB"));
     d1.Add(new Name("BitsPerComponent"),new Integer(8));
     break;
    case CompressorType.CCITT:
     d1.Add(new Name("Filter"),new Name("CCITTFaxDecode"));
     d1.Add(new Name("ColorSpace"),new Name("DeviceGray"));
     d1.Add(new Name("BitsPerComponent"),new Integer(1));
     Dictionary d2=new Dictionary();
     d2.WrapBound=1;
     d2.Add(new Name("K"),new Integer(-1));
     d2.Add(new Name("Columns"),new Integer(_image.Width));
     d2.Add(new Name("Rows"),new Integer(_image.Height));
     d2.Add(new Name("EndOfLine"),new Obmevel.PDF.Atoms.Boolean(false));
     d2.Add(new Name("EncodedByteAlign"),new Obmevel.PDF.Atoms.Boolean(false));
     d2.Add(new Name("BlackIs1"),new Obmevel.PDF.Atoms.Boolean(true));
     d1.Add(new Name("DecodeParms"),d2);
     break;
    case CompressorType.Flate:
     d1.Add(new Name("Filter"),new Name("FlateDecode"));
     switch(_image.Preferences.Converter.Type)
     {
      case ConverterType.RGB:
       d1.Add(new Name("ColorSpace"),new Name("DeviceRGB"));
       d1.Add(new Name("BitsPerComponent"),new Integer(8));
       break;
      case ConverterType.Grey:
       d1.Add(new Name("ColorSpace"),new Name("DeviceGray"));
       d1.Add(new Name("BitsPerComponent"),new Integer(8));
       break;
      case ConverterType.BW:
       d1.Add(new Name("ColorSpace"),new Name("DeviceGray"));
       d1.Add(new Name("BitsPerComponent"),new Integer(1));
       break;
     }
     break;
   }
   d1.Write(writer);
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
