/*
 * Storage of the set: an array of entries, each holding an item and a link to another entry.
 */
namespace Obmevel.Utils
{
	public partial class HashSet<T>
	{
		private Entry[] _buffer;

		public partial class Entry
		{
			private T _item;
			private Entry _next;
		}
	}
}
