/*
 * Holds one attachment: a name, MIME type, description and content stream. Name and content are
 * required, and MIME type and description may be null. The content stream is kept as the given
 * reference.
 */
using System;
using System.IO;

namespace Obmevel.Report.Attachments
{
 internal class Attachment
 {
  private string _name;
  private string _mimeType;
  private string _description;
  private Stream _content;
  
  public Attachment(string name,string mimeType,string description,Stream content)
  {
   if(name==null) throw new ArgumentNullException("name");
   if(content==null) throw new ArgumentNullException("content");
   _name=name;
   _mimeType=mimeType;
   _description=description;
   _content=content;
  }

  public string Name
  {
   get{return _name;}
  }

  public string MimeType
  {
   get{return _mimeType;}
  }

  public string Description
  {
   get{return _description;}
  }

  public Stream Content
  {
   get{return _content;}
  }
 }
}
