using System.Windows.Forms;
using Jaltetor.TechWriter.Common;

namespace Jaltetor.TechWriter
{
    /// <summary>
    /// A tab of the project's options: it binds its controls to the project.
    /// </summary>
    public abstract class OptionsTab : UserControl
    {
        /// <summary>
        /// Called with the project whose settings the tab's controls edit.
        /// </summary>
        public abstract void Bind(ISettings project);
    }
}
