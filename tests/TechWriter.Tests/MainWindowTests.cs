using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Jaltetor.TechWriter;
using Jaltetor.TechWriter.Database;
using Jaltetor.TechWriter.XmlEditor;
using Xunit;

namespace TechWriter.Tests
{
  /// <summary>The jobs of the main window, driven through its menus, tree and controls on a copy of the sample project.</summary>
  public class MainWindowTests
  {
    /// <summary>
    /// Flags for the private instance members the tests read or call, such as mProject.
    /// </summary>
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

    /// <summary>
    /// Each call opens a fresh copy of the sample, so a test's saves and builds land in a folder of
    /// its own.
    /// </summary>
    static MainForm Open(out string folder)
    {
      string path = ProjectTests.SampleCopy();
      folder = Path.GetDirectoryName(path);
      var form = new MainForm(path);
      form.StopSplash();
      form.Show();
      return form;
    }

    static DatabaseProject Project(MainForm form)
    {
      return (DatabaseProject)typeof(MainForm).GetField("mProject", Private).GetValue(form);
    }

    /// <summary>
    /// Depth-first over every nested control, the control itself excluded. The cast goes through
    /// object because a generic T can't be cast from Control directly.
    /// </summary>
    static IEnumerable<T> All<T>(Control control)
    {
      foreach (Control child in control.Controls)
      {
        if (child is T) yield return (T)(object)child;
        foreach (T inner in All<T>(child)) yield return inner;
      }
    }

    /// <summary>
    /// Walks the menu by item text, access-key ampersands included. First throws on a text that
    /// isn't there, and an empty path ends with item still null.
    /// </summary>
    internal static void Click(Form form, params string[] path)
    {
      ToolStripItemCollection items = form.MainMenuStrip.Items;
      ToolStripMenuItem item = null;
      foreach (string text in path)
      {
        item = items.OfType<ToolStripMenuItem>().First(i => i.Text == text);
        items = item.DropDownItems;
      }
      item.PerformClick();
    }

    internal static void Select(Form form, params string[] path)
    {
      // Single throws unless the window holds exactly one TreeView.
      TreeView tree = All<TreeView>(form).Single();
      TreeNodeCollection nodes = tree.Nodes;
      TreeNode node = null;
      foreach (string text in path)
      {
        node = nodes.Cast<TreeNode>().First(n => n.Text == text);
        nodes = node.Nodes;
      }
      tree.SelectedNode = node;
    }

    /// <summary>Runs the action; returns the texts of the message boxes it showed (each closed), hands other dialogs to <paramref name="dialog"/>.</summary>
    internal static List<string> Messages(Action action, Action<Form> dialog = null)
    {
      var shown = new List<string>();
      Run.WithForms(action, form =>
      {
        // Only visible dialogs other than the main window are answered.
        if (form is MainForm || !form.Visible) return;
        // Message boxes are told apart by their private msgbox_text field. Any other dialog goes
        // to dialog, or is left as it is when none was given.
        FieldInfo text = form.GetType().GetField("msgbox_text", Private);
        if (text != null) { shown.Add((string)text.GetValue(form)); form.Close(); }
        else if (dialog != null) dialog(form);
      });
      return shown;
    }

    /// <summary>Answers Mono's file dialog with the path.</summary>
    static Action<Form> FileDialog(string path)
    {
      return dialog =>
      {
        // The editable combo box takes the file name. The button is "Save" or "Open", depending on
        // the dialog.
        All<ComboBox>(dialog).First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
        All<Button>(dialog).First(b => b.Text == "Save" || b.Text == "Open").PerformClick();
      };
    }

    [Fact]
    public void SourcePageIsNotFinishedWithAnEmptyRequiredField()
    {
      string folder;
      using (var form = Open(out folder))
      {
        Select(form, "Sample", "Library", "Tables");
        // Nullable, so Assert.True/False fail if the dialog never showed.
        bool? filled = null, empty = null;
        string heading = null;
        Messages(() => Click(form, "&Sources", "&Edit..."), dialog =>
        {
          Button ok = All<Button>(dialog).Single(b => b.Text == "OK");
          filled = ok.Enabled;
          // A single space, so a blank name must disable OK as well as an empty one.
          All<TextBox>(All<SqlServerSourcePage>(dialog).Single()).Single(t => t.Name == "mDatabaseName").Text = " ";
          empty = ok.Enabled;
          heading = dialog.Text;
          dialog.Close();
        });
        Assert.Equal("Setup SQL Server Connection", heading);
        Assert.True(filled);
        Assert.False(empty);
        // The dialog was closed without OK, so the source keeps its database name.
        Assert.Equal("Library", ((SqlServerSource)Project(form).Sources[0]).DatabaseName);
      }
    }

    [Fact]
    public void SourceAddedWithoutItsServerShowsWhyAndStays()
    {
      string folder;
      using (var form = Open(out folder))
      {
        // The Oracle connection check fails here and its message box is collected, yet the source
        // is still added.
        List<string> shown = Messages(() => Click(form, "&Sources", "&Add", "&Oracle..."), dialog =>
        {
          All<TextBox>(dialog).Single(t => t.Name == "mDataSource").Text = "Shop";
          All<Button>(dialog).Single(b => b.Text == "OK").PerformClick();
        });
        Assert.StartsWith("Connection failed.", shown.Single());
        // Select throws if the "Shop" node is missing, so this line checks that the source stayed.
        Select(form, "Sample", "Shop");
      }
    }

    [Fact]
    public void AnnotationEditedInTheWindowIsInTheBuiltDocBook()
    {
      string folder;
      using (var form = Open(out folder))
      {
        // The first XmlEditorControl in the window is the one holding the selected item's
        // description.
        XmlEditorControl description = All<XmlEditorControl>(form).First();
        Select(form, "Sample", "Library", "Tables", "Authors", "Name");
        Assert.Equal("Name under which the author publishes.", description.Text);
        Select(form, "Sample", "Library", "Views", "BookList");
        description.Text = "Every book with its author.";
        // An empty list means the build raised no message box.
        Assert.Empty(Messages(() => Click(form, "&Outputs", "&Build All")));
        Assert.Contains("Every book with its author.", File.ReadAllText(Path.Combine(folder, "output.xml")));
      }
    }

    [Fact]
    public void AnnotationsExportedAsXmlImportBackAndBuild()
    {
      string folder;
      using (var form = Open(out folder))
      {
        string file = Path.Combine(folder, "annotations.xml");
        var annotations = form.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == "&Annotations").DropDownItems.OfType<ToolStripMenuItem>().ToList();
        // Takes the letter after '&', e.g. 'L' from "Export XM&L". Equal counts mean no two items
        // share a key.
        Assert.Equal(annotations.Count, annotations.Select(i => char.ToUpper(i.Text[i.Text.IndexOf('&') + 1])).Distinct().Count()); // each its own access key
        Assert.Equal(new[] { "Html", "JavaDoc", "XmlComments" }, annotations.Single(i => i.Text == "Export XM&L").DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
        Assert.Empty(Messages(() => Click(form, "&Annotations", "Export XM&L", "XmlComments"), FileDialog(file)));
        Assert.Empty(Messages(() => Click(form, "&Annotations", "Import &XML..."), FileDialog(file)));
        Assert.Empty(Messages(() => Click(form, "&Outputs", "&Build All")));
        string docBook = File.ReadAllText(Path.Combine(folder, "output.xml"));
        Assert.Contains("Library Database Reference", docBook);
        Assert.Contains("Name under which the author publishes.", docBook);
      }
    }

    [Fact]
    public void MinimizeDropsAnAnnotationTypedAsTheItemsOwnText()
    {
      string folder;
      using (var form = Open(out folder))
      {
        Select(form, "Sample", "Library", "Tables", "Authors", "Name");
        All<XmlEditorControl>(form).First().Text = "Full name of the author.";
        // The typed text is the column's own description, so Minimize removes the annotation as
        // redundant.
        Assert.Empty(Messages(() => Click(form, "&Annotations", "&Minimize")));
        Assert.DoesNotContain(Project(form).Sources[0].Annotations, a => a.ItemName == "Name");
      }
    }

    [Fact]
    public void OptionClickedMarksTheProjectAndReachesTheBuild()
    {
      string folder;
      using (var form = Open(out folder))
      {
        All<TabControl>(form).Single().SelectedIndex = 2;
        CheckBox definitions = All<CheckBox>(form).Single(c => c.Name == "mIncludeTableDefinitions");
        // OnClick is protected, so it is reached by reflection; this goes the way of a user's
        // click rather than just setting Checked.
        typeof(Control).GetMethod("OnClick", Private).Invoke(definitions, new object[] { EventArgs.Empty });
        // The '*' after the project name marks unsaved changes.
        Assert.StartsWith("Sample* - ", form.Text);
        Assert.Empty(Messages(() => Click(form, "&Outputs", "&Build All")));
        // The sample includes table definitions, so one click leaves them out of the build.
        Assert.DoesNotContain("CREATE TABLE [Authors]", File.ReadAllText(Path.Combine(folder, "output.xml")));
      }
    }

    [Fact]
    public void AddedOutputIsBuilt()
    {
      string folder;
      using (var form = Open(out folder))
      {
        Assert.Empty(Messages(() =>
        {
          // The new Pdf output is the one Build Selected builds. The missing output.xml shows that
          // no other output was built.
          Click(form, "&Outputs", "&Add", "Pdf");
          Click(form, "&Outputs", "Build &Selected");
        }));
        Assert.Contains("Authors Table", Run.Tool("pdftotext", Path.Combine(folder, "Sample.pdf"), "-"));
        Assert.False(File.Exists(Path.Combine(folder, "output.xml")));
        // A name with a separator is refused, which gives one message box and "Build failed." in
        // the status bar.
        Project(form).Outputs.Last().FileName = "a/b";
        Assert.Single(Messages(() => Click(form, "&Outputs", "Build &Selected")));
        Assert.Equal("Build failed.", All<StatusStrip>(form).Single().Items[0].Text);
      }
    }
  }
}
