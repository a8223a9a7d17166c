/*
 * Encodes a 1-bit image row by row in two-dimensional mode: each row is coded against the row
 * before it, and the first row against an all-white row. Pass, vertical or horizontal codes are
 * chosen by comparing the changing pixels of the two rows. Put packs each code's bit string into
 * bytes, most significant bit first, and Deflate ends the data with two end-of-line codes and zero
 * padding.
 */
using System.IO;

namespace Obmevel.Compression.CCITT
{
	/// <summary>
	/// CCITT Group 4 (T.6) encoder, as PDF's /CCITTFaxDecode with /K -1 reads it.
	/// Input: 1-bit rows, each padded to whole bytes, most significant bit first; a 1 bit is coded
	/// as a "black" pixel, a 0 bit as "white" (so /BlackIs1 true gives the bits back unchanged).
	/// </summary>
	public class Engine
	{
		/// <summary>
		/// Terminating codes for white runs, indexed by run length 0 to 63.
		/// </summary>
		private static readonly string[] WhiteCodes = {
			"00110101", "000111", "0111", "1000", "1011", "1100", "1110", "1111",
			"10011", "10100", "00111", "01000", "001000", "000011", "110100", "110101",
			"101010", "101011", "0100111", "0001100", "0001000", "0010111", "0000011", "0000100",
			"0101000", "0101011", "0010011", "0100100", "0011000", "00000010", "00000011", "00011010",
			"00011011", "00010010", "00010011", "00010100", "00010101", "00010110", "00010111", "00101000",
			"00101001", "00101010", "00101011", "00101100", "00101101", "00000100", "00000101", "00001010",
			"00001011", "01010010", "01010011", "01010100", "01010101", "00100100", "00100101", "01011000",
			"01011001", "01011010", "01011011", "01001010", "01001011", "00110010", "00110011", "00110100"
		};
		private static readonly string[] WhiteMakeUpCodes = { // 64, 128, ... 1728
			"11011", "10010", "010111", "0110111", "00110110", "00110111", "01100100", "01100101",
			"01101000", "01100111", "011001100", "011001101", "011010010", "011010011", "011010100", "011010101",
			"011010110", "011010111", "011011000", "011011001", "011011010", "011011011", "010011000", "010011001",
			"010011010", "011000", "010011011"
		};
		private static readonly string[] BlackCodes = {
			"0000110111", "010", "11", "10", "011", "0011", "0010", "00011",
			"000101", "000100", "0000100", "0000101", "0000111", "00000100", "00000111", "000011000",
			"0000010111", "0000011000", "0000001000", "00001100111", "00001101000", "00001101100", "00000110111", "00000101000",
			"00000010111", "00000011000", "000011001010", "000011001011", "000011001100", "000011001101", "000001101000", "000001101001",
			"000001101010", "000001101011", "000011010010", "000011010011", "000011010100", "000011010101", "000011010110", "000011010111",
			"000001101100", "000001101101", "000011011010", "000011011011", "000001010100", "000001010101", "000001010110", "000001010111",
			"000001100100", "000001100101", "000001010010", "000001010011", "000000100100", "000000110111", "000000111000", "000000100111",
			"000000101000", "000001011000", "000001011001", "000000101011", "000000101100", "000001011010", "000001100110", "000001100111"
		};
		private static readonly string[] BlackMakeUpCodes = { // 64, 128, ... 1728
			"0000001111", "000011001000", "000011001001", "000001011011", "000000110011", "000000110100", "000000110101", "0000001101100",
			"0000001101101", "0000001001010", "0000001001011", "0000001001100", "0000001001101", "0000001110010", "0000001110011", "0000001110100",
			"0000001110101", "0000001110110", "0000001110111", "0000001010010", "0000001010011", "0000001010100", "0000001010101", "0000001011010",
			"0000001011011", "0000001100100", "0000001100101"
		};
		private static readonly string[] ExtendedMakeUpCodes = { // 1792, 1856, ... 2560, both colours
			"00000001000", "00000001100", "00000001101", "000000010010", "000000010011", "000000010100", "000000010101",
			"000000010110", "000000010111", "000000011100", "000000011101", "000000011110", "000000011111"
		};
		// Vertical mode codes for a1 - b1 = -3 .. 3.
		private static readonly string[] VerticalCodes = { "0000010", "000010", "010", "1", "011", "000011", "0000011" };
		private const string PassCode = "0001";
		private const string HorizontalCode = "001";
		private const string EndOfLine = "000000000001";

		private MemoryStream _output;
		private int _bits;
		private int _bitCount;

		public MemoryStream Deflate(byte[] data, int width, int height)
		{
			_output = new MemoryStream();
			_bits = 0;
			_bitCount = 0;
			// Bytes per row, rounded up: a width of 10 needs 2 bytes, and data must hold height
			// times that many.
			int rowBytes = (width + 7) / 8;
			// Starts all zero, that is all white, which serves as the reference for the first row.
			byte[] reference = new byte[rowBytes];
			byte[] line = new byte[rowBytes];
			for (int y = 0; y < height; y++)
			{
				System.Array.Copy(data, y * rowBytes, line, 0, rowBytes);
				EncodeRow(line, reference, width);
				// Swaps the buffers so the row just coded becomes the next reference without
				// copying.
				byte[] t = reference; reference = line; line = t;
			}
			Put(EndOfLine);
			Put(EndOfLine);
			// Left-aligns the leftover bits and pads with zeros: three pending bits 101 become the
			// byte 10100000.
			if (_bitCount > 0) _output.WriteByte((byte)(_bits << (8 - _bitCount)));
			MemoryStream result = _output;
			_output = null;
			result.Position = 0;
			return result;
		}

		private void EncodeRow(byte[] line, byte[] reference, int width)
		{
			int a0 = 0;
			// a1 and b1 start at the first black pixel of each row, or at 0 when the row starts
			// black.
			int a1 = Pixel(line, 0) != 0 ? 0 : NextChange(line, 0, width, 0);
			int b1 = Pixel(reference, 0) != 0 ? 0 : NextChange(reference, 0, width, 0);
			while (true)
			{
				int b2 = b1 >= width ? width : NextChange(reference, b1, width, Pixel(reference, b1));
				// If b2 is left of a1, the reference run ends before the coding line changes, so
				// pass mode is used; otherwise vertical or horizontal.
				if (b2 >= a1)
				{
					int d = a1 - b1;
					if (d >= -3 && d <= 3)
					{
						// d + 3 maps -3..3 onto the table: d = -1 picks index 2.
						Put(VerticalCodes[d + 3]);
						a0 = a1;
					}
					else
					{
						int a2 = a1 >= width ? width : NextChange(line, a1, width, Pixel(line, a1));
						Put(HorizontalCode);
						// The first run has the colour of the pixel at a0, except in a row that
						// starts black (a0 and a1 both 0), where an empty white run comes first.
						if (a0 + a1 == 0 || Pixel(line, a0) == 0)
						{
							PutRun(a1 - a0, false);
							PutRun(a2 - a1, true);
						}
						else
						{
							PutRun(a1 - a0, true);
							PutRun(a2 - a1, false);
						}
						a0 = a2;
					}
				}
				else
				{
					Put(PassCode);
					a0 = b2;
				}
				if (a0 >= width) break;
				int color = Pixel(line, a0);
				a1 = NextChange(line, a0, width, color);
				// b1 is found in two steps: skip reference pixels of the opposite colour to reach
				// one of a0's colour, then skip those to the next change; for a white a0 and
				// reference pixels 1 1 0 0 1 from a0, b1 lands at a0 + 4.
				b1 = NextChange(reference, a0, width, 1 - color);
				b1 = NextChange(reference, b1, width, color);
			}
		}

		private static int Pixel(byte[] row, int x)
		{
			// Reads byte x / 8 at bit 7 - x % 8, counted from the top bit: x = 10 reads bit 5 of
			// byte 1.
			return (row[x >> 3] >> (7 - (x & 7))) & 1;
		}

		// First position from start on whose pixel is not of the given colour, or width.
		private static int NextChange(byte[] row, int start, int width, int color)
		{
			int x = start;
			while (x < width && Pixel(row, x) == color) x++;
			return x;
		}

		private void PutRun(int length, bool black)
		{
			while (length >= 2560)
			{
				Put(ExtendedMakeUpCodes[12]);
				length -= 2560;
			}
			if (length >= 1792)
			{
				// The index counts from 1792 / 64 = 28: a run of 1900 gives index 1 (1856) and
				// leaves 44 for the terminating code.
				Put(ExtendedMakeUpCodes[length / 64 - 28]);
				length %= 64;
			}
			else if (length >= 64)
			{
				Put((black ? BlackMakeUpCodes : WhiteMakeUpCodes)[length / 64 - 1]);
				length %= 64;
			}
			Put((black ? BlackCodes : WhiteCodes)[length]);
		}

		private void Put(string code)
		{
			foreach (char c in code)
			{
				// Appends the character's bit, 0 or 1, on the right of the pending bits.
				_bits = (_bits << 1) | (c - '0');
				if (++_bitCount == 8)
				{
					_output.WriteByte((byte)_bits);
					_bits = 0;
					_bitCount = 0;
				}
			}
		}
	}
}
