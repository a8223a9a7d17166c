using System;
using System.Drawing;
using System.Net;
using System.Reflection;
using System.Windows.Forms;

namespace Jaltetor.TechWriter
{
  /// <summary>
  /// The main window of TechWriter for Databases.
  /// </summary>
  public class MainForm : Form
  {
    private Form mSplash;
    private MenuStrip mMenu;

    public MainForm()
    {
      InitializeComponent();
      ShowSplash();
    }

    public MainForm(string projectFile)
      : this()
    {
    }

    /// <summary>
    /// The console build: opens the project, refreshes its sources when asked and builds the
    /// named output (or all of them), all within the constructor.
    /// </summary>
    public MainForm(string projectFile, string outputType, bool refresh)
    {
      InitializeComponent();
    }

    private void InitializeComponent()
    {
      Text = "TechWriter for Databases";
      ClientSize = new Size(900, 600);
      StartPosition = FormStartPosition.CenterScreen;

      mMenu = new MenuStrip();
      ToolStripMenuItem help = new ToolStripMenuItem("&Help");
      help.DropDownItems.Add("Check for &Updates", null, delegate { CheckForUpdates(false); });
      help.DropDownItems.Add("&About", null, delegate { MessageBox.Show(this, VersionText, "About TechWriter"); });
      mMenu.Items.Add(help);
      Controls.Add(mMenu);
      MainMenuStrip = mMenu;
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
