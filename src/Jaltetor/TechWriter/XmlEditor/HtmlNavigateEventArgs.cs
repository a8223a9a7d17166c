using System;

namespace Jaltetor.TechWriter.XmlEditor
{
    /// <summary>
    /// The arguments of the event raised when the editor follows a link (see Delegates.cs).
    /// </summary>
    public class HtmlNavigateEventArgs : EventArgs
    {
    }
}
