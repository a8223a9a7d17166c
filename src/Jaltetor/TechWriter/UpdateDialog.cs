/*
 * Builds a fixed-size dialog entirely in code: a bold message line, a details label, an
 * auto-update check box and an OK button, with a title that names an available update when
 * newVersionAvailable is true. CheckForUpdates reads and writes the check box directly, so it can
 * be set before the dialog is shown and read after it closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Jaltetor.TechWriter
{
    /// <summary>
    /// Tells the user the outcome of an update, or that a newer release is available.
    /// </summary>
    public class UpdateDialog : Form
    {
        private Label mMessage;
        private Label mDetails;
        private CheckBox mCheckForUpdates;

        public UpdateDialog(string message, string details, bool newVersionAvailable)
        {
            Text = newVersionAvailable ? "TechWriter Update Available" : "TechWriter Update";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(420, 170);

            mMessage = new Label { Text = message, Location = new Point(12, 12), Size = new Size(396, 20), Font = new Font(Font, FontStyle.Bold) };
            mDetails = new Label { Text = details, Location = new Point(12, 40), Size = new Size(396, 60) };
            mCheckForUpdates = new CheckBox { Text = "Check for updates automatically", Location = new Point(12, 108), Size = new Size(250, 22) };
            // With DialogResult OK, clicking the button closes a modally shown dialog with that
            // result; AcceptButton below makes Enter do the same.
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(333, 135) };
            Controls.AddRange(new Control[] { mMessage, mDetails, mCheckForUpdates, ok });
            AcceptButton = ok;
        }

        public bool CheckForUpdates
        {
            get { return mCheckForUpdates.Checked; }
            set { mCheckForUpdates.Checked = value; }
        }
    }
}
