using System;
using System.Collections.Generic;

using Obmevel.PDF.Atoms;
using Obmevel.PDF.Operators;

using Image=Obmevel.PDF.Image;

namespace Obmevel.PDF
{
 internal class TilingPattern : Pattern
 {
  private Obmevel.Graphics.Image _internalImage;
  private Image _image;

  public TilingPattern(int index,Obmevel.Graphics.Image image):base(index)
  {
   if(image==null) throw new ArgumentNullException("image");
   _internalImage=image;
  }

  public override void AddNotify()
  {
   _image=_document.GetImage(_internalImage);
  }

  public override void Write(Writer writer)
  {
   writer.Write(_id);
   writer.Write(" 0 obj");
   writer.Write((byte)0x0A);
   Dictionary d1=new Dictionary();
   d1.WrapBound=1;
   d1.Add(new Name("Type"),new Name("Pattern"));
   d1.Add(new Name("PatternType"),new Integer(1));
   d1.Add(new Name("PaintType"),new Integer(1));
   d1.Add(new Name("TilingType"),new Integer(1));
   d1.Add(new Name("BBox"),new Rectangle(0,0,_internalImage.Width,_internalImage.Height));
   d1.Add(new Name("XStep"),new Real(_internalImage.Width));
   d1.Add(new Name("YStep"),new Real(_internalImage.Height));
   Obmevel.PDF.Atoms.Array arr=new Obmevel.PDF.Atoms.Array();
   arr.Add(new Real(_matrix.M11));
   arr.Add(new Real(_matrix.M12));
   arr.Add(new Real(_matrix.M21));
   arr.Add(new Real(_matrix.M22));
   arr.Add(new Real(_matrix.OffsetX));
   arr.Add(new Real(_matrix.OffsetY));
   d1.Add(new Name("Matrix"),arr);
   //Resources
   Dictionary d2=new Dictionary();
   d2.WrapBound=1;
   Obmevel.PDF.Atoms.Array procSet=new Obmevel.PDF.Atoms.Array();
   procSet.Add(new Name("PDF"));
   procSet.Add(new Name("ImageC"));
   d2.Add(new Name("ProcSet"),procSet);
   Dictionary d3=new Dictionary();
   d3.Add(new Name(_image.ResourceName()),new Reference(_image));
   d2.Add(new Name("XObject"),d3);
   d1.Add(new Name("Resources"),d2);
   //Content stream
   Stream stream=new Stream();
   stream.Document=_document;
   StateOperator stateOp=new StateOperator();
   ImageOperator imageOp=new ImageOperator();
   Semaphore semaphore=new Semaphore(stream);
   //Prepare
   semaphore.Select(stateOp);
   //State
   stateOp.Save();
   //Out Image
   semaphore.Select(imageOp);
   imageOp.SetPosition(0,0);
   imageOp.SetSize(_internalImage.Width,_internalImage.Height);
   imageOp.OutImage(_image);
   //State store
   semaphore.Select(stateOp);
   stateOp.Restore();
   //Last
   semaphore.Select(null);

   stream.Write(writer,d1);
   writer.Write((byte)0x0A);
   writer.Write("endobj");
   writer.Write((byte)0x0A);
  }
 }
}
