/*
 * Lets the user edit an OracleSource's data source and sign-in settings on a SourcePage. Bind
 * stores the source, binds the three text boxes to its properties and sets the radio pair from
 * IntegratedSecurity. After that, the authentication radio handler writes the choice back and
 * turns the user name and password boxes on or off. IsValid checks only that a data source was
 * entered. Layout records the first sizes it sees, so Resize can widen the data source box by as
 * much as the page widens.
 */
using System;
using System.Windows.Forms;
using Jaltetor.TechWriter.Common;
using Jaltetor.TechWriter.Database;

namespace Jaltetor.TechWriter
{
    public class OracleSourcePage : SourcePage
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mFileNameLabel = new System.Windows.Forms.Label();
            this.mUserNameLabel = new System.Windows.Forms.Label();
            this.mPasswordLabel = new System.Windows.Forms.Label();
            this.mDataSource = new System.Windows.Forms.TextBox();
            this.mUserName = new System.Windows.Forms.TextBox();
            this.mPassword = new System.Windows.Forms.TextBox();
            this.ctlOpenFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.mUseDatabaseAuthentication = new System.Windows.Forms.RadioButton();
            this.mUseWindowsAuthentication = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // mFileNameLabel
            // 
            this.mFileNameLabel.AutoSize = true;
            this.mFileNameLabel.Location = new System.Drawing.Point(12, 13);
            this.mFileNameLabel.Name = "mFileNameLabel";
            this.mFileNameLabel.Size = new System.Drawing.Size(70, 13);
            this.mFileNameLabel.TabIndex = 0;
            this.mFileNameLabel.Text = "Data Source:";
            // 
            // mUserNameLabel
            // 
            this.mUserNameLabel.AutoSize = true;
            this.mUserNameLabel.Location = new System.Drawing.Point(32, 119);
            this.mUserNameLabel.Name = "mUserNameLabel";
            this.mUserNameLabel.Size = new System.Drawing.Size(63, 13);
            this.mUserNameLabel.TabIndex = 1;
            this.mUserNameLabel.Text = "User Name:";
            // 
            // mPasswordLabel
            // 
            this.mPasswordLabel.AutoSize = true;
            this.mPasswordLabel.Location = new System.Drawing.Point(32, 145);
            this.mPasswordLabel.Name = "mPasswordLabel";
            this.mPasswordLabel.Size = new System.Drawing.Size(56, 13);
            this.mPasswordLabel.TabIndex = 2;
            this.mPasswordLabel.Text = "Password:";
            // 
            // mDataSource
            // 
            this.mDataSource.Location = new System.Drawing.Point(15, 29);
            this.mDataSource.Name = "mDataSource";
            this.mDataSource.Size = new System.Drawing.Size(361, 20);
            this.mDataSource.TabIndex = 0;
            this.mDataSource.TextChanged += new System.EventHandler(this.mDataSource_TextChanged);
            // 
            // mUserName
            // 
            this.mUserName.Enabled = false;
            this.mUserName.Location = new System.Drawing.Point(122, 116);
            this.mUserName.Name = "mUserName";
            this.mUserName.Size = new System.Drawing.Size(175, 20);
            this.mUserName.TabIndex = 3;
            // 
            // mPassword
            // 
            this.mPassword.Enabled = false;
            this.mPassword.Location = new System.Drawing.Point(122, 142);
            this.mPassword.Name = "mPassword";
            this.mPassword.PasswordChar = '*';
            this.mPassword.Size = new System.Drawing.Size(175, 20);
            this.mPassword.TabIndex = 4;
            // 
            // mUseDatabaseAuthentication
            // 
            this.mUseDatabaseAuthentication.AutoSize = true;
            this.mUseDatabaseAuthentication.Location = new System.Drawing.Point(15, 90);
            this.mUseDatabaseAuthentication.Name = "mUseDatabaseAuthentication";
            this.mUseDatabaseAuthentication.Size = new System.Drawing.Size(198, 17);
            this.mUseDatabaseAuthentication.TabIndex = 2;
            this.mUseDatabaseAuthentication.Text = "Connect using Oracle Authentication";
            this.mUseDatabaseAuthentication.UseVisualStyleBackColor = true;
            this.mUseDatabaseAuthentication.CheckedChanged += new System.EventHandler(this.mUseDatabaseAuthentication_CheckedChanged);
            // 
            // mUseWindowsAuthentication
            // 
            this.mUseWindowsAuthentication.AutoSize = true;
            this.mUseWindowsAuthentication.Checked = true;
            this.mUseWindowsAuthentication.Location = new System.Drawing.Point(15, 64);
            this.mUseWindowsAuthentication.Name = "mUseWindowsAuthentication";
            this.mUseWindowsAuthentication.Size = new System.Drawing.Size(211, 17);
            this.mUseWindowsAuthentication.TabIndex = 1;
            this.mUseWindowsAuthentication.TabStop = true;
            this.mUseWindowsAuthentication.Text = "Connect using Windows Authentication";
            this.mUseWindowsAuthentication.UseVisualStyleBackColor = true;
            // 
            // OracleSourcePage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mUseDatabaseAuthentication);
            this.Controls.Add(this.mUseWindowsAuthentication);
            this.Controls.Add(this.mPassword);
            this.Controls.Add(this.mFileNameLabel);
            this.Controls.Add(this.mPasswordLabel);
            this.Controls.Add(this.mDataSource);
            this.Controls.Add(this.mUserNameLabel);
            this.Controls.Add(this.mUserName);
            this.Heading = "Setup Oracle Connection";
            this.Name = "OracleSourcePage";
            this.Size = new System.Drawing.Size(386, 180);
            this.Summary = "Specify the Oracle data source and security settings.";
            this.Load += new System.EventHandler(this.OracleSourcePage_Load);
            this.Layout += new System.Windows.Forms.LayoutEventHandler(this.OracleSourcePage_Layout);
            this.Resize += new System.EventHandler(this.OracleSourcePage_Resize);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private Label mFileNameLabel;
        private Label mUserNameLabel;
        private Label mPasswordLabel;
        private TextBox mDataSource;
        private TextBox mUserName;
        private TextBox mPassword;
        private OpenFileDialog ctlOpenFileDialog;
        private RadioButton mUseDatabaseAuthentication;
        private RadioButton mUseWindowsAuthentication;

        private OracleSource mSource;
        private int mOriginalHeight;
        private int mOriginalWidth;
        private int mOriginalDataSourceWidth;

        public OracleSourcePage()
            : base()
        {
            InitializeComponent();
        }

        public override void Bind(Common.Source source)
        {
            // Any source that isn't an OracleSource becomes null through the cast, so the typed
            // overload throws ArgumentNullException for it.
            Bind(source as OracleSource);
        }

        public void Bind(OracleSource source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            // mSource must be set before the radio buttons change below, because their
            // CheckedChanged handler writes IntegratedSecurity back only when mSource is non-null.
            mSource = source;
            BindField(mDataSource, "Text", mSource, "DataSource");
            BindField(mUserName, "Text", mSource, "UserName");
            BindField(mPassword, "Text", mSource, "Password");
            mUseWindowsAuthentication.Checked = mSource.IntegratedSecurity;
            mUseDatabaseAuthentication.Checked = !mSource.IntegratedSecurity;
            UpdateUI();
        }

        private void BindField(Control control, string property, object source, string member)
        {
            // Clearing first stops a repeat Bind from adding a second binding to the same
            // property, which would throw. OnPropertyChanged pushes each edit into the source at
            // once.
            control.DataBindings.Clear();
            control.DataBindings.Add(property, source, member, false, DataSourceUpdateMode.OnPropertyChanged);
        }

        public override bool IsValid(bool suppressMessages)
        {
            // Text made only of whitespace counts as empty.
            if (mDataSource.Text.Trim().Length == 0)
            {
                if (!suppressMessages)
                {
                    MessageBox.Show("Data source must be selected.", "Missing Data Source", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                return false;
            }
            return true;
        }

        private void mUseDatabaseAuthentication_CheckedChanged(object sender, EventArgs e)
        {
            mUserName.Enabled = mUseDatabaseAuthentication.Checked;
            mPassword.Enabled = mUseDatabaseAuthentication.Checked;
            if (mSource != null)
            {
                // Only this button's event is wired, but checking either button of the pair
                // unchecks the other, so this runs on every switch.
                mSource.IntegratedSecurity = mUseWindowsAuthentication.Checked;
            }
        }
        private void OracleSourcePage_Resize(object sender, EventArgs e)
        {
            // Zero means Layout has not yet recorded the starting sizes. For example, starting at
            // 386 wide with a 361 box, a page resized to 486 gives a 461 box.
            if (mOriginalHeight != 0)
            {
                int widthChange = this.Width - mOriginalWidth;
                mDataSource.Width = mOriginalDataSourceWidth + widthChange;
            }
        }

        private void OracleSourcePage_Load(object sender, EventArgs e)
        {
            mDataSource.Focus();
        }

        private void mDataSource_TextChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        private void OracleSourcePage_Layout(object sender, LayoutEventArgs e)
        {
            // Only the first layout is recorded, which gives Resize a fixed baseline.
            if (mOriginalHeight == 0)
            {
                mOriginalHeight = this.Height;
                mOriginalWidth = this.Width;
                mOriginalDataSourceWidth = mDataSource.Width;
            }
        }
    }
}
