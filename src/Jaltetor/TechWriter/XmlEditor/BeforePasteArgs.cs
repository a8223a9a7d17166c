using System;

namespace Jaltetor.TechWriter.XmlEditor
{
    /// <summary>
    /// The arguments of the event raised before text is pasted into the editor (see Delegates.cs).
    /// </summary>
    public class BeforePasteArgs : EventArgs
    {
    }
}
