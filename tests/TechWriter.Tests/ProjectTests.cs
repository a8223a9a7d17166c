/*
 * Tests of opening the sample library project, changing or copying it, and checking what comes
 * back. They cover saving through the main window, a malformed file on the command line, filters,
 * annotations applied to copies, annotation export and import as CSV and XML, annotation scripts
 * for each source kind, and comment parsing in three models. Every test starts from SampleCopy, so
 * it changes only its own copy in a fresh folder and never the sample under Run.Root. Xml
 * serializes a project to a string for comparison, Text flattens a fragment to its inner text, and
 * Library casts the first source.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using Jaltetor.TechWriter;
using Jaltetor.TechWriter.Common;
using Jaltetor.TechWriter.Database;
using Xunit;

namespace TechWriter.Tests
{
  public class ProjectTests
  {
    /// <summary>Copies the sample project into a new folder (in the temporary folder, or in parent) and returns the copy's path.</summary>
    internal static string SampleCopy(string parent = null)
    {
      // The "N" format gives 32 hex digits with no hyphens, so each call gets its own folder,
      // while the copy inside is always named Sample.xml.
      string folder = Path.Combine(parent ?? Path.GetTempPath(), "tw-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(folder);
      string path = Path.Combine(folder, "Sample.xml");
      File.Copy(Path.Combine(Run.Root, "samples", "Sample.xml"), path);
      return path;
    }

    static string Xml(DatabaseProject project)
    {
      var text = new StringWriter();
      // The using disposes the writer before ToString runs, which flushes its buffered output into
      // text; read any earlier, the string could be cut short.
      using (var writer = XmlWriter.Create(text)) project.Serialize(writer);
      return text.ToString();
    }

    static string Text(DocBookFragment fragment)
    {
      // Top-level nodes are joined with no separator, so paragraphs run together: "Kept on
      // shelves." and "Lent for a month." give "Kept on shelves.Lent for a month.", and a fragment
      // with no nodes gives "".
      return string.Concat(fragment.Nodes.Select(n => n.InnerText));
    }

    static DatabaseSource Library(DatabaseProject project)
    {
      // The cast throws InvalidCastException if the project's first source is not a
      // DatabaseSource.
      return (DatabaseSource)project.Sources[0];
    }

    [Fact]
    public void OpenSaveAndReopenKeepTheProject()
    {
      string path = SampleCopy();
      // The serialized form is captured before the form saves, so the comparison after reopening
      // shows the save dropped nothing the serializer writes.
      string opened = Xml(DatabaseProject.Open(path));
      using (var form = new MainForm(path))
      {
        form.StopSplash();
        Assert.StartsWith("Sample - ", form.Text);
        // Saves through the File menu as a user would, while the form still holds the project's
        // path.
        MainWindowTests.Click(form, "&File", "&Save");
      }
      DatabaseProject saved = DatabaseProject.Open(path);
      Assert.Contains("xmlns:xsi", File.ReadAllText(path));
      Assert.Equal(opened, Xml(saved));
      // Spot checks on a trigger type and a column description, beyond the whole-document
      // comparison.
      Assert.Equal(TriggerType.AfterStatement, Library(saved).Tables[1].Triggers[0].TriggerType);
      Assert.Equal("Full name of the author.", Text(Library(saved).Tables[0].Columns[1].Description));
    }

    [Fact]
    public void MalformedProjectFailsTheBuild()
    {
      string path = SampleCopy();
      // The elements are never closed, so the file cannot be parsed as XML.
      File.WriteAllText(path, "<DatabaseProject><Sources><SqlServerSource><Name>x</Name>");
      // Item1 of the result is the process's exit code, which must be non-zero, and Item3 must
      // carry the "could not be opened" message.
      var result = Run.ToEnd(Run.TechWriter("/commandline", path));
      Assert.NotEqual(0, result.Item1);
      Assert.Contains("could not be opened", result.Item3);
      // A failed open must leave no output.xml beside the project.
      Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(path), "output.xml")));
    }

    [Fact]
    public void FiltersIncludeAndExclude()
    {
      DatabaseSource source = Library(DatabaseProject.Open(SampleCopy()));
      // Filters are added in order: exclude every table, then take back tables matching b?oks,
      // where ? stands for one character. The test expects the first table excluded, the second
      // kept, and ExcludeAllTables false because one table remains.
      source.Filters.Add(new Filter { FilterType = FilterType.Exclude, ItemType = "Tables", Pattern = "*" });
      source.Filters.Add(new Filter { FilterType = FilterType.Include, ItemType = "Tables", Pattern = "b?oks" });
      // Only the view rule is added, and the test expects ExcludeAllViews to be true once it has
      // excluded the views.
      source.Filters.Add(new Filter { FilterType = FilterType.Exclude, ItemType = "Views", Pattern = "Book*" });
      source.ApplyFilters();
      Assert.True(source.Tables[0].Exclude);
      Assert.False(source.Tables[1].Exclude);
      Assert.False(source.ExcludeAllTables);
      Assert.True(source.Views[0].Exclude);
      Assert.True(source.ExcludeAllViews);
    }

    [Fact]
    public void AnnotationReplacesColumnDescriptionInACopy()
    {
      DatabaseSource source = Library(DatabaseProject.Open(SampleCopy()));
      DatabaseTable authors = source.Tables[0];
      // The annotated table is a separate object: the last assertion shows the original column
      // keeps its own description.
      DatabaseTable annotated = source.ApplyAnnotations(authors, Annotation.ListToDictionary(source.Annotations), authors.Title);
      Assert.Equal("Name under which the author publishes.", Text(annotated.Columns[1].Description));
      Assert.Equal("Every person who wrote a book of the library.", Text(annotated.Description));
      Assert.Equal("Full name of the author.", Text(authors.Columns[1].Description));
    }

    [Fact]
    public void AnnotationOfAReturnValueLeavesTheCachedFunctionAlone()
    {
      DatabaseSource source = Library(DatabaseProject.Open(SampleCopy()));
      DatabaseProcedure function = source.Functions[0];
      // An annotation of item type Parameters with an empty item name under the function is the
      // one expected to reach the function's ReturnValue.
      var annotation = new Annotation("Parameters", "", "Functions", function.Name, AnnotationType.Description) { Xml = new DocBookFragment("How many books.") };
      DatabaseProcedure annotated = source.ApplyAnnotations(function, "Functions",
        Annotation.ListToDictionary(new List<Annotation> { annotation }), function.Title);
      Assert.Equal("How many books.", Text(annotated.ReturnValue.Description));
      // The function held by the source keeps its empty return value description, so the
      // annotation went only into the returned copy.
      Assert.Equal("", Text(function.ReturnValue.Description));
    }

    [Fact]
    public void AnnotationsExportToCsvAndImportBack()
    {
      DatabaseProject project = DatabaseProject.Open(SampleCopy());
      string csv = Path.Combine(Path.GetDirectoryName(project.Path), "annotations.csv");
      // The file written by Export is read straight back, so the assertions that follow check the
      // round trip.
      Annotation.Export(project, csv);
      Annotation.Import(project, csv);
      Assert.Equal("Library Database Reference", project.Annotations[0].Text);
      var annotations = Library(project).Annotations;
      Assert.Equal(4, annotations.Count);
      Assert.Equal("Name under which the author publishes.", Text(annotations[2].Xml));
      Assert.Equal(AnnotationType.Remarks, annotations[3].AnnotationType);
      // The link text reads "Seeauthors" because Text joins nodes with no space.
      Assert.Equal("Titles are kept as printed on the cover; see Seeauthors.", Text(annotations[3].Xml));

      // As a spreadsheet saves it: empty fields unquoted, a paragraph break as an empty line.
      File.WriteAllText(csv, "Source,Type,Name,Parent Type,Parent Name,Annotation,Text\nLibrary,Tables,Books,,,Description,\"Kept on shelves.\n\nLent for a month.\"\n");
      // Single() requires exactly one annotation after this import, so importing replaces the four
      // the source held before.
      Annotation.Import(project, csv);
      // The empty line inside the quoted field splits the text into two paragraph nodes.
      Assert.Equal(new[] { "Kept on shelves.", "Lent for a month." }, Library(project).Annotations.Single().Xml.Nodes.Select(n => n.InnerText));
    }

    [Theory]
    [InlineData(typeof(SqlServerSource), "@value=N'Every person who wrote a book of the library.', @level0type=N'user', @level0name=N'dbo', @level1type=N'table', @level1name=N'Authors'")]
    [InlineData(typeof(OracleSource), "COMMENT ON TABLE \"Authors\" IS 'Every person who wrote a book of the library.'")]
    [InlineData(typeof(AccessSource), "SetDescription db.TableDefs(\"Authors\").Fields(\"Name\"), \"Full name of the author.\"")]
    [InlineData(typeof(SasSource), "modify Authors (label='Every person who wrote a book of the library.');")]
    public void AnnotationsScriptOfEachSourceKind(Type kind, string expected)
    {
      // The source kinds get the same tables, views and annotations from the sample, so only each
      // kind's script writer differs.
      DatabaseSource sample = Library(DatabaseProject.Open(SampleCopy()));
      var source = (DatabaseSource)Activator.CreateInstance(kind);
      source.Name = sample.Name;
      source.Tables = sample.Tables;
      source.Views = sample.Views;
      source.Annotations.AddRange(sample.Annotations);
      var text = new MemoryStream();
      // The writer is disposed before the buffer is read, so everything it wrote is flushed into
      // the stream.
      using (var writer = new StreamWriter(text)) source.WriteAnnotationsToScript(writer, CommentModel.PlainText);
      Assert.Contains(expected, Encoding.UTF8.GetString(text.ToArray()));
    }

    [Theory]
    [InlineData(CommentModel.Html, "<summary>Lists books.</summary><remarks><p>Sorted by <b>title</b>.</p></remarks><param name=\"AuthorID\">The author.</param>")]
    [InlineData(CommentModel.XmlComments, "<summary>Lists books.</summary><remarks><para>Sorted by <b>title</b>.</para></remarks><param name=\"AuthorID\">The author.</param>")]
    [InlineData(CommentModel.JavaDoc, "Lists books.<p>Sorted by <b>title</b>.</p>\n@param AuthorID The author.")]
    public void CommentsParseIntoSummaryRemarksAndParameters(CommentModel model, string comments)
    {
      // Html and XmlComments mark the parts with tags, JavaDoc with plain text followed by an
      // @param line. Trim removes whitespace, such as the line break before @param, that the
      // parsed parts keep.
      CommentBlock block = CommentBlock.Parse(comments, model);
      Assert.Equal("Lists books.", Text(block.Summary).Trim());
      Assert.Equal("Sorted by title.", Text(block.Remarks).Trim());
      Assert.Equal("The author.", Text(block.Parameters["AuthorID"]).Trim());
    }

    [Theory]
    [InlineData(CommentModel.Html)]
    [InlineData(CommentModel.XmlComments)]
    [InlineData(CommentModel.JavaDoc)]
    public void AnnotationsExportedAsXmlOfEachModelImportBackAsWritten(CommentModel model)
    {
      string path = SampleCopy();
      string file = Path.Combine(Path.GetDirectoryName(path), "annotations.xml");
      using (var form = new MainForm(path))
      {
        form.StopSplash();
        // ExportXml is a non-public instance method, reached by reflection and called with the
        // model and the target file while the form is open.
        typeof(MainForm).GetMethod("ExportXml", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { model, file });
      }
      DatabaseProject project = DatabaseProject.Open(path);
      Annotation.ImportXml(project, file);
      // Annotations on Books are keyed by type, so a duplicate type would throw. OuterXml keeps
      // the markup, so the patterns below can check element names and attributes, and \w+: accepts
      // any namespace prefix.
      var books = Library(project).Annotations.Where(a => a.ItemName == "Books" && a.Xml != null).ToDictionary(a => a.AnnotationType, a => string.Concat(a.Xml.Nodes.Select(n => n.OuterXml)));
      Assert.Matches("emphasis \\w+:role=\"strong\"[^>]*>as printed<", books[AnnotationType.Remarks]);
      Assert.Matches("link \\w+:linkend=\"Tables.Library#Authors\"[^>]*>Seeauthors<", books[AnnotationType.Remarks]);
      // The list items may land in either the Description or the Remarks, so the two are searched
      // together, while the next line keeps the Remarks text out of the Description.
      Assert.Matches("listitem.*novels.*listitem.*poems", books[AnnotationType.Description] + books[AnnotationType.Remarks]);
      Assert.DoesNotContain("Titles", books[AnnotationType.Description]);
      // Child annotations are keyed as parent and item joined by a dot, for example "Authors.Born"
      // or "BooksByAuthor.@AuthorID".
      var children = Library(project).Annotations.Where(a => !string.IsNullOrEmpty(a.ParentName) && a.Xml != null).ToDictionary(a => a.ParentName + "." + a.ItemName, a => Text(a.Xml).Trim());
      Assert.Equal("Day of birth; see Outlink now.", children["Authors.Born"]);
      Assert.Equal("The author whose books are listed.", children["BooksByAuthor.@AuthorID"]);
      Assert.Equal("Name under which the author publishes.", children["BookList.Name"]);
    }
  }
}
