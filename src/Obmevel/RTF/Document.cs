/*
 * Holds page layout settings: tab width, paper size, four margins, orientation and a Changed flag.
 * Reset supplies fixed defaults, and the copy constructor duplicates every field, falling back to
 * Reset on null. Because all fields are value types, a copy shares no state with its source.
 * Setters store values without range checks and never update Changed.
 */
namespace Obmevel.RTF {
	public class Document {
        private int _tabWidth;
		private int _paperWidth;
		private int _paperHeight;
		private int _leftMargin;
		private int _topMargin;         
		private int _rightMargin;
		private int _bottomMargin;
		private bool _landscape;
		private bool _changed;

		public Document() {
			Reset();
		}

		public Document(Document value) {
			if (value != null) {
                this._tabWidth = value.TabWidth;
				this._paperWidth = value.PaperWidth;
				this._paperHeight = value.PaperHeight;
				this._leftMargin = value.LeftMargin;
				this._topMargin = value.TopMargin;
				this._rightMargin = value.RightMargin;
				this._bottomMargin = value.BottomMargin;
				this._landscape = value.Landscape;
				// Changed is carried over, so the copy starts with the source's flag rather than
				// false.
				this._changed = value.Changed;
			} else {
				Reset();
			}
		}

		public void Reset() {
            this._tabWidth = 720;
			this._paperWidth = 12240;
			this._paperHeight = 15840;
			this._leftMargin = 1800;        // 3.17cm
			this._topMargin = 1440;         // 2.54cm
			this._rightMargin = 1800;       // 3.17cm
			this._bottomMargin = 1440;      // 2.54cm
			// With PaperWidth below PaperHeight and Landscape false, the defaults describe a
			// portrait page.
			this._landscape = false;
			this._changed = false;
		}

        public int TabWidth {
            get { return _tabWidth; }
            set { _tabWidth = value; }
        }

		public int PaperWidth {
			get { return _paperWidth; }
			set { _paperWidth = value; }
		}

		public int PaperHeight {
			get { return _paperHeight; }
			set { _paperHeight = value; }
		}

		public int LeftMargin {
			get { return _leftMargin; }
			set { _leftMargin = value; }
		}

		public int TopMargin {
			get { return _topMargin; }
			set { _topMargin = value; }
		}

		public int RightMargin {
			get { return _rightMargin; }
			set { _rightMargin = value; }
		}

		public int BottomMargin {
			get { return _bottomMargin; }
			set { _bottomMargin = value; }
		}

		/// <summary>
		/// Setting Landscape does not swap PaperWidth and PaperHeight; the three are stored
		/// independently.
		/// </summary>
		public bool Landscape {
			get { return _landscape; }
			set { _landscape = value; }
		}

		public bool Changed {
			get { return _changed; }
			set { _changed = value; }
		}
	}
}
