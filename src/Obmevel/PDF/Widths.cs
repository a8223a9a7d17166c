/*
 * Writes a list of integer widths as a standalone PDF array object, sixteen entries per line. When
 * the object is not solid, six entries of 500 go in before the twenty-seventh stored width. For
 * example, 30 stored widths then give a 36-entry array, and stored index 26 lands at position 32.
 */
using System;
using System.Collections.Generic;

using Obmevel.PDF.Atoms;

using XWriter=Obmevel.PDF.Writer;

namespace Obmevel.PDF
{
 internal class Widths : Object
 {
  //Only for Identity-H
  private List<int> _content;
  //Fon proper include X1 or X2
  private bool _solid;

  public Widths(bool solid)
  {
   _content=new List<int>(256);
   _solid=solid;
  }

  public void Add(int value)
  {
   _content.Add(value);
  }

  public override void Write(XWriter writer)
  {
   writer.Write(_id);
   writer.Write(" 0 obj");
   writer.Write((byte)0x0A);
   Obmevel.PDF.Atoms.Array arr=new Obmevel.PDF.Atoms.Array();
   arr.WrapBound=16;

   int n=_content.Count;
   if(_solid)
   {
    for(int i=0;i<n;i++)
    {
     arr.Add(new Integer(_content[i]));
    }
   }
   else
   {
    //Little hack :-)
    for(int i=0;i<n;i++)
    {
     // The insertion happens only when at least 27 widths were added. With fewer, the array is the
     // stored list as it is.
     if(i==26)
     {
	  for(int j=0;j<6;j++) arr.Add(new Integer(500));
     }
     arr.Add(new Integer(_content[i]));
    }
   }
   arr.Write(writer);
   writer.Write((byte)0x0A);
   writer.Write("endobj");
   writer.Write((byte)0x0A);
  }
 }
}
