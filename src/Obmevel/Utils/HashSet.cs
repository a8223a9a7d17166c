namespace Obmevel.Utils
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Defines a simple implementation of hash set.
	/// </summary>
	///
	/// <typeparam name="T">
	/// <para>The type of value to store in hash set.</para>
	/// </typeparam>
	public partial class HashSet<T>
	{
		/// <summary>
		/// Bucket count is fixed at construction and the table never resizes, so chains lengthen as
		/// items are added.
		/// </summary>
		private int _capacity;
		private int _count;
		private IEqualityComparer<T> _comparer;

		/// <summary>
		/// Create new instance of hash set.
		/// </summary>
		public HashSet()
			: this(10, null)
		{
		}

		/// <summary>
		/// Create new instance of hash set.
		/// </summary>
		///
		/// <param name="comparer">Comparer to compare keys.</param>
		public HashSet(IEqualityComparer<T> comparer)
			: this(10, comparer)
		{
		}

		/// <summary>
		/// Create new instance of hash set.
		/// </summary>
		///
		/// <param name="capacity">Capacity of the map.</param>
		///
		/// <exception cref="ArgumentOutOfRangeException">
		/// capacity is out of range.
		/// </exception>
		public HashSet(int capacity)
			: this(capacity, null)
		{
		}

		/// <summary>
		/// Create new instance of hash set.
		/// </summary>
		///
		/// <param name="capacity">Capacity of the map.</param>
		/// <param name="comparer">Comparer to compare keys.</param>
		///
		/// <exception cref="ArgumentOutOfRangeException">
		/// capacity is out of range.
		/// </exception>
		public HashSet(int capacity, IEqualityComparer<T> comparer)
		{
			// Capacity is the bucket count and the divisor for every hash, so it must be at least
			// 1.
			if (capacity < 1)
			{
				throw new ArgumentOutOfRangeException("capacity", "[1, ...]");
			}

			_capacity = capacity;
			_buffer = new Entry[_capacity];

			if (comparer != null)
			{
				_comparer = comparer;
			}
			else
			{
				_comparer = EqualityComparer<T>.Default;
			}
		}

		/// <summary>
		/// Gets number of items in the set.
		/// </summary>
		public int Count
		{
			get { return _count; }
		}

		/// <summary>
		/// Gets comparer used by hash set.
		/// </summary>
		public IEqualityComparer<T> Comparer
		{
			get { return _comparer; }
		}

		public List<T> Items
		{
			get
			{
				// Order follows bucket index, then chain position, not insertion order.
				List<T> items = new List<T>(_count);
				for (int i = 0; i < _capacity; i++)
				{
					Entry entry = _buffer[i];
					if (entry != null)
					{
						items.Add(entry.Item);
						for
						(
							entry = entry.Next;
							entry != null;
							entry = entry.Next
						)
						{
							items.Add(entry.Item);
						}
					}
				}

				return items;
			}
		}

		/// <summary>
		/// Add item to set.
		/// </summary>
		///
		/// <param name="item">
		/// <para>Item to add.</para>
		/// <para>Item can no be null.</para>
		/// </param>
		///
		/// <exception cref="ArgumentNullException">
		/// item is null.
		/// </exception>
		public void Add(T item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}

			// Casting to uint keeps negative hash codes in range: a hash of -1 becomes 4294967295,
			// which lands in bucket 5 with capacity 10.
			int hash = (int)((uint)(_comparer.GetHashCode(item)) % _capacity);
			Entry entry = _buffer[hash];
			if (entry == null)
			{
				_buffer[hash] = new Entry(item);
				_count++;
				return;
			}
			else
			{
				Entry prev = null;
				// The whole chain is checked first, so adding an item already present changes
				// nothing and Count stays the same.
				while (entry != null)
				{
					if (_comparer.Equals(item, entry.Item))
					{
						return;
					}

					prev = entry;
					entry = entry.Next;
				}

				// prev is non-null here because the bucket head was non-null and the loop ran at
				// least once.
				prev.Next = new Entry(item);
				_count++;
			}
		}

		/// <summary>
		/// Removes item from set (if it exists).
		/// </summary>
		///
		/// <param name="item">
		/// <para>Item to remove.</para>
		/// <para>Item can no be null.</para>
		/// </param>
		///
		/// <exception cref="ArgumentNullException">
		/// item is null.
		/// </exception>
		public void Remove(T item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}

			int hash = (int)((uint)(_comparer.GetHashCode(item)) % _capacity);
			Entry entry = _buffer[hash];
			if (entry == null)
			{
				return;
			}
			else
			{
				Entry prev = null;
				while (entry != null)
				{
					if (_comparer.Equals(item, entry.Item))
					{
						// A match past the head is unlinked through prev; a match at the head
						// makes its successor the new head.
						if (entry != _buffer[hash])
						{
							prev.Next = entry.Next;
						}
						else
						{
							_buffer[hash] = _buffer[hash].Next;
						}
						_count--;
						return;
					}

					prev = entry;
					entry = entry.Next;
				}
			}
		}

		/// <summary>
		/// Completely clears the set (removes all entries).
		/// </summary>
		public void Clear()
		{
			// An empty set skips the sweep over all buckets.
			if (_count > 0)
			{
				for (int i = 0; i < _capacity; i++)
				{
					_buffer[i] = null;
				}
				_count = 0;
			}
		}

		/// <summary>
		/// Checks whether set contains specified item.
		/// </summary>
		///
		/// <param name="item">Item to check.</param>
		///
		/// <exception cref="ArgumentNullException">
		/// item is null.
		/// </exception>
		public bool Contains(T item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}

			// A null item throws rather than returning false.
			int hash = (int)((uint)(_comparer.GetHashCode(item)) % _capacity);
			Entry entry = _buffer[hash];

			while (entry != null)
			{
				if (_comparer.Equals(item, entry.Item))
				{
					return true;
				}

				entry = entry.Next;
			}

			return false;
		}
	}
}
