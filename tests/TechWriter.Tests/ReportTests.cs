using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Obmevel.Report;
using Obmevel.Report.Section;
using Xunit;

namespace TechWriter.Tests
{
  /// <summary>
  /// The report model and layout: reports built in code, published to PDF and read back
  /// with poppler (pdftotext, pdfimages, pdftoppm) and qpdf.
  /// </summary>
  public class ReportTests
  {
    static string[] Pages(string pdf, int count)
    {
      // Each page is extracted separately, so a match cannot run from one page into the next.
      return Enumerable.Range(1, count).Select(p => Run.Tool("pdftotext", "-layout", "-f", "" + p, "-l", "" + p, pdf, "-")).ToArray();
    }

    // The README's example, run as a user runs it: sections with headers and page-number footers,
    // headings giving bookmarks, a TOC and an index, a table breaking across pages, HTML text, an image, shapes.
    [Fact]
    public void ExampleReportPublishesToPdf()
    {
      string pdf = Path.Combine(Path.GetTempPath(), "ReportExample-" + Guid.NewGuid() + ".pdf");
      // The example prints its page count as the first word of its output.
      int count = int.Parse(Run.Tool("mono", Path.Combine(Run.Bin, "ReportExample.exe"), pdf).Split(' ')[0]);
      Assert.Contains("No syntax or stream encoding errors", Run.Tool("qpdf", "--check", pdf));
      // The run of spaces matches pdfinfo's column padding exactly.
      Assert.Contains("Pages:           " + count, Run.Tool("pdfinfo", pdf));

      string[] pages = Pages(pdf, count);
      for (int p = 0; p < count; p++)
        Assert.Matches(@"Northwind: \w+(.|\n)*Page " + (p + 1) + @"\s*$", pages[p]);
      // FindIndex returns -1 when nothing matches, which becomes page 0 here and fails the check
      // below.
      int customers = Array.FindIndex(pages, t => t.Contains("The Customers table, as the schema has it.")) + 1;
      int orders = Array.FindIndex(pages, t => t.Contains("The Orders table, as the schema has it.")) + 1;
      Assert.True(customers == 1 && orders > 2, "headings on pages " + customers + ", " + orders);
      // Page 1 holds the contents, with the Orders entry pointing at the page found above.
      Assert.Matches(@"Table Customers \.+ 1\s+Table Orders \.+ " + orders + @"\s", pages[0]);

      // The column table runs on past page 1 with its header row repeated.
      Assert.DoesNotContain("CustomersColumn50", pages[0]);
      Assert.Matches(@"Column +Type\s+CustomersColumn\d+ ", pages[1]);
      Assert.Contains("● Primary key: CustomersColumn1", pages[1]);
      Assert.Matches(@"Rows +830 rows\s+Customers\s+Index PK_Customers", pages[1]);
      // The last page holds the index, grouped by first letter.
      Assert.Matches(@"C\s+Customers 1\s+O\s+Orders " + orders, pages[count - 1]);

      string outlines = Run.Tool("qpdf", "--json", "--json-key=outlines", pdf);
      Assert.Matches("\"destpageposfrom1\": 1,(.|\n)*\"title\": \"Table Customers\"(.|\n)*\"destpageposfrom1\": " + orders
        + ",(.|\n)*\"title\": \"Table Orders\"", outlines);
      Assert.Matches("Italic|Oblique", Run.Tool("pdffonts", pdf)); // <i> of the HTML text
      // Count only list lines for an 8 x 8 image with 8 bits per component.
      Assert.Equal(2, Run.Tool("pdfimages", "-list", pdf).Split('\n').Count(l => Regex.IsMatch(l, @"^\s+\d+\s+\d+\s+image\s+8\s+8 ")));

      // The ellipse of the first diagram is filled blue.
      Run.Tool("pdftoppm", "-r", "36", "-f", "2", "-l", "2", "-png", pdf, pdf);
      using (var page = new System.Drawing.Bitmap(pdf + "-2.png"))
        Assert.Contains(Enumerable.Range(0, page.Width * page.Height).Select(i => page.GetPixel(i % page.Width, i / page.Width)),
          c => c.R < 40 && c.G < 40 && c.B > 200);

      // Reset, then Publish again: the contents and the index list each entry once, as in a new report.
      Report again = ReportExample.Program.Build();
      // Generate before Reset, so Reset must clear the entries that generation collected;
      // otherwise the contents and the index would list them twice.
      again.Generate();
      again.Reset();
      // This is compared without `-layout`, so only text and order must match.
      Assert.Equal(Run.Tool("pdftotext", pdf, "-"), Run.Tool("pdftotext", RenderingTests.Publish(again), "-"));
    }

    // A horizontal group lays out the text beside an empty group, which takes no room.
    [Fact]
    public void HorizontalGroupLaysOutBesideAnEmptyGroup()
    {
      var report = new Report();
      IGroup group = report.AddSection().AddGroup();
      group.Layout = Layout.Horizontal;
      group.AddGroup();
      group.AddText().AddContent("Beside");
      Assert.Contains("Beside", Run.Tool("pdftotext", RenderingTests.Publish(report), "-"));
    }

    // Page numbering panels: the first section counts on, the second starts again in roman numbers.
    [Fact]
    public void SectionPageNumberingRestartsInRomanNumbers()
    {
      var report = new Report();
      for (int s = 0; s < 2; s++)
      {
        ISection section = report.AddSection();
        section.PageNumbering = new PageNumbering { Template = "-{0}-", Continue = s == 0, SkipFirst = false,
          Format = s == 0 ? PageNumberFormat.Decimal : PageNumberFormat.BigRoman };
        // Eighty lines per section spread each section over more than one page.
        for (int i = 0; i < 80; i++) section.AddText().AddContent("Line " + s + "." + i);
      }
      int count = report.Generate().Count;
      string[] pages = Pages(RenderingTests.Publish(report), count);
      // A page with no "-n-" gives an empty string, which fails the comparisons.
      string[] numbers = pages.Select(t => Regex.Match(t, @"-(\w+)-").Groups[1].Value).ToArray();
      int second = Array.FindIndex(pages, t => t.Contains("Line 1.0"));
      // The first section, continuing, counts 1, 2, ... up to the page where the second section
      // starts.
      Assert.Equal(Enumerable.Range(1, second).Select(n => "" + n), numbers.Take(second));
      Assert.Equal(new[] { "I", "II" }, numbers.Skip(second).Take(2));
    }
  }
}
