using System.Windows.Forms;

namespace Jaltetor.TechWriter.XmlEditor
{
    /// <summary>
    /// The control that edits an annotation's text. Only its delegates name it so far; the main
    /// window's annotation editor gives it its members.
    /// </summary>
    public class XmlEditorControl : UserControl
    {
    }
}
