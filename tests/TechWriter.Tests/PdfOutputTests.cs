using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace TechWriter.Tests
{
  /// <summary>The sample's PDF output, built from the command line, read back with poppler and qpdf.</summary>
  public class PdfOutputTests : IClassFixture<SampleBuild>
  {
    readonly string pdf;

    public PdfOutputTests(SampleBuild build)
    {
      pdf = Path.Combine(build.Folder, "Library.pdf");
    }

    [Fact]
    public void PdfHoldsTheEntriesInOrderWithTheirBookmarksAndTheWatermark()
    {
      string text = Run.Tool("pdftotext", "-layout", pdf, "-");
      // Each text is searched from just past the last match, so the list also checks order. A
      // repeated text, like the author's name description, must occur again further on.
      int at = 0;
      foreach (string expected in new[] { "This document was created with the trial version of TechWriter.", "Contents", "Authors Table", "Description", "Every person who wrote a book of the library.",
        "Columns", "AuthorID", "int IDENTITY", "Name under which the author publishes.", "Day of birth; see Outlink now.", "Relationships", "Indexes", "IX_Authors_Name",
        "CREATE TABLE [Authors] (", "Books Table", "CK_Books_Pages", "Titles are kept as printed on the cover; see Seeauthors.", "CREATE TRIGGER trBooksPages",
        "BookList View", "Name under which the author publishes.", "BookCount Function", "@AuthorID", "BooksByAuthor Procedure", "The author whose books are listed." })
      {
        int found = text.IndexOf(expected, at);
        Assert.True(found >= 0, "\"" + expected + "\" is not after offset " + at + " of:\n" + text);
        at = found + expected.Length;
      }
      Assert.Contains("Library sample database", text);
      Assert.Matches("Books +The books of the library:\n +\u2022 novels\n +\u2022 poems", text); // the list in a cell of the Tables page
      Assert.DoesNotContain("Italic", Run.Tool("pdffonts", pdf)); // the remarks' d:role="strong" emphasis is bold
      Assert.Matches("Mono|Courier", Run.Tool("pdffonts", pdf)); // the listings

      // qpdf writes an outline's kids before its title
      string outlines = Run.Tool("qpdf", "--json", "--json-key=outlines", pdf);
      // Following the qpdf order above, children come before their parent, e.g. "Authors Table"
      // and "Books Table" before "Library Tables".
      Assert.Equal(new[] { "Library Database Reference", "Authors Table", "Books Table", "Library Tables", "BookList View", "Library Views",
        "BookCount Function", "Library Functions", "BooksByAuthor Procedure", "Library Procedures", "Library Database" },
        Regex.Matches(outlines, "\"title\": \"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value));

      int pages = int.Parse(Regex.Match(Run.Tool("pdfinfo", pdf), @"Pages:\s+(\d+)").Groups[1].Value);
      // pdfimages rows for an image 400 wide and 200 high; group 1 is the page number.
      var watermarked = Regex.Matches(Run.Tool("pdfimages", "-list", pdf), @"^\s*(\d+)\s+\d+\s+image\s+400\s+200 ", RegexOptions.Multiline);
      // Exactly one such image per page, from page 1 to the last, in order.
      Assert.Equal(Enumerable.Range(1, pages), watermarked.Cast<Match>().Select(m => int.Parse(m.Groups[1].Value)));
    }
  }
}
