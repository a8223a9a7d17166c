using System.Collections.Generic;

namespace Obmevel.XPS
{
	// The fields of XPS.Packager and of its nested pieces that are not in the other parts.
	internal partial class Packager
	{
		// The parts written so far, for the central directory
		private List<Item> _items;
		/// <summary>
		/// One instance serves every part; AddItem resets it before each one.
		/// </summary>
		private Checksum _checksum;

		private partial class Item
		{
			private string _name;
			private uint _size;
			private uint _compressedSize;
			private uint _checksum;
			private uint _dateTime;
			/// <summary>
			/// Stream position of this part's local header.
			/// </summary>
			private uint _offset;
		}

		// CRC-32 of a part
		private partial class Checksum
		{
			private static readonly uint Seed;
			private static readonly uint[] Table;
			private uint _value;
		}
	}
}
