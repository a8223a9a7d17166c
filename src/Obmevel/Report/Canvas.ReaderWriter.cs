/*
 * Serializes canvas drawing values to a stream and reads them back. Writer turns integers, floats,
 * booleans, colors, matrices, strings and point arrays into bytes, and Reader rebuilds each value
 * from the same layout. Only strings and point arrays carry a length, and no type tags are
 * written, so a reader must call the Read methods in exactly the order the writer called Write.
 * The nested State exposes the current font, brush, pen, transform, character spacing and fill
 * mode as plain properties.
 */
using System;
using System.IO;

using Obmevel;
using Obmevel.Utils;
using Obmevel.Graphics;
using Obmevel.Report;
using Obmevel.Report.IO;
using Obmevel.Report.Projection;

namespace Obmevel.Report
{
  /// <summary>
  /// Represent graphic context
  /// </summary>
  partial class Canvas : DecoratedBlock, ICanvas, IGraphics
  {
    partial class State
    {
      /// <summary>
      /// Each State property is a bare get/set over its field with no check, so null or any other
      /// value is kept as given.
      /// </summary>
      public Font Font
      {
        get { return _font; }
        set { _font = value; }
      }
      public Brush Brush
      {
        get { return _brush; }
        set { _brush = value; }
      }
      public Pen Pen
      {
        get { return _pen; }
        set { _pen = value; }
      }
      public Matrix Matrix
      {
        get { return _matrix; }
        set { _matrix = value; }
      }
      public float CharSpacing
      {
        get { return _charSpacing; }
        set { _charSpacing = value; }
      }
      public bool AlternateFill
      {
        get { return _alternateFill; }
        set { _alternateFill = value; }
      }
    }
    /// <summary>
    /// Represent a stream reader which reads primitive types
    /// </summary>
    public partial class Reader
    {
      /// <summary>
      /// Reads continue from the stream's current position as the caller left it; the reader does
      /// not seek.
      /// </summary>
      public Reader(Stream stream)
      {
        _stream = stream;
      }

      public Stream Stream
      {
        get { return _stream; }
      }
      public int ReadByte()
      {
        return _stream.ReadByte();
      }
      public ushort ReadUShort()
      {
        // Integers are big-endian: the first byte read is shifted to the high end, so bytes 01 02
        // give 0x0102 = 258.
        int v1 = _stream.ReadByte();
        int v2 = _stream.ReadByte();
        v1 <<= 8;
        return (ushort) (v1 | v2);
      }
      public short ReadShort()
      {
        // The combined int is cast to short, so bytes FF FE give 0xFFFE, which becomes -2.
        int v1 = _stream.ReadByte();
        int v2 = _stream.ReadByte();
        v1 <<= 8;
        return (short) (v1 | v2);
      }
      public uint ReadUInt()
      {
        int v1 = _stream.ReadByte();
        int v2 = _stream.ReadByte();
        int v3 = _stream.ReadByte();
        int v4 = _stream.ReadByte();
        // Four bytes, most significant first, so 00 00 01 00 yields 256, the same order
        // Write(uint) emits.
        v1 <<= 24;
        v2 <<= 16;
        v3 <<= 8;
        return (uint) (v1 | v2 | v3 | v4);
      }
      public int ReadInt()
      {
        int v1 = _stream.ReadByte();
        int v2 = _stream.ReadByte();
        int v3 = _stream.ReadByte();
        int v4 = _stream.ReadByte();
        // A first byte of 0x80 or more lands in the sign bit after the 24-bit shift, giving a
        // negative int, which mirrors Write(int).
        v1 <<= 24;
        v2 <<= 16;
        v3 <<= 8;
        return v1 | v2 | v3 | v4;
      }
      public float ReadFloat()
      {
        // Unlike the integers, float bytes go to BitConverter in the order read, so they are
        // decoded in the machine's native byte order, as Write(float) produced them.
        byte[] v = new byte[4];
        v[0] = (byte) _stream.ReadByte();
        v[1] = (byte) _stream.ReadByte();
        v[2] = (byte) _stream.ReadByte();
        v[3] = (byte) _stream.ReadByte();
        return BitConverter.ToSingle(v, 0);
      }
      public bool ReadBoolean()
      {
        // Any nonzero byte counts as true; Write(bool) only ever emits 1 or 0.
        int v = _stream.ReadByte();
        if (v == 0) return false;
        else return true;
      }
      public Color ReadColor()
      {
        // A color is four bytes in alpha, red, green, blue order.
        byte a = (byte) _stream.ReadByte();
        byte r = (byte) _stream.ReadByte();
        byte g = (byte) _stream.ReadByte();
        byte b = (byte) _stream.ReadByte();
        return new Color(a, r, g, b);
      }
      public Matrix ReadMatrix()
      {
        // Six floats in the same order Write(Matrix) uses: M11, M12, M21, M22, then the two
        // offsets.
        float m11 = ReadFloat();
        float m12 = ReadFloat();
        float m21 = ReadFloat();
        float m22 = ReadFloat();
        float dx = ReadFloat();
        float dy = ReadFloat();
        return new Matrix(m11, m12, m21, m22, dx, dy);
      }
      public string ReadString()
      {
        int i = 0;
        // A string is a big-endian int count of UTF-16 code units followed by two bytes per unit,
        // high byte first, so "Hi" is 00 00 00 02 00 48 00 69.
        int length = ReadInt();
        CharBuffer buffer = new CharBuffer();
        while (i < length)
        {
          int v1 = _stream.ReadByte();
          int v2 = _stream.ReadByte();
          buffer.Add((char) (v1 << 8 | v2));
          i += 1;
        }
        return buffer.ToString();
      }
      public Point[] ReadPoints()
      {
        int i = 0;
        // Point arrays carry a count prefix, then an X and a Y float per point; the array is sized
        // from that count before any point is read.
        int count = ReadInt();
        Point[] points = new Point[count];
        while (i < count)
        {
          float x = ReadFloat();
          float y = ReadFloat();
          points[i] = new Point(x, y);
          i += 1;
        }
        return points;
      }
    }
    /// <summary>
    /// Represent a stream writer which writes primitive types
    /// </summary>
    public partial class Writer
    {
      /// <summary>
      /// Writes go straight to the given stream at its current position, with no buffering in this
      /// class.
      /// </summary>
      public Writer(Stream stream)
      {
        _stream = stream;
      }

      public Stream Stream
      {
        get { return _stream; }
      }
      public void Write(byte b)
      {
        _stream.WriteByte(b);
      }
      public void Write(ushort value)
      {
        // Each Write overload is the exact inverse of a Reader method, and integers are split high
        // byte first.
        byte v1 = (byte) (value >> 8);
        byte v2 = (byte) (value >> 0);
        _stream.WriteByte(v1);
        _stream.WriteByte(v2);
        return;
      }
      public void Write(short value)
      {
        byte v1 = (byte) (value >> 8);
        byte v2 = (byte) (value >> 0);
        _stream.WriteByte(v1);
        _stream.WriteByte(v2);
      }
      public void Write(uint value)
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
      public void Write(int value)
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
      public void Write(float value)
      {
        // BitConverter yields the float bytes in native machine order, and they are written
        // unchanged rather than big-endian like the integers.
        byte[] v = BitConverter.GetBytes(value);
        _stream.WriteByte(v[0]);
        _stream.WriteByte(v[1]);
        _stream.WriteByte(v[2]);
        _stream.WriteByte(v[3]);
      }
      public void Write(bool value)
      {
        if (value) _stream.WriteByte(1);
        else _stream.WriteByte(0);
      }
      public void Write(Color color)
      {
        _stream.WriteByte(color.A);
        _stream.WriteByte(color.R);
        _stream.WriteByte(color.G);
        _stream.WriteByte(color.B);
      }
      public void Write(Matrix matrix)
      {
        Write(matrix.M11);
        Write(matrix.M12);
        Write(matrix.M21);
        Write(matrix.M22);
        Write(matrix.OffsetX);
        Write(matrix.OffsetY);
      }
      public void Write(string text)
      {
        // The count is text.Length in UTF-16 code units; each char is then split into its high and
        // low byte, which go out through Write(byte).
        Write(text.Length);
        foreach (char c in text)
        {
          byte v1 = (byte) (c >> 8);
          byte v2 = (byte) (c >> 0);
          Write(v1);
          Write(v2);
        }
      }
      public void Write(Point[] points)
      {
        // The count goes first so ReadPoints can size its array; an empty array writes just a zero
        // count.
        Write(points.Length);
        foreach (Point point in points)
        {
          Write(point.X);
          Write(point.Y);
        }
      }
    }
  }
}
