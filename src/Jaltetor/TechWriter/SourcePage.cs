using System;
using System.Windows.Forms;
using Jaltetor.TechWriter.Common;

namespace Jaltetor.TechWriter
{
    /// <summary>
    /// A page of the wizard that sets up a source: it binds its fields to the source and says
    /// whether they are complete.
    /// </summary>
    public abstract class SourcePage : UserControl
    {
        private string mHeading;
        private string mSummary;

        /// <summary>
        /// Raised when the page's fields changed, so that its host asks <see cref="IsValid"/> again.
        /// </summary>
        public event EventHandler UIChanged;

        /// <summary>
        /// Gets and sets the page's heading, shown above it.
        /// </summary>
        public string Heading
        {
            get { return mHeading; }
            set { mHeading = value; }
        }

        /// <summary>
        /// Gets and sets the line under the heading that says what the page asks for.
        /// </summary>
        public string Summary
        {
            get { return mSummary; }
            set { mSummary = value; }
        }

        /// <summary>
        /// Binds the page's fields to the given source. Called before the page is shown.
        /// </summary>
        public abstract void Bind(Source source);

        /// <summary>
        /// With suppressMessages true, gives the result without showing any message box.
        /// </summary>
        public abstract bool IsValid(bool suppressMessages);

        protected void UpdateUI()
        {
            // If nothing has subscribed, nothing happens.
            if (UIChanged != null)
            {
                UIChanged(this, EventArgs.Empty);
            }
        }
    }
}
