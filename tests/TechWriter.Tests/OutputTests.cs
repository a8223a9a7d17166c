using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using Jaltetor.TechWriter.Common;
using Jaltetor.TechWriter.Database;
using Xunit;

namespace TechWriter.Tests
{
  /// <summary>The sample project built from the command line into a folder of its own, once for the output tests.</summary>
  public class SampleBuild
  {
    /// <summary>
    /// Field initialisers run before the constructor body, so the copy exists when the build
    /// starts.
    /// </summary>
    public readonly string Folder = Path.GetDirectoryName(ProjectTests.SampleCopy());

    public SampleBuild()
    {
      var result = Run.ToEnd(Run.TechWriter("/commandline", Path.Combine(Folder, "Sample.xml")));
      // A non-zero exit code fails the fixture, with Item3 as the message.
      Assert.True(result.Item1 == 0, result.Item3);
    }

    public string Text(string file)
    {
      return File.ReadAllText(Path.Combine(Folder, file));
    }

    /// <summary>Checks that every page of the folder links only to files that are there; returns the pages.</summary>
    public static string[] PagesWithTheirLinks(string folder, string pattern)
    {
      // Captures each href or src up to a quote or '#', so anchors are dropped and only the file
      // is checked. An absolute URL would fail the check.
      var pages = Directory.GetFiles(folder, pattern);
      foreach (string page in pages)
        foreach (Match link in Regex.Matches(File.ReadAllText(page), "(?:href|src)=\"([^\"#]+)"))
          Assert.True(File.Exists(Path.Combine(folder, link.Groups[1].Value)), page + " links to " + link.Groups[1].Value);
      return pages.Select(Path.GetFileName).ToArray();
    }
  }

  /// <summary>
  /// xUnit builds the sample once for this class and hands the same folder to every test.
  /// </summary>
  public class OutputTests : IClassFixture<SampleBuild>
  {
    const string TrialNotice = "This document was created with the trial version of TechWriter.";
    readonly SampleBuild build;

    public OutputTests(SampleBuild build)
    {
      this.build = build;
    }

    [Fact]
    public void HtmlWritesLinkedPagesWithTheTrialMarks()
    {
      var pages = SampleBuild.PagesWithTheirLinks(build.Folder, "Library*.html");
      Assert.Contains("Library.html", pages);
      string authors = build.Text("Library_TB-Library-Authors.html");
      Assert.Contains("Library_files/PrimaryKeyScreen.gif", authors);
      Assert.Contains("href=\"Library_TB-Library-Books.html\"", authors);
      Assert.Contains("Library_files/watermark.png", authors);
      Assert.Contains(TrialNotice, authors);
      Assert.Contains("href=\"Library_DB-Library.html\"", build.Text("Library_contents.html"));
    }

    [Fact]
    public void RtfHoldsTheTablesTextsKeyImageAndTrialNotice()
    {
      string rtf = build.Text("Library.doc");
      Assert.StartsWith("{\\rtf1", rtf);
      foreach (string text in new[] { "Authors Table", "Books Table", "Every person who wrote a book of the library.", "\\pict", TrialNotice })
        Assert.Contains(text, rtf);
    }

    [Fact]
    public void DocBookIsWellFormedWithTheItemsAndTheTrialNotice()
    {
      var book = new XmlDocument();
      book.Load(Path.Combine(build.Folder, "output.xml"));
      Assert.Equal("http://docbook.org/ns/docbook", book.DocumentElement.NamespaceURI);
      Assert.Contains(TrialNotice, book.DocumentElement["info", book.DocumentElement.NamespaceURI]["legalnotice", book.DocumentElement.NamespaceURI].InnerText);
      string docBook = build.Text("output.xml");
      foreach (string id in new[] { "TB-Library-Authors", "TB-Library-Books", "VW-Library-BookList", "PR-Library-BooksByAuthor", "FN-Library-BookCount" })
        Assert.Contains("xml:id=\"" + id + "\"", docBook);
      Assert.Contains("Library Database Reference", docBook);
      Assert.Contains("CK_Books_Pages", docBook);
    }

    [Fact]
    public void WebWritesPagesAndTheirContents()
    {
      string site = Path.Combine(build.Folder, "LibraryWeb");
      var pages = SampleBuild.PagesWithTheirLinks(site, "*.html");
      string contents = File.ReadAllText(Path.Combine(site, "index_contents.html"));
      // The contents page is skipped because it need not link to itself.
      foreach (string page in pages.Where(p => p != "index_contents.html"))
        Assert.Contains("href=\"" + page + "\"", contents);
      Assert.Contains(TrialNotice, File.ReadAllText(Path.Combine(site, "index.html")));
    }

    [Fact]
    public void HelpCompilerMakesTheChm()
    {
      // Read as text only to find the ITSF signature and the names of the pages stored inside.
      string chm = build.Text("Library.chm");
      Assert.StartsWith("ITSF", chm);
      foreach (string file in new[] { "/Library.hhc", "/Library.hhk", "/Library_TB-Library-Authors.html" })
        Assert.Contains(file, chm);
    }

    // The project named by a path relative to the program's working folder (Run.Bin): the output still goes beside it.
    [Fact]
    public void BuildSwitchBuildsTheOutputOfThatName()
    {
      string folder = Path.GetDirectoryName(ProjectTests.SampleCopy(Run.Bin));
      var result = Run.ToEnd(Run.TechWriter("/commandline", Path.GetFileName(folder) + "/Sample.xml", "/build:web"));
      Assert.True(result.Item1 == 0, result.Item3);
      // Only LibraryWeb and the project file may be in the folder, so just the web output was
      // built.
      Assert.Equal(new[] { "LibraryWeb" }, Directory.GetDirectories(folder).Select(Path.GetFileName));
      Assert.Equal(new[] { "Sample.xml" }, Directory.GetFiles(folder).Select(Path.GetFileName));
      // The copy sits under Run.Bin, not the temporary folder, so it is deleted here.
      Directory.Delete(folder, true);
    }

    [Fact]
    public void InvalidFileNameIsRefused()
    {
      var output = new DocBookOutput { FileName = "a/b" };
      var e = Assert.Throws<ApplicationException>(() => output.Publish(new TechWriterLicense(), new DatabaseProject(), "output.xml", null, build.Folder));
      Assert.Equal("The output file name contains invalid characters.", e.Message);
    }

    [Fact]
    public void ViewerOpensTheSite()
    {
      string bin = Path.Combine(build.Folder, "bin");
      Directory.CreateDirectory(bin);
      // This xdg-open script writes its first argument to a file beside itself, so the page the
      // viewer asked for can be read back.
      File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" > \"$0.opened\"\n");
      Run.ToEnd(Run.Start("chmod", "+x", Path.Combine(bin, "xdg-open")));
      string path = Environment.GetEnvironmentVariable("PATH");
      // Put first on PATH so this script is found first. The finally block restores PATH even if
      // the launch throws.
      Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
      try
      {
        new WebOutput("Web", "LibraryWeb") { OutputFolder = build.Folder }.LaunchViewer();
      }
      finally
      {
        Environment.SetEnvironmentVariable("PATH", path);
      }
      string opened = Path.Combine(bin, "xdg-open.opened");
      // The script may run after LaunchViewer returns, so the test waits up to 50 × 100 ms = 5 s
      // for its file.
      for (int i = 0; i < 50 && !File.Exists(opened); i++) Thread.Sleep(100);
      Assert.Equal(Path.Combine(build.Folder, "LibraryWeb", "index.html"), File.ReadAllText(opened).Trim());
    }
  }
}
