using System;

namespace Jaltetor.TechWriter.XmlEditor
{
    /// <summary>
    /// The arguments of the event raised before the editor acts on a shortcut key (see Delegates.cs).
    /// </summary>
    public class BeforeShortcutEventArgs : EventArgs
    {
    }
}
