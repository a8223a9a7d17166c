using System;
using System.IO;
using Obmevel.Graphics;

namespace Obmevel.WMF
{
  /// <summary>
  /// A Windows metafile (placeable WMF). Its size is read from the placeable header; the
  /// record interpreter (Playback) is a later issue and refuses the call until then.
  /// </summary>
  internal class Metafile
  {
    private const uint PlaceableKey = 0x9AC6CDD7;

    private Stream _stream;

    public Metafile(Stream stream)
    {
      if (stream == null)
        throw new ArgumentNullException("stream");

      _stream = stream;
    }

    /// <summary>Size of the picture in points (1/72 inch).</summary>
    public Size GetSize()
    {
      BinaryReader reader = new BinaryReader(_stream);
      _stream.Position = 0;

      if (_stream.Length < 22 || reader.ReadUInt32() != PlaceableKey)
        throw new FormatException("Not a placeable metafile");

      reader.ReadUInt16();
      short left = reader.ReadInt16();
      short top = reader.ReadInt16();
      short right = reader.ReadInt16();
      short bottom = reader.ReadInt16();
      ushort inch = reader.ReadUInt16();

      if (inch == 0)
        throw new FormatException("Placeable metafile without units per inch");

      return new Size(Math.Abs(right - left) * 72f / inch, Math.Abs(bottom - top) * 72f / inch);
    }

    public void Playback(IGraphics graphics, float x, float y, float scale, IFontMapper fontMapper)
    {
      throw new NotSupportedException("WMF playback is not in this build yet");
    }
  }
}
