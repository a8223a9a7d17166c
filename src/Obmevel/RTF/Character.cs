/*
 * Holds the character formatting in effect at a point in RTF text: six style flags, font and size,
 * foreground and background colour indices, and a Changed flag. The parameterless constructor and
 * Reset give the cleared state, and the copy constructor duplicates another instance. Every field
 * is a bool or int, so the copy can be altered without touching its source.
 */
namespace Obmevel.RTF {
	public class Character {
		private bool _bold;
		private bool _italic;
		private bool _underline;
		private bool _capital;
		private bool _subscript;
		private bool _superscript;
		private int _fontIndex;
		private int _fontSize;
		private int _colorIndex;
		private int _backColorIndex;
		private bool _changed;

		public Character() {
			Reset();
		}

		public Character(Character value) {
			if (value != null) {
				this._bold = value.Bold;
				this._italic = value.Italic;
				this._underline = value.Underline;
				this._capital = value.Capital;
				this._subscript = value.Subscript;
				this._superscript = value.Superscript;
				this._fontIndex = value.FontIndex;
				this._fontSize = value.FontSize;
				this._colorIndex = value.ColorIndex;
				this._backColorIndex = value.BackColorIndex;
				// Changed is copied as well, so a copy of a changed instance starts out changed.
				this._changed = value.Changed;
			} else {
				Reset();
			}
		}

		public void Reset() {
			this._bold = false;
			this._italic = false;
			this._underline = false;
			this._capital = false;
			this._subscript = false;
			this._superscript = false;
			// The four ints reset to -1 rather than 0, so a cleared value stays distinct from a
			// real index or size of 0.
			this._fontIndex = -1;
			this._fontSize = -1;
			this._colorIndex = -1;
			this._backColorIndex = -1;
			this._changed = false;
		}

		public bool Bold {
			get { return _bold; }
			set { _bold = value; }
		}

		public bool Italic {
			get { return _italic; }
			set { _italic = value; }
		}

		public bool Underline {
			get { return _underline; }
			set { _underline = value; }
		}

		public bool Capital {
			get { return _capital; }
			set { _capital = value; }
		}

		public bool Subscript {
			get { return _subscript; }
			set { _subscript = value; }
		}

		public bool Superscript {
			get { return _superscript; }
			set { _superscript = value; }
		}

		public int FontIndex {
			get { return _fontIndex; }
			set { _fontIndex = value; }
		}

		public int FontSize {
			get { return _fontSize; }
			set { _fontSize = value; }
		}

		public int ColorIndex {
			get { return _colorIndex; }
			set { _colorIndex = value; }
		}

		public int BackColorIndex {
			get { return _backColorIndex; }
			set { _backColorIndex = value; }
		}

		/// <summary>
		/// No other setter raises this flag; it moves only when assigned here, by Reset or by
		/// copying.
		/// </summary>
		public bool Changed {
			get { return _changed; }
			set { _changed = value; }
		}
	}
}
