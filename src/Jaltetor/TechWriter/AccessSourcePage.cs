using System;
using System.IO;
using System.Windows.Forms;
using Jaltetor.TechWriter;
using Jaltetor.TechWriter.Common;
using Jaltetor.TechWriter.Database;

namespace Jaltetor.TechWriter {
    /// <summary>
    /// This is the Access source page control.
    /// </summary>
    public partial class AccessSourcePage : SourcePage {

        /// <summary>
        /// Create a new Access source page.
        /// </summary>
        public AccessSourcePage() {
            InitializeComponent();
        }

        /// <summary>
        /// Bind this source page to an Access source.
        /// </summary>
        /// <param name="source">
        /// Access source to bind this source page to.
        /// </param>
        public override void Bind(Jaltetor.TechWriter.Common.Source source) {
            // The as cast turns any source that is not an AccessSource into null, so a wrong
            // source type surfaces as ArgumentNullException from the overload below.
            Bind(source as AccessSource);
        }

        /// <summary>
        /// Bind this source page to an Access source.
        /// </summary>
        /// <param name="source">
        /// Access source to bind this source page to.
        /// </param>
        public void Bind(AccessSource source) {
            if (source == null) {
                throw new ArgumentNullException("source");
            }

            mSource = source;

            // Bindings are set before the checkbox below, so any text the CheckedChanged handlers
            // clear is also written back to this source.
            BindField(mAccessFile, "Text", mSource, "AccessFile");
            BindField(mUserName, "Text", mSource, "UserName");
            BindField(mPassword, "Text", mSource, "Password");
            BindField(mDatabasePassword, "Text", mSource, "DatabasePassword");
            BindField(mWorkGroupFile, "Text", mSource, "WorkGroupFile");

            // Workgroup security is shown as on exactly when the source has a non-blank workgroup
            // file. A value made only of spaces counts as none.
            if (mSource.WorkGroupFile != null && mSource.WorkGroupFile.Trim().Length > 0) {
                mAccessSecurity.Checked = true;
            } else {
                mAccessSecurity.Checked = false;
            }

            UpdateUI();
        }

        /// <summary>
        /// Helper method to bind a control field of the source.
        /// </summary>
        private void BindField(Control control, string property, object source, string member) {
            // Clearing first lets Bind be called again for another source. Adding a second binding
            // for the same property would throw.
            control.DataBindings.Clear();
            // OnPropertyChanged writes to the source on every change of the control, not only when
            // it loses focus.
            control.DataBindings.Add(property, source, member, false, DataSourceUpdateMode.OnPropertyChanged);
        }

        /// <summary>
        /// Return true if this page is valid (complete) and false otherwise.
        /// </summary>
        /// <param name="suppressMessages">
        /// Set to true not to display any messages (if any) when checking that the page is valid 
        /// (complete) or to false if it is ok to display messages.
        /// </param>
        /// <returns>
        /// True if this page is valid (complete) and false otherwise.
        /// </returns>
        public override bool IsValid(bool suppressMessages) {
            // The checks stop at the first failure, so at most one message is shown.
            if (mAccessFile.Text.Trim().Length == 0) {
                if (!suppressMessages) {
                    MessageBox.Show(
                        "Access file must be selected.", "Missing Access File", 
                        MessageBoxButtons.OK, MessageBoxIcon.Exclamation
                    );
                }
                return false;
            }
            if (!File.Exists(mAccessFile.Text)) {
                if (!suppressMessages) {
                    MessageBox.Show(
                        String.Format("Access file {0} does not exist.", mAccessFile.Text), 
                        "Invalid Access File", MessageBoxButtons.OK, MessageBoxIcon.Exclamation
                    );
                }
                return false;
            }
            // The workgroup file is optional. A blank value passes, and the file must exist only
            // when one is entered.
            if (mWorkGroupFile.Text.Trim().Length > 0 && !File.Exists(mWorkGroupFile.Text)) {
                if (!suppressMessages) {
                    MessageBox.Show(
                        String.Format("Workgroup file {0} does not exist.", mWorkGroupFile.Text),
                        "Invalid Workgroup File", MessageBoxButtons.OK, MessageBoxIcon.Exclamation
                    );
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Access source to bind this page to.
        /// </summary>
        private AccessSource mSource;

        /// <summary>
        /// Height of this page in the designer.
        /// </summary>
        private int mOriginalHeight;
        
        /// <summary>
        /// Width of this page in the designer.
        /// </summary>
        private int mOriginalWidth;
        
        /// <summary>
        /// Width of the AccessFile text box in the designer.
        /// </summary>
        private int mOriginalAccessFileWidth;
        
        /// <summary>
        /// Width of the Workgroup File text box in the designer.
        /// </summary>
        private int mOriginalWorkGroupFileWidth;
        
        /// <summary>
        /// Left of the Select button in the designer.
        /// </summary>
        private int mOriginalSelectLeft;

        /// <summary>
        /// This procedure is executed whenever this page is resized.
        /// </summary>
        private void AccessSourcePage_Resize(object sender, EventArgs e) {
            // Zero means the Layout handler has not captured the designer sizes yet, so resizes
            // before the first layout are ignored.
            if (mOriginalHeight != 0) {
                // Both text boxes grow and both buttons move by the same amount. Widening from 400
                // to 520 pixels adds 120 to each text box width and to each button's Left.
                int widthDelta = this.Width - mOriginalWidth;
                mAccessFile.Width = mOriginalAccessFileWidth + widthDelta;
                mWorkGroupFile.Width = mOriginalWorkGroupFileWidth + widthDelta;
                mAccessSelectButton.Left = mOriginalSelectLeft + widthDelta;
                // Both buttons use the Access button's original Left, so they stay in one column.
                mWorkgroupSelectButton.Left = mOriginalSelectLeft + widthDelta;
            }
        }

        /// <summary>
        /// This procedure is executed when this page is loaded.
        /// </summary>
        private void AccessSourcePage_Load(object sender, EventArgs e) {
            mAccessFile.Focus();
        }

        /// <summary>
        /// This procedure is executed when the mAccessSelectButton button is clicked.
        /// </summary>
        private void mAccessSelectButton_Click(object sender, EventArgs e) {
            DialogResult result = mOpenAccessFileDialog.ShowDialog();
            // A cancelled dialog leaves the current file name unchanged.
            if (result == DialogResult.OK) {
                mAccessFile.Text = mOpenAccessFileDialog.FileName;
            }
        }

        /// <summary>
        /// This procedure is executed when the mWorkgroupSelectButton button is clicked.
        /// </summary>
        private void mWorkgroupSelectButton_Click(object sender, EventArgs e) {
            DialogResult result = mOpenWorkgroupFileDialog.ShowDialog();
            if (result == DialogResult.OK) {
                mWorkGroupFile.Text = mOpenWorkgroupFileDialog.FileName;
            }
        }

        /// <summary>
        /// This procedure is executed when the Access Security checkbox is changed.
        /// </summary>
        private void mAccessSecurity_CheckedChanged(object sender, EventArgs e) {
            mWorkGroupFile.Enabled = mAccessSecurity.Checked;
            mUserName.Enabled = mAccessSecurity.Checked;
            mPassword.Enabled = mAccessSecurity.Checked;
            mWorkgroupSelectButton.Enabled = mAccessSecurity.Checked;
            mUserNameLabel.Enabled = mAccessSecurity.Checked;
            mPasswordLabel.Enabled = mAccessSecurity.Checked;
            mWorkGroupFileLabel.Enabled = mAccessSecurity.Checked;
            // Unchecking clears the workgroup file and the credentials, so the bound source keeps
            // none of them.
            if (!mAccessSecurity.Checked) {
                mWorkGroupFile.Text = null;
                mUserName.Text = null;
                mPassword.Text = null;
            } else {
                // Checking this box turns password security off, keeping the two options mutually
                // exclusive.
                mPasswordSecurity.Checked = false;
                mWorkGroupFile.Focus();
            }
            mPasswordSecurity.Enabled = !mAccessSecurity.Checked;
        }

        /// <summary>
        /// This procedure is executed when the file name in the AccessFile text box is changed.
        /// </summary>
        private void mAccessFile_TextChanged(object sender, EventArgs e) {
            // An .accdb file (matched case-insensitively) forces workgroup security off and
            // disables it. Otherwise it is available unless password security is checked, the same
            // rule as in the Password Security handler.
            if (mAccessFile.Text.EndsWith(".accdb", StringComparison.OrdinalIgnoreCase)) {
                mAccessSecurity.Checked = false;
                mAccessSecurity.Enabled = false;
            } else {
                mAccessSecurity.Enabled = !mPasswordSecurity.Checked;
            }
            UpdateUI();
        }

        /// <summary>
        /// This procedure is executed when the file name in the WorkGroupFile text box is changed.
        /// </summary>
        private void mWorkGroupFile_TextChanged(object sender, EventArgs e) {
            UpdateUI();
        }

        /// <summary>
        /// This procedure is executed when this page is laid out.
        /// </summary>
        private void AccessSourcePage_Layout(object sender, LayoutEventArgs e) {
            if (mOriginalHeight == 0) {
                mOriginalHeight = this.Height;
                mOriginalWidth = this.Width;
                mOriginalAccessFileWidth = mAccessFile.Width;
                mOriginalWorkGroupFileWidth = mWorkGroupFile.Width;
                mOriginalSelectLeft = mAccessSelectButton.Left;
            }
        }

        /// <summary>
        /// This procedure is executed when the Password Security checkbox is changed.
        /// </summary>
        private void mPasswordSecurity_CheckedChanged(object sender, EventArgs e) {
            mDatabasePassword.Enabled = mPasswordSecurity.Checked;
            mDatabasePasswordLabel.Enabled = mPasswordSecurity.Checked;
            // Unchecking clears the database password in the bound source.
            if (!mPasswordSecurity.Checked) {
                mDatabasePassword.Text = null;
            } else {
                mAccessSecurity.Checked = false;
                mDatabasePassword.Focus();
            }
            // Keep this rule in step with the one in mAccessFile_TextChanged.
            mAccessSecurity.Enabled = !mPasswordSecurity.Checked && !mAccessFile.Text.EndsWith(".accdb", 
                StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// When the AccessFile textbox loses focus trim off any leading or trailing spaces. 
        /// </summary>
        private void mAccessFile_Leave(object sender, EventArgs e) {
            // The trimmed text is also written back to the source through the binding.
            mAccessFile.Text = mAccessFile.Text.Trim();
        }

        /// <summary>
        /// When the WorkGroup textbox loses focus trim off any leading or trailing spaces. 
        /// </summary>
        private void mWorkGroupFile_Leave(object sender, EventArgs e) {
            mWorkGroupFile.Text = mWorkGroupFile.Text.Trim();
        }
    }
}
