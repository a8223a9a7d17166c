/*
 * Holds paragraph formatting: table membership, alignment, first, left and right indents, and a
 * Changed flag. Reset gives left alignment with zero indents, and the copy constructor duplicates
 * every value-type field, resetting instead when given null.
 */
namespace Obmevel.RTF {
	public class Paragraph {
		private bool _inTable;
		private ParagraphAlignment _alignment;
		private int _firstIndent;
		private int _leftIndent;
		private int _rightIndent;
		private bool _changed;

		public Paragraph() {
			Reset();
		}

		public Paragraph(Paragraph value) {
			if (value != null) {
				this._inTable = value.InTable;
				this._alignment = value.Alignment;
				this._firstIndent = value.FirstIndent;
				this._leftIndent = value.LeftIndent;
				this._rightIndent = value.RightIndent;
				// Changed is copied, so the new instance keeps the source's flag.
				this._changed = value.Changed;
			} else {
				Reset();
			}
		}

		public void Reset() {
			this._inTable = false;
			this._alignment = ParagraphAlignment.LeftAligned;
			this._firstIndent = 0;
			this._leftIndent = 0;
			this._rightIndent = 0;
			this._changed = false;
		}

		public bool InTable {
			get { return _inTable; }
			set { _inTable = value; }
		}

		public ParagraphAlignment Alignment {
			get { return _alignment; }
			set { _alignment = value; }
		}

		public int FirstIndent {
			get { return _firstIndent; }
			set { _firstIndent = value; }
		}

		public int LeftIndent {
			get { return _leftIndent; }
			set { _leftIndent = value; }
		}

		public int RightIndent {
			get { return _rightIndent; }
			set { _rightIndent = value; }
		}

		/// <summary>
		/// The other setters leave this flag alone; it changes only through this setter, Reset or
		/// copying.
		/// </summary>
		public bool Changed {
			get { return _changed; }
			set { _changed = value; }
		}
	}
}
