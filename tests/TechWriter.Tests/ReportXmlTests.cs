/*
 * Checks that the report XML round-trips. Build assembles one report that uses each listed element
 * kind, and Save and Load pass it through a string. The tests compare the XML of the reloaded
 * copy, the text pdftotext extracts from both published reports, and the XmlException messages
 * raised by altered XML. Dot and Wmf supply small in-memory image and metafile data. Every test
 * starts from Save(Build()), so a change to Build affects them all.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Obmevel.Graphics;
using Obmevel.Report;
using Obmevel.Report.Section;
using Obmevel.Report.Text;
using Xunit;
using Image = Obmevel.Graphics.Image;
using Metafile = Obmevel.Graphics.Metafile;

namespace TechWriter.Tests
{
  /// <summary>
  /// The report XML: Report.Save writes the vocabulary Report.Load reads.
  /// </summary>
  public class ReportXmlTests
  {
    static Image Dot()
    {
      // An 8 by 8 image at 3 bytes per pixel needs 192 bytes. The loop sets the first byte of each
      // pixel to 200 and leaves the other two at 0.
      byte[] rgb = new byte[8 * 8 * 3];
      for (int i = 0; i < rgb.Length; i += 3) rgb[i] = 200;
      return new Image(8, 8, rgb);
    }

    // A placeable WMF holding only its end record.
    static Metafile Wmf()
    {
      // Writes the 22-byte placeable header: the key, a zero handle, the box from 0,0 to 1440,720
      // at 1440 units per inch (one inch by half an inch), then a zero reserved field and a zero
      // checksum.
      var stream = new MemoryStream();
      var w = new BinaryWriter(stream);
      w.Write(0x9AC6CDD7u); w.Write(new short[] { 0, 0, 0, 1440, 720, 1440 }.SelectMany(BitConverter.GetBytes).ToArray());
      w.Write(0u); w.Write((short)0);
      // The 9-word standard header follows: type 1, header size 9, version 0x300, file size 12
      // words (9 header words plus the 3-word record), no objects, largest record 3 words and a
      // zero member count. The last three words are the end record, with size 3 and function 0.
      w.Write(new short[] { 1, 9, 0x300, 12, 0, 0, 0, 3, 0, 0, 3, 0, 0 }.SelectMany(BitConverter.GetBytes).ToArray());
      // Rewinds the stream so Metafile reads from the key onward.
      stream.Position = 0;
      return new Metafile(stream);
    }

    // A report holding every element kind.
    static Report Build()
    {
      var report = new Report();
      report.Info.Title = "XML round trip";
      report.Info.AddProperty("Issue", "11");
      report.Bookmarks.AddLevel(true);
      // Four raw bytes go through LoadAttachment, which has to decode them and inflate them back.
      report.AttachFile(new MemoryStream(new byte[] { 1, 2, 3, 4 }), "data.bin", "application/octet-stream", "four bytes");
      ISection section = report.AddSection();
      // The "-{0}-" template with BigRoman is what LoadedReportPublishesTheSameText expects to
      // find as "-II-".
      section.PageNumbering = new PageNumbering { Template = "-{0}-", Format = PageNumberFormat.BigRoman };
      section.PageSize = PageSizes.A4;
      section.PageBorders = new Borders(new Pen(new Color(0, 0, 0)));
      section.LineNumbering = new Obmevel.Report.Section.LineNumbering();
      IHeader header = section.AddHeader();
      header.Height = 40;
      header.AddText(36, 4).AddContent("Header text");
      var label = header.Shapes.AddLabel();
      label.Text = "Label text"; label.Font = new Font("Arial", 9); label.Brush = Brushes.Black; label.X = 300; label.Y = 10;
      header.Shapes.AddLine().Pen = new Pen(new Color(255, 0, 0), 2);
      header.Shapes.AddPolyline().Points = new[] { new Point(1, 2), new Point(3, 4) };
      var polygon = header.Shapes.AddPolygon();
      polygon.Points = new[] { new Point(1, 2), new Point(3, 4), new Point(5, 1) };
      polygon.Brush = new HatchBrush(HatchStyle.Cross, new Color(0, 0, 0), new Color(255, 255, 255));
      header.Shapes.AddRectangle().Brush = new LinearGradientBrush(new Color(255, 0, 0), new Color(0, 0, 255), 45);
      header.Shapes.AddEllipse().Width = 10;
      header.Shapes.AddArc().EndAngle = 90;
      header.Shapes.AddPie().EndAngle = 90;
      var path = header.Shapes.AddPath();
      path.MoveTo(0, 0); path.LineTo(5, 5); path.CurveTo(1, 2, 3, 4, 5, 6); path.ClosePath();
      IText number = section.AddFooter().AddText(36, 0);
      number.AddContent("Page ");
      number.AddPageNumber(PageNumberFormat.Decimal);
      section.AddStationery().AddText(400, 700).AddContent("Stationery text");
      IDecoration decoration = section.AddDecoration();
      decoration.AddRange(1, 1);
      decoration.AddRule(0, 0);
      section.AddTOC().AddLevel();
      IText heading = section.AddText();
      heading.Heading = TextHeading.H1;
      heading.AddContent("Heading one");
      heading.AddTarget("one", "One");
      IText text = section.AddText();
      text.AddContent("Plain, ");
      text.AddRichContent("<b>bold</b> and <i>italic</i>");
      text.AddContent(" linked", new Hyperlink("http://example.com/"));
      text.AddLineBreak();
      text.AddContent("tab\there ");
      text.AddLeader(LeaderFormat.Dots);
      text.AddPageNumber(PageNumberFormat.SmallRoman);
      text.AddDateTime("yyyy");
      text.AddContent(Dot());
      // The font bytes come from a fixed system path, so the test needs that file to be present.
      text.AddContent(" embedded font", new Style(new Font("DejaVu Sans", 11, File.ReadAllBytes("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf")), Brushes.Black));
      text.Tabs.AddTab(100, LeaderFormat.Dots);
      text.LineNumbering = new Obmevel.Report.Text.LineNumbering();
      text.FirstLetter = new FirstLetter();
      text.Background = new Background(new TextureBrush(Dot(), 0, 1, 1, 0, 0));
      text.Alignment = new TextAlignment(Alignment.Center, Alignment.Middle);
      text.Indents = new Obmevel.Report.Text.Indents(5, 6, 7);
      section.AddQuickText("Quick text");
      section.AddQuickImage(Dot());
      section.AddQuickList().AddItem("Quick item");
      var quickTable = section.AddQuickTable();
      quickTable.AddColumn(100); quickTable.AddColumn(100); quickTable.AddColumn(100);
      quickTable.Header.AddCell("Quick head");
      var quickRow = quickTable.AddRow();
      quickRow.AddCell("Quick cell"); quickRow.AddCell(Dot()); quickRow.AddCell().AddQuickText("Quick container cell");
      var image = section.AddImage(Dot());
      image.Alpha = 0.5f;
      // RelativeHeight(20, 5, 50) is checked later in the XML as Height="20% [5, 50]".
      image.Height = new RelativeHeight(20, 5, 50);
      section.AddMetafile(Wmf());
      section.AddRule().Pen = new Pen(new Color(1, 2, 3), 3, DashStyle.Dash);
      section.AddGap();
      var group = section.AddGroup();
      group.AddText().AddContent("Group text");
      group.AddDummy();
      // The blue 1-unit pen with 4 appears as Borders.Corners.TopLeft="#0000FF, 1, Solid, 4". Only
      // Top is replaced on the next line.
      group.Borders = new Borders(new Pen(new Color(0, 0, 255), 1), 4);
      group.Borders.Top = new Border(new Pen(new Color(0, 255, 0), 2));
      group.Spacings = new Spacings(1, 2, 3, 4);
      group.Background = new Background(new RadialGradientBrush(new Color(255, 255, 0), new Color(0, 255, 0), 0));
      section.AddChain().AddText().AddContent("Chain text");
      var band = section.AddBand();
      band.Header.AddText().AddContent("Band header"); band.AddText().AddContent("Band text"); band.Footer.AddText().AddContent("Band footer");
      var table = section.AddTable();
      table.Header.AddCell().AddText().AddContent("Table head");
      table.AddRow().AddCell().AddText().AddContent("Table cell");
      var grid = section.AddGrid();
      grid.AddColumn(); grid.AddColumn();
      var gridRow = grid.AddRow();
      gridRow.AddCell().AddText().AddContent("Grid A"); gridRow.AddCell().AddText().AddContent("Grid B");
      var flow = section.AddFlow();
      flow.AddColumn(); flow.AddColumn();
      flow.AddText().AddContent("Flow one"); flow.AddColumnBreak(); flow.AddText().AddContent("Flow two"); flow.AddRowBreak();
      section.AddList().AddItem().AddText().AddContent("List item");
      var tree = section.AddTree();
      tree.Root.Caption.AddText().AddContent("Tree root");
      tree.Root.AddNode().Caption.AddText().AddContent("Tree node");
      var site = section.AddSite();
      site.SetHeight("40");
      site.AddText(10, 10).AddContent("Site text");
      site.Shapes.AddRectangle().Width = 20;
      var canvas = section.AddCanvas();
      canvas.SetHeight("60");
      canvas.Font = new Font("Arial", 10); canvas.Brush = Brushes.Black; canvas.Pen = new Pen(new Color(0, 0, 255), 1);
      canvas.DrawString(10, 20, "Canvas text");
      canvas.SaveState(); canvas.Transform(new Matrix(1, 0, 0, 1, 5, 5)); canvas.DrawEllipse(0, 0, 10, 10, PaintMode.Fill); canvas.RestoreState();
      canvas.StartShape(PaintMode.Stroke); canvas.MoveTo(0, 0); canvas.CurveTo(1, 2, 3, 4, 5, 6); canvas.ClosePath(); canvas.EndShape();
      canvas.DrawImage(Dot(), 60, 5, 8, 8);
      section.AddRotator().AddText().AddContent("Rotated");
      var container = section.AddContainer("box");
      container.AddText().AddContent("Container text");
      // The condition refers to the container added just above, so the reader must resolve it from
      // the saved XML.
      section.AddCondition(container, true).AddText().AddContent("Condition text");
      section.AddStretcher();
      var segment = section.AddSegment();
      segment.AddHeader().AddText().AddContent("Segment header"); segment.AddText().AddContent("Segment text"); segment.AddFooter().AddText().AddContent("Segment footer");
      section.AddPageBreak();
      section.AddPage().AddText(72, 72).AddContent("Page panel text");
      section.AddIndex().AddLevel();
      return report;
    }

    static string Save(Report report)
    {
      // Writes through a StringWriter so the XML can be compared as a single string.
      var writer = new StringWriter();
      report.Save(writer);
      return writer.ToString();
    }

    static Report Load(string xml)
    {
      // Loads into a new Report so nothing from the source object carries over.
      var report = new Report();
      report.Load(new StringReader(xml));
      return report;
    }

    static string PdfText(Report report)
    {
      // Publishes the report through RenderingTests.Publish and runs pdftotext on the result. The
      // "-" argument sends the text to standard output.
      return Run.Tool("pdftotext", RenderingTests.Publish(report), "-");
    }

    [Fact]
    public void SavedReportLoadsAndSavesTheSameXml()
    {
      string xml = Save(Build());
      // A second save of the reloaded report must equal the first string exactly, so any attribute
      // the reader drops or changes breaks the test.
      Assert.Equal(xml, Save(Load(xml)));
      // Singleline lets .*? cross line breaks, and the lazy match stops at the first closing tag.
      // The result exercises LoadEncryptor's short form, where Cipher is read before the
      // empty-element return.
      string shortEncryptor = System.Text.RegularExpressions.Regex.Replace(xml, "<Encryptor .*?</Encryptor>", "<Encryptor Cipher=\"AES\" />", System.Text.RegularExpressions.RegexOptions.Singleline);
      Assert.Equal(Obmevel.Report.Preferences.PDF.Cipher.AES, Load(shortEncryptor).Preferences.PDF.Encryptor.Cipher);
      // The "[ >]" suffix requires the exact element name, so "<TextCell" alone does not satisfy
      // "<Text".
      foreach (string kind in ("Header Footer Stationery Decoration Page Segment QuickText QuickImage QuickList QuickTable TextCell ImageCell " +
        "ContainerCell Text Image Metafile Rule Gap Group Dummy Chain Band Table Grid Flow ColumnBreak RowBreak List Tree Site Canvas Rotator " +
        "Container Condition Stretcher PageBreak TOC Index Label Line Polyline Polygon Rectangle Ellipse Arc Pie Path").Split(' '))
        Assert.Matches("<" + kind + "[ >]", xml);
      // PageSize 595, 842 is A4 in points. Alignment and Indents are matched as one string, so
      // they must be written next to each other in that order.
      foreach (string value in new[] { "Alpha=\"0.5\"", "Height=\"20% [5, 50]\"", "Style=\"Dash\"", "Format=\"BigRoman\"", "PageSize=\"595, 842\"",
        "Alignment=\"Center, Middle\" Indents=\"5, 6, 7\"", "Borders.Corners.TopLeft=\"#0000FF, 1, Solid, 4\"", "Type=\"RadialGradient\"" })
        Assert.Contains(value, xml);
    }

    [Fact]
    public void LoadedReportPublishesTheSameText()
    {
      Report report = Build();
      Report loaded = Load(Save(report));
      string text = PdfText(report);
      // The text from the original and from the reloaded report must match, so loading has to keep
      // every part that renders.
      Assert.Equal(text, PdfText(loaded));
      // "bold and italic linked" shows that the rich-content tags are gone from the text and that
      // the hyperlinked run follows them.
      foreach (string line in new[] { "Header text", "Label text", "bold and italic linked", "Quick cell", "Band footer",
        "Grid A", "Canvas text", "Condition text", "Segment footer", "Page panel text", "Stationery text", "-II-" })
        Assert.Contains(line, text);
    }

    /// <summary>
    /// Each row gives the text to find, its replacement and a fragment of the expected XmlException
    /// message.
    /// </summary>
    [Theory]
    [InlineData("<Gap ", "<Gapp ", "Unknown element <Gapp>")]
    [InlineData("<Gap Height=\"", "<Gap Height=\"x", "Malformed attribute Height=\"xMax\" of <Gap>")]
    public void FileWithAnUnknownElementOrMalformedAttributeFails(string part, string bad, string message)
    {
      string xml = Save(Build());
      // This guard proves the replacement really changes the XML. string.Replace alters every
      // occurrence.
      Assert.Contains(part, xml);
      // For example, Height="Max" on a Gap becomes Height="xMax", and the message must quote that
      // attribute and the element.
      Assert.Contains(message, Assert.Throws<XmlException>(() => Load(xml.Replace(part, bad))).Message);
    }
  }
}
