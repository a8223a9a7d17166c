using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using Jaltetor.TechWriter.Common;
using Jaltetor.TechWriter.Database;

namespace Jaltetor.TechWriter
{
  /// <summary>
  /// The main window of TechWriter for Databases.
  /// </summary>
  public class MainForm : Form
  {
    private Form mSplash;
    private MenuStrip mMenu;
    private DatabaseProject mProject;

    private const string ProjectFilter = "TechWriter projects (*.xml)|*.xml|All files (*.*)|*.*";

    public MainForm()
    {
      InitializeComponent();
      ShowSplash();
    }

    public MainForm(string projectFile)
      : this()
    {
      if (!OpenProject(projectFile))
      {
        MessageBox.Show(this, CannotOpen(projectFile), "TechWriter", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    /// <summary>
    /// The console build: opens the project, refreshes its sources when asked and builds the
    /// named output (or all of them), all within the constructor. Errors are thrown to the
    /// console's exception handler, which prints them.
    /// </summary>
    public MainForm(string projectFile, string outputType, bool refresh)
    {
      InitializeComponent();
      if (!OpenProject(projectFile))
      {
        throw new InvalidDataException(CannotOpen(projectFile));
      }
      if (refresh)
      {
        foreach (Source source in mProject.Sources)
        {
          Console.WriteLine("Refreshing source " + source.Name);
          source.Load(mProject);
        }
      }
      TechWriterLicense license = new TechWriterLicense();
      if (outputType == null)
      {
        Console.WriteLine("Building all outputs");
        mProject.Build(license, false);
      }
      else
      {
        Console.WriteLine("Building output " + outputType);
        if (!mProject.Build(license, outputType, false))
        {
          throw new ArgumentException("The project has no output named " + outputType + ".");
        }
      }
      Console.WriteLine("Build succeeded: output in " + mProject.OutputPath);
    }

    private void InitializeComponent()
    {
      Text = "TechWriter for Databases";
      ClientSize = new Size(900, 600);
      StartPosition = FormStartPosition.CenterScreen;

      mMenu = new MenuStrip();
      ToolStripMenuItem file = new ToolStripMenuItem("&File");
      file.DropDownItems.Add("&Open...", null, delegate { OpenProject(); });
      file.DropDownItems.Add("&Save", null, delegate { SaveProject(false); });
      file.DropDownItems.Add("Save &As...", null, delegate { SaveProject(true); });
      mMenu.Items.Add(file);
      ToolStripMenuItem help = new ToolStripMenuItem("&Help");
      help.DropDownItems.Add("Check for &Updates", null, delegate { CheckForUpdates(false); });
      help.DropDownItems.Add("&About", null, delegate { MessageBox.Show(this, VersionText, "About TechWriter"); });
      mMenu.Items.Add(help);
      Controls.Add(mMenu);
      MainMenuStrip = mMenu;
    }

    private static string CannotOpen(string path)
    {
      return "The project " + path + " could not be opened: it is missing or is not a TechWriter project file.";
    }

    /// <summary>
    /// Opens the project file; tells whether it could be read.
    /// </summary>
    private bool OpenProject(string path)
    {
      DatabaseProject project = File.Exists(path) ? DatabaseProject.Open(path) : null;
      if (project == null)
      {
        return false;
      }
      mProject = project;
      Text = mProject.Name + " - TechWriter for Databases";
      return true;
    }

    private void OpenProject()
    {
      using (OpenFileDialog dialog = new OpenFileDialog())
      {
        dialog.Filter = ProjectFilter;
        if (dialog.ShowDialog(this) == DialogResult.OK && !OpenProject(dialog.FileName))
        {
          MessageBox.Show(this, CannotOpen(dialog.FileName), "TechWriter", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      }
    }

    /// <summary>
    /// Saves the project to its file, or to a file the user picks (Save As).
    /// </summary>
    private void SaveProject(bool saveAs)
    {
      if (mProject == null)
      {
        return;
      }
      string path = mProject.Path;
      if (saveAs)
      {
        using (SaveFileDialog dialog = new SaveFileDialog())
        {
          dialog.Filter = ProjectFilter;
          dialog.FileName = path;
          if (dialog.ShowDialog(this) != DialogResult.OK)
          {
            return;
          }
          path = dialog.FileName;
        }
      }
      mProject.Save(path);
      Text = mProject.Name + " - TechWriter for Databases";
    }

    private static string VersionText
    {
      get
      {
        Version version = Assembly.GetExecutingAssembly().GetName().Version;
        return String.Format("TechWriter 200{0} for Databases Release {1}.{2} Build {3}", version.Major, version.Minor, version.Revision, version.Build);
      }
    }

    private void ShowSplash()
    {
      mSplash = new Form();
      mSplash.FormBorderStyle = FormBorderStyle.None;
      mSplash.StartPosition = FormStartPosition.CenterScreen;
      mSplash.ShowInTaskbar = false;
      mSplash.ClientSize = new Size(360, 120);
      mSplash.Text = "TechWriter";
      mSplash.Controls.Add(new Label { Text = VersionText, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
      mSplash.Show();
      mSplash.Refresh();
    }

    public void StopSplash()
    {
      if (mSplash != null)
      {
        mSplash.Close();
        mSplash = null;
      }
    }

    /// <summary>
    /// Reads the number of the newest release from the update address and tells the user when it is newer
    /// than this one. A quiet check says nothing when there is no newer release or the address can't be read.
    /// </summary>
    public void CheckForUpdates(bool quiet)
    {
      Version newest;
      try
      {
        using (WebClient client = new WebClient())
        {
          newest = new Version(client.DownloadString(Properties.Settings.Default.UpdateAddress).Trim());
        }
      }
      catch (Exception e)
      {
        if (!quiet) MessageBox.Show(this, "The update check failed: " + e.Message, "TechWriter Update");
        return;
      }

      if (newest > Assembly.GetExecutingAssembly().GetName().Version)
      {
        UpdateDialog dialog = new UpdateDialog("A new version of TechWriter Database is available.",
          "Version " + newest + " can be downloaded from http://www.jaltetor.com/.", true);
        dialog.CheckForUpdates = Properties.Settings.Default.CheckForUpdates;
        dialog.ShowDialog(this);
        Properties.Settings.Default.CheckForUpdates = dialog.CheckForUpdates;
        Properties.Settings.Default.Save();
      }
      else if (!quiet)
      {
        MessageBox.Show(this, "You have the newest version of TechWriter.", "TechWriter Update");
      }
    }

    /// <summary>
    /// Takes the changes of the options tab into the project.
    /// </summary>
    public void UpdateProject()
    {
    }
  }
}
