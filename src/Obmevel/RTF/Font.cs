using Obmevel.Utils;

namespace Obmevel.RTF {
	public class Font {
		private FontFamily _family;
		private CharBuffer _name;                       // Do not convert string Unicode on the fly because null may be present here (charset 2)
		private byte _charset;

		public Font() {
            _family = FontFamily.Default;
            _name = new CharBuffer(35);
			// 238 is the charset used until a parsed value overwrites it.
			_charset = 238;
		}

		public FontFamily Family {
			get { return _family; }
			set { _family = value; }
		}

		public string Name {
			get { return _name.ToString(); }
			// The setter replaces the name, while ProcessName appends to it.
			set { _name.Clear(); _name.Add(value); }
		}

		public byte Charset {
			get { return _charset; }
			set { _charset = value; }
		}

		/// <summary>
		/// ';' ends a font-table entry, so it is dropped. Every other char is appended.
		/// </summary>
		public void ProcessName(char ch) {
			if (ch != ';') {
				_name.Add(ch);
			}
		}
	}
}
