/*
 * Abstract base for a QuickTable cell. It stores the owning row and per-cell formatting objects,
 * all created with defaults in the constructor; the property setters reject null. The Set* methods
 * replace a formatting object with the result of parsing a string. ColSpan is kept at 1 or more,
 * ActiveWidth is cleared by Reset, and Align is an empty hook for subclasses.
 */
using System;
using Obmevel;

using Obmevel.Report.Projection;

using Obmevel.Report;
using Obmevel.Report.QuickTable;
using Obmevel.Report.QuickText;

namespace Obmevel.Report.QuickTable
{
	#region - Cell -

	internal abstract class Cell : Element
	{
		#region fields

		protected Row _row;
		protected ContentAlignment _alignment;
		protected Borders _borders;
		protected Spacings _spacings;
		protected Paddings _paddings;
		protected Background _background;
		/// <summary>
		/// Defaults to 1, meaning the cell covers a single column.
		/// </summary>
		protected int _colSpan;
		protected float _activeWidth;

		#endregion

		#region constructors

		public Cell(Report report, Row row)
			: base(report)
		{
			_row = row;
			
			_alignment = new ContentAlignment();
			_borders = new Borders();
			_spacings = new Spacings();
			_paddings = new Paddings();
			_background = new Background();
			_colSpan = 1;
		}

		#endregion

		#region properties

		public Row Row
		{
			get { return _row; }
		}

		public ContentAlignment Alignment
		{
			get { return _alignment; }
			set
			{
				if (value == null)
					throw new ArgumentNullException();
				_alignment = value;
			}
		}

		public Borders Borders
		{
			get { return _borders; }
			set
			{
				if (value == null)
					throw new ArgumentNullException();
				_borders = value;
			}
		}

		public Spacings Spacings
		{
			get { return _spacings; }
			set
			{
				if (value == null)
					throw new ArgumentNullException();
				_spacings = value;
			}
		}

		public Paddings Paddings
		{
			get { return _paddings; }
			set
			{
				if (value == null)
					throw new ArgumentNullException();
				_paddings = value;
			}
		}

		public Background Background
		{
			get { return _background; }
			set
			{
				if (value == null)
					throw new ArgumentNullException();
				_background = value;
			}
		}

		public int ColSpan
		{
			get { return _colSpan; }
			set
			{
				// Values below 1 are rejected, so a cell always spans at least one column.
				if (value < 1)
					throw new ArgumentOutOfRangeException(null, "[1, ...]");
				_colSpan = value;
			}
		}

		public float ActiveWidth
		{
			get { return _activeWidth; }
			set { _activeWidth = value; }
		}

		#endregion

		#region methods

		/// <summary>
		/// Assigns the parsed result straight to the field, without the property's null check.
		/// </summary>
		public void SetAlignment(string value)
		{
			_alignment = ContentAlignment.Parse(value);
		}

		public void SetBorders(string value)
		{
			_borders = Obmevel.Report.Borders.Parse(value);
		}

		public void SetSpacings(string value)
		{
			_spacings = Obmevel.Report.Spacings.Parse(value);
		}

		public void SetPaddings(string value)
		{
			_paddings = Obmevel.Report.Paddings.Parse(value);
		}

		public void SetBackground(string value)
		{
			_background = Obmevel.Report.Background.Parse(value);
		}

		/// <summary>
		/// Does nothing here; subclasses override it to position content within the cell.
		/// </summary>
		public virtual void Align(Area area)
		{

		}

		/// <summary>
		/// Clears the width measured so far before the base reset.
		/// </summary>
		public override void Reset()
		{
			_activeWidth = 0F;
			base.Reset();
		}

		#endregion
	}

	#endregion
}
