using System;

namespace Jaltetor.TechWriter.XmlEditor
{
    /// <summary>
    /// The arguments of the event raised when something happens in the editor's document (see Delegates.cs).
    /// </summary>
    public class HtmlEventArgs : EventArgs
    {
    }
}
