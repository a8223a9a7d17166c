/*
 * Builds a fixed-size dialog that reports an unhandled error. The label shows the exception's
 * message, or "unknown error" when the exception is null. A read-only text box holds the
 * registered user, e-mail, assembly version and the exception's full text, and a Close button
 * dismisses the dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Jaltetor.TechWriter
{
    /// <summary>
    /// Reports an error that TechWriter did not handle, with the details a report needs.
    /// </summary>
    public class ExceptionDialog : Form
    {
        /// <summary>
        /// Everything is laid out here; the caller shows the dialog, and Close ends it with
        /// DialogResult.OK.
        /// </summary>
        public ExceptionDialog(Exception exception, string registeredUser, string registeredEmail)
        {
            Text = "TechWriter Error";
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(520, 320);

            Label message = new Label
            {
                Text = "TechWriter has encountered an error and must close: " + (exception != null ? exception.Message : "unknown error"),
                Location = new Point(12, 12), Size = new Size(496, 36)
            };
            // With word wrap off and both scroll bars, long stack-trace lines stay whole. The {3}
            // slot formats the exception through ToString, so type, message and stack trace all
            // appear; a null exception leaves that slot empty.
            TextBox details = new TextBox
            {
                Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false,
                Location = new Point(12, 52), Size = new Size(496, 220),
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                Text = String.Format("Registered user: {0}\r\nE-mail: {1}\r\nVersion: {2}\r\n\r\n{3}",
                    registeredUser, registeredEmail, GetType().Assembly.GetName().Version, exception)
            };
            Button close = new Button
            {
                Text = "Close", DialogResult = DialogResult.OK, Location = new Point(433, 285),
                Anchor = AnchorStyles.Bottom | AnchorStyles.Right
            };
            Controls.AddRange(new Control[] { message, details, close });
            // AcceptButton lets Enter close the dialog as well as the button.
            AcceptButton = close;
        }
    }
}
