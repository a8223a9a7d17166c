/*
 * Edits a SasSource's folder path through a text box bound to its DataSource property, with a
 * button that fills the box from a folder picker. Bind must run first: it stores the source, binds
 * the box and refreshes the UI. IsValid checks the typed path. The first Layout records starting
 * sizes, and Resize then stretches the box and shifts the button by the width change.
 */
using System;
using System.Windows.Forms;
using Jaltetor.TechWriter.Common;
using Jaltetor.TechWriter.Database;

namespace Jaltetor.TechWriter
{
    public partial class SasSourcePage : SourcePage
    {
        /// <summary>
        /// Zero means the starting sizes are not yet recorded; Layout sets it and Resize waits for
        /// it.
        /// </summary>
        int mOriginalHeight = 0;
        int mOriginalWidth;
        int mOriginalDataSourceWidth;
        int mOriginalBrowseButtonLeft;

        private SasSource mSource = null;

        public SasSourcePage()
        {
            InitializeComponent();
        }

        public override void Bind(Source source)
        {
            // A Source that is not a SasSource becomes null here, so the overload below throws
            // ArgumentNullException.
            Bind(source as SasSource);
        }

        public void Bind(SasSource source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            mSource = source;

            BindField(mDataSource, "Text", mSource, "DataSource");

            UpdateUI();
        }

        private void BindField(Control control, string property, object source, string member)
        {
            // Clearing first lets Bind run again for a new source, since a second binding to the
            // same property would throw; OnPropertyChanged pushes each keystroke to the source.
            control.DataBindings.Clear();
            control.DataBindings.Add(property, source, member, false, DataSourceUpdateMode.OnPropertyChanged);
        }

        public override bool IsValid(bool suppressMessages)
        {
            // Blank or whitespace-only text fails here first, so it gets its own message rather
            // than the missing-folder one.
            if (mDataSource.Text.Trim().Length == 0)
            {
                if (!suppressMessages)
                {
                    MessageBox.Show("Location of data set must be specified.", "Missing Location", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                return false;
            }

            if (!System.IO.Directory.Exists(mDataSource.Text))
            {
                if (!suppressMessages)
                {
                    MessageBox.Show("Location of data set must be an existing folder.", "Cannot Find Location Folder", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                return false;
            }

            return true;
        }

        private void SqlServerSourcePage_Resize(object sender, EventArgs e)
        {
            if (mOriginalHeight == 0)
                return;

            // With starting width 400, box width 292 and button left 313, widening to 500 gives
            // offset 100, box width 392 and button left 413.
            int widthOffset = Width - mOriginalWidth;
            mDataSource.Width = mOriginalDataSourceWidth + widthOffset;
            mFolderBrowseButton.Left = mOriginalBrowseButtonLeft + widthOffset;
        }

        private void SqlServerSourcePage_Load(object sender, EventArgs e)
        {
            mDataSource.Focus();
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
            // Runs only until a nonzero height is stored, so the values come from the first such
            // layout.
            if (mOriginalHeight == 0)
            {
                mOriginalHeight = Height;
                mOriginalWidth = Width;
                mOriginalDataSourceWidth = mDataSource.Width;
                mOriginalBrowseButtonLeft = mFolderBrowseButton.Left;
            }
        }

        private void mFolderBrowseButton_Click(object sender, EventArgs e)
        {
            DialogResult result = mFolderBrowserDialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                // Setting Text raises TextChanged and, through the binding, updates the source.
                mDataSource.Text = mFolderBrowserDialog.SelectedPath;
            }
        }

        private void mDataSource_Leave(object sender, EventArgs e)
        {
            // Trimming here keeps stray spaces out of the bound DataSource value.
            mDataSource.Text = mDataSource.Text.Trim();
        }
    }
}
