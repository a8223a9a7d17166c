/*
 * Formats one cross-reference table entry: the offset padded to ten digits and the generation to
 * five. The entry ends with f for generation 65535 and n otherwise, then a trailing space. Offset
 * 9 with generation 0 gives "0000000009 00000 n ".
 */
namespace Obmevel.PDF
{
 internal class XRef
 {
  private int _offset;
  private int _generationId;

  public XRef(int offset,int generationId)
  {
   _offset=offset;
   _generationId=generationId;
  }

  public string ResourceName()
  {
   //"0000000009 65535 f "
   string offset=_offset.ToString();
   string generationId=_generationId.ToString();

   // An offset longer than ten digits, or a generation longer than five, gives a negative padding
   // count, and that string constructor throws.
   string result=(new string('0',10-offset.Length))+offset+" "+(new string('0',5-generationId.Length))+generationId;
   if(_generationId==65535)
   {
    result+=" f ";
   }
   else
   {
    result+=" n ";
   }
   return result;
  }
 }
}
