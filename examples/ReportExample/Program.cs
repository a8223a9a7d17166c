/*
 * Builds a two-section report, prints how many pages it generates and publishes it as PDF to the
 * single path given on the command line. Main checks the arguments and then calls Build. Build
 * loops over two table names and fills one section for each with a header, a page-numbered footer,
 * a heading and text, a column table, a list, a grid, a tree, an image and a drawing site. Only
 * the first section gets a contents TOC, and only the last gets an index. The result of Generate
 * is used here only for its Count.
 */
using System;
using Obmevel.Graphics;
using Obmevel.Report;
using Obmevel.Report.Section;
using Obmevel.Report.Text;

namespace ReportExample
{
  /// <summary>
  /// Builds a two-section report through the engine's public interfaces and publishes it to PDF:
  /// ReportExample.exe output.pdf
  /// </summary>
  public static class Program
  {
    public static int Main(string[] args)
    {
      // Any argument count other than one prints the usage line and returns exit code 1 without
      // building anything.
      if (args.Length != 1)
      {
        Console.Error.WriteLine("usage: ReportExample output.pdf");
        return 1;
      }
      Report report = Build();
      Console.WriteLine(report.Generate().Count + " pages");
      report.Publish(args[0], FileFormat.PDF);
      return 0;
    }

    public static Report Build()
    {
      Report report = new Report();
      report.Info.Title = "Northwind reference";
      report.Bookmarks.AddLevel(true);

      string[] tables = { "Customers", "Orders" };
      for (int s = 0; s < tables.Length; s++)
      {
        ISection section = report.AddSection();
        section.SetPagePaddings("36");
        IHeader header = section.AddHeader();
        header.Height = 24;
        header.AddText(36, 12).AddContent("Northwind: " + tables[s]);
        IFooter footer = section.AddFooter();
        footer.Height = 24;
        IText pageNumber = footer.AddText(36, 0);
        pageNumber.AddContent("Page ");
        pageNumber.AddPageNumber(PageNumberFormat.Decimal);

        // The contents heading and TOC are added only to the first section (s == 0), so they come
        // before both tables.
        if (s == 0)
        {
          section.AddText().AddContent("Contents");
          section.AddTOC().AddLevel();
        }

        IText heading = section.AddText();
        heading.Heading = TextHeading.H1;
        heading.AddContent("Table " + tables[s]);
        heading.AddTarget(tables[s], tables[s]);
        section.AddText().AddRichContent("The <b>" + tables[s] + "</b> table, <i>as the schema has it</i>.");

        Obmevel.Report.Table.ITable columns = section.AddTable();
        columns.Header.Repeat = true;
        columns.Header.AddCell().AddText().AddContent("Column");
        columns.Header.AddCell().AddText().AddContent("Type");
        // Fifty rows per table: even i gives nvarchar(40) and odd i gives int. For example,
        // Column1 is int and Column2 is nvarchar(40).
        for (int i = 1; i <= 50; i++)
        {
          Obmevel.Report.Table.IRow row = columns.AddRow();
          row.AddCell().AddText().AddContent(tables[s] + "Column" + i);
          row.AddCell().AddText().AddContent(i % 2 == 0 ? "nvarchar(40)" : "int");
        }

        Obmevel.Report.QuickList.IQuickList keys = section.AddQuickList();
        keys.AddItem("Primary key: " + tables[s] + "Column1");

        Obmevel.Report.Grid.IGrid grid = section.AddGrid();
        grid.AddColumn();
        grid.AddColumn();
        Obmevel.Report.Grid.IRow gridRow = grid.AddRow();
        gridRow.AddCell().AddText().AddContent("Rows");
        // (s + 1) * 830 gives 830 rows for Customers and 1660 for Orders.
        gridRow.AddCell().AddText().AddContent((s + 1) * 830 + " rows");

        Obmevel.Report.Tree.ITree tree = section.AddTree();
        tree.Root.Caption.AddText().AddContent(tables[s]);
        tree.Root.AddNode().Caption.AddText().AddContent("Index PK_" + tables[s]);

        // 8 by 8 pixels at 3 bytes each gives 192 bytes. The loop sets the first byte of each
        // triple to 200 and leaves the other two at 0.
        byte[] rgb = new byte[8 * 8 * 3];
        for (int i = 0; i < rgb.Length; i += 3) rgb[i] = 200;
        section.AddImage(new Image(8, 8, rgb));

        ISite diagram = section.AddSite();
        diagram.SetHeight("60");
        Obmevel.Report.Shapes.IRectangle box = diagram.Shapes.AddRectangle();
        box.Pen = Pens.Black;
        // The rectangle spans x 0 to 120 and y 10 to 50, inside the site's height of 60. The
        // ellipse starts at x 160, so it sits 40 units to the right of the rectangle.
        box.X = 0; box.Y = 10; box.Width = 120; box.Height = 40;
        Obmevel.Report.Shapes.IEllipse key = diagram.Shapes.AddEllipse();
        key.Brush = new SolidColorBrush(new Color(0, 0, 255));
        key.X = 160; key.Y = 10; key.Width = 60; key.Height = 40;

        // Only the last section gets the index heading and index, which places them after both
        // tables.
        if (s == tables.Length - 1)
        {
          section.AddText().AddContent("Index");
          section.AddIndex().AddLevel();
        }
      }
      return report;
    }
  }
}
