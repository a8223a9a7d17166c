/*
 * Lays out one quick-table row: each cell gets the summed width of the columns it spans and is
 * measured side by side in the parent composition, then every cell area is sized to the tallest
 * cell. Measure is a resumable state machine kept in _state across calls; breakable layout runs
 * only for normal-mode auto-height rows, while other heights and flush modes place all cells at
 * once. It returns BreakBefore to be retried on a fresh composition, ContentBreak when a cell was
 * split, and Ok when done. Stretch and the height alignment rely on the row's areas sitting
 * contiguously at the end of the composition content.
 */
using System;
using System.Diagnostics;
using Obmevel.Report.Projection;
using Obmevel.Graphics;

namespace Obmevel.Report.QuickTable
{
	internal class Row : Element, IRow
	{
		protected QuickTable _table;
		protected Height _height;
		protected CellCollection _cells;
		protected bool _keepSolid;
		protected bool _keepWithNext;
		/// <summary>
		/// Height this row used in its last measure pass, zero after Reset.
		/// </summary>
		protected float _activeHeight;

		public Row(Report report, QuickTable table)
			: base(report)
		{
			_table = table;
			_height = new AutoHeight();
			_cells = new CellCollection();
		}

		public override ElementType Type
		{
			get
			{
				return ElementType.QuickTableRow;
			}
		}

		public QuickTable Table
		{
			get
			{
				return _table;
			}
		}

		public Height Height
		{
			get
			{
				return _height;
			}
			set
			{
				// Null is refused because Measure switches on the height's type.
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				_height = value;
			}
		}

		public CellCollection Cells
		{
			get
			{
				return _cells;
			}
		}

		public bool KeepSolid
		{
			get
			{
				return _keepSolid;
			}
			set
			{
				_keepSolid = value;
			}
		}

		public bool KeepWithNext
		{
			get
			{
				return _keepWithNext;
			}
			set
			{
				_keepWithNext = value;
			}
		}

		public float ActiveHeight
		{
			get
			{
				return _activeHeight;
			}
			set
			{
				_activeHeight = value;
			}
		}

		public void SetHeight(string value)
		{
			// Parse and set height
			_height = Obmevel.Report.Height.Parse(value);
		}

		/// <summary>
		/// Each AddCell overload creates a cell bound to this row and appends it, so list order is
		/// column order during layout.
		/// </summary>
		public IContainerCell AddCell()
		{
			// Create new container cell
			ContainerCell cell = new ContainerCell(_report, this);

			// Add to cells
			this._cells.Add(cell);

			return cell;
		}

		public ITextCell AddCell(string text)
		{
			if (text == null)
			{
				throw new ArgumentNullException("text");
			}

			// Create new text cell
			TextCell cell = new TextCell(_report, this, text);

			// Add to cells
			this._cells.Add(cell);

			return cell;
		}

		public IImageCell AddCell(Graphics.Image image)
		{
			if (image == null)
			{
				throw new ArgumentNullException("image");
			}

			// Create new image cell
			ImageCell cell = new ImageCell(_report, this, image);

			// Add to cells
			this._cells.Add(cell);

			return cell;
		}

		public override MeasureResult Measure(Composition composition, IGraphics graphics, MeasureMode mode)
		{
			// Determine available height
			float localHeight = 0;
			// Fixed uses its value; Relative takes a percentage of the parent's residual height,
			// e.g. 25 of 400 gives 100, then applies any constraint; Max takes all of it; Auto
			// stays zero. Negatives are clamped to zero below.
			switch (_height.Type)
			{
				case HeightType.Fixed:
					localHeight = ((FixedHeight)_height).Value;
					break;
				case HeightType.Relative:
					RelativeHeight r = (RelativeHeight)_height;
					localHeight = composition.ResidualHeight * r.Value / 100;
					if (r.Constraint != null)
					{
						localHeight = r.Constraint.Apply(localHeight);
					}
					break;
				case HeightType.Max:
					localHeight = composition.ResidualHeight;
					break;
			}
			if (localHeight < 0)
			{
				localHeight = 0;
			}

			while (true)
			{
				switch (_state)
				{
				case MeasureState.Start:
					_freshBreak = false;
					switch (mode)
					{
					case MeasureMode.Normal:
						_state = MeasureState.CheckOffset;
						continue;
					case MeasureMode.Flush:
					case MeasureMode.MasterFlush:
						_state = MeasureState.Create;
						continue;
					}
					break;

				case MeasureState.FreshBreak:
					_freshBreak = true;
					switch (mode)
					{
					case MeasureMode.Normal:
						_state = MeasureState.CheckOffset;
						continue;
					case MeasureMode.Flush:
					case MeasureMode.MasterFlush:
						_state = MeasureState.Create;
						continue;
					}
					break;

				case MeasureState.CheckOffset:
					float height = 0;
					// Auto rows add nothing here, so they always pass this check and only find
					// they don't fit while laying out cells.
					if (_height.Type != HeightType.Auto)
					{
						height += localHeight;
					}
					if (composition.ResidualHeight < height)
					{
						// Restart on next composition
						_state = MeasureState.FreshBreak;
						return MeasureResult.BreakBefore;
					}
					_state = MeasureState.Create;
					continue;

				case MeasureState.Create:
					// The scene is saved and moved below the rows already placed; every exit from
					// Layout and Flush restores it, which also undoes the per-cell Left shifts.
					composition.SaveScene();
					composition.Scene.Top += composition.ActiveHeight;
					composition.Scene.Height = composition.ResidualHeight;
					// Only normal-mode auto rows may break; every other case goes to Flush, which
					// places all cells without breaking.
					if ((mode == MeasureMode.Normal) && (_height.Type == HeightType.Auto))
					{
						_state = MeasureState.Layout;
						continue;
					}
					_state = MeasureState.Flush;
					continue;

				case MeasureState.Layout:
					// Measure cells
					int offset = composition.Content.Count;
					bool result = false;
					bool checkResult = false;
					float measuredHeight = 0;
					bool empty = true;
					int markerColumn = 0;
					int countColumn = _table.Columns.Count;
					for (int markerCell = 0, countCell = _cells.Count; !result && (markerCell < countCell); markerCell++)
					{
						// Measure cell
						Cell cell = _cells[markerCell];
						if (!cell.Measured)
						{
							// Calculate available width
							float width = 0;
							// Sums the widths of the spanned columns, stopping at the last column:
							// with columns 50, 60, 70, a span of 2 starting at column 1 gets 130,
							// and a span of 5 there still gets 130.
							for (int j = 0, countJ = cell.ColSpan; j < countJ && markerColumn < countColumn; markerColumn++, j++)
							{
								width += _table.Columns[markerColumn];
							}
							cell.ActiveWidth = width;

							// Measure the cell
							MeasureResult measureResult = cell.Measure(composition, graphics, MeasureMode.Normal);
							switch (measureResult)
							{
							// BreakBefore comes back with no area added, which is why the last
							// area is only read when result is false.
							case MeasureResult.BreakBefore:
								result = true;
								break;
							case MeasureResult.ContentBreak:
								checkResult = true;
								break;
							}
							if (!result)
							{
								// Add to cells
								Area cellArea = composition.Content[composition.Content.Count - 1];
								if (!cellArea.Empty)
								{
									// Row height is the tallest non-empty cell counted with its
									// spacings.
									float height2 = cellArea.Height + cellArea.Spacings.Top + cellArea.Spacings.Bottom;
									if (measuredHeight < height2)
									{
										measuredHeight = height2;
									}
									empty = false;
								}
							}
						}
						else
						{
							// Skip spanned columns
							markerColumn += cell.ColSpan;

							// Add offsets to cell
							Area area = new Area();
							// A cell whose Measured flag is set gets a placeholder area with its
							// borders and background but no content, keeping one area per cell for
							// the height alignment below.
							area.Left = composition.Scene.Left + cell.Spacings.Left;
							area.Top = composition.Scene.Top + cell.Spacings.Top;
							area.Width = cell.ActiveWidth - cell.Spacings.Left - cell.Spacings.Right;
							area.Borders = cell.Borders;
							area.Spacings = cell.Spacings;
							area.Paddings = cell.Paddings;
							area.Background = cell.Background;
							composition.Content.Add(area);
							area.Parent = composition;
						}
						composition.Scene.Left += cell.ActiveWidth;
					}
					// A keep-solid row not at a fresh start treats a split cell as a reason to
					// move the whole row.
					if ((!_freshBreak) && _keepSolid)
					{
						if (checkResult)
						{
							result = true;
						}
					}
					if (result)
					{
						// Rollback: cells reset, this row's areas removed, scene restored. Not at
						// a fresh start, the row asks to be retried on the next composition;
						// already fresh, a retry would fail again, so it falls through to Flush
						// and forces the row out.
						Reset();
						composition.Content.RemoveRange(offset, composition.Content.Count - offset);
						composition.RestoreScene();
						if (!_freshBreak)
						{
							_state = MeasureState.FreshBreak;
							return MeasureResult.BreakBefore;
						}
						composition.SaveScene();
						composition.Scene.Top += composition.ActiveHeight;
						composition.Scene.Height = composition.ResidualHeight;
						_state = MeasureState.Flush;
						continue;
					}
					if (empty)
					{
						// Remove row
						composition.Content.RemoveRange(offset, composition.Content.Count - offset);
					}
					else
					{
						// Align cell height
						for (int l = offset, countL = composition.Content.Count; l < countL; l++)
						{
							// Areas from offset match cells one to one, so each is sized to the
							// row height less its own spacings and then aligned by its cell.
							Cell cell = _cells[l - offset];
							Area area = composition.Content[l];
							area.Height = measuredHeight - area.Spacings.Top - area.Spacings.Bottom;
							area.ResetScene();
							cell.Align(area);
						}
						composition.ActiveHeight += measuredHeight;
					}
					_activeHeight = measuredHeight;
					composition.RestoreScene();
					// A split cell leaves the row in FreshBreak so the next call continues the
					// remaining content on a new composition.
					if (checkResult)
					{
						_state = MeasureState.FreshBreak;
						return MeasureResult.ContentBreak;
					}
					_state = MeasureState.End;
					continue;

				case MeasureState.Flush:
					// Measure cells
					int offset2 = composition.Content.Count;
					float measuredHeight2 = 0;
					bool empty2 = true;
					int markerColumn2 = 0;
					int countColumn2 = _table.Columns.Count;
					for (int markerCell = 0, countCell = _cells.Count; markerCell < countCell; markerCell++)
					{
						// Measure cell
						Cell cell = _cells[markerCell];
						// Stays true unless the cell's own measure added an area, so every cell
						// still ends with exactly one area, a placeholder if needed.
						bool addItem = true;

						if (!cell.Measured)
						{
							// Calculate available width
							float width = 0;
							for (int j = 0, countJ = cell.ColSpan; j < countJ && markerColumn2 < countColumn2; markerColumn2++, j++)
							{
								width += _table.Columns[markerColumn2];
							}
							cell.ActiveWidth = width;

							// Measure the cell
							int cellOffset = composition.Content.Count;
							cell.Measure(composition, graphics, MeasureMode.MasterFlush);

							int afterCount = composition.Content.Count;
							if (cellOffset < afterCount)
							{
								// Add to cells
								Area cellArea = composition.Content[composition.Content.Count - 1];
								if (!cellArea.Empty)
								{
									float height2 = cellArea.Height + cellArea.Spacings.Top + cellArea.Spacings.Bottom;
									if (measuredHeight2 < height2)
									{
										measuredHeight2 = height2;
									}
									empty2 = false;
								}

								addItem = false;
							}
						}
						else
						{
							// Skip spanned columns
							markerColumn2 += cell.ColSpan;
						}

						if (addItem)
						{
							// Add offsets to cell
							Area area = new Area();
							area.Left = composition.Scene.Left + cell.Spacings.Left;
							area.Top = composition.Scene.Top + cell.Spacings.Top;
							area.Width = cell.ActiveWidth - cell.Spacings.Left - cell.Spacings.Right;
							area.Borders = cell.Borders;
							area.Spacings = cell.Spacings;
							area.Paddings = cell.Paddings;
							area.Background = cell.Background;
							composition.Content.Add(area);
							area.Parent = composition;
						}
						composition.Scene.Left += cell.ActiveWidth;
					}
					if (empty2)
					{
						// Remove row
						composition.Content.RemoveRange(offset2, composition.Content.Count - offset2);
					}
					else
					{
						// Align cell height
						if (_height.Type != HeightType.Auto)
						{
							// A non-auto height replaces the measured one here, which is how
							// fixed, relative and max rows get their height.
							measuredHeight2 = localHeight;
						}
						for (int l = offset2, countL = composition.Content.Count; l < countL; l++)
						{
							Cell cell = _cells[l - offset2];
							Area area = composition.Content[l];
							area.Height = measuredHeight2 - area.Spacings.Top - area.Spacings.Bottom;
							area.ResetScene();
							cell.Align(area);
						}
						composition.ActiveHeight += measuredHeight2;
					}
					_activeHeight = measuredHeight2;
					composition.RestoreScene();

					_state = MeasureState.End;
					continue;

				case MeasureState.End:
					return MeasureResult.Ok;
				}
			}
		}

		public void Stretch(Composition composition)
		{
			// Extends each of the last areas, one per cell, down to the scene bottom and realigns
			// the cells; this assumes the row's areas are the newest in the composition.
			float bottom = composition.Scene.Top + composition.Scene.Height;
			int offset = composition.Content.Count - _cells.Count;
			foreach (Cell cell in _cells)
			{
				Area area = composition.Content[offset];
				area.Height = bottom - area.Top - area.Spacings.Bottom;
				area.ResetScene();
				cell.Align(area);
				offset++;
			}
		}

		public override void Reset()
		{
			// Reset all cells
			foreach (Cell cell in _cells)
			{
				cell.Reset();
			}
			// Clearing the height lets a repeated layout start from zero.
			_activeHeight = 0;

			base.Reset();
		}

		public override void Process(Visitor visitor)
		{
			visitor.Process(this);
			foreach (Cell cell in _cells)
			{
				cell.Process(visitor);
			}
			visitor.Exit(this);
		}
	}
}
