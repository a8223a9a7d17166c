/*
 * Starts the application. It installs crash handlers, then reads the command-line arguments into
 * local flags and a project path, acting at once on the update-result and leftover-file arguments.
 * With /commandline it swaps the handlers for console-writing ones, prints a banner and constructs
 * the form with the build options, then exits. Otherwise it creates the form, may check for
 * updates, keeps the startup phase to at least about three seconds, and then runs the form's
 * message loop.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using System.Threading;
using System.Web;

namespace Jaltetor.TechWriter
{
    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.ThreadException += new ThreadExceptionEventHandler(ThreadExceptionFunction);
            // CatchException sends exceptions on the UI thread to ThreadException. Other threads
            // still reach the AppDomain handler.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledExceptionFunction);

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            string projectFile = null;
            bool doCheckForUpdates = true;
            bool consoleMode = false;
            bool outputRefresh = false;
            string outputType = null;

            foreach (string arg in args)
            {
                // Every /update: value other than canceled or failed keeps the success text. The
                // dialog's checkbox state is saved back to settings.
                if (arg.StartsWith("/update:"))
                {
                    string message = "TechWriter Database has been successfully updated.";
                    string details = "The updated version of TechWriter is now ready to use. Press OK to continue.";

                    if (arg == "/update:canceled")
                    {
                        message = "Update Database canceled.";
                        details = "The update process was canceled before it could complete. Press OK to continue.";
                    }
                    else if (arg == "/update:failed")
                    {
                        message = "Update of TechWriter Database failed.";
                        details = "The update process failed. Please visit http://www.jaltetor.com/ to download a complete install package. Press OK to continue to use your older version of TechWriter.";
                    }
                    UpdateDialog updateForm = new UpdateDialog(message, details, false);

                    updateForm.CheckForUpdates = (bool)Properties.Settings.Default["CheckForUpdates"];
                    updateForm.ShowDialog();
                    Properties.Settings.Default["CheckForUpdates"] = updateForm.CheckForUpdates;
                    Properties.Settings.Default.Save();

                    // Skips the automatic update check later in GUI mode, since an update result
                    // was just shown.
                    doCheckForUpdates = false;
                }
                else if (arg.StartsWith("/updatedby:"))
                {
                    // Waits half a second before deleting the file whose path follows the prefix.
                    Thread.Sleep(500);

                    File.Delete(arg.Substring("/updatedby:".Length));
                }
                else if (arg.StartsWith("/build:", StringComparison.OrdinalIgnoreCase))
                {
                    outputType = arg.Substring("/build:".Length);
                }
                else if (arg.Equals("/refresh", StringComparison.OrdinalIgnoreCase))
                {
                    outputRefresh = true;
                }
                else if (arg == "/commandline")
                {
                    consoleMode = true;
                }
                else
                {
                    // Every unrecognized argument is taken as the project path, so the last one
                    // wins.
                    projectFile = arg;
                }
            }

            // Console mode
            if (consoleMode)
            {
                if (projectFile != null && projectFile.Length > 0)
                {
                    // Replaces the dialog handlers so failures are written to standard error and
                    // exit with -1.
                    Application.ThreadException -= ThreadExceptionFunction;
                    AppDomain.CurrentDomain.UnhandledException -= UnhandledExceptionFunction;
                    Application.ThreadException += new ThreadExceptionEventHandler(ThreadExceptionConsole);
                    AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledExceptionConsole);

                    Version version = Assembly.GetExecutingAssembly().GetName().Version;
                    Console.WriteLine(String.Format("TechWriter 200{0} for {4}s Release {1}.{2} Build {3}", new object[] {
                        version.Major,
                        version.Minor,
                        version.Revision, version.Build,
                        "Database"
                    }));
                    Console.WriteLine("Building project " + Path.GetFileName(projectFile));
                    MainForm form = new MainForm(projectFile, outputType, outputRefresh);
                    // Constructing the form is the only step between the banner and exit code 0.
                    // Application.Run is never called here.
                    Environment.Exit(0);
                }
                else
                {
                    Console.Error.WriteLine("Usage: TechWriter2009Console projectFile [/build:outputType] [/refresh]");
                    Environment.Exit(1);
                }
            }

                // GUI mode
            else
            {
                MainForm form;
                if (projectFile != null && projectFile.Length > 0)
                {
                    form = new MainForm(projectFile);
                }
                else
                {
                    form = new MainForm();
                }

                // Processes pending window messages before the update check and the delay.
                Application.DoEvents();

                DateTime startCheck = DateTime.Now;
                if (doCheckForUpdates && (bool)Properties.Settings.Default["CheckForUpdates"])
                {
                    form.CheckForUpdates(true);
                }

                DateTime endCheck = DateTime.Now;
                // Uses time-of-day values, so a span across midnight comes out negative and is
                // skipped. For example, a check taking 1.4 s gives Seconds 1, which leads to a
                // 2000 ms sleep.
                TimeSpan elapsed = endCheck.TimeOfDay.Subtract(startCheck.TimeOfDay);
                if (elapsed.Seconds >= 0 && elapsed.Seconds < 3)
                {
                    Thread.Sleep((3 - elapsed.Seconds) * 1000);
                }

                // StopSplash is called only after the delay, right before the message loop starts.
                form.StopSplash();
                Application.Run(form);
            }
        }

        private static void ThreadExceptionFunction(object sender, ThreadExceptionEventArgs e)
        {
            // Shows the exception along with the registered user and email settings, then ends the
            // process with -1 once the dialog closes.
            ExceptionDialog dlg = new ExceptionDialog(e.Exception, Properties.Settings.Default.RegisteredUser, Properties.Settings.Default.RegisteredEmail);
            dlg.ShowDialog();

            Environment.Exit(-1);
        }

        private static void UnhandledExceptionFunction(object sender, UnhandledExceptionEventArgs args)
        {
            // ExceptionObject is cast with as, so a non-Exception object reaches the dialog as
            // null.
            ExceptionDialog dlg = new ExceptionDialog(args.ExceptionObject as Exception, Properties.Settings.Default.RegisteredUser, Properties.Settings.Default.RegisteredEmail);
            dlg.ShowDialog();

            Environment.Exit(-1);
        }

        private static void ThreadExceptionConsole(object sender, ThreadExceptionEventArgs e)
        {
            // Falls back to the event arguments' text when no exception is attached.
            Console.Error.WriteLine(e.Exception != null ? e.Exception.ToString() : e.ToString());
            Environment.Exit(-1);
        }

        private static void UnhandledExceptionConsole(object sender, UnhandledExceptionEventArgs args)
        {
            Console.Error.WriteLine((args.ExceptionObject as Exception).ToString());
            Environment.Exit(-1);
        }
    }

    /// <summary>
    /// Wraps another exception, reusing its message and keeping it as InnerException. The argument
    /// must be non-null because its Message is read in the constructor.
    /// </summary>
    class BackgroundException : Exception
    {
        public BackgroundException(Exception innerException) : base(innerException.Message, innerException) { }
    }
}
