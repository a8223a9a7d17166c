/*
 * Writes a colored tiling pattern whose one tile is an image at its natural size. AddNotify has to
 * run before Write. It resolves the graphics image to the document's PDF image, which the XObject
 * resources reference. Write builds the pattern dictionary from the image size and the inherited
 * matrix, then draws the image into a new content stream through operators chosen on a Semaphore.
 * Stream.Write then adds its own entries and emits the stream.
 */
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
   // Without this call _image stays null and Write fails when it asks for the resource name.
   _image=_document.GetImage(_internalImage);
  }

  public override void Write(Writer writer)
  {
   writer.Write(_id);
   writer.Write(" 0 obj");
   writer.Write((byte)0x0A);
   Dictionary dictionary=new Dictionary();
   dictionary.WrapBound=1;
   dictionary.Add(new Name("Type"),new Name("Pattern"));
   dictionary.Add(new Name("PatternType"),new Integer(1));
   dictionary.Add(new Name("PaintType"),new Integer(1));
   dictionary.Add(new Name("TilingType"),new Integer(1));
   // BBox and the step sizes all equal the image size, so tiles meet edge to edge. A 100 by 50
   // image gives BBox 0 0 100 50, XStep 100 and YStep 50.
   dictionary.Add(new Name("BBox"),new Rectangle(0,0,_internalImage.Width,_internalImage.Height));
   dictionary.Add(new Name("XStep"),new Real(_internalImage.Width));
   dictionary.Add(new Name("YStep"),new Real(_internalImage.Height));
   Obmevel.PDF.Atoms.Array matrix=new Obmevel.PDF.Atoms.Array();
   // Written in the PDF matrix order a b c d e f: M11, M12, M21, M22, OffsetX, OffsetY.
   matrix.Add(new Real(_matrix.M11));
   matrix.Add(new Real(_matrix.M12));
   matrix.Add(new Real(_matrix.M21));
   matrix.Add(new Real(_matrix.M22));
   matrix.Add(new Real(_matrix.OffsetX));
   matrix.Add(new Real(_matrix.OffsetY));
   dictionary.Add(new Name("Matrix"),matrix);
   //Resources
   Dictionary resources=new Dictionary();
   resources.WrapBound=1;
   Obmevel.PDF.Atoms.Array procSet=new Obmevel.PDF.Atoms.Array();
   procSet.Add(new Name("PDF"));
   procSet.Add(new Name("ImageC"));
   resources.Add(new Name("ProcSet"),procSet);
   Dictionary xObjects=new Dictionary();
   xObjects.Add(new Name(_image.ResourceName()),new Reference(_image));
   resources.Add(new Name("XObject"),xObjects);
   dictionary.Add(new Name("Resources"),resources);
   //Content stream
   Stream stream=new Stream();
   // The stream needs the document for its flate compressor when it is written.
   stream.Document=_document;
   StateOperator stateOp=new StateOperator();
   ImageOperator imageOp=new ImageOperator();
   // Each operator is selected on the semaphore before use. Select(null) closes the sequence
   // before the stream is written.
   Semaphore semaphore=new Semaphore(stream);
   //Prepare
   semaphore.Select(stateOp);
   //State
   stateOp.Save();
   //Out Image
   semaphore.Select(imageOp);
   // The image is drawn at the origin at full width and height, so it fills the BBox exactly.
   imageOp.SetPosition(0,0);
   imageOp.SetSize(_internalImage.Width,_internalImage.Height);
   imageOp.OutImage(_image);
   //State store
   semaphore.Select(stateOp);
   stateOp.Restore();
   //Last
   semaphore.Select(null);

   // The pattern entries are copied into the stream's dictionary, followed by Length and Filter.
   stream.Write(writer,dictionary);
   writer.Write((byte)0x0A);
   writer.Write("endobj");
   writer.Write((byte)0x0A);
  }
 }
}
