using System;

namespace Jaltetor.TechWriter.XmlEditor
{
    /// <summary>
    /// The arguments of the event raised before the editor follows a link (see Delegates.cs).
    /// </summary>
    public class BeforeNavigateEventArgs : EventArgs
    {
    }
}
