/*
 * Identifies a point on a page as a lookup key. It matches the page by reference and the x and y
 * coordinates exactly.
 */
using System;

#pragma warning disable 1591 // missing xml comment

namespace Obmevel.XPS
{
	internal partial class Target
	{
		public partial class HashKey
		{
			public HashKey(Page page, float x, float y)
			{
				if(page == null)
					throw new ArgumentNullException("page");

				_page = page;
				_x = x;
				_y = y;
			}

			public Page Page
			{
				get { return _page; }
			}

			public float X
			{
				get { return _x; }
			}

			public float Y
			{
				get { return _y; }
			}

			public override int GetHashCode()
			{
				// XORing the three hashes means keys with x and y swapped, such as (2, 5) and (5,
				// 2), share a hash. Equals still tells them apart.
				return _page.GetHashCode() ^ _x.GetHashCode() ^ _y.GetHashCode();
			}

			public override bool Equals(object key)
			{
				if(key == null)
					return false;
				
				if(object.ReferenceEquals(key, this))
					return true;
				
				if(key is HashKey)
				{
					HashKey hashKey = (HashKey)key;
					// Coordinates compare with ==, so 10.0 and 10.0001 are distinct targets, and
					// the page must be the same instance.
					if(object.ReferenceEquals(_page, hashKey.Page) && _x == hashKey.X && _y == hashKey.Y)
						return true;
				}
				return false;
			}
		}
	}
}
