/*
 * Item carries per-entry metadata: name, sizes, checksum, packed date-time and offset. Checksum
 * computes a table-driven CRC-32 over stream contents. The table is built once in the static
 * constructor, then Reset and Update keep a running value.
 */
using System;
using System.IO;

#pragma warning disable 1591 // missing xml comment

namespace Obmevel.XPS
{
	internal partial class Packager
	{
		private partial class Item
		{
			public string Name
			{
				get { return _name; }
				set { _name = value; }
			}

			public uint Size
			{
				get { return _size; }
				set { _size = value; }
			}

			public uint CompressedSize
			{
				get { return _compressedSize; }
				set { _compressedSize = value; }
			}

			public uint Checksum
			{
				get { return _checksum; }
				set { _checksum = value; }
			}

			public uint DateTime
			{
				get { return _dateTime; }
				set { _dateTime = value; }
			}

			public uint Offset
			{
				get { return _offset; }
				set { _offset = value; }
			}
		}

		private partial class Checksum
		{
			static Checksum()
			{
				Seed = 0xFFFFFFFF;

				Table = new uint[256];
				// Builds the table entry for each byte value with eight right-shift steps, XORing
				// in the reversed polynomial whenever the low bit shifted out is 1. The masks make
				// each shift equal a plain a >> 1 on a uint.
				for(uint n = 0; n < 256; n++)
				{
					uint a = n;

					for(int i = 0; i < 8; i++)
					{
						if((a & 1) == 1)
							a = (((a & 0xFFFFFFFE) >> 1) & 0x7FFFFFFF) ^ 0xEDB88320;
						else
							a = ((a & 0xFFFFFFFE) >> 1) & 0x7FFFFFFF;
					}

					Table[n] = a;
				}
			}

			public uint Value
			{
				get { return _value; }
			}

			public void Reset()
			{
				_value = 0;
			}

			public void Update(Stream stream)
			{
				// The value is inverted before and after each pass, so consecutive Update calls
				// continue one CRC. Updating over stream A and then stream B equals one update
				// over A followed by B. Reset's 0 starts the register at all ones.
				_value ^= Seed;
				// Reads from the stream's current position to its end, leaving the stream at its
				// end.
				for(long i = stream.Position, end = stream.Length; i < end; i++)
				{
					byte b = (byte)stream.ReadByte();
					// One table lookup handles a whole byte. It indexes by the low byte of
					// register XOR input, then XORs the result with the register shifted right 8.
					_value = Table[(_value ^ b) & 0xFF] ^ (_value >> 8);
				}
				_value ^= Seed;
			}
		}
	}
}
