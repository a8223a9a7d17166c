/*
 * Runs TechWriter either as a separate mono process, watched through the X window tree, or in this
 * process by calling its non-public Program.Main through reflection, with a Forms timer inspecting
 * open forms. Main lets this test assembly act as its own executable host: the exception test
 * starts the assembly under mono, and Main arms a timer that throws once a MainForm is visible,
 * then runs the program's Main. The update check test starts a python stub server on a free
 * loopback port and points the settings at it. Because the check saves the settings, the finally
 * block restores the default address and saves it again.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Jaltetor.TechWriter;
using Xunit;

namespace TechWriter.Tests
{
  public class StartTests
  {
    /// <summary>
    /// The timer is created before ProgramMain so that its ticks run on the message loop the
    /// program's Main starts.
    /// </summary>
    static void Main(string[] args)
    {
      // Host for ExceptionOnWindowThreadShowsExceptionDialog: starts the program and throws on its window's thread.
      var timer = new Timer { Interval = 500 };
      timer.Tick += delegate
      {
        if (Application.OpenForms.OfType<MainForm>().Any(f => f.Visible))
        {
          // The timer is stopped before throwing, so later ticks do not throw again while the
          // window stays visible.
          timer.Stop();
          throw new InvalidOperationException("thrown on the window's thread");
        }
      };
      timer.Start();
      ProgramMain(args);
    }

    static void ProgramMain(params string[] args)
    {
      // Main is static and non-public, so reflection finds it; args is wrapped in an object[] as
      // its single string[] argument.
      typeof(MainForm).Assembly.GetType("Jaltetor.TechWriter.Program")
        .GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { args });
    }

    [Fact]
    public void StartOpensMainWindow()
    {
      using (var program = Run.TechWriter())
      {
        try { Assert.True(Run.WaitForWindow("TechWriter for Databases")); }
        finally { program.Kill(); }
      }
    }

    [Fact]
    public void CommandLineWithoutProjectPrintsUsage()
    {
      var result = Run.ToEnd(Run.TechWriter("/commandline"));
      // Exit code 1 is expected, and the usage text is read from standard error (Item3), not
      // standard output.
      Assert.Equal(1, result.Item1);
      Assert.Contains("Usage: TechWriter2009Console projectFile [/build:outputType] [/refresh]", result.Item3);
    }

    [Fact]
    public void UpdateFailedShowsUpdateDialog()
    {
      string shown = null;
      // The label texts of the UpdateDialog are recorded, joined by "|", before it is closed; the
      // visible main window is closed too, so that the message loop ends and WithForms returns.
      Run.WithForms(() => ProgramMain("/update:failed"), form =>
      {
        if (form is UpdateDialog)
        {
          shown = string.Join("|", form.Controls.OfType<Label>().Select(l => l.Text));
          form.Close();
        }
        else if (form is MainForm && form.Visible) form.Close();
      });
      Assert.Contains("Update of TechWriter Database failed.", shown);
    }

    [Fact]
    public void ExceptionOnWindowThreadShowsExceptionDialog()
    {
      using (var host = Run.Start("mono", typeof(StartTests).Assembly.Location))
      {
        // If the host exited before its error window appeared, its standard error becomes the
        // assertion message.
        try { Assert.True(Run.WaitForWindow("TechWriter Error"), host.HasExited ? host.StandardError.ReadToEnd() : ""); }
        finally { if (!host.HasExited) host.Kill(); }
      }
    }

    [Fact]
    public void CheckForUpdatesShowsNewerRelease()
    {
      // Port 0 makes the OS choose a free port, which is read back; the listener is stopped so the
      // stub server can bind that port.
      var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
      listener.Start();
      var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port.ToString();
      listener.Stop();
      var settings = Jaltetor.TechWriter.Properties.Settings.Default;
      using (var server = Run.Start("python3", System.IO.Path.Combine(Run.Root, "stubs", "update_server.py"), port, "99.0.0.0"))
      {
        try
        {
          // Reading the server's first line waits until it is listening, before any request is
          // sent.
          server.StandardOutput.ReadLine(); // "listening on ..."
          settings.UpdateAddress = "http://localhost:" + port + "/version.txt";
          string shown = null;
          using (var form = new MainForm())
          {
            form.StopSplash();
            Run.WithForms(() => form.CheckForUpdates(true), f =>
            {
              if (f is UpdateDialog) { shown = string.Join("|", f.Controls.OfType<Label>().Select(l => l.Text)); f.Close(); }
            });
          }
          Assert.Contains("Version 99.0.0.0", shown);
          settings.Reload();   // the check saved the settings: HelpCompiler keeps its default
          Assert.Equal("chmcmd", settings.HelpCompiler);
        }
        finally
        {
          server.Kill();
          // the check saved the settings: user.config is left with the default address, not this run's port
          settings.UpdateAddress = (string)settings.Properties["UpdateAddress"].DefaultValue;
          settings.Save();
        }
      }
    }
  }
}
