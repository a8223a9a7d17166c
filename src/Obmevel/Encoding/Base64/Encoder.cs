using System;
using System.IO;

namespace Obmevel.Encoding.Base64
{
	/// <summary>
	/// Base64 <see cref="Encoder"/> class
	/// </summary>
	public class Encoder : IEncoder
	{
		/// <summary>
		/// Граница переноса строк
		/// </summary>
		private int _wrapBound;

		/// <summary>
		/// Создает новый экземпляр класса <see cref="Encoder"/>
		/// </summary>
		public Encoder()
		{
			this._wrapBound = 75;
		}

		/// <summary>
		/// Счетчик переораппинга
		/// </summary>
		public int WrapBound
		{
			get
			{
				return _wrapBound;
			}

			set
			{
				// Clamped to 1..76, e.g. 0 becomes 1 and 100 becomes 76; 76 is the MIME line
				// limit.
				if (value < 1)
				{
					value = 1;
				}

				if (value > 76)
				{
					value = 76;
				}

				this._wrapBound = value;
			}
		}

		/// <summary>
		///  Кодирует входной поток в соответствии с алгоритмом Base64.
		/// </summary>
		/// <param name="stream">Входной поток</param>
		/// <returns>Закодированный поток</returns>
		public MemoryStream Encode(Stream stream)
		{
			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}

			// Returned with its position at its end, after the written text.
			MemoryStream output = new MemoryStream();

			this.Encode(stream, output);

			return output;
		}

		/// <summary>
		///  Кодирует входной поток в соответствии с алгоритмом Base64.
		/// </summary>
		/// <param name="input">Входной поток</param>
		/// <param name="output">Выходной поток</param>
		public void Encode(Stream input, Stream output)
		{
			if (input == null)
			{
				throw new ArgumentNullException("input");
			}

			if (output == null)
			{
				throw new ArgumentNullException("output");
			}

			EncodeImpl(input, output, this._wrapBound);
		}

		/// <summary>
		/// Кодирует входной поток в соответствии с алгоритмом Base64.
		/// </summary>
		/// <param name="input">Входной поток</param>
		/// <param name="output">Выходной поток</param>
		/// <param name="wrapBound">Граница переноса строк</param>
		private static void EncodeImpl(Stream input, Stream output, int wrapBound)
		{
			// Reads from the current position to Length, so the input must report Length and
			// Position.
			long position = input.Position;
			long length = input.Length;
			int counter = 0;
			int i = 0;

			byte[] inBuffer = new byte[3];
			byte[] outBuffer = new byte[4];

			while (position < length)
			{
				for (i = 0; (position < length) && (i < 3); i++, position++)
				{
					inBuffer[i] = unchecked((byte)(input.ReadByte()));
				}

				int bytesCount = i;

				for (; i < 3; i++)
				{
					inBuffer[i] = 0;
				}

				EncodeBase(ref inBuffer, ref outBuffer);

				// n input bytes give n + 1 characters, e.g. 1 byte gives 2; the rest of the group
				// becomes '=' below.
				for (i = 0; i <= bytesCount; i++)
				{
					output.WriteByte(outBuffer[i]);
					counter++;

					// A newline follows every wrapBound-th character, counted across groups, so
					// text that fills its last line exactly ends with one; padding is not counted.
					if ((counter % wrapBound) == 0)
					{
						output.WriteByte((byte)('\n')); // UNIX
					}
				}
			}

			// i is bytesCount + 1 here: 1 byte pads with "==", 2 with "=", 3 with none; empty
			// input leaves i at 0 and writes nothing.
			for (; (i > 0) && (i < 4); i++)
			{
				output.WriteByte((byte)('='));
			}
		}

		/// <summary>
		/// Кодирует входной буфер в соответствии с алгоритмом Base64.
		/// </summary>
		/// <param name="inBuffer">Входной буфер</param>
		/// <param name="outBuffer">Выходной буфер</param>
		private static void EncodeBase(
			ref byte[] inBuffer,
			ref byte[] outBuffer)
		{
			// Three bytes make 24 bits split into four 6-bit indices, top first, e.g. 0x4D 0x61
			// 0x6E give 19, 22, 5, 46.
			uint bits = unchecked((uint)(((inBuffer[0] << 16) | (inBuffer[1] << 8) | inBuffer[2]) & 0xFFFFFFFF));

			outBuffer[0] = Map[(byte)((bits >> 18) & 0x3F)];
			outBuffer[1] = Map[(byte)((bits >> 12) & 0x3F)];
			outBuffer[2] = Map[(byte)((bits >> 6) & 0x3F)];
			outBuffer[3] = Map[(byte)(bits & 0x3F)];
		}

		/// <summary>
		/// Карта кодов для Base64
		/// </summary>
		private static byte[] Map = new byte[]
		{
			0x41, 0x42, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48,
            0x49, 0x4A, 0x4B, 0x4C, 0x4D, 0x4E, 0x4F, 0x50,
            0x51, 0x52, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58,
            0x59, 0x5A, 0x61, 0x62, 0x63, 0x64, 0x65, 0x66,
            0x67, 0x68, 0x69, 0x6A, 0x6B, 0x6C, 0x6D, 0x6E,
            0x6F, 0x70, 0x71, 0x72, 0x73, 0x74, 0x75, 0x76,
            0x77, 0x78, 0x79, 0x7A, 0x30, 0x31, 0x32, 0x33,
            0x34, 0x35, 0x36, 0x37, 0x38, 0x39, 0x2B, 0x2F
		};
	}
}
