/*
 * Each Entry holds one item and a Next reference, so entries can be chained into a singly linked
 * list.
 */
using System.Runtime.InteropServices;

namespace Obmevel.Utils
{
	public partial class HashSet<T>
	{
		#region Entry

		[StructLayout(LayoutKind.Auto)]
		public partial class Entry
		{
			#region Public methods
			/// <summary>
			/// Chains to the item constructor with default(T), which is null for reference types
			/// and zero for numeric types.
			/// </summary>
			public Entry() : this(default(T))
			{
			}

			public Entry(T item)
			{
				_item = item;
			}
			#endregion

			#region Public properties

			public T Item
			{
				get { return _item; }
				set { _item = value; }
			}

			public Entry Next
			{
				get { return _next; }
				set { _next = value; }
			}

			#endregion
		}
		#endregion
	}
}
