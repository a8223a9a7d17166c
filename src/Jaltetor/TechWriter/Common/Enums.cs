/*
 * Enumerations shared across the documentation tool: annotation kinds, comment syntaxes, data type
 * formats, filter modes, HTML node types, element flags and parse error codes, license kinds,
 * handling of missing descriptions, and output formats. All but HtmlElementFlag have a member
 * worth 0, which is the value an uninitialised field of that type holds.
 */
namespace Jaltetor.TechWriter.Common
{
    public enum AnnotationType
    {
        None = 0,
        Title = 1,
        Description = 2,
        Remarks = 3,
        Example = 4,
    }

    public enum CommentModel
    {
        PlainText = 0,
        Html = 1,
        JavaDoc = 2,
        XmlComments = 3,
    }

    public enum DataTypeFormat
    {
        Ado = 0,
        Native = 1,
        DotNet = 2,
        CSharp = 3,
        VB = 4,
        Java = 5,
    }

    public enum FilterType
    {
        None = 0,
        Include = 1,
        Exclude = 2,
    }

    /// <summary>
    /// Values are distinct powers of two, so they can be OR-ed into one combined value and tested
    /// with bitwise AND. No member is 0, so an empty combination has no name.
    /// </summary>
    public enum HtmlElementFlag
    {
        CData = 1,
        Empty = 2,
        Closed = 4,
        CanOverlap = 8,
    }

    public enum HtmlNodeType
    {
        Document = 0,
        Element = 1,
        Comment = 2,
        Text = 3,
    }

    public enum HtmlParseErrorCode
    {
        TagNotClosed = 0,
        TagNotOpened = 1,
        CharsetMismatch = 2,
        EndTagNotRequired = 3,
        EndTagInvalidHere = 4,
    }

    public enum LicenseType
    {
        None = 0,
        Trial = 1,
        Full = 2,
        Beta = 3,
    }

    public enum MissingAction
    {
        MarkWithError = 0,
        OmitSection = 1,
        LeaveBlank = 2,
    }

    public enum OutputType
    {
        None = 0,
        Help1 = 1,
        Help2 = 2,
        Pdf = 3,
        Web = 4,
        Rtf = 5,
        DocBook = 6,
        Html = 7,
    }
}
