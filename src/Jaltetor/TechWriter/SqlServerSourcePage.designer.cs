namespace Jaltetor.TechWriter
{
    partial class SqlServerSourcePage
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label mServerLabel;
        private System.Windows.Forms.Label mUserNameLabel;
        private System.Windows.Forms.Label mPasswordLabel;
        private System.Windows.Forms.TextBox mUserName;
        private System.Windows.Forms.TextBox mPassword;
        private System.Windows.Forms.OpenFileDialog ctlOpenFileDialog;
        private System.Windows.Forms.Label mDatabaseLabel;
        private System.Windows.Forms.ComboBox mServerList;
        private System.Windows.Forms.RadioButton mUseWindowsAuthentication;
        private System.Windows.Forms.RadioButton mUseDatabaseAuthentication;
        private System.Windows.Forms.TextBox mDatabaseName;
        private System.Windows.Forms.TextBox mServerName;
        private System.Windows.Forms.TextBox mSchema;
        private System.Windows.Forms.Label mSchemaLabel;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mServerLabel = new System.Windows.Forms.Label();
            this.mUserNameLabel = new System.Windows.Forms.Label();
            this.mPasswordLabel = new System.Windows.Forms.Label();
            this.mUserName = new System.Windows.Forms.TextBox();
            this.mPassword = new System.Windows.Forms.TextBox();
            this.ctlOpenFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.mDatabaseLabel = new System.Windows.Forms.Label();
            this.mServerList = new System.Windows.Forms.ComboBox();
            this.mUseWindowsAuthentication = new System.Windows.Forms.RadioButton();
            this.mUseDatabaseAuthentication = new System.Windows.Forms.RadioButton();
            this.mDatabaseName = new System.Windows.Forms.TextBox();
            this.mServerName = new System.Windows.Forms.TextBox();
            this.mSchema = new System.Windows.Forms.TextBox();
            this.mSchemaLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // mServerLabel
            // 
            this.mServerLabel.AutoSize = true;
            this.mServerLabel.Location = new System.Drawing.Point(12, 13);
            this.mServerLabel.Name = "mServerLabel";
            this.mServerLabel.Size = new System.Drawing.Size(41, 13);
            this.mServerLabel.TabIndex = 1;
            this.mServerLabel.Text = "Server:";
            // 
            // mUserNameLabel
            // 
            this.mUserNameLabel.AutoSize = true;
            this.mUserNameLabel.Location = new System.Drawing.Point(31, 216);
            this.mUserNameLabel.Name = "mUserNameLabel";
            this.mUserNameLabel.Size = new System.Drawing.Size(63, 13);
            this.mUserNameLabel.TabIndex = 1;
            this.mUserNameLabel.Text = "User Name:";
            // 
            // mPasswordLabel
            // 
            this.mPasswordLabel.AutoSize = true;
            this.mPasswordLabel.Location = new System.Drawing.Point(31, 248);
            this.mPasswordLabel.Name = "mPasswordLabel";
            this.mPasswordLabel.Size = new System.Drawing.Size(56, 13);
            this.mPasswordLabel.TabIndex = 2;
            this.mPasswordLabel.Text = "Password:";
            // 
            // mUserName
            // 
            this.mUserName.Enabled = false;
            this.mUserName.Location = new System.Drawing.Point(100, 213);
            this.mUserName.Name = "mUserName";
            this.mUserName.Size = new System.Drawing.Size(195, 20);
            this.mUserName.TabIndex = 5;
            // 
            // mPassword
            // 
            this.mPassword.Enabled = false;
            this.mPassword.Location = new System.Drawing.Point(100, 245);
            this.mPassword.Name = "mPassword";
            this.mPassword.PasswordChar = '*';
            this.mPassword.Size = new System.Drawing.Size(195, 20);
            this.mPassword.TabIndex = 6;
            // 
            // mDatabaseLabel
            // 
            this.mDatabaseLabel.AutoSize = true;
            this.mDatabaseLabel.Location = new System.Drawing.Point(12, 62);
            this.mDatabaseLabel.Name = "mDatabaseLabel";
            this.mDatabaseLabel.Size = new System.Drawing.Size(56, 13);
            this.mDatabaseLabel.TabIndex = 9;
            this.mDatabaseLabel.Text = "Database:";
            // 
            // mServerList
            // 
            this.mServerList.FormattingEnabled = true;
            this.mServerList.Location = new System.Drawing.Point(15, 29);
            this.mServerList.Name = "mServerList";
            this.mServerList.Size = new System.Drawing.Size(364, 21);
            this.mServerList.TabIndex = 11;
            this.mServerList.Visible = false;
            // 
            // mUseWindowsAuthentication
            // 
            this.mUseWindowsAuthentication.AutoSize = true;
            this.mUseWindowsAuthentication.Checked = true;
            this.mUseWindowsAuthentication.Location = new System.Drawing.Point(15, 166);
            this.mUseWindowsAuthentication.Name = "mUseWindowsAuthentication";
            this.mUseWindowsAuthentication.Size = new System.Drawing.Size(211, 17);
            this.mUseWindowsAuthentication.TabIndex = 3;
            this.mUseWindowsAuthentication.TabStop = true;
            this.mUseWindowsAuthentication.Text = "Connect using Windows Authentication";
            this.mUseWindowsAuthentication.UseVisualStyleBackColor = true;
            // 
            // mUseDatabaseAuthentication
            // 
            this.mUseDatabaseAuthentication.AutoSize = true;
            this.mUseDatabaseAuthentication.Location = new System.Drawing.Point(15, 189);
            this.mUseDatabaseAuthentication.Name = "mUseDatabaseAuthentication";
            this.mUseDatabaseAuthentication.Size = new System.Drawing.Size(222, 17);
            this.mUseDatabaseAuthentication.TabIndex = 4;
            this.mUseDatabaseAuthentication.Text = "Connect using SQL Server Authentication";
            this.mUseDatabaseAuthentication.UseVisualStyleBackColor = true;
            this.mUseDatabaseAuthentication.CheckedChanged += new System.EventHandler(this.mUseDatabaseAuthentication_CheckedChanged);
            // 
            // mDatabaseName
            // 
            this.mDatabaseName.Location = new System.Drawing.Point(15, 78);
            this.mDatabaseName.Name = "mDatabaseName";
            this.mDatabaseName.Size = new System.Drawing.Size(364, 20);
            this.mDatabaseName.TabIndex = 1;
            this.mDatabaseName.TextChanged += new System.EventHandler(this.mDatabaseName_TextChanged);
            // 
            // mServerName
            // 
            this.mServerName.Location = new System.Drawing.Point(15, 30);
            this.mServerName.Name = "mServerName";
            this.mServerName.Size = new System.Drawing.Size(364, 20);
            this.mServerName.TabIndex = 0;
            this.mServerName.TextChanged += new System.EventHandler(this.mServerName_TextChanged);
            // 
            // mSchema
            // 
            this.mSchema.Location = new System.Drawing.Point(15, 126);
            this.mSchema.Name = "mSchema";
            this.mSchema.Size = new System.Drawing.Size(364, 20);
            this.mSchema.TabIndex = 2;
            // 
            // mSchemaLabel
            // 
            this.mSchemaLabel.AutoSize = true;
            this.mSchemaLabel.Location = new System.Drawing.Point(12, 110);
            this.mSchemaLabel.Name = "mSchemaLabel";
            this.mSchemaLabel.Size = new System.Drawing.Size(49, 13);
            this.mSchemaLabel.TabIndex = 17;
            this.mSchemaLabel.Text = "Schema:";
            // 
            // SqlServerSourcePage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mSchema);
            this.Controls.Add(this.mSchemaLabel);
            this.Controls.Add(this.mServerName);
            this.Controls.Add(this.mUseWindowsAuthentication);
            this.Controls.Add(this.mUseDatabaseAuthentication);
            this.Controls.Add(this.mDatabaseName);
            this.Controls.Add(this.mPassword);
            this.Controls.Add(this.mUserName);
            this.Controls.Add(this.mServerLabel);
            this.Controls.Add(this.mUserNameLabel);
            this.Controls.Add(this.mDatabaseLabel);
            this.Controls.Add(this.mPasswordLabel);
            this.Controls.Add(this.mServerList);
            this.Heading = "Setup SQL Server Connection";
            this.Name = "SqlServerSourcePage";
            this.Size = new System.Drawing.Size(392, 288);
            this.Summary = "Specify the SQL server, database and security settings.";
            this.Load += new System.EventHandler(this.SqlServerSourcePage_Load);
            this.Layout += new System.Windows.Forms.LayoutEventHandler(this.SqlServerSourcePage_Layout);
            this.Resize += new System.EventHandler(this.SqlServerSourcePage_Resize);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
       
        #endregion
    }
}
