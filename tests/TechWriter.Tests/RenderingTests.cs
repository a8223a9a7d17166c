using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Obmevel.Report;
using Obmevel.Report.Section;
using Xunit;

namespace TechWriter.Tests
{
  /// <summary>
  /// Metafiles, canvas drawing, the GDI+ renderer and printing: what is drawn is read back from
  /// the PDF (pdftotext, pdftoppm) or from the bitmap or the printed file.
  /// </summary>
  public class RenderingTests
  {
    /// <summary>Publishes the report to a new PDF file; returns its path.</summary>
    internal static string Publish(Report report)
    {
      // A GUID in the name keeps PDFs from parallel or repeated tests apart; the file is left in
      // the temp directory.
      string pdf = Path.Combine(Path.GetTempPath(), "Report-" + Guid.NewGuid() + ".pdf");
      report.Publish(pdf, FileFormat.PDF);
      return pdf;
    }

    // Bounds (x, y, right, bottom) of the pixels of a page, rendered at 72 dpi, that match.
    static Rectangle Ink(Bitmap page, Func<Color, bool> match)
    {
      // The index i runs row by row: x is i % Width and y is i / Width.
      var at = Enumerable.Range(0, page.Width * page.Height).Where(i => match(page.GetPixel(i % page.Width, i / page.Width))).ToList();
      // If nothing matches, the result is Empty, so any width or height range above zero fails.
      if (at.Count == 0) return Rectangle.Empty;
      // Right and bottom are exclusive (+1), so a single pixel gives width 1.
      return Rectangle.FromLTRB(at.Min(i => i % page.Width), at.Min(i => i / page.Width), at.Max(i => i % page.Width) + 1, at.Max(i => i / page.Width) + 1);
    }

    static Bitmap Render(string pdf)
    {
      // With 72 dpi, one pixel is one PDF point, so pixel positions compare directly with
      // pdftotext's bbox.
      Run.Tool("pdftoppm", "-r", "72", "-f", "1", "-l", "1", "-png", pdf, pdf);
      // pdftoppm may zero-pad the page number, hence "-*1". Single throws if an earlier run left
      // another match.
      return new Bitmap(Directory.GetFiles(Path.GetDirectoryName(pdf), Path.GetFileName(pdf) + "-*1.png").Single());
    }

    // xMin, yMin, xMax, yMax (points) of a word on the first page.
    static float[] Word(string pdf, string word)
    {
      // `word` goes into the pattern unescaped, so it must contain no regex metacharacters.
      var m = Regex.Match(Run.Tool("pdftotext", "-bbox", "-f", "1", "-l", "1", pdf, "-"), "<word xMin=\"([\\d.]+)\" yMin=\"([\\d.]+)\" xMax=\"([\\d.]+)\" yMax=\"([\\d.]+)\">" + word + "<");
      Assert.True(m.Success, word);
      // Invariant culture makes "." the decimal point whatever the machine's locale.
      return Enumerable.Range(1, 4).Select(i => float.Parse(m.Groups[i].Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
    }

    /// <summary>
    /// The loose bounds let antialiased edge pixels fall out of the colour rather than fail the
    /// test.
    /// </summary>
    static bool Red(Color c) { return c.R > 200 && c.G < 60 && c.B < 60; }
    static bool Blue(Color c) { return c.R < 60 && c.G < 60 && c.B > 200; }
    static bool Green(Color c) { return c.R < 60 && c.G > 200 && c.B < 60; }

    // A placeable WMF of 2 x 1 inch (1440 units an inch); each record is its function and parameters, in words.
    static MemoryStream Wmf(params short[][] records)
    {
      var stream = new MemoryStream();
      var w = new BinaryWriter(stream);
      // The ten words written before the checksum; they are XORed together just below.
      short[] header = { unchecked((short)0xCDD7), unchecked((short)0x9AC6), 0, 0, 0, 2880, 1440, 1440, 0, 0 };
      foreach (short v in header) w.Write(v);
      w.Write(header.Aggregate((a, b) => (short)(a ^ b)));
      w.Write((short)1); w.Write((short)9); w.Write((short)0x300);
      // Sizes are in 16-bit words. The header is 9, each record is 2 (its 32-bit size) plus its
      // words, and the end record is 3.
      w.Write(9 + records.Sum(r => r.Length + 2) + 3); w.Write((short)4); w.Write(records.Max(r => r.Length + 2)); w.Write((short)0);
      foreach (short[] r in records) { w.Write(r.Length + 2); foreach (short v in r) w.Write(v); }
      w.Write(3); w.Write((short)0);
      return stream;
    }

    // Windows-1252 text as words, zero-padded to n bytes.
    static short[] Bytes(string text, int n)
    {
      // Text longer than n is cut to n bytes. An odd n drops the last byte, since only n / 2 words
      // are read. "WMF façade" is exactly 10 bytes in Windows-1252.
      byte[] b = System.Text.Encoding.GetEncoding(1252).GetBytes(text.PadRight(n, '\0'));
      return Enumerable.Range(0, n / 2).Select(i => (short)(b[2 * i] | b[2 * i + 1] << 8)).ToArray();
    }

    // Records in a window of 2000 x 1000 units (anisotropic): a red square without outline, a blue line
    // of a thick pen, a bold text (Windows-1252) on its baseline.
    [Fact]
    public void MetafileRecordsAreDrawnIntoThePdf()
    {
      var wmf = Wmf(
        new short[] { 0x0103, 8 }, new short[] { 0x020B, 0, 0 }, new short[] { 0x020C, 1000, 2000 },
        new short[] { 0x02FC, 0, 0x00FF, 0, 0 }, new short[] { 0x012D, 0 },
        new short[] { 0x02FA, 5, 0, 0, 0, 0 }, new short[] { 0x012D, 1 },
        new short[] { 0x041B, 900, 900, 100, 100 },
        new short[] { 0x02FA, 0, 40, 0, 0, 0x00FF }, new short[] { 0x012D, 2 },
        new short[] { 0x0214, 950, 1000 }, new short[] { 0x0213, 950, 1900 },
        new short[] { 0x02FB, -200, 0, 0, 0, 700, 0, 0, 0, 0 }.Concat(Bytes("DejaVu Sans", 32)).ToArray(), new short[] { 0x012D, 3 },
        new short[] { 0x012E, 24 }, new[] { (short)0x0521, (short)10 }.Concat(Bytes("WMF façade", 10)).Concat(new short[] { 500, 1000 }).ToArray());
      var report = new Report();
      report.AddSection().AddMetafile(new Obmevel.Graphics.Metafile(wmf));
      string pdf = Publish(report);

      Assert.Contains("WMF façade", Run.Tool("pdftotext", pdf, "-")); // charset 0: Windows-1252
      Assert.Matches("DejaVuSans-Bold", Run.Tool("pdffonts", pdf));
      float[] text = Word(pdf, "WMF");
      using (var page = Render(pdf))
      {
        // One unit is 144 / 2000 = 0.072 pixel across and 72 / 1000 = 0.072 down, so the ranges
        // are unit distances times 0.072. For example, 800 units give 57.6.
        Rectangle red = Ink(page, Red), blue = Ink(page, Blue);
        Assert.InRange(red.Width, 56, 60); // 800 of 2000 units of 2 inches
        Assert.InRange(red.Height, 56, 60); // 800 of 1000 units of 1 inch
        Assert.InRange(blue.Left - red.Left, 63, 67);
        Assert.InRange(blue.Width, 64, 70);
        Assert.InRange(blue.Height, 2, 5);
        Assert.InRange(text[0] - red.Left, 63, 67);
        Assert.InRange(text[3] - red.Top, 30, 35); // baseline 400 units below the square, then the descent
      }
    }

    // System.Drawing calls on the canvas's Graphics, moved by a transformation, land in the PDF (the text centred).
    [Fact]
    public void CanvasGraphicsDrawsIntoThePdf()
    {
      var report = new Report();
      ICanvas canvas = report.AddSection().AddCanvas();
      canvas.Width = new FixedWidth(300);
      canvas.Height = new FixedHeight(100);
      canvas.Font = new Obmevel.Graphics.Font("DejaVu Sans", 10);
      canvas.DrawString(0, 90, "Unseen"); // no brush yet: not drawn, and the text after it still is
      using (System.Drawing.Graphics g = canvas.CreateGraphics())
      {
        // Markers and StartFigure split the path into two figures, so the renderer must not draw a
        // line between (20, 75) and (100, 85).
        var figures = new System.Drawing.Drawing2D.GraphicsPath();
        figures.AddLine(0, 75, 20, 75);
        figures.SetMarkers();
        figures.StartFigure();
        figures.AddLine(100, 85, 120, 85);
        g.DrawPath(new System.Drawing.Pen(Color.Blue, 3), figures);
        // The translation applies only to the drawing after this line, so the path above stays in
        // page coordinates.
        g.TranslateTransform(40, 10);
        g.FillEllipse(Brushes.Lime, 0, 0, 60, 40);
        g.DrawString("Canvas drawing", new System.Drawing.Font("DejaVu Sans", 12), Brushes.Black, new RectangleF(0, 50, 200, 20),
          new StringFormat { Alignment = StringAlignment.Center });
        // On the page this runs from x 140 to 200, red to blue, which gives the samples at 141
        // (red) and 198 (blue).
        g.FillRectangle(new System.Drawing.Drawing2D.LinearGradientBrush(new Point(100, 0), new Point(160, 0), Color.Red, Color.Blue), 100, 0, 60, 40);
        // With these interpolation colours, position 0 (the edge) is blue and 1 (the centre) is
        // red. After the translation the square spans 220-280 by 10-50, so (250, 30) is red and
        // (221, 11) blue.
        g.FillRectangle(new System.Drawing.Drawing2D.PathGradientBrush(new[] { new Point(180, 0), new Point(240, 0), new Point(240, 40), new Point(180, 40) })
          { InterpolationColors = new System.Drawing.Drawing2D.ColorBlend { Colors = new[] { Color.Blue, Color.Red }, Positions = new[] { 0f, 1f } } }, 180, 0, 60, 40);
      }
      string pdf = Publish(report);

      float[] text = Word(pdf, "Canvas"), end = Word(pdf, "drawing");
      using (var page = Render(pdf))
      {
        Rectangle green = Ink(page, Green);
        Assert.InRange(green.Width, 59, 61);
        Assert.InRange(green.Height, 39, 41);
        Assert.InRange(green.Left, 39, 41); // the canvas starts at the page's corner
        Assert.InRange(green.Top, 9, 11);
        // The text box spans 40 to 240 on the page, so its centre lies 100 points right of the
        // ellipse's left edge at 40.
        Assert.InRange((text[0] + end[2]) / 2 - green.Left, 99, 101); // centred in 200 points
        Assert.InRange(text[1] - green.Top, 48, 53);
        Assert.True(Red(page.GetPixel(141, 30)) && Blue(page.GetPixel(198, 30)) && Red(page.GetPixel(250, 30)) && Blue(page.GetPixel(221, 11))); // gradients
        Assert.True(Blue(page.GetPixel(10, 75)) && Blue(page.GetPixel(110, 85)) && !Blue(page.GetPixel(60, 80))); // two figures, not joined
      }
    }

    // A generated page drawn through the GDI+ renderer has ink where the PDF has its text, and none below.
    [Fact]
    public void GeneratedPageRendersThroughGdiPlus()
    {
      var report = new Report();
      report.AddSection().AddText().AddContent("Rendered through GDI+");
      Obmevel.Report.Projection.IPage page = report.Generate()[0];
      float[] word = Word(Publish(report), "Rendered");

      using (var bitmap = new Bitmap((int)page.Width, (int)page.Height))
      {
        // Setting 72 dpi makes a pixel one point, as in the PDF that pdftotext measured.
        bitmap.SetResolution(72, 72);
        using (var g = System.Drawing.Graphics.FromImage(bitmap))
          page.Draw(new Obmevel.Graphics.Graphics(g));
        // Dark pixels only; the white page background has brightness 1.
        Rectangle ink = Ink(bitmap, c => c.GetBrightness() < 0.5f);
        Assert.InRange(ink.Left, word[0] - 2, word[0] + 2);
        Assert.InRange(ink.Top, word[1] - 2, word[3]);
        Assert.InRange(ink.Bottom, word[1], word[3] + 2);
      }
    }

    // Report.Print to the CUPS PDF printer (.ci/run sets it up): both pages come out in the printed file, on the paper
    // that fits them.
    [Fact]
    public void ReportPrintsBothPages()
    {
      var report = new Report();
      report.Preferences.Printing.PaperSize = Obmevel.Report.Preferences.Printing.PaperSize.Auto; // Letter, as the pages
      report.Preferences.Printing.FitToMargins = true;
      ISection section = report.AddSection();
      section.AddText().AddContent("Printed page one");
      section.AddPageBreak();
      section.AddText().AddContent("Printed page two");
      string dir = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");
      // Files already in the directory are excluded, so an earlier print job cannot satisfy the
      // test.
      var before = Directory.Exists(dir) ? Directory.GetFiles(dir) : new string[0];
      report.Print("PDF");

      string printed = null;
      // Printing is asynchronous. A new file is taken only once pdfinfo succeeds on it, so a file
      // still being written is passed over for up to 60 seconds.
      for (var end = DateTime.Now.AddSeconds(60); printed == null && DateTime.Now < end; Thread.Sleep(500))
        printed = (Directory.Exists(dir) ? Directory.GetFiles(dir) : new string[0]).Except(before)
          .FirstOrDefault(f => Run.ToEnd(Run.Start("pdfinfo", f), 30).Item1 == 0);
      Assert.True(printed != null, "no file printed in " + dir);
      Assert.Matches(@"Pages:\s+2\s(.|\n)*Page size:\s+612 x 792", Run.Tool("pdfinfo", printed)); // the CUPS default is A4
      Assert.Matches(@"Printed page one\s*\f\s*Printed page two", Run.Tool("pdftotext", printed, "-"));
    }
  }
}
