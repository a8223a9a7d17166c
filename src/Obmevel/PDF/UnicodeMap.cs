using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Obmevel.PDF.Atoms;

using XWriter=Obmevel.PDF.Writer;
using Converter=Obmevel.Utils.Converter;

namespace Obmevel.PDF
{
 internal partial class UnicodeMap : Object
 {
  private FontReference _fontReference;

  public UnicodeMap(FontReference fontReference)
  {
   //More or less value
   _content=new List<UnicodeItem>(256);
   _fontReference=fontReference;
  }

  public void Add(char ch,int code)
  {
   _content.Add(new UnicodeItem(ch,code));
  }

  public override void Write(XWriter writer)
  {
   writer.Write(_id);
   writer.Write(" 0 obj");
   writer.Write((byte)0x0A);
   //Stream
   MemoryStream example=new MemoryStream();
   XWriter writer1=new XWriter(example);
   writer1.Write("/CIDInit /ProcSet findresource begin");
   writer1.Write((byte)0x0A);
   writer1.Write("12 dict begin");
   writer1.Write((byte)0x0A);
   writer1.Write("begincmap");
   writer1.Write((byte)0x0A);
   writer1.Write("/CIDSystemInfo <</Registry (");
   writer1.Write(_fontReference.Font.ResourceName());
   writer1.Write("+0) /Supplement 0 >> def");
   writer1.Write((byte)0x0A);
   writer1.Write("/CMapName /");
   writer1.Write(_fontReference.Font.ResourceName());
   writer1.Write("+0 def");
   writer1.Write((byte)0x0A);
   writer1.Write("/CMapType 2 def");
   writer1.Write((byte)0x0A);
   Encoding encoding=_fontReference.Encoding;
   if(encoding!=null)
   {
    writer1.Write("1 begincodespacerange <"+Converter.ToHex((byte)encoding.FirstIndex)+"><"+Converter.ToHex((byte)encoding.LastIndex)+"> endcodespacerange");
   }
   else
   {
    writer1.Write("1 begincodespacerange <"+Converter.ToHex((byte)0)+"><"+Converter.ToHex((byte)255)+"> endcodespacerange");
   }
   writer1.Write((byte)0x0A);
   int n=_content.Count;
   writer1.Write(n+" beginbfchar");
   writer1.Write((byte)0x0A);
   for(int i=0;i<n;i++)
   {
    UnicodeItem item=_content[i];
    byte high=(byte)(item.Char>>8);
    byte low=(byte)item.Char;
    writer1.Write("<"+Converter.ToHex((byte)item.Code)+"><"+Converter.ToHex(high)+Converter.ToHex(low)+">");
    writer1.Write((byte)0x0A);
   }
   writer1.Write("endbfchar");
   writer1.Write((byte)0x0A);
   writer1.Write("endcmap");
   writer1.Write((byte)0x0A);
   writer1.Write("CMapName currentdict /CMap defineresource pop");
   writer1.Write((byte)0x0A);
   writer1.Write("end");
   writer1.Write((byte)0x0A);
   writer1.Write("end");
   //Done
   Obmevel.PDF.Atoms.Dictionary d1=new Obmevel.PDF.Atoms.Dictionary();
   d1.WrapBound=1;
   example.Position=0;
   example=_document.FlateCompressor.Deflate(example);
   //Performing optional encryption
   Encryptor encryptor=writer.Encryptor;
   if(encryptor!=null)
   {
    example.Position=0;
    example=encryptor.Cipher.Encrypt(example,encryptor.Key,encryptor.Document.Cipher);
   }
   d1.Add(new Name("Length"),new Obmevel.PDF.Atoms.Long(example.Length));
   d1.Add(new Name("Filter"),new Name("FlateDecode"));
   d1.Write(writer);
   writer.Write((byte)0x0A);
   writer.Write("stream");
   writer.Write((byte)0x0D);
   writer.Write((byte)0x0A);
   writer.WriteUnchecked(example.ToArray());
   writer.Write((byte)0x0D);
   writer.Write((byte)0x0A);
   writer.Write("endstream");
   writer.Write((byte)0x0A);
   writer.Write("endobj");
   writer.Write((byte)0x0A);
  }
 }
}
