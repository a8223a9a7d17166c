using System;

namespace Jaltetor.TechWriter.XmlEditor
{
    /// <summary>
    /// The arguments of the event raised when a key is pressed in the editor (see Delegates.cs).
    /// </summary>
    public class HtmlKeyPressEventArgs : EventArgs
    {
    }
}
