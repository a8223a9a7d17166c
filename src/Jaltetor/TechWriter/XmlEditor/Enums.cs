/*
 * Editor command states and text encodings, both backed by byte, so each value takes a single
 * byte.
 */
namespace Jaltetor.TechWriter.XmlEditor
{
    public enum CommandStatus : byte
    {
        Unsupported = 0,
        Disabled = 1,
        Enabled = 2,
        EnabledAndToggledOn = 3,
        Unknown = 4,
    }

    public enum EncodingType : byte
    {
        UTF7 = 0,
        UTF8 = 1,
        Unicode = 2,
        ASCII = 3,
        WindowsCurrent = 4,
    }
}
