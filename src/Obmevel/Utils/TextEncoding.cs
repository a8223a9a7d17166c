/*
 * Turns single-byte text into characters using a code page chosen by a charset byte. GetEncoding
 * looks the byte up in a fixed table that the static constructor builds once, and uses the entry
 * for 0 when the byte is not in it. Each instance caches every byte it has decoded, so a repeated
 * byte skips the decoder.
 */
namespace Obmevel.Utils
{
	using System.Collections.Generic;
	using System.Text;

	public class TextEncoding
	{
		private static object _syncObject = new object();
		private static Dictionary<byte, TextEncoding> _encodings;

		private Dictionary<byte, char> _hash;
		private Encoding _encoding;

		static TextEncoding()
		{
			_encodings = new Dictionary<byte, TextEncoding>();
			_encodings.Add(0, new TextEncoding(1252));
			_encodings.Add(161, new TextEncoding(1253));
			_encodings.Add(162, new TextEncoding(1254));
			_encodings.Add(177, new TextEncoding(1255));
			_encodings.Add(178, new TextEncoding(1256));
			_encodings.Add(186, new TextEncoding(1257));
			_encodings.Add(204, new TextEncoding(1251));
			_encodings.Add(238, new TextEncoding(1250));
			_encodings.Add(255, new TextEncoding(437));
		}

		public TextEncoding(int codePage)
		{
			_hash = new Dictionary<byte, char>(100);
			try
			{
				_encoding = Encoding.GetEncoding(codePage);
			}
			catch
			{
				// Code page 0 gives the platform's default encoding, so an unavailable code page
				// still yields a working instance.
				_encoding = Encoding.GetEncoding(0);
			}
		}

		public static TextEncoding GetEncoding(byte charset)
		{
			if (_encodings.ContainsKey(charset))
			{
				return _encodings[charset];
			}

			return _encodings[0];
		}

		public int CodePage
		{
			get { return _encoding.CodePage; }
		}

		public char Encode(byte b)
		{
			// The lock is static, so every instance shares it while filling its own cache.
			lock (_syncObject)
			{
				char ch;

				if (!_hash.ContainsKey(b))
				{
					ch = _encoding.GetChars(new byte[] { b })[0];
					_hash.Add(b, ch);
				}
				else
				{
					ch = _hash[b];
				}

				return ch;
			}
		}

		public string Encode(byte[] buffer)
		{
			int len = buffer.Length;

			CharBuffer buf = new CharBuffer(len);
			for (int i = 0; i < len; i++)
			{
				buf.Add(Encode(buffer[i]));
			}

			return buf.ToString();
		}
	}
}
