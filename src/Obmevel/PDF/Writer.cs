/*
 * Sends all formatted output through Write(byte), which applies the current format and counts
 * every emitted byte in Counter. Default format writes bytes as they are. Hex format writes two
 * digits per byte. Escape format puts a backslash before parentheses and backslashes. Text
 * overloads write each char as its low byte, or, when Unicode is set, as high byte then low byte.
 * Numbers go out as their ToString text, and floats go through Converter with 3 as the precision
 * argument. The WriteUnchecked overloads skip format and Unicode but still add to Counter.
 */
using System;
using System.IO;

using Obmevel.Utils;

namespace Obmevel.PDF
{
 internal class Writer
 {
  private System.IO.Stream _stream;
  private int _counter;
  private Encryptor _encryptor;
  private StreamFormat _format;
  private bool _unicode;

  public Writer(System.IO.Stream stream)
  {
   if(stream==null) throw new ArgumentNullException("stream");
   _stream=stream;
   _format=StreamFormat.Default;
  }

  public System.IO.Stream Stream
  {
   get{return _stream;}
  }

  public int Counter
  {
   get{return _counter;}
  }

  public Encryptor Encryptor
  {
   get{return _encryptor;}
   set{_encryptor=value;}
  }

  public StreamFormat Format
  {
   get{return _format;}
   set{_format=value;}
  }

  public bool Unicode
  {
   get{return _unicode;}
   set{_unicode=value;}
  }

  // Basic entry. all Write functions call only this function
  public void Write(byte b)
  {
   // Counter counts output bytes, not input bytes. In Hex, 0xA5 produces the HexDigits entries for
   // 0xA and 0x5, and Counter grows by 2.
   switch(_format)
   {
    case StreamFormat.Hex:
     //There are a little doubtable operation acc. PDF1.4 spec
     byte n1=(byte)Defs.HexDigits[(b>>4)&0x0F];
     byte n2=(byte)Defs.HexDigits[(b)&0x0F];
     _stream.WriteByte(n1);
     _counter++;
     _stream.WriteByte(n2);
     _counter++;
     break;
    case StreamFormat.Escape:
     //I'm really not sure when this function is needed...
     if(b=='('||b==')'||b=='\\')
     {
	  _stream.WriteByte((byte)0x5C);
	  _counter++;
     }
     _stream.WriteByte(b);
     _counter++;
     break;
    default:
     _stream.WriteByte(b);
     _counter++;
     break;
   }
  }

  public void Write(byte[] buffer)
  {
   foreach(byte b in buffer) Write(b);
  }

  public void Write(System.IO.Stream stream)
  {
   while(true)
   {
    int n=stream.ReadByte();
    if(n==-1) break;
    Write((byte)n);
   }
  }

  public void Write(char ch)
  {
   if(_unicode)
   {
    // In Unicode mode 'A' becomes 0x00 then 0x41. Otherwise the cast keeps only the low byte, so
    // U+0410 comes out as 0x10.
    byte high=(byte)(ch>>8);
    byte low=(byte)ch;
    Write(high);
    Write(low);
   }
   else
   {
    Write((byte)ch);
   }
  }

  public void Write(char[] text)
  {
   //One can write \0 character
   if(_unicode)
   {
    foreach(char ch in text)
    {
     byte high=(byte)(ch>>8);
     byte low=(byte)ch;
     Write(high);
     Write(low);
    }
   }
   else
   {
    foreach(char ch in text) Write((byte)ch);
   }
  }

  public void Write(string text)
  {
   //One can’t write \0 character
   if(_unicode)
   {
    foreach(char ch in text)
    {
     byte high=(byte)(ch>>8);
     byte low=(byte)ch;
     Write(high);
     Write(low);
    }
   }
   else
   {
    foreach(char ch in text) Write((byte)ch);
   }
  }

  public void Write(int value)
  {
   Write(value.ToString());
  }

  public void Write(long value)
  {
   Write(value.ToString());
  }

  public void Write(ulong value)
  {
   Write(value.ToString());
  }

  public void Write(float value)
  {
   Write(Converter.ToString(value,3));
  }

  public void Write(bool value)
  {
   if(value)
   {
    Write("true");
   }
   else
   {
    Write("false");
   }
  }

  // Unchecked output
  public void WriteUnchecked(byte[] buffer)
  {
   // An empty buffer returns early and leaves Counter unchanged.
   if(buffer.Length==0) return;
   _stream.Write(buffer,0,buffer.Length);
   _counter+=buffer.Length;
  }

  /// <summary>
  /// Copies from the source's current position to its end, without rewinding it first.
  /// </summary>
  public void WriteUnchecked(System.IO.Stream stream)
  {
   while(true)
   {
    int n=stream.ReadByte();
    if(n==-1) break;
    _stream.WriteByte((byte)n);
    _counter++;
   }
  }
 }
}
