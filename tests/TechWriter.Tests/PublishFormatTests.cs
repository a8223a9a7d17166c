/*
 * Tests that publish the example report from ReportExample.Program.Build to XPS, plain text, C#
 * and VB and read each result back. Publish builds a fresh report, lets a test add to it, and
 * returns the published bytes. Package unzips an XPS package and parses its XML parts, and it
 * checks that every name a part gives resolves before handing the parts to the tests. For code
 * output, the generated C# or VB is compiled with mcs or vbc and run under mono, and pdftotext
 * must find the same text as in the report published directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Obmevel.Report;
using Xunit;

namespace TechWriter.Tests
{
  /// <summary>
  /// Publishing to XPS, plain text, C# and VB: the README's example report (headers and footers,
  /// headings giving bookmarks, a TOC and an index, a table, a quick list, a grid, a tree, HTML text, an image,
  /// shapes) in each format, read back.
  /// </summary>
  public class PublishFormatTests
  {
    /// <summary>
    /// The more callback runs after Build and before Publish, so a test can attach files, add
    /// sections or set an image saver.
    /// </summary>
    static byte[] Publish(FileFormat format, Action<Report> more = null)
    {
      Report report = ReportExample.Program.Build();
      if (more != null) more(report);
      var stream = new MemoryStream();
      report.Publish(stream, format);
      return stream.ToArray();
    }

    // The package's parts by name, once every XML part has parsed and every name a part gives (relationship,
    // document, page, font, image, link target) is a part, or a link target of the fixed document that a page holds.
    static Dictionary<string, byte[]> Package(byte[] xps)
    {
      // A leading "/" is prefixed to each key so keys match the absolute part names resolved
      // below; each entry is copied out into a byte array.
      var parts = new ZipArchive(new MemoryStream(xps)).Entries.ToDictionary(e => "/" + e.FullName, e =>
      {
        var data = new MemoryStream();
        using (Stream s = e.Open()) s.CopyTo(data);
        return data.ToArray();
      });
      // Fonts, images and text attachments are skipped; every other part must load as XML, and a
      // malformed one throws and fails the test.
      var xml = parts.Where(p => !Regex.IsMatch(p.Key, @"\.(odttf|jpg|png|txt)$"))
        .ToDictionary(p => p.Key, p => XDocument.Load(new MemoryStream(p.Value)));
      // Link targets are taken from the fixed document at /Documents/1/FixedDocument.fdoc only.
      var targets = xml["/Documents/1/FixedDocument.fdoc"].Descendants().Where(e => e.Name.LocalName == "LinkTarget")
        .Select(e => (string)e.Attribute("Name")).ToList();
      foreach (var part in xml)
      {
        // A relationship part names targets relative to the part it describes:
        // /Documents/1/_rels/FixedDocument.fdoc.rels becomes /Documents/1/FixedDocument.fdoc, and
        // /_rels/.rels becomes "/".
        string source = part.Key.EndsWith(".rels") ? part.Key.Replace("_rels/", "").Replace(".rels", "") : part.Key;
        foreach (XAttribute a in part.Value.Descendants().Attributes()
          .Where(a => Regex.IsMatch(a.Name.LocalName, "^(Target|Source|FontUri|ImageSource|OutlineTarget|FixedPage.NavigateUri)$")))
        {
          string[] uri = a.Value.Split('#');
          string name = new Uri(new Uri("http://package" + source), uri[0]).AbsolutePath;
          Assert.True(parts.ContainsKey(name), part.Key + ": " + a);
          // A fragment must name one of the fixed document's link targets.
          if (uri.Length > 1) Assert.Contains(uri[1], targets);
        }
      }
      foreach (string target in targets)
        Assert.Single(xml.Where(p => p.Key.EndsWith(".fpage")), p => p.Value.Descendants().Any(e => (string)e.Attribute("Name") == target));
      return parts;
    }

    [Fact]
    public void XpsPackageNamesItsPartsAndHoldsTheReport()
    {
      byte[] notes = Encoding.ASCII.GetBytes("schema notes");
      // The attached notes are compared byte for byte below with what the package holds.
      var parts = Package(Publish(FileFormat.XPS, r => r.AttachFile(new MemoryStream(notes), "notes.txt", "text/plain", "Notes")));

      // Sorting by length before name puts 2.fpage ahead of 10.fpage, so pages come in numeric
      // order.
      var pages = parts.Keys.Where(k => k.EndsWith(".fpage")).OrderBy(k => k.Length).ThenBy(k => k)
        .Select(k => XDocument.Load(new MemoryStream(parts[k]))).ToList();
      // A fresh report's generated page count must equal the number of pages in the package.
      Assert.Equal(ReportExample.Program.Build().Generate().Count, pages.Count);
      // The text of every glyph run, one run per line; the pattern expects "The" and "Customers"
      // as separate runs.
      string text = string.Join("\n", pages.SelectMany(p => p.Descendants().Select(e => (string)e.Attribute("UnicodeString")).Where(s => s != null)));
      Assert.Matches(@"Northwind: Customers(.|\n)*Table Customers\nThe\nCustomers\n(.|\n)*CustomersColumn50(.|\n)*Index PK_Customers(.|\n)*Table Orders", text);

      XDocument outline = XDocument.Load(new MemoryStream(parts["/Documents/1/Structure/DocumentStructure.struct"]));
      // The outline must hold just the two table headings, in this order.
      Assert.Equal(new[] { "Table Customers", "Table Orders" },
        outline.Descendants().Where(e => e.Name.LocalName == "OutlineEntry").Select(e => (string)e.Attribute("Description")));
      Assert.Equal(notes, parts["/Documents/1/Attachments/notes.txt"]);

      foreach (string font in parts.Keys.Where(k => k.EndsWith(".odttf")))
      {
        // The obfuscation key is the part name's GUID, its bytes in reverse order (XPS 9.1.7.3).
        string guid = Path.GetFileNameWithoutExtension(font).Replace("-", "");
        byte[] data = parts[font].Take(32).Select((b, i) => (byte)(b ^ Convert.ToByte(guid.Substring(30 - 2 * (i % 16), 2), 16))).ToArray();
        // Once restored, each font must begin with 00 01 00 00, the TrueType version number.
        Assert.Equal(new byte[] { 0, 1, 0, 0 }, data.Take(4));
      }
      // Exactly two image parts, each of which must decode as an 8-pixel-wide bitmap.
      Assert.Equal(2, parts.Keys.Count(k => k.StartsWith("/Documents/1/Resources/Images/")));
      foreach (string image in parts.Keys.Where(k => k.StartsWith("/Documents/1/Resources/Images/")))
        using (var bitmap = new System.Drawing.Bitmap(new MemoryStream(parts[image])))
          Assert.Equal(8, bitmap.Width);
    }

    // A JPEG thumbnail was written as thumbnail.jpg under a relationship to thumbnail.png.
    [Fact]
    public void XpsThumbnailRelationshipNamesThePart()
    {
      var document = new Obmevel.XPS.Document();
      document.AddPage().Graphics.Flush();
      document.AttachThumbnail(new Obmevel.Graphics.Image(8, 8));
      // Package fails if the relationship names a part the zip lacks, so this checks both the name
      // and the part itself.
      Assert.Contains("/docProps/thumbnail.jpg", Package(document.Generate().ToArray()).Keys);
    }

    [Fact]
    public void PlainTextHoldsTheReportsTextInOrder()
    {
      // Lines are split on "\n" and stripped of "\r", so either line ending passes.
      string[] lines = Encoding.UTF8.GetString(Publish(FileFormat.PlainText)).Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
      Assert.Equal("Title : Northwind reference", lines[0]);
      string text = string.Join("\n", lines);
      Assert.Contains("=====\nNorthwind: Customers\nPage \nContents\nTable Customers\nThe Customers table, as the schema has it.\n"
        + "Column\nType\nCustomersColumn1\nint\nCustomersColumn2\nnvarchar(40)\n", text);
      // The pattern runs to the end of the text, so nothing may follow the final "Index" line.
      Assert.Matches(@"CustomersColumn50\nnvarchar\(40\)\nRows\n830 rows\nCustomers\nIndex PK_Customers\n=+\nNorthwind: Orders(.|\n)*Index PK_Orders\nIndex\n$", text);
    }

    /// <summary>
    /// Writes each image the report hands it as a PNG file in one folder and returns that file's
    /// path.
    /// </summary>
    class ImageSaver : IImageSaver
    {
      readonly string _dir;
      public ImageSaver(string dir) { _dir = dir; }
      public string Save(Obmevel.Graphics.Image image)
      {
        // The file count picks the next number: Publish runs while the folder is still empty, so
        // the first image is image0.png, then image1.png, and so on.
        string file = Path.Combine(_dir, "image" + Directory.GetFiles(_dir).Length + ".png");
        image.ToNative().Save(file, System.Drawing.Imaging.ImageFormat.Png);
        return file;
      }
    }

    // A section with a canvas, whose recorded drawing the code writers read back opcode by opcode.
    static void AddCanvas(Report report)
    {
      ICanvas canvas = report.AddSection().AddCanvas();
      canvas.SetHeight("60");
      canvas.Font = new Obmevel.Graphics.Font("DejaVu Sans", 10);
      canvas.Brush = new Obmevel.Graphics.SolidColorBrush(new Obmevel.Graphics.Color(255, 0, 0));
      canvas.DrawString(10, 10, "Canvas text");
      // The embedded quotes must survive as string literals in the generated C# and VB for the PDF
      // text to match.
      canvas.DrawString(10, 40, "Said \"quoted\"");
      canvas.Pen = new Obmevel.Graphics.Pen(new Obmevel.Graphics.Color(0, 0, 255), 2);
      canvas.DrawRectangle(5, 5, 100, 30);
      // The link text is drawn on the same line as "Canvas text", which the pattern for the
      // original PDF expects.
      canvas.StartHyperlink("http://localhost/");
      canvas.DrawString(200, 10, "link");
      canvas.EndHyperlink();
    }

    // The generated code, put in a program's Main and compiled (mcs; VB by the .NET SDK's vbc, Debian having no
    // vbnc), publishes the same PDF text as the report it was generated from.
    [Theory, InlineData(FileFormat.CS), InlineData(FileFormat.VB)]
    public void GeneratedProgramPublishesTheSameReport(FileFormat format)
    {
      string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "Publish" + format + "-" + Guid.NewGuid())).FullName;
      // The code output is decoded as UTF-16, and a leading byte order mark is trimmed so the code
      // can be pasted into Main.
      string code = Encoding.Unicode.GetString(Publish(format, r => { AddCanvas(r); r.ImageSaver = new ImageSaver(dir); })).TrimStart('\uFEFF');
      string engine = Path.Combine(Run.Bin, "Obmevel.Report.dll"), exe = Path.Combine(dir, "Program.exe");
      // The engine is copied beside the program so mono can load it when the program runs.
      File.Copy(engine, Path.Combine(dir, "Obmevel.Report.dll"));
      string source = Path.Combine(dir, "Program." + format);
      if (format == FileFormat.CS)
      {
        // The appended line relies on the generated code declaring a variable named report.
        File.WriteAllText(source, "using System;\npublic static class Program {\npublic static void Main(string[] args) {\n" + code
          + "\nreport.Publish(args[0], Obmevel.Report.FileFormat.PDF);\n}\n}\n");
        Run.Tool("mcs", "-out:" + exe, "-r:" + engine, "-r:System.Drawing.dll", source);
      }
      else
      {
        File.WriteAllText(source, "Imports System\nPublic Module Program\nPublic Sub Main(args As String())\n" + code
          + "\nreport.Publish(args(0), Obmevel.Report.FileFormat.PDF)\nEnd Sub\nEnd Module\n");
        // Each line of --list-sdks reads "version [path]"; the last line's groups build the path
        // to that SDK's vbc.dll.
        Match sdk = Regex.Matches(Run.Tool("dotnet", "--list-sdks"), @"(\S+) \[(.*)\]").Cast<Match>().Last();
        // -vbruntime* embeds the core VB runtime, and -sdkpath points to mono's 4.8 reference
        // assemblies for the program run under mono.
        Run.Tool("dotnet", Path.Combine(sdk.Groups[2].Value, sdk.Groups[1].Value, "Roslyn", "bincore", "vbc.dll"), "-nologo",
          "-vbruntime*", "-sdkpath:/usr/lib/mono/4.8-api", "-out:" + exe, "-r:" + engine, "-r:System.Drawing.dll", source);
      }
      // The PDF's path becomes args[0] for the line appended to Main.
      Run.Tool("mono", exe, Path.Combine(dir, "generated.pdf"));
      // The original is rebuilt the same way, with the same canvas added, so both PDFs come from
      // identical reports.
      Report report = ReportExample.Program.Build();
      AddCanvas(report);
      report.Publish(Path.Combine(dir, "original.pdf"), FileFormat.PDF);

      // With -layout, pdftotext keeps positions, so the comparison covers placement as well as
      // text.
      string original = Run.Tool("pdftotext", "-layout", Path.Combine(dir, "original.pdf"), "-");
      // Checking the original's content first keeps two empty or broken PDFs from passing the
      // equality.
      Assert.Matches(@"Table Customers(.|\n)*Canvas text +link", original);
      Assert.Equal(original, Run.Tool("pdftotext", "-layout", Path.Combine(dir, "generated.pdf"), "-"));
    }
  }
}
