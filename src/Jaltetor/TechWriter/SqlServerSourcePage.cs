/*
 * Edits a SqlServerSource from a wizard-style page. Bind attaches text boxes to the source's
 * properties so typing writes straight into it, and a change handler copies the authentication
 * radio buttons into IntegratedSecurity. IsValid gates the page on non-blank server and database
 * names. The first Layout event records the page and box widths, and later Resize events stretch
 * the name boxes by however much the page has grown.
 */
using System;
using System.Windows.Forms;
using Jaltetor.TechWriter.Database;

namespace Jaltetor.TechWriter
{
    public partial class SqlServerSourcePage : SourcePage
    {
        SqlServerSource mSource;
        /// <summary>
        /// Sizes captured at first layout. A height of zero means they are not captured yet, so
        /// Resize does nothing until then.
        /// </summary>
        int mOriginalHeight, mOriginalWidth, mOriginalNameWidth;

        public SqlServerSourcePage()
        {
            InitializeComponent();
        }

        public override void Bind(Common.Source source)
        {
            // Any other Source type becomes null through the as cast, so the overload below throws
            // ArgumentNullException for it too.
            Bind(source as SqlServerSource);
        }

        public void Bind(SqlServerSource source)
        {
            if (source == null) throw new ArgumentNullException("source");
            mSource = source;

            BindField(mServerName, "Text", mSource, "ServerName");
            BindField(mDatabaseName, "Text", mSource, "DatabaseName");
            BindField(mSchema, "Text", mSource, "Schema");
            
            BindField(mUserName, "Text", mSource, "UserName");
            BindField(mPassword, "Text", mSource, "Password");

            mUseWindowsAuthentication.Checked = mSource.IntegratedSecurity;
            mUseDatabaseAuthentication.Checked = !mSource.IntegratedSecurity;

            UpdateUI();
        }

        private void BindField(Control control, string property, object source, string field)
        {
            // Clearing first lets Bind run again on the same page without adding a second binding
            // for the same property, which Add rejects.
            control.DataBindings.Clear();
            // OnPropertyChanged pushes each edit into the source as the text changes, not only
            // when the control loses focus.
            control.DataBindings.Add(property, source, field, false, DataSourceUpdateMode.OnPropertyChanged);
        }

        public override bool IsValid(bool suppressMessages)
        {
            // Whitespace-only names count as missing. Checks stop at the first failure, so at most
            // one warning is shown, and the schema is optional.
            if (mServerName.Text.Trim().Length == 0)
            {
                if (!suppressMessages)
                    MessageBox.Show("Server name must be specified."
                        , "Missing Server Name", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            if (mDatabaseName.Text.Trim().Length == 0)
            {
                if (!suppressMessages)
                    MessageBox.Show("Database name must be specified."
                        , "Missing Database Name", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            return true;
        }

        private void mUseDatabaseAuthentication_CheckedChanged(object sender, EventArgs e)
        {
            mUserName.Enabled = mUseDatabaseAuthentication.Checked;
            mPassword.Enabled = mUseDatabaseAuthentication.Checked;
            if (mSource != null)
                mSource.IntegratedSecurity = mUseWindowsAuthentication.Checked;
        }

        private void SqlServerSourcePage_Resize(object sender, EventArgs e)
        {
            if (mOriginalHeight != 0)
            {
                int widthAdded = this.Width - mOriginalWidth;

                // Example: if the first layout saw a page width of 392 and a box width of 364,
                // widening the page to 492 gives widthAdded 100 and boxes 464 wide.
                mServerName.Width = mOriginalNameWidth + widthAdded;
                mDatabaseName.Width = mOriginalNameWidth + widthAdded;
                mSchema.Width = mOriginalNameWidth + widthAdded;
            }
        }

        private void SqlServerSourcePage_Load(object sender, EventArgs e)
        {
            mServerName.Focus();
        }

        private void mServerName_TextChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void mDatabaseName_TextChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void SqlServerSourcePage_Layout(object sender, LayoutEventArgs e)
        {
            // Runs only on the first layout, so later layouts do not overwrite the baseline that
            // Resize measures from.
            if (mOriginalHeight == 0)
            {
                mOriginalHeight = this.Height;
                mOriginalWidth = this.Width;
                mOriginalNameWidth = mServerName.Width;
            }
        }
    }
}
