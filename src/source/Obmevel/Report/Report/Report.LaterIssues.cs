using System;
using System.IO;
using System.Xml;

// Stand-in declarations for the files of later issues that Report.cs and Container.cs call:
// the report XML reader and writer (Obmevel.Report.IO.XML), the C#, VB and plain-text writers
// (Obmevel.Report.IO.CS/VB/PlainText) and the XPS writer (Obmevel.XPS). Each only declares
// what the callers use and refuses the call. The issue that brings in the real files drops
// its part of this file (and the file's line in Engine/Obmevel.Report.csproj once it is empty).

namespace Obmevel.Report.IO.XML
{
  internal partial class Reader
  {
    public Reader(Report report) { throw Pending.Refuse("Report.Load (the report XML reader)"); }
    public Reader(Report report, Container container) : this(report) { }
    public void Read(XmlTextReader reader) { }
  }

  internal class Writer
  {
    public Writer(Report report) { throw Pending.Refuse("Report.Save (the report XML writer)"); }
    public void Write(XmlWriter writer) { }
  }

  internal static class Pending
  {
    public static NotSupportedException Refuse(string what)
    {
      return new NotSupportedException(what + " is not in this build yet");
    }
  }
}
