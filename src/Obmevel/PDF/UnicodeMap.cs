/*
 * Builds a CMap that maps one-byte character codes to two-byte Unicode values and writes it as a
 * compressed PDF stream object, optionally encrypted. Add records code and character pairs in call
 * order. Write first produces the CMap program text in memory, then deflates it, encrypts it when
 * needed, and emits it with Length and Filter. The registry and CMap name come from the font's
 * resource name. The code space range comes from the font reference's encoding, or 00 to FF when
 * there is none.
 */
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

  /// <summary>
  /// Pairs are written in this order, and duplicates are written again as they are.
  /// </summary>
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
   MemoryStream cmap=new MemoryStream();
   // A separate writer over a memory buffer starts with default format, no Unicode and no
   // encryptor. So the CMap text is written as plain bytes, whatever the main writer's settings
   // are.
   XWriter cmapWriter=new XWriter(cmap);
   cmapWriter.Write("/CIDInit /ProcSet findresource begin");
   cmapWriter.Write((byte)0x0A);
   cmapWriter.Write("12 dict begin");
   cmapWriter.Write((byte)0x0A);
   cmapWriter.Write("begincmap");
   cmapWriter.Write((byte)0x0A);
   cmapWriter.Write("/CIDSystemInfo <</Registry (");
   cmapWriter.Write(_fontReference.Font.ResourceName());
   cmapWriter.Write("+0) /Supplement 0 >> def");
   cmapWriter.Write((byte)0x0A);
   cmapWriter.Write("/CMapName /");
   cmapWriter.Write(_fontReference.Font.ResourceName());
   cmapWriter.Write("+0 def");
   cmapWriter.Write((byte)0x0A);
   cmapWriter.Write("/CMapType 2 def");
   cmapWriter.Write((byte)0x0A);
   Encoding encoding=_fontReference.Encoding;
   if(encoding!=null)
   {
    // Both bounds are cast to byte, so the code space is one byte wide.
    cmapWriter.Write("1 begincodespacerange <"+Converter.ToHex((byte)encoding.FirstIndex)+"><"+Converter.ToHex((byte)encoding.LastIndex)+"> endcodespacerange");
   }
   else
   {
    cmapWriter.Write("1 begincodespacerange <"+Converter.ToHex((byte)0)+"><"+Converter.ToHex((byte)255)+"> endcodespacerange");
   }
   cmapWriter.Write((byte)0x0A);
   int n=_content.Count;
   // The bfchar block is prefixed with the number of pairs that follow.
   cmapWriter.Write(n+" beginbfchar");
   cmapWriter.Write((byte)0x0A);
   for(int i=0;i<n;i++)
   {
    UnicodeItem item=_content[i];
    // The character is split big-endian. Code 0x41 with U+0410 gives one byte for the code, then
    // 0x04 and 0x10 for the value.
    byte high=(byte)(item.Char>>8);
    byte low=(byte)item.Char;
    cmapWriter.Write("<"+Converter.ToHex((byte)item.Code)+"><"+Converter.ToHex(high)+Converter.ToHex(low)+">");
    cmapWriter.Write((byte)0x0A);
   }
   cmapWriter.Write("endbfchar");
   cmapWriter.Write((byte)0x0A);
   cmapWriter.Write("endcmap");
   cmapWriter.Write((byte)0x0A);
   cmapWriter.Write("CMapName currentdict /CMap defineresource pop");
   cmapWriter.Write((byte)0x0A);
   cmapWriter.Write("end");
   cmapWriter.Write((byte)0x0A);
   cmapWriter.Write("end");
   //Done
   Obmevel.PDF.Atoms.Dictionary dictionary=new Obmevel.PDF.Atoms.Dictionary();
   dictionary.WrapBound=1;
   cmap.Position=0;
   // Deflate runs before encryption, and Length below is taken after both.
   cmap=_document.FlateCompressor.Deflate(cmap);
   //Performing optional encryption
   Encryptor encryptor=writer.Encryptor;
   if(encryptor!=null)
   {
    cmap.Position=0;
    cmap=encryptor.Cipher.Encrypt(cmap,encryptor.Key,encryptor.Document.Cipher);
   }
   dictionary.Add(new Name("Length"),new Obmevel.PDF.Atoms.Long(cmap.Length));
   dictionary.Add(new Name("Filter"),new Name("FlateDecode"));
   dictionary.Write(writer);
   writer.Write((byte)0x0A);
   writer.Write("stream");
   writer.Write((byte)0x0D);
   writer.Write((byte)0x0A);
   writer.WriteUnchecked(cmap.ToArray());
   writer.Write((byte)0x0D);
   writer.Write((byte)0x0A);
   writer.Write("endstream");
   writer.Write((byte)0x0A);
   writer.Write("endobj");
   writer.Write((byte)0x0A);
  }
 }
}
