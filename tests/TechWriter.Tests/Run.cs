using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace TechWriter.Tests
{
  /// <summary>
  /// Runs programs the way a user does (under Mono, with MONO_IOMAP=all) and drives windows in this process.
  /// </summary>
  public static class Run
  {
    public static readonly string Bin = Path.GetDirectoryName(typeof(Run).Assembly.Location);
    /// <summary>
    /// Five directory levels above the test binaries' folder; the update server stub is found under
    /// stubs/ relative to it.
    /// </summary>
    public static readonly string Root = Path.GetFullPath(Path.Combine(Bin, "..", "..", "..", "..", ".."));

    public static Process Start(string program, params string[] args)
    {
      // Each argument is wrapped in double quotes so a path containing spaces stays a single
      // argument.
      var info = new ProcessStartInfo(program, string.Join(" ", args.Select(a => "\"" + a + "\"")))
      {
        UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = Bin
      };
      // Set on every program started here, not only on mono, so each child gets the same
      // environment.
      info.EnvironmentVariables["MONO_IOMAP"] = "all";
      return Process.Start(info);
    }

    public static Process TechWriter(params string[] args)
    {
      return Start("mono", new[] { Path.Combine(Bin, "TechWriter.exe") }.Concat(args).ToArray());
    }

    /// <summary>Runs a program to its end; returns its exit code, standard output and standard error.</summary>
    public static Tuple<int, string, string> ToEnd(Process process, int seconds = 300)
    {
      // Both streams are read asynchronously before waiting, because a child that fills one pipe
      // would block if the other were read first or neither were read.
      var output = process.StandardOutput.ReadToEndAsync();
      var error = process.StandardError.ReadToEndAsync();
      // A child that runs past the limit is killed before the throw, so it does not outlive the
      // test; 300 s is 300000 ms.
      if (!process.WaitForExit(seconds * 1000)) { process.Kill(); throw new TimeoutException(); }
      return Tuple.Create(process.ExitCode, output.Result, error.Result);
    }

    /// <summary>Runs a program that must succeed; returns its standard output.</summary>
    public static string Tool(string program, params string[] args)
    {
      var run = ToEnd(Start(program, args));
      // The failure message carries the command line and both outputs.
      Assert.True(run.Item1 == 0, program + " " + string.Join(" ", args) + ": " + run.Item2 + run.Item3);
      return run.Item2;
    }

    /// <summary>Waits until a top-level window with this title is on the X display.</summary>
    public static bool WaitForWindow(string title, int seconds = 30)
    {
      // Polls every 500 ms, but each poll may itself take up to 30 s, so the total wait can exceed
      // the given seconds.
      for (var end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(500))
      {
        var tree = ToEnd(Start("xwininfo", "-root", "-tree"), 30).Item2;
        // The quotes make only a whole title match, not a title that merely contains this one.
        if (tree.Contains("\"" + title + "\"")) return true;
      }
      return false;
    }

    /// <summary>
    /// Calls <paramref name="action"/> with a message loop running; <paramref name="onTick"/> sees the open
    /// forms every 200 ms and closes the ones it is done with.
    /// </summary>
    public static void WithForms(Action action, Action<Form> onTick)
    {
      // A Windows Forms timer ticks only while a message loop runs on this thread, so action must
      // run one, for example a modal dialog.
      var timer = new System.Windows.Forms.Timer { Interval = 200 };
      // OpenForms is copied first because onTick may close forms, which changes the collection
      // during the loop.
      timer.Tick += delegate { foreach (Form form in Application.OpenForms.Cast<Form>().ToList()) onTick(form); };
      timer.Start();
      try { action(); }
      finally { timer.Stop(); timer.Dispose(); }
    }
  }
}
