/*
 * Writes a PDF URI action object: a dictionary of type Action with subtype URI and the given
 * string, wrapped in the object header and endobj. A null URI is rejected when the action is
 * created.
 */
using System;
using System.Collections.Generic;

using Obmevel.PDF.Atoms;

using XString=Obmevel.PDF.Atoms.String;

namespace Obmevel.PDF
{
 internal class URIAction : Action
 {
  private string _uri;

  public URIAction(string uri)
  {
   if(uri==null) throw new ArgumentNullException("uri");
   _uri=uri;
  }

  public override void Write(Obmevel.PDF.Writer writer)
  {
   writer.Write(_id);
   writer.Write(" 0 obj");
   writer.Write((byte)0x0A);
   Dictionary dictionary=new Dictionary();
   dictionary.WrapBound=1;
   dictionary.Add(new Name("Type"),new Name("Action"));
   dictionary.Add(new Name("S"),new Name("URI"));
   dictionary.Add(new Name("URI"),new XString(_uri));
   dictionary.Write(writer);
   writer.Write((byte)0x0A);
   writer.Write("endobj");
   writer.Write((byte)0x0A);
  }
 }
}
