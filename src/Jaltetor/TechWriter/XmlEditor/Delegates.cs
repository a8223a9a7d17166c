/*
 * Handler signatures for the XML editor's navigation, paste, shortcut, HTML and key-press events;
 * only the shortcut handler types its sender as XmlEditorControl rather than object.
 */
namespace Jaltetor.TechWriter.XmlEditor
{
    public delegate void BeforeNavigateEventHandler(object s, BeforeNavigateEventArgs e);

    public delegate void BeforePasteHandler(object s, BeforePasteArgs e);

    public delegate void BeforeShortcutEventHandler(XmlEditorControl sender, BeforeShortcutEventArgs e);

    public delegate void HtmlEventHandler(object s, HtmlEventArgs e);

    public delegate void HtmlKeyPressHandler(object sender, HtmlKeyPressEventArgs e);

    public delegate void HtmlNavigateEventHandler(object s, HtmlNavigateEventArgs e);
}
