/*
 * Checks Obmevel engine pieces against independent decoders and hand-worked numbers. The image
 * tests build a bitmap through System.Drawing, convert and compress it, decode the result with
 * System.Drawing, DeflateStream or LibTiff, and compare it with the converter's own bytes. The
 * other tests each check one utility alone: a temporary file buffer, path bounds under a matrix,
 * gradient blend completion and the HTML reader's tokens.
 */
using System.IO;
using System.IO.Compression;
using BitMiracle.LibTiff.Classic;
using Obmevel.Graphics;
using Obmevel.Utils;
using Xunit;
using Image = Obmevel.Graphics.Image;

namespace TechWriter.Tests
{
  /// <summary>
  /// The engine foundation: imaging, compression, file buffer, paths, gradients, HTML.
  /// </summary>
  public class EngineFoundationTests
  {
    // A PNG of w x h pixels: a black disc-like block on white, with a grey band (exercises every run length class).
    static Image LoadPng(int w, int h)
    {
      using (var bitmap = new System.Drawing.Bitmap(w, h))
      {
        for (int y = 0; y < h; y++)
          for (int x = 0; x < w; x++)
          {
            // Pixels on the diagonal stripes or in the widening band are dark (20), the rest light
            // (230); for example, x 1001 on row 1 of a 3000-wide image lies between 1000 and 1071,
            // so it is dark.
            int v = (x * 7 + y * 3) % 97 < 40 || (x > w / 3 && x < w / 3 + 70 + y) ? 20 : 230;
            bitmap.SetPixel(x, y, y == 0 && x == 0 ? System.Drawing.Color.FromArgb(200, 100, 50) : System.Drawing.Color.FromArgb(v, v, v));
          }
        var png = new MemoryStream();
        bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
        png.Position = 0;
        return new Image(png);
      }
    }

    [Fact]
    public void EngineImageFromPngConvertsToGreyAndBlackAndWhite()
    {
      Image image = LoadPng(3000, 4);
      // Traced: 3·200 + 6·100 + 50 = 1250, and 1250 / 10 = 125.
      Assert.Equal(125, Image.Converters.Grey.ToImage(image).GetPixel(0, 0).R); // (3r + 6g + b) / 10
      Image bw = Image.Converters.BW.ToImage(image);
      Assert.Equal(255, bw.GetPixel(0, 0).R); // 125 is above the level 120
      Assert.Equal(0, bw.GetPixel(1001, 1).G);
    }

    [Fact]
    public void EngineCompressorsDecodeBack()
    {
      Image image = LoadPng(3000, 40);

      var jpeg = System.Drawing.Image.FromStream(Image.Compressors.JPEG.Compress(image, Image.Converters.RGB));
      Assert.Equal(3000, jpeg.Width);

      // Flate: a zlib stream (PDF /FlateDecode) around raw deflate data.
      byte[] flate = Image.Compressors.Flate.Compress(image, Image.Converters.Grey).ToArray();
      // Read as a big-endian number, the first two bytes of a zlib header are a multiple of 31.
      Assert.Equal(0, (flate[0] * 256 + flate[1]) % 31);
      var inflated = new MemoryStream();
      // Skipping the two header bytes leaves the raw deflate data that DeflateStream reads.
      new DeflateStream(new MemoryStream(flate, 2, flate.Length - 2), CompressionMode.Decompress).CopyTo(inflated);
      // The inflated bytes must equal the grey converter's stream, so Flate compresses exactly
      // what that converter yields.
      Assert.Equal(Image.Converters.Grey.ToStream(image).ToArray(), inflated.ToArray());

      // CCITT Group 4 in a TIFF (1 = black, as PDF's /BlackIs1 true reads it back), decoded by LibTiff.
      byte[] g4 = Image.Compressors.CCITT.Compress(image, Image.Converters.BW).ToArray();
      var file = new MemoryStream();
      using (Tiff tiff = Tiff.ClientOpen("g4", "w", file, new TiffStream()))
      {
        tiff.SetField(TiffTag.IMAGEWIDTH, 3000);
        tiff.SetField(TiffTag.IMAGELENGTH, 40);
        tiff.SetField(TiffTag.BITSPERSAMPLE, 1);
        tiff.SetField(TiffTag.SAMPLESPERPIXEL, 1);
        tiff.SetField(TiffTag.ROWSPERSTRIP, 40);
        tiff.SetField(TiffTag.COMPRESSION, Compression.CCITTFAX4);
        // MINISWHITE makes a 1 bit black, which matches the compressor's bit sense; one strip
        // holds all 40 rows.
        tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISWHITE);
        tiff.WriteRawStrip(0, g4, g4.Length);
      }
      byte[] bits = Image.Converters.BW.ToStream(image).ToArray();
      byte[] decoded = new byte[bits.Length];
      using (Tiff tiff = Tiff.ClientOpen("g4", "r", new MemoryStream(file.ToArray()), new TiffStream()))
        Assert.Equal(bits.Length, tiff.ReadEncodedStrip(0, decoded, 0, -1));
      for (int y = 0; y < 40; y++)
        for (int x = 0; x < 3000; x++)
          Assert.Equal((bits[y * 375 + x / 8] >> (7 - x % 8)) & 1, (decoded[y * 375 + x / 8] >> (7 - x % 8)) & 1);
    }

    [Fact]
    public void EngineFileBufferRoundTrip()
    {
      var fb = new FileBuffer(System.IO.Path.GetTempFileName());
      FileBuffer.IWriter w = fb.GetWriter();
      w.WriteInt(-70000); w.WriteFloat(2.5f); w.WriteChar('Ж'); w.WriteBoolean(true); w.WriteBlock(new byte[] { 1, 2, 3 });
      FileBuffer.IMarker first = w.Close();
      w = fb.GetWriter(); w.WriteInt(42);
      FileBuffer.IMarker second = w.Close();

      // Reading the second block before the first shows that a reader finds its block by its
      // marker, whatever the read order.
      Assert.Equal(42, fb.GetReader(second).ReadInt());
      FileBuffer.IReader r = fb.GetReader(first);
      Assert.Equal(-70000, r.ReadInt());
      Assert.Equal(2.5f, r.ReadFloat());
      Assert.Equal('Ж', r.ReadChar());
      Assert.True(r.ReadBoolean());
      Assert.Equal(new byte[] { 1, 2, 3 }, r.ReadBlock(3));
      fb.Close();
    }

    [Fact]
    public void EnginePathBoundsAndMatrixTransformation()
    {
      var path = new Obmevel.Graphics.Path();
      path.MoveTo(10, 20); path.LineTo(40, 20); path.CurveTo(40, 30, 20, 60, 10, 50); path.ClosePath();
      Rectangle bounds = path.GetBounds();
      // A height of 40 reaches y 60, the curve's second control point, although the curve itself
      // peaks near 52, so the bounds take in control points.
      Assert.Equal(new[] { 10f, 20f, 30f, 40f }, new[] { bounds.X, bounds.Y, bounds.Width, bounds.Height });

      var matrix = new Matrix();
      matrix.Translate(100, 0);
      matrix.Scale(2, 0.5f); // prepended: scale first, then translate
      // (10, 20) is scaled to (20, 10), then translated to (120, 10).
      Assert.Equal(120f, matrix.TransformPoint(10, 20).X);
      System.Drawing.Drawing2D.GraphicsPath native = path.ToNative();
      native.Transform(matrix.ToNative());
      bounds = new Obmevel.Graphics.Path(native).GetBounds();
      // x 10…40 becomes 120…180 and y 20…60 becomes 10…30, which gives width 60 and height 20.
      Assert.Equal(new[] { 120f, 10f, 60f, 20f }, new[] { bounds.X, bounds.Y, bounds.Width, bounds.Height });
    }

    [Fact]
    public void EngineGradientBrushBlendIsCompletedToBothEnds()
    {
      var blend = new ColorBlend();
      blend.Add(new Color(255, 0, 0), 0.7f);
      blend.Add(new Color(0, 0, 255), 0.3f);
      var direct = (LinearGradientDirectBrush)new LinearGradientBrush(blend, 0).Bound(0, 0, 10, 10);
      // Complete sorts the stops, which were added out of order, and adds stops at 0 and 1 that
      // copy the nearest colour: blue below 0.3 and red above 0.7.
      ColorBlend complete = direct.Blend.Complete();
      Assert.Equal(new[] { 0f, 0.3f, 0.7f, 1f }, new[] { complete[0].Offset, complete[1].Offset, complete[2].Offset, complete[3].Offset });
      Assert.Equal(new byte[] { 255, 255, 0, 0 }, new[] { complete[0].Color.B, complete[1].Color.B, complete[2].Color.B, complete[3].Color.B });
      // The caller's blend keeps its two stops.
      Assert.Equal(2, blend.Count);
    }

    [Fact]
    public void EngineHtmlFragmentReadsIntoElements()
    {
      var reader = new Obmevel.HTML.Reader(new StringReader("<p align=\"center\">a&amp;b<br/></p>"));
      var p = (Obmevel.HTML.StartTag)reader.Next();
      Assert.Equal("p", p.Name);
      Assert.Equal("center", p.GetAttribute("align", ""));
      Assert.Equal("a&b", ((Obmevel.HTML.Content)reader.Next()).Text);
      // The self-closed br comes back as a closed start tag, and the token after it is already the
      // p end tag.
      var br = (Obmevel.HTML.StartTag)reader.Next();
      Assert.True(br.Closed);
      Assert.Equal("p", ((Obmevel.HTML.EndTag)reader.Next()).Name);
      Assert.Null(reader.Next());
    }
  }
}
