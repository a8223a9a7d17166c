/*
 * Holds five formatting settings for a column. Each setting is created by the constructor, and
 * every setter rejects null, so none of them can ever be null. Apply assigns all five to a given
 * column.
 */
using System;

namespace Obmevel.Report.Flow
{
	public partial class Pattern
	{
		public partial class ColumnPattern
		{
			public ColumnPattern()
			{
				_alignment = new ContentAlignment();
				_borders = new Borders();
				_spacings = new Spacings();
				_paddings = new Paddings();
				_background = new Background();
			}

			public ContentAlignment Alignment
			{
				get { return _alignment; }
				set
				{
					// Rejecting null here keeps Apply from ever handing a null setting to a
					// column.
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

			/// <summary>
			/// Assigns the pattern's current alignment, borders, spacings, paddings and background
			/// to the column, in that order; the column must not be null.
			/// </summary>
			public void Apply(IColumn column)
			{
				if (column == null)
					throw new ArgumentNullException("column");

				column.Alignment = _alignment;
				column.Borders = _borders;
				column.Spacings = _spacings;
				column.Paddings = _paddings;
				column.Background = _background;
			}
		}
	}
}
