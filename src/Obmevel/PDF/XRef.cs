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
   string s1=_offset.ToString();
   string s2=_generationId.ToString();

   string result=(new string('0',10-s1.Length))+s1+" "+(new string('0',5-s2.Length))+s2;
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
