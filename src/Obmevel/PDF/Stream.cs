/*
 * Holds an in-memory content buffer and a dictionary of extra entries, and writes them out as a
 * PDF stream object. Attach moves the bytes into a FileBuffer as a length-prefixed block and drops
 * the MemoryStream. Detach reads the bytes back into memory. The marker decides which of the two
 * states the object is in, so calling either method twice does nothing. Write deflates the
 * content, encrypts it when the writer has an encryptor, and adds Length and Filter next to the
 * copied entries. Writing uses up the content.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Obmevel.PDF.Atoms;

using PDFOperator=Obmevel.PDF.Operators.Operator;

namespace Obmevel.PDF
{
 internal class Stream : Object
 {
  private MemoryStream _content;
  private Dictionary _dictionary;
  private Utils.FileBuffer.IMarker _marker;

  public Stream()
  {
   _content=new MemoryStream();
   _dictionary=new Dictionary();
  }

  public MemoryStream Content
  {
   get{return _content;}
  }

  public Dictionary Dictionary
  {
   get{return _dictionary;}
  }

  public void Attach(Utils.FileBuffer fb)
  {
   // Returns when there is no buffer or the content is already attached, so the first marker is
   // never overwritten.
   if(fb==null||_marker!=null) return;
   Utils.FileBuffer.IWriter w=fb.GetWriter();
   byte[] content=_content.ToArray();
   // The length prefix tells Detach how many bytes to read back.
   w.WriteInt(content.Length);
   w.WriteBlock(content);
   _content=null;
   _marker=w.Close();
  }

  public void Detach()
  {
   if(_marker==null) return;
   Utils.FileBuffer.IReader r=_marker.FileBuffer.GetReader(_marker);
   int length=r.ReadInt();
   _content=new MemoryStream(r.ReadBlock(length));
   _marker=null;
  }

  public override void Write(Writer writer)
  {
   writer.Write(_id);
   writer.Write(" 0 obj");
   writer.Write((byte)0x0A);
   Dictionary dictionary=new Dictionary();
   dictionary.WrapBound=1;
   Write(writer,dictionary);
   writer.Write((byte)0x0A);
   writer.Write("endobj");
   writer.Write((byte)0x0A);
  }

  public void Write(Writer writer,Dictionary dictionary)
  {
   //Copying entries
   foreach(Dictionary.Entry e in _dictionary) dictionary.Add(e);
   //Performing stream compression
   _content.Position=0;
   // Compression runs before encryption. Position is reset first so the whole buffer is read.
   _content=_document.FlateCompressor.Deflate(_content);
   //Performing optional encryption
   Encryptor encryptor=writer.Encryptor;
   if(encryptor!=null)
   {
    _content.Position=0;
    _content=encryptor.Cipher.Encrypt(_content,encryptor.Key,encryptor.Document.Cipher);
   }
   // Length is measured after deflate and any encryption, so it matches the bytes written below.
   dictionary.Add(new Name("Length"),new Obmevel.PDF.Atoms.Long(_content.Length));
   dictionary.Add(new Name("Filter"),new Name("FlateDecode"));
   dictionary.Write(writer);
   writer.Write((byte)0x0A);
   writer.Write("stream");
   writer.Write((byte)0x0D);
   writer.Write((byte)0x0A);
   writer.WriteUnchecked(_content.ToArray());
   writer.Write((byte)0x0D);
   writer.Write((byte)0x0A);
   writer.Write("endstream");
   // Content is dropped after output, so this object has nothing left to write.
   _content=null;
  }
 }
}
