/*
 * Helpers turn a fontconfig pattern into a font file path, a file into its PostScript name, and
 * one font table into the root of ttx's XML dump. Each test builds a TTFont from a Font's stream
 * and compares it with these tools: vertical metrics as fractions of unitsPerEm, and widths and
 * bounding box scaled to 1000 units per em and rounded.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Obmevel.Graphics;
using Xunit;
using TTFont = Obmevel.TTF.Font;

namespace TechWriter.Tests
{
  // Checks Obmevel.TTF.Font against fontconfig (fc-match, fc-query) and fonttools (ttx) on Debian's DejaVu fonts.
  public class TrueTypeFontTests
  {
    static string FontFile(string pattern) { return Run.Tool("fc-match", "-f", "%{file}", pattern); }

    static string PostScriptName(string file) { return Run.Tool("fc-query", "-f", "%{postscriptname}", file); }

    static XElement Ttx(string file, string table) { return XDocument.Parse(Run.Tool("ttx", "-q", "-o", "-", "-t", table, file)).Root; }

    [Fact]
    public void InstalledFontMeasuresAsTtxReports()
    {
      var font = new TTFont(new Font("DejaVu Sans", 10).ToStream());
      string file = FontFile("DejaVu Sans");
      XElement head = Ttx(file, "head").Element("head"), os2 = Ttx(file, "OS/2").Element("OS_2"), hmtx = Ttx(file, "hmtx").Element("hmtx");
      // The invariant culture keeps the parse of the "value" attribute independent of the
      // machine's decimal separator.
      Func<XElement, string, float> value = (table, name) => float.Parse(table.Element(name).Attribute("value").Value, CultureInfo.InvariantCulture);
      float em = value(head, "unitsPerEm");

      Assert.Equal(PostScriptName(file), font.Name);
      // For example, a usWinAscent of 1900 at 2048 units per em gives an expected ascent of
      // 1900/2048 ≈ 0.9277, compared to 4 decimal places.
      Assert.Equal(value(os2, "usWinAscent") / em, font.Ascent, 4);
      Assert.Equal(value(os2, "usWinDescent") / em, font.Descent, 4);
      // The advance width in hmtx is scaled to 1000 per em and rounded; for example, 1401 units at
      // 2048 per em gives 684.08, so 684.
      foreach (char ch in "AW")
        Assert.Equal(Math.Round(int.Parse(hmtx.Elements("mtx").First(m => m.Attribute("name").Value == ch.ToString()).Attribute("width").Value) * 1000 / em), font.GlyphWidth(ch));
      Assert.Equal(Math.Round(value(head, "yMin") * 1000 / em), font.Descriptor.FontBBox.Y);
      Assert.Equal("A", font.AGLName('A'));
      // U+0416 is expected to get the name "uni" followed by four hex digits.
      Assert.Equal("uni0416", font.AGLName('\u0416'));
    }

    [Fact]
    public void BoldFaceIsFoundByStyle()
    {
      var bold = new TTFont(new Font("DejaVu Sans", 10, FontStyle.Bold).ToStream());
      Assert.Equal(FontStyle.Bold, bold.Style);
      Assert.Equal(PostScriptName(FontFile("DejaVu Sans:bold")), bold.Name);
    }

    [Fact]
    public void SubsetOfFontFileKeepsUsedGlyphsAndLoadsAgain()
    {
      string file = FontFile("DejaVu Serif");
      var font = new TTFont(new Font("Serif", 10, file).ToStream());
      // The glyph ids to keep are added to ActiveGlyphs before Subset is called.
      foreach (char ch in "H\u00c4") font.ActiveGlyphs.Add(font.GlyphId(ch));   // Ä is composite: A + dieresis
      font.Subset(false);
      byte[] data = ((MemoryStream)font.Stream).ToArray();

      Assert.True(data.Length < new FileInfo(file).Length);
      uint sum = 0;   // head's checkSumAdjustment makes the whole font sum to 0xB1B0AFBA
      // The loop adds big-endian 32-bit words with wraparound modulo 2^32, reading four bytes each
      // step, so the data length must be a multiple of 4.
      for (int i = 0; i < data.Length; i += 4) sum = unchecked(sum + (uint)(data[i] << 24 | data[i + 1] << 16 | data[i + 2] << 8 | data[i + 3]));
      Assert.Equal(0xB1B0AFBAu, sum);
      var again = new TTFont(new MemoryStream(data));
      Assert.False(again.Corrupted);
      Assert.Equal(font.GlyphWidth('H'), again.GlyphWidth('H'));

      // The subset is written to a temporary file because ttx reads from a file.
      string subset = System.IO.Path.GetTempFileName();
      File.WriteAllBytes(subset, data);
      // Only TTGlyph elements with child elements carry outline data; empty glyphs are left out.
      string[] outlined = Ttx(subset, "glyf").Element("glyf").Elements("TTGlyph").Where(g => g.HasElements).Select(g => g.Attribute("name").Value).ToArray();
      File.Delete(subset);
      Assert.Equal(5, outlined.Length);   // .notdef, H, Adieresis, A and the dieresis
      // The four named glyphs must all be among the outlined ones; the fifth, the dieresis, is
      // only counted.
      Assert.Subset(outlined.ToHashSet(), new[] { ".notdef", "H", "Adieresis", "A" }.ToHashSet());
    }

    [Fact]
    public void TruncatedStreamIsCorrupted()
    {
      byte[] data = File.ReadAllBytes(FontFile("DejaVu Sans"));
      Array.Resize(ref data, 4096);   // the table directory points past the end
      Assert.True(new TTFont(new MemoryStream(data)).Corrupted);
    }
  }
}
