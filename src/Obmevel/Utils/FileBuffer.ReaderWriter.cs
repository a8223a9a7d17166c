/*
 * Writer collects bytes in its own MemoryStream and, on Close, passes that stream to the owning
 * FileBuffer's Write, which returns an IMarker; Marker keeps a FileBuffer together with a position
 * and a size. Reader decodes the same layout from a MemoryStream: chars, shorts and ints high byte
 * first, booleans as one byte, and floats as four bytes in the machine order BitConverter uses. No
 * types or lengths are stored, so reads must follow the exact order of the writes.
 */
using System;
using System.IO;
using System.Text;
using Obmevel;

namespace Obmevel.Utils
{
  /// <summary>
  /// Read or write sequentially a byte buffer
  /// </summary>
  public partial class FileBuffer
  {
    #region classes

    internal partial class Marker
    {
      public Marker(FileBuffer fb, long position, long size)
      {
        _fb = fb;
        _position = position;
        _size = size;
      }

      public FileBuffer FileBuffer
      {
        get { return _fb; }
      }
      public long Position
      {
        get { return _position; }
      }
      public long Size
      {
        get { return _size; }
      }
    }
    internal partial class Reader
    {
      public Reader(MemoryStream stream)
      {
        _stream = stream;
      }

      public int ReadByte()
      {
        return _stream.ReadByte();
      }
      /// <summary>
      /// Allocates a new array of exactly size bytes and fills it from the current position; the
      /// array-taking overloads below all end in the three-argument Read with offset 0.
      /// </summary>
      public byte[] ReadBlock(int size)
      {
        byte[] buffer = new byte[size];
        _stream.Read(buffer, 0, size);
        return buffer;
      }
      public void ReadBlock(byte[] buffer)
      {
        ReadBlock(buffer, 0, buffer.Length);
      }
      public void ReadBlock(byte[] buffer, int size)
      {
        ReadBlock(buffer, 0, size);
      }
      public void ReadBlock(byte[] buffer, int offset, int size)
      {
        _stream.Read(buffer, offset, size);
      }
      public char ReadChar()
      {
        int v1 = _stream.ReadByte();
        int v2 = _stream.ReadByte();
        v1 <<= 8;
        return (char) (v1 | v2);
      }
      /// <summary>
      /// Only a byte equal to 1 is true; 0, any other value and the -1 that ReadByte returns at end
      /// of stream are all false.
      /// </summary>
      public bool ReadBoolean()
      {
        int v = _stream.ReadByte();
        if (v == 1) return true;
        else return false;
      }
      /// <summary>
      /// Bytes FF FE combine to 0xFFFE, and the cast to short gives -2.
      /// </summary>
      public short ReadShort()
      {
        int v1 = _stream.ReadByte();
        int v2 = _stream.ReadByte();
        v1 <<= 8;
        return (short) (v1 | v2);
      }
      public int ReadInt()
      {
        int v1 = _stream.ReadByte();
        int v2 = _stream.ReadByte();
        int v3 = _stream.ReadByte();
        int v4 = _stream.ReadByte();
        v1 <<= 24;
        v2 <<= 16;
        v3 <<= 8;
        return v1 | v2 | v3 | v4;
      }
      public float ReadFloat()
      {
        // Array initializer elements are evaluated left to right, so the four bytes keep the order
        // they were read in, matching WriteFloat.
        return BitConverter.ToSingle(new byte[] { (byte) ReadByte(),
          (byte) ReadByte(),
          (byte) ReadByte(),
          (byte) ReadByte(),
        }, 0);
      }
      public void Close()
      {
        _stream = null;
      }
    }
    internal partial class Writer
    {
      public Writer(FileBuffer fb)
      {
        _fb = fb;
        // Each writer starts on a fresh MemoryStream, so its bytes stay separate until Close hands
        // them to the FileBuffer.
        _stream = new MemoryStream();
      }

      public void WriteByte(byte b)
      {
        _stream.WriteByte(b);
      }
      public void WriteBlock(byte[] buffer)
      {
        _stream.Write(buffer, 0, buffer.Length);
      }
      public void WriteBlock(byte[] buffer, int size)
      {
        _stream.Write(buffer, 0, size);
      }
      public void WriteBlock(byte[] buffer, int offset, int size)
      {
        _stream.Write(buffer, offset, size);
      }
      public void WriteChar(char value)
      {
        byte v1 = (byte) (value >> 8);
        byte v2 = (byte) (value >> 0);
        _stream.WriteByte(v1);
        _stream.WriteByte(v2);
      }
      public void WriteBoolean(bool value)
      {
        if (value) _stream.WriteByte(1);
        else _stream.WriteByte(0);
      }
      public void WriteShort(short value)
      {
        byte v1 = (byte) (value >> 8);
        byte v2 = (byte) (value >> 0);
        _stream.WriteByte(v1);
        _stream.WriteByte(v2);
      }
      public void WriteInt(int value)
      {
        byte v1 = (byte) (value >> 24);
        byte v2 = (byte) (value >> 16);
        byte v3 = (byte) (value >> 8);
        byte v4 = (byte) (value >> 0);
        _stream.WriteByte(v1);
        _stream.WriteByte(v2);
        _stream.WriteByte(v3);
        _stream.WriteByte(v4);
      }
      public void WriteFloat(float value)
      {
        byte[] v = BitConverter.GetBytes(value);
        // Writes the four BitConverter bytes as one block, in native order rather than high byte
        // first.
        _stream.Write(v, 0, 4);
      }
      public IMarker Close()
      {
        // The stream is handed to the FileBuffer before the field is cleared, so Close must be the
        // last call on a writer; it returns the marker that FileBuffer.Write produced.
        IMarker marker = _fb.Write(_stream);
        _stream = null;
        return marker;
      }
    }
    #endregion
  }
}
