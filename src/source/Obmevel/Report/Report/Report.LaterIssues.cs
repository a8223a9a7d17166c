using System;
using System.IO;
using System.Xml;

// Stand-in declarations for the files of later issues that Report.cs and Container.cs call:
// the C#, VB and plain-text writers
// (Obmevel.Report.IO.CS/VB/PlainText) and the XPS writer (Obmevel.XPS). Each only declares
// what the callers use and refuses the call. The issue that brings in the real files drops
// its part of this file (and the file's line in Engine/Obmevel.Report.csproj once it is empty).

namespace Obmevel.Report.IO.XML
{
  internal static class Pending
  {
    public static NotSupportedException Refuse(string what)
    {
      return new NotSupportedException(what + " is not in this build yet");
    }
  }
}

namespace Obmevel.Report.IO.CS
{
  internal class Writer
  {
    public Writer(Report report) { throw XML.Pending.Refuse("FileFormat.CS (the C# writer)"); }
    public void Write(TextWriter writer) { }
  }
}

namespace Obmevel.Report.IO.VB
{
  internal class Writer
  {
    public Writer(Report report) { throw XML.Pending.Refuse("FileFormat.VB (the VB writer)"); }
    public void Write(TextWriter writer) { }
  }
}

namespace Obmevel.Report.IO.PlainText
{
  internal class Writer
  {
    public Writer(Report report) { throw XML.Pending.Refuse("FileFormat.PlainText (the plain-text writer)"); }
    public void Write(Stream stream) { }
  }
}

namespace Obmevel.XPS
{
  public interface IGraphics : Obmevel.Graphics.IGraphics { }
  public interface IPage { IGraphics Graphics { get; } }
  public interface IPageCollection { IPage this[int index] { get; } }
  public interface IBookmark { IBookmark AddBookmark(int pageIndex, float x, float y, string title); }

  internal class Document : IPageCollection
  {
    public Document() { throw Obmevel.Report.IO.XML.Pending.Refuse("FileFormat.XPS (the XPS writer)"); }
    public DocumentInfo Info { get { return null; } }
    public Utils.FileBuffer FileBuffer { get; set; }
    public IPage this[int index] { get { return null; } }
    public void AttachFile(Stream content, string name, string mimeType) { }
    public void AddPage(float width, float height) { }
    public IBookmark AddBookmark(int pageIndex, float x, float y, string title) { return null; }
    public void Generate(Stream stream) { }

  }

  internal class DocumentInfo
  {
    public string Category, Title, Subject, Keywords, Creator;
    public DateTime Created, Modified;
    public void AddProperty(string name, string value) { }
  }
}
