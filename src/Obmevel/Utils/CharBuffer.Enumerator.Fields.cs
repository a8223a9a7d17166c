/*
 * Fields of the character buffer's enumerator: an array, a count and an index.
 */
namespace Obmevel.Utils
{
	public partial class CharBuffer
	{
		partial class Enumerator
		{
			private char[] _buffer;
			private int _count;
			private int _index;
		}
	}
}
