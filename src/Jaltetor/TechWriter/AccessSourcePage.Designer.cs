using System;
using System.Drawing;
using System.Windows.Forms;

namespace Jaltetor.TechWriter {
    /// <summary>
    /// Designer support for the Access source page control.
    /// </summary>
    public partial class AccessSourcePage {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Label for the AccessFile textbox.
        /// </summary>
        private Label mAccessFileLabel;

        /// <summary>
        /// Label for the UserName textbox (Access security).
        /// </summary>
        private Label mUserNameLabel;

        /// <summary>
        /// Label for the Password textbox (Access security).
        /// </summary>
        private Label mPasswordLabel;

        /// <summary>
        /// Textbox showing the path and file name of the Access database file.
        /// </summary>
        private TextBox mAccessFile;

        /// <summary>
        /// Textbox showing the user name if security is set.
        /// </summary>
        private TextBox mUserName;

        /// <summary>
        /// Textbox showing the password if security is set.
        /// </summary>
        private TextBox mPassword;

        /// <summary>
        /// Button used to select the Access database file interactively (using a standard file dialog).
        /// </summary>
        private Button mAccessSelectButton;

        /// <summary>
        /// Open file dialog box used to select the Access database file interactively.
        /// </summary>
        private OpenFileDialog mOpenAccessFileDialog;

        /// <summary>
        /// Label for the WorkGroupFile textbox (Access security).
        /// </summary>
        private Label mWorkGroupFileLabel;

        /// <summary>
        /// Textbox showing the path and file name of the Access workgroup file.
        /// </summary>
        private TextBox mWorkGroupFile;

        /// <summary>
        /// Button used to select the Access workgroup file interactively (using a standard file dialog).
        /// </summary>
        private Button mWorkgroupSelectButton;

        /// <summary>
        /// Open file dialog box used to select the Access workgroup file interactively.
        /// </summary>
        private OpenFileDialog mOpenWorkgroupFileDialog;

        /// <summary>
        /// Textbox showing the database password (if database password security is set).
        /// </summary>
        private TextBox mDatabasePassword;

        /// <summary>
        /// Label for the database password textbox.
        /// </summary>
        private Label mDatabasePasswordLabel;

        /// <summary>
        /// Whether or not the database is password protected.
        /// </summary>
        private CheckBox mPasswordSecurity;

        /// <summary>
        /// Whether or not Access (workgroup) security is used.
        /// </summary>
        private CheckBox mAccessSecurity;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            if( disposing && (components != null) ) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.mAccessFileLabel = new System.Windows.Forms.Label();
            this.mUserNameLabel = new System.Windows.Forms.Label();
            this.mPasswordLabel = new System.Windows.Forms.Label();
            this.mAccessFile = new System.Windows.Forms.TextBox();
            this.mUserName = new System.Windows.Forms.TextBox();
            this.mPassword = new System.Windows.Forms.TextBox();
            this.mAccessSelectButton = new System.Windows.Forms.Button();
            this.mOpenAccessFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.mWorkGroupFileLabel = new System.Windows.Forms.Label();
            this.mWorkGroupFile = new System.Windows.Forms.TextBox();
            this.mWorkgroupSelectButton = new System.Windows.Forms.Button();
            this.mOpenWorkgroupFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.mDatabasePassword = new System.Windows.Forms.TextBox();
            this.mDatabasePasswordLabel = new System.Windows.Forms.Label();
            this.mPasswordSecurity = new System.Windows.Forms.CheckBox();
            this.mAccessSecurity = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // mAccessFileLabel
            // 
            this.mAccessFileLabel.AutoSize = true;
            this.mAccessFileLabel.Location = new System.Drawing.Point(12, 13);
            this.mAccessFileLabel.Name = "mAccessFileLabel";
            this.mAccessFileLabel.Size = new System.Drawing.Size(64, 13);
            this.mAccessFileLabel.TabIndex = 0;
            this.mAccessFileLabel.Text = "Access File:";
            // 
            // mUserNameLabel
            // 
            this.mUserNameLabel.AutoSize = true;
            this.mUserNameLabel.Enabled = false;
            this.mUserNameLabel.Location = new System.Drawing.Point(33, 118);
            this.mUserNameLabel.Name = "mUserNameLabel";
            this.mUserNameLabel.Size = new System.Drawing.Size(63, 13);
            this.mUserNameLabel.TabIndex = 0;
            this.mUserNameLabel.Text = "User Name:";
            // 
            // mPasswordLabel
            // 
            this.mPasswordLabel.AutoSize = true;
            this.mPasswordLabel.Enabled = false;
            this.mPasswordLabel.Location = new System.Drawing.Point(34, 144);
            this.mPasswordLabel.Name = "mPasswordLabel";
            this.mPasswordLabel.Size = new System.Drawing.Size(56, 13);
            this.mPasswordLabel.TabIndex = 0;
            this.mPasswordLabel.Text = "Password:";
            // 
            // mAccessFile
            // 
            this.mAccessFile.Location = new System.Drawing.Point(15, 29);
            this.mAccessFile.Name = "mAccessFile";
            this.mAccessFile.Size = new System.Drawing.Size(334, 20);
            this.mAccessFile.TabIndex = 0;
            this.mAccessFile.TextChanged += new System.EventHandler(this.mAccessFile_TextChanged);
            this.mAccessFile.Leave += new System.EventHandler(this.mAccessFile_Leave);
            // 
            // mUserName
            // 
            this.mUserName.Enabled = false;
            this.mUserName.Location = new System.Drawing.Point(122, 115);
            this.mUserName.Name = "mUserName";
            this.mUserName.Size = new System.Drawing.Size(178, 20);
            this.mUserName.TabIndex = 6;
            // 
            // mPassword
            // 
            this.mPassword.Enabled = false;
            this.mPassword.Location = new System.Drawing.Point(122, 141);
            this.mPassword.Name = "mPassword";
            this.mPassword.PasswordChar = '*';
            this.mPassword.Size = new System.Drawing.Size(179, 20);
            this.mPassword.TabIndex = 7;
            // 
            // mAccessSelectButton
            // 
            this.mAccessSelectButton.Location = new System.Drawing.Point(354, 26);
            this.mAccessSelectButton.Name = "mAccessSelectButton";
            this.mAccessSelectButton.Size = new System.Drawing.Size(61, 24);
            this.mAccessSelectButton.TabIndex = 1;
            this.mAccessSelectButton.Text = "Select...";
            this.mAccessSelectButton.UseVisualStyleBackColor = true;
            this.mAccessSelectButton.Click += new System.EventHandler(this.mAccessSelectButton_Click);
            // 
            // mOpenAccessFileDialog
            // 
            this.mOpenAccessFileDialog.DereferenceLinks = false;
            this.mOpenAccessFileDialog.Filter = "Access database files (*.mdb;*.accdb)|*.mdb;*.accdb|All files (*.*)|*.*";
            this.mOpenAccessFileDialog.Title = "Open an Access Database File";
            // 
            // mWorkGroupFileLabel
            // 
            this.mWorkGroupFileLabel.AutoSize = true;
            this.mWorkGroupFileLabel.Enabled = false;
            this.mWorkGroupFileLabel.Location = new System.Drawing.Point(34, 92);
            this.mWorkGroupFileLabel.Name = "mWorkGroupFileLabel";
            this.mWorkGroupFileLabel.Size = new System.Drawing.Size(82, 13);
            this.mWorkGroupFileLabel.TabIndex = 0;
            this.mWorkGroupFileLabel.Text = "Workgroup File:";
            // 
            // mWorkGroupFile
            // 
            this.mWorkGroupFile.Enabled = false;
            this.mWorkGroupFile.Location = new System.Drawing.Point(122, 89);
            this.mWorkGroupFile.Name = "mWorkGroupFile";
            this.mWorkGroupFile.Size = new System.Drawing.Size(227, 20);
            this.mWorkGroupFile.TabIndex = 4;
            this.mWorkGroupFile.TextChanged += new System.EventHandler(this.mWorkGroupFile_TextChanged);
            this.mWorkGroupFile.Leave += new System.EventHandler(this.mWorkGroupFile_Leave);
            // 
            // mWorkgroupSelectButton
            // 
            this.mWorkgroupSelectButton.Enabled = false;
            this.mWorkgroupSelectButton.Location = new System.Drawing.Point(355, 86);
            this.mWorkgroupSelectButton.Name = "mWorkgroupSelectButton";
            this.mWorkgroupSelectButton.Size = new System.Drawing.Size(61, 24);
            this.mWorkgroupSelectButton.TabIndex = 5;
            this.mWorkgroupSelectButton.Text = "Select...";
            this.mWorkgroupSelectButton.UseVisualStyleBackColor = true;
            this.mWorkgroupSelectButton.Click += new System.EventHandler(this.mWorkgroupSelectButton_Click);
            // 
            // mOpenWorkgroupFileDialog
            // 
            this.mOpenWorkgroupFileDialog.DereferenceLinks = false;
            this.mOpenWorkgroupFileDialog.Filter = "Access workgroup files (*.mdw)|*.mdw|All files (*.*)|*.*";
            this.mOpenWorkgroupFileDialog.Title = "Open an Access Workgroup File";
            // 
            // mDatabasePassword
            // 
            this.mDatabasePassword.Enabled = false;
            this.mDatabasePassword.Location = new System.Drawing.Point(122, 199);
            this.mDatabasePassword.Name = "mDatabasePassword";
            this.mDatabasePassword.PasswordChar = '*';
            this.mDatabasePassword.Size = new System.Drawing.Size(179, 20);
            this.mDatabasePassword.TabIndex = 8;
            // 
            // mDatabasePasswordLabel
            // 
            this.mDatabasePasswordLabel.AutoSize = true;
            this.mDatabasePasswordLabel.Enabled = false;
            this.mDatabasePasswordLabel.Location = new System.Drawing.Point(34, 202);
            this.mDatabasePasswordLabel.Name = "mDatabasePasswordLabel";
            this.mDatabasePasswordLabel.Size = new System.Drawing.Size(56, 13);
            this.mDatabasePasswordLabel.TabIndex = 10;
            this.mDatabasePasswordLabel.Text = "Password:";
            // 
            // mPasswordSecurity
            // 
            this.mPasswordSecurity.AutoSize = true;
            this.mPasswordSecurity.Location = new System.Drawing.Point(15, 176);
            this.mPasswordSecurity.Name = "mPasswordSecurity";
            this.mPasswordSecurity.Size = new System.Drawing.Size(201, 17);
            this.mPasswordSecurity.TabIndex = 3;
            this.mPasswordSecurity.Text = "Connect using a Database Password";
            this.mPasswordSecurity.UseVisualStyleBackColor = true;
            this.mPasswordSecurity.CheckedChanged += new System.EventHandler(this.mPasswordSecurity_CheckedChanged);
            // 
            // mAccessSecurity
            // 
            this.mAccessSecurity.AutoSize = true;
            this.mAccessSecurity.Location = new System.Drawing.Point(15, 66);
            this.mAccessSecurity.Name = "mAccessSecurity";
            this.mAccessSecurity.Size = new System.Drawing.Size(191, 17);
            this.mAccessSecurity.TabIndex = 2;
            this.mAccessSecurity.Text = "Connect using Workgroup Security";
            this.mAccessSecurity.UseVisualStyleBackColor = true;
            this.mAccessSecurity.CheckedChanged += new System.EventHandler(this.mAccessSecurity_CheckedChanged);
            // 
            // AccessSourcePage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mAccessSecurity);
            this.Controls.Add(this.mPasswordSecurity);
            this.Controls.Add(this.mDatabasePassword);
            this.Controls.Add(this.mDatabasePasswordLabel);
            this.Controls.Add(this.mWorkgroupSelectButton);
            this.Controls.Add(this.mWorkGroupFileLabel);
            this.Controls.Add(this.mPassword);
            this.Controls.Add(this.mWorkGroupFile);
            this.Controls.Add(this.mAccessFileLabel);
            this.Controls.Add(this.mAccessFile);
            this.Controls.Add(this.mPasswordLabel);
            this.Controls.Add(this.mAccessSelectButton);
            this.Controls.Add(this.mUserName);
            this.Controls.Add(this.mUserNameLabel);
            this.Heading = "Setup Access Connection";
            this.Name = "AccessSourcePage";
            this.Size = new System.Drawing.Size(424, 239);
            this.Summary = "Select the Access database file and specify optional security settings.";
            this.Load += new System.EventHandler(this.AccessSourcePage_Load);
            this.Layout += new System.Windows.Forms.LayoutEventHandler(this.AccessSourcePage_Layout);
            this.Resize += new System.EventHandler(this.AccessSourcePage_Resize);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
