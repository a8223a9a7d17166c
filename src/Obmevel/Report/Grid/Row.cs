/*
 * Models one grid row that owns its cells, a height rule and vertical spacings, gives per-column
 * width bounds, and lays its cells out into a composition. AdjustBounds walks the grid's columns
 * and pairs each one with either a new cell or a cell still spanning down from an earlier row. It
 * then widens that column's BoundsManager entry. Measure is a resumable state machine driven by
 * the inherited _state and _freshBreak fields. It can ask for a break before the row, split the
 * row with ContentBreak, or flush it, and it records cells that reach into later rows in the
 * SpanManager.
 */
using System;

using Obmevel.Report.Projection;

namespace Obmevel.Report.Grid
{
	internal class Row : Element, IRow
	{
		/// <summary>
		/// Owning grid; supplies the columns and the optional pattern applied to new cells.
		/// </summary>
		protected Grid _grid;
		/// <summary>
		/// Height rule; it starts as AutoHeight, so Measure sizes the row from its cell contents
		/// unless a caller sets another rule.
		/// </summary>
		protected Height _height;
		protected VerticalSpacings _spacings;
		protected CellCollection _cells;
		/// <summary>
		/// When set, a row that only partly fits in Layout is moved whole to a fresh area instead
		/// of being split, unless it already starts on one.
		/// </summary>
		protected bool _keepSolid;
		protected bool _keepWithNext;
		/// <summary>
		/// Height the row got from its last Layout or Flush pass, without spacings; Reset sets it
		/// back to zero.
		/// </summary>
		protected float _activeHeight;

		public Row(Report report, Grid grid) :
			base(report)
		{
			_grid = grid;
			_height = new AutoHeight();
			_spacings = new VerticalSpacings();
			_cells = new CellCollection();
		}

		public override ElementType Type
		{
			get { return ElementType.GridRow; }
		}

		public Grid Grid
		{
			get { return _grid; }
		}

		public Height Height
		{
			get { return _height; }
			set
			{
				// Null is refused so that Measure can always read the height type.
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				_height = value;
			}
		}

		public VerticalSpacings Spacings
		{
			get { return _spacings; }
			set
			{
				// Null is refused because Measure reads Top and Bottom on every pass.
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				_spacings = value;
			}
		}

		public CellCollection Cells
		{
			get { return _cells; }
		}

		public bool KeepSolid
		{
			get { return _keepSolid; }
			set { _keepSolid = value; }
		}

		public bool KeepWithNext
		{
			get { return _keepWithNext; }
			set { _keepWithNext = value; }
		}

		public float ActiveHeight
		{
			get { return _activeHeight; }
			set { _activeHeight = value; }
		}

		public void SetHeight(string value)
		{
			// Replaces the height rule with the result of Height.Parse; parsing failures are left
			// to that method.
			_height = Obmevel.Report.Height.Parse(value);
		}

		public void SetSpacings(string value)
		{
			_spacings = VerticalSpacings.Parse(value);
		}

		/// <summary>
		/// The new cell is styled from the grid pattern before it is added, and it is returned so
		/// the caller can adjust it further.
		/// </summary>
		public ICell AddCell()
		{
			Cell cell = new Cell(_report, this);
			ApplyPattern(cell);
			_cells.Add(cell);
			return cell;
		}

		/// <summary>
		/// Divider overrides this to use the pattern's divider cell settings instead.
		/// </summary>
		protected virtual void ApplyPattern(ICell cell)
		{
			if (_grid.Pattern != null)
			{
				_grid.Pattern.Row.Cell.Apply(cell);
			}
		}

		/// <summary>
		/// Raises each column's BoundsManager entry to the minimum and maximum width this row needs
		/// there. Columns are matched to cells from left to right, and entries only ever grow, so
		/// calling this for every row leaves the widest requirement per column. It stops silently
		/// when a column that should be filled from an earlier row has no stored cell.
		/// </summary>
		public void AdjustBounds(Composition composition, Obmevel.Graphics.IGraphics graphics, BoundsManager boundsManager)
		{
			ColumnCollection columns = _grid.Columns;
			int cellIterator = 0;
			int cellCount = _cells.Count;
			int columnIterator = 0;
			int columnCount = columns.Count;
			while (columnIterator < columnCount)
			{
				Cell cell = null;
				Column column = columns[columnIterator];
				BoundsManager.Entry entry = boundsManager[columnIterator];
				int colspan = 1, skipcounter = 1;
				// A positive SkipCounter means a cell from an earlier row still covers this
				// column; once this row runs out of cells, the stored cell fills the remaining
				// columns too.
				if (entry.SkipCounter > 0 || cellIterator >= cellCount)
				{
					cell = entry.Cell;
					if (cell == null)
					{
						return; // something wrong!
					}
					colspan = cell.ColSpan;
					skipcounter = entry.SkipCounter;
				}
				else
				{
					if (cellIterator >= cellCount)
					{
						return; // something wrong!
					}
					cell = _cells[cellIterator];
					colspan = cell.ColSpan;
					// A new cell's row span becomes the skip counter stored for each column it
					// covers.
					skipcounter = cell.RowSpan;
					cellIterator++;
				}
				if (colspan == 1)
				{
					// Single-column case: the bounds come from the column's own width rule, and
					// the spacing s is added to both values afterwards.
					float total_min_width = 0;
					float total_max_width = 0;
					float s = column.Spacings.Left + column.Spacings.Right;
					switch (column.Width.Type)
					{
						case WidthType.Fixed:
							{
								total_min_width = ((FixedWidth)column.Width).Value;
								total_max_width = total_min_width;
							}
							break;
						case WidthType.Relative:
							{
								// Example: scene width 500, spacings 5 and 5, value 20 gives a max
								// of (500 - 10) * 0.2 = 98, then 108 once spacing is added; the
								// min stays 0 unless the constraint raises it.
								RelativeWidth width = (RelativeWidth)column.Width;
								total_max_width = composition.Scene.Width - s;
								total_max_width *= width.Value / 100f;
								if (width.Constraint != null)
								{
									total_min_width = width.Constraint.Apply(total_min_width);
									total_max_width = width.Constraint.Apply(total_max_width);
								}
							}
							break;
						case WidthType.Max:
							{
								total_max_width = composition.Scene.Width - s;
							}
							break;
						case WidthType.Auto:
							{
								// Only auto columns measure the cell's content.
								Bounds bounds = cell.GetBounds(composition, graphics);
								total_min_width = bounds.Min;
								total_max_width = bounds.Max;
							}
							break;
					}
					total_min_width += s;
					total_max_width += s;
					// The entry records which cell fills this column and how many rows it covers.
					entry.SkipCounter = skipcounter;
					entry.Cell = cell;
					// Keep the largest requirement seen for this column across all rows.
					if (entry.Min < total_min_width)
					{
						entry.Min = total_min_width;
					}
					if (entry.Max < total_max_width)
					{
						entry.Max = total_max_width;
					}
					++columnIterator;
				}
				else
				{
					// Spanning cell: first sum what the non-auto columns of the span provide, then
					// share the rest of the cell's maximum width equally among its auto columns.
					float total_fixed = 0;
					float total_spacings = 0;
					float max_column_width = 0;
					int colspan_counter = 0;
					int auto_count = 0;
					for (int i = columnIterator; colspan_counter < colspan && i < columnCount; ++i, ++colspan_counter)
					{
						column = columns[i];
						float s = column.Spacings.Left + column.Spacings.Right;
						switch (column.Width.Type)
						{
							case WidthType.Fixed:
								{
									total_fixed += ((FixedWidth)column.Width).Value + s;
								}
								break;
							case WidthType.Relative:
								{
									RelativeWidth width = (RelativeWidth)column.Width;
									float col = (composition.Scene.Width - s) * width.Value / 100f;
									if (width.Constraint != null)
									{
										col = width.Constraint.Apply(col);
									}
									total_fixed += col + s;
								}
								break;
							case WidthType.Max:
								{
									total_fixed += composition.Scene.Width;
								}
								break;
							// For auto columns, only the outer spacings of the span count: the
							// left spacing of its first column and the right spacing of its last.
							case WidthType.Auto:
								{
									++auto_count;
									if (colspan_counter == 0)
									{
										total_spacings += column.Spacings.Left;
									}
									if (colspan_counter == colspan - 1)
									{
										total_spacings += column.Spacings.Right;
									}
								}
								break;
						}
					}
					if (auto_count > 0)
					{
						// Example: cell max 300, first column auto with left spacing 4, a fixed
						// 100 column with spacings 5 and 5, last column auto with right spacing 6.
						// This gives (300 + 10 - 110) / 2 = 100 per auto column.
						max_column_width = (cell.GetBounds(composition, graphics).Max + total_spacings - total_fixed) / auto_count;
					}
					// Clamped because the non-auto columns may already be wider than the cell
					// needs.
					if (max_column_width < 0f)
					{
						max_column_width = 0f;
					}
					colspan_counter = 0;
					// Second pass over the same columns; it advances columnIterator past the whole
					// span and stops early if the span runs past the last column.
					for (; colspan_counter < colspan && columnIterator < columnCount; ++columnIterator, ++colspan_counter)
					{
						column = columns[columnIterator];
						entry = boundsManager[columnIterator];
						float total_min_width = 0f;
						float total_max_width = 0f;
						float s = column.Spacings.Left + column.Spacings.Right;
						switch (column.Width.Type)
						{
							case WidthType.Fixed:
								{
									total_min_width = ((FixedWidth)column.Width).Value;
									total_max_width = total_min_width;
								}
								break;
							case WidthType.Relative:
								{
									RelativeWidth width = (RelativeWidth)column.Width;
									total_max_width = composition.Scene.Width - s;
									total_max_width *= width.Value / 100f;
									if (width.Constraint != null)
									{
										total_min_width = width.Constraint.Apply(total_min_width);
										total_max_width = width.Constraint.Apply(total_max_width);
									}
								}
								break;
							case WidthType.Max:
								{
									total_max_width = composition.Scene.Width - s;
								}
								break;
							case WidthType.Auto:
								{
									// Subtracting s here and adding it back below makes an auto
									// column's max exactly its share, while its min is just its
									// spacing.
									total_max_width = max_column_width - s;
								}
								break;
						}
						total_min_width += s;
						total_max_width += s;
						entry.SkipCounter = skipcounter;
						entry.Cell = cell;
						if (entry.Min < total_min_width)
						{
							entry.Min = total_min_width;
						}
						if (entry.Max < total_max_width)
						{
							entry.Max = total_max_width;
						}
					}
				}
			}
		}

		/// <summary>
		/// Entry point without span tracking.
		/// </summary>
		public override MeasureResult Measure(Composition composition, Obmevel.Graphics.IGraphics graphics, MeasureMode mode)
		{
			return Measure(composition, graphics, mode, null);
		}

		/// <summary>
		/// Lays the row out into composition.Content below composition.ActiveHeight and resumes
		/// from _state. It returns BreakBefore when the row must move to a fresh area, ContentBreak
		/// when part of the row was placed and the rest continues on the next call, and Ok when
		/// done. Non-auto heights resolve to active_height first; Auto leaves it at 0.
		/// </summary>
		public MeasureResult Measure(Composition composition, Obmevel.Graphics.IGraphics graphics, MeasureMode mode, SpanManager spanManager)
		{
			float active_height = 0;
			switch (_height.Type)
			{
				case HeightType.Fixed:
					{
						active_height = ((FixedHeight)_height).Value;
					}
					break;
				// Example: residual 400, spacings 10 and 10, value 50 gives (400 - 20) * 0.5 = 190
				// before any constraint.
				case HeightType.Relative:
					{
						RelativeHeight height = (RelativeHeight)_height;
						active_height = composition.ResidualHeight - _spacings.Top - _spacings.Bottom;
						active_height *= height.Value / 100f;
						if (height.Constraint != null)
						{
							active_height = height.Constraint.Apply(active_height);
						}
					}
					break;
				case HeightType.Max:
					{
						active_height = composition.ResidualHeight - _spacings.Top - _spacings.Bottom;
					}
					break;
			}
			// If there is no enough space then active height is not less than zero.
			if (active_height < 0f)
			{
				active_height = 0f;
			}
			// Each pass handles one state; an early return leaves _state set so the next call
			// resumes from there.
			while (_state != MeasureState.End)
			{
				switch (_state)
				{
					// Start clears _freshBreak; flush modes skip the fit check and go straight to
					// Create.
					case MeasureState.Start:
						{
							_freshBreak = false;
							switch (mode)
							{
								case MeasureMode.Normal:
									{
										_state = MeasureState.CheckOffset;
									}
									break;
								case MeasureMode.Flush:
								case MeasureMode.MasterFlush:
									{
										_state = MeasureState.Create;
									}
									break;
							}
						}
						break;
					// Reached after a break, so the row now begins a fresh area; later rollbacks
					// use this to flush instead of breaking again.
					case MeasureState.FreshBreak:
						{
							_freshBreak = true;
							switch (mode)
							{
								case MeasureMode.Normal:
									{
										_state = MeasureState.CheckOffset;
									}
									break;
								case MeasureMode.Flush:
								case MeasureMode.MasterFlush:
									{
										_state = MeasureState.Create;
									}
									break;
							}
						}
						break;
					case MeasureState.CheckOffset:
						{
							// Fixed, relative and max rows need their whole height plus spacings;
							// auto rows only need the spacings here.
							float offset = _spacings.Top + _spacings.Bottom;
							if (_height.Type != HeightType.Auto)
							{
								offset += active_height;
							}
							// Example: residual 30 with spacings 10 and 10 and a fixed height 20
							// needs 40, so the row breaks and resumes at FreshBreak.
							if (composition.ResidualHeight < offset)
							{
								_state = MeasureState.FreshBreak;
								return MeasureResult.BreakBefore;
							}
							_state = MeasureState.Create;
						}
						break;
					case MeasureState.Create:
						{
							// The scene is saved so every exit path can restore it; the row's box
							// sits below the content already placed, inside its spacings.
							composition.SaveScene();
							composition.Scene.Top += composition.ActiveHeight + _spacings.Top;
							composition.Scene.Height = composition.ResidualHeight - _spacings.Top - _spacings.Bottom;
							// Only auto-height rows in Normal mode get a tentative layout; other
							// heights and the flush modes go to Flush.
							if (mode == MeasureMode.Normal && _height.Type == HeightType.Auto)
							{
								_state = MeasureState.Layout;
							}
							else
							{
								_state = MeasureState.Flush;
							}
						}
						break;
					// Tentative layout: cells are measured in Normal mode, their areas are
					// appended after oldCount so they can be removed on rollback, and per-column
					// span entries are built in residual.
					case MeasureState.Layout:
						{
							int oldCount = composition.Content.Count;
							bool contentbreak = false, less_growing = false;
							bool all_cells_are_zero = true;
							int cellIterator = 0;
							int cellCount = _cells.Count;
							ColumnCollection columns = _grid.Columns;
							int columnIterator = 0;
							int columnCount = columns.Count;
							// One slot per column. The first column of a cell holds the entry that
							// receives its area, and later columns of the span get entries without
							// one.
							SpanManager.Entry[] residual = new SpanManager.Entry[columnCount];
							while (contentbreak == false && columnIterator < columnCount)
							{
								Column column = null;
								SpanManager.Entry entry = null;
								Cell cell = null;
								Area area = null;
								if (spanManager != null)
								{
									entry = spanManager[columnIterator];
								}
								int colspan = 1, skipcounter = 1;
								bool used = false;
								bool spanned = false;
								if (entry != null)
								{
									if (entry.SkipCounter > 0 || cellIterator >= cellCount)
									{
										cell = entry.Cell;
										if (cell == null)
										{
											break;
										}
										colspan = cell.ColSpan;
										skipcounter = entry.SkipCounter;
										// A spanning cell ending in this row (SkipCounter 1) that
										// is still unmeasured while the span manager reports no
										// fresh break means the row cannot fully grow here.
										if (cell.Measured == false && spanManager.FreshBreak == false && entry.SkipCounter == 1)
										{
											less_growing = true;
										}
										// When this branch is taken, used stays false, so the code
										// below measures the cell or, if it is already measured,
										// gives it a bare area.
										if ((cell.Measured == false || spanManager.FreshBreak == true) && spanManager.BreakAhead == false)
										{
											// Will measure later.
										}
										else
										{
											// Reuse the area stored for the spanning cell instead
											// of measuring it again.
											used = true;
											area = entry.Area;
											// Already measured.
										}
										spanned = true;
									}
								}
								if (spanned == false)
								{
									// No cells are left, so the remaining columns stay empty.
									if (cellIterator >= cellCount)
									{
										break;
									}
									else
									{
										cell = _cells[cellIterator];
										colspan = cell.ColSpan;
										skipcounter = cell.RowSpan;
										cellIterator++;
									}
								}
								entry = null;
								float active_width = 0f;
								int colspan_counter = 0;
								// Walk the columns of this cell's span and build its width from
								// the column widths plus the inner spacings between them.
								for (; colspan_counter < colspan && columnIterator < columnCount; ++columnIterator, ++colspan_counter)
								{
									column = columns[columnIterator];
									if (entry == null)
									{
										entry = new SpanManager.Entry(skipcounter, cell, null);
										residual[columnIterator] = entry;
									}
									else
									{
										residual[columnIterator] = new SpanManager.Entry(skipcounter, cell, null);
									}
									if (colspan_counter == 0)
									{
										// Only the span's first left spacing shifts the scene; the
										// last right spacing is added after the cell.
										composition.Scene.Left += column.Spacings.Left;
									}
									active_width += column.ActiveWidth;
									// Example: two spanned columns of width 100 and 80, each with
									// spacings 5 and 5, give 100 + 5 + 80 + 5 = 190; the outer
									// spacings are left out.
									if (colspan_counter < colspan - 1)
									{
										active_width += column.Spacings.Right;
									}
									if (colspan_counter > 0)
									{
										active_width += column.Spacings.Left;
									}
								}
								if (used == false)
								{
									if (cell.Measured == false)
									{
										cell.ActiveWidth = active_width;
										// BreakBefore from a cell aborts the row; ContentBreak
										// means the cell was only partly placed.
										MeasureResult result = cell.Measure(composition, graphics, MeasureMode.Normal);
										switch (result)
										{
											case MeasureResult.BreakBefore:
												{
													contentbreak = true;
												}
												break;
											case MeasureResult.ContentBreak:
												{
													less_growing = true;
												}
												break;
										}
										if (contentbreak == false)
										{
											// The last content item is taken as the cell's area,
											// which relies on the cell's Measure having appended
											// one.
											area = composition.Content[composition.Content.Count - 1];
											if (area.Empty == false)
											{
												all_cells_are_zero = false;
											}
										}
									}
									else
									{
										// Create area for cell.
										area = new Area();
										// An already measured cell gets an area with its borders,
										// paddings and background but no content.
										area.Left = composition.Scene.Left;
										area.Top = composition.Scene.Top;
										area.Width = cell.ActiveWidth;
										area.Borders = cell.Borders;
										area.Paddings = cell.Paddings;
										area.Background = cell.Background;
										composition.Content.Add(area);
										area.Parent = composition;
									}
								}
								if (entry != null)
								{
									entry.Area = area;
								}
								// Here column is the last column of the span, so its right spacing
								// separates this cell from the next.
								composition.Scene.Left += cell.ActiveWidth + column.Spacings.Right;
							}
							// A keep-solid row that does not fully fit moves whole to a fresh
							// area, unless it already starts one.
							if (_freshBreak == false && _keepSolid)
							{
								if (less_growing == true)
								{
									contentbreak = true;
								}
							}
							if (all_cells_are_zero)
							{
								// It's better to rollback all content because all cells have zero height.
								if (less_growing == true)
								{
									contentbreak = true;
								}
							}
							// Rollback resets the cells, removes this row's areas and restores the
							// scene. If the row is already on a fresh area it is flushed instead,
							// so it is forced in rather than breaking again.
							if (contentbreak == true)
							{
								Reset();
								composition.Content.RemoveRange(oldCount, composition.Content.Count - oldCount);
								composition.RestoreScene();
								if (_freshBreak)
								{
									_state = MeasureState.Flush;
								}
								else
								{
									_state = MeasureState.FreshBreak;
									return MeasureResult.BreakBefore;
								}
							}
							else
							{
								if (all_cells_are_zero)
								{
									// Remove all created empty areas.
									composition.Content.RemoveRange(oldCount, composition.Content.Count - oldCount);
								}
								else if (spanManager != null)
								{
									// With span tracking, residual entries replace the manager's
									// entries column by column, and columns with no entry here
									// keep their old one.
									columnIterator = 0;
									foreach (SpanManager.Entry entry1 in residual)
									{
										if (entry1 != null)
										{
											spanManager[columnIterator] = entry1;
										}
										columnIterator++;
									}
								}
								else
								{
									// Evaluate height of all cells
									float row_height = composition.Scene.Top;
									// Without a span manager, the row's height reaches the lowest
									// bottom among its cell areas, and every area is then
									// stretched to it and realigned.
									foreach (SpanManager.Entry entry1 in residual)
									{
										if (entry1 != null && entry1.Cell != null && entry1.Area != null)
										{
											Area area = entry1.Area;
											float bottom = area.Top + area.Height;
											if (row_height < bottom)
											{
												row_height = bottom;
											}
										}
									}
									foreach (SpanManager.Entry entry1 in residual)
									{
										if (entry1 != null && entry1.Cell != null && entry1.Area != null)
										{
											Cell cell = entry1.Cell;
											Area area = entry1.Area;
											area.Height = row_height - area.Top;
											Composition comp = area as Composition;
											if (comp != null)
											{
												comp.ResetScene();
												Composition.AlignHorizontal(comp, cell.Alignment, Layout.Vertical);
												Composition.AlignVertical(comp, cell.Alignment, Layout.Vertical);
											}
										}
									}
									// The height is measured from the row's top and excludes
									// spacings.
									_activeHeight = row_height - composition.Scene.Top;
								}
								composition.RestoreScene();
								// Partly placed: report ContentBreak and resume at FreshBreak for
								// the rest.
								if (less_growing == true)
								{
									_state = MeasureState.FreshBreak;
									return MeasureResult.ContentBreak;
								}
								else
								{
									_state = MeasureState.End;
								}
							}
						}
						break;
					// Final placement: cells are placed whatever space remains. Single-row cells
					// are measured in MasterFlush, and cells spanning more rows use Normal unless
					// the row itself is master-flushed.
					case MeasureState.Flush:
						{
							int oldCount = composition.Content.Count;
							bool all_cells_are_zero = true;
							float max_height = 0f;
							int cellIterator = 0;
							int cellCount = _cells.Count;
							ColumnCollection columns = _grid.Columns;
							int columnIterator = 0;
							int columnCount = columns.Count;
							SpanManager.Entry[] residual = new SpanManager.Entry[columnCount];
							while (columnIterator < columnCount)
							{
								Column column = null;
								SpanManager.Entry entry = null;
								Cell cell = null;
								Area area = null;
								if (spanManager != null)
								{
									entry = spanManager[columnIterator];
								}
								int colspan = 1, skipcounter = 1;
								bool used = false;
								bool spanned = false;
								if (entry != null)
								{
									if (entry.SkipCounter > 0 || cellIterator >= cellCount)
									{
										cell = entry.Cell;
										if (cell == null)
										{
											break;
										}
										colspan = cell.ColSpan;
										skipcounter = entry.SkipCounter;
										// In MasterFlush every spanning cell reuses its stored
										// area; otherwise the same test as in Layout decides.
										if (mode != MeasureMode.MasterFlush && ((cell.Measured == false || spanManager.FreshBreak == true) && spanManager.BreakAhead == false))
										{
											// Will measure later.
										}
										else
										{
											used = true;
											area = entry.Area;
											// Already measured.
										}
										spanned = true;
									}
								}
								if (spanned == false)
								{
									if (cellIterator >= cellCount)
									{
										break;
									}
									else
									{
										cell = _cells[cellIterator];
										colspan = cell.ColSpan;
										skipcounter = cell.RowSpan;
										cellIterator++;
									}
								}
								entry = null;
								float active_width = 0f;
								int colspan_counter = 0;
								for (; colspan_counter < colspan && columnIterator < columnCount; ++columnIterator, ++colspan_counter)
								{
									column = columns[columnIterator];
									if (entry == null)
									{
										entry = new SpanManager.Entry(skipcounter, cell, null);
										residual[columnIterator] = entry;
									}
									else
									{
										residual[columnIterator] = new SpanManager.Entry(skipcounter, cell, null);
									}
									if (colspan_counter == 0)
									{
										composition.Scene.Left += column.Spacings.Left;
									}
									active_width += column.ActiveWidth;
									if (colspan_counter < colspan - 1)
									{
										active_width += column.Spacings.Right;
									}
									if (colspan_counter > 0)
									{
										active_width += column.Spacings.Left;
									}
								}
								if (used == false)
								{
									bool alloc = true;
									if (cell.Measured == false)
									{
										cell.ActiveWidth = active_width;
										int beforeCount = composition.Content.Count;
										if (mode == MeasureMode.MasterFlush || cell.RowSpan == 1)
										{
											cell.Measure(composition, graphics, MeasureMode.MasterFlush);
										}
										else
										{
											cell.Measure(composition, graphics, MeasureMode.Normal);
										}
										int afterCount = composition.Content.Count;
										if (beforeCount < afterCount)
										{
											area = composition.Content[composition.Content.Count - 1];
											if (area.Empty == false)
											{
												// Only cells confined to this row set max_height;
												// spanning cells do not.
												if (cell.RowSpan == 1)
												{
													float height = area.Height;
													if (max_height < height)
													{
														max_height = height;
													}
												}
												all_cells_are_zero = false;
											}
											alloc = false; // Already allocated because safe break occurred.
										}
									}
									// A cell that produced no content, or was already measured,
									// still gets a bare area.
									if (alloc)
									{
										// Create area for cell.
										area = new Area();
										area.Left = composition.Scene.Left;
										area.Top = composition.Scene.Top;
										area.Width = cell.ActiveWidth;
										area.Borders = cell.Borders;
										area.Paddings = cell.Paddings;
										area.Background = cell.Background;
										composition.Content.Add(area);
										area.Parent = composition;
									}
								}
								if (entry != null)
								{
									entry.Area = area;
								}
								composition.Scene.Left += cell.ActiveWidth + column.Spacings.Right;
							}
							// Outside MasterFlush an all-empty row is rolled back; on a fresh area
							// it ends with nothing placed instead of breaking again.
							if (mode != MeasureMode.MasterFlush && all_cells_are_zero == true)
							{
								// It's better to rollback all content because all cells have zero height.
								Reset();
								composition.Content.RemoveRange(oldCount, composition.Content.Count - oldCount);
								composition.RestoreScene();
								if (_freshBreak == false)
								{
									_state = MeasureState.FreshBreak;
									return MeasureResult.BreakBefore;
								}
							}
							else
							{
								if (spanManager != null)
								{
									columnIterator = 0;
									foreach (SpanManager.Entry entry1 in residual)
									{
										if (entry1 != null)
										{
											spanManager[columnIterator] = entry1;
										}
										columnIterator++;
									}
								}
								// Non-auto rows take the computed height whatever their cells
								// measured.
								if (_height.Type != HeightType.Auto)
								{
									max_height = active_height;
								}
								float row_height = composition.Scene.Top + max_height;
								// MasterFlush also extends the row to the bottom of cells ending
								// here (SkipCounter 1). In auto rows this covers every such cell,
								// and in other rows only spanning ones.
								if (mode == MeasureMode.MasterFlush)
								{
									foreach (SpanManager.Entry entry1 in residual)
									{
										if (entry1 != null && entry1.Cell != null && entry1.Area != null)
										{
											if (_height.Type == HeightType.Auto || (_height.Type != HeightType.Auto && entry1.Cell.RowSpan > 1))
											{
												if (entry1.SkipCounter == 1)
												{
													Area area = entry1.Area;
													float bottom = area.Top + area.Height;
													if (row_height < bottom)
													{
														row_height = bottom;
													}
												}
											}
										}
									}
									max_height = row_height - composition.Scene.Top;
								}
								foreach (SpanManager.Entry entry1 in residual)
								{
									if (entry1 != null && entry1.Cell != null && entry1.Area != null)
									{
										// Precedence is (MasterFlush and SkipCounter 1) or RowSpan
										// 1, so single-row cells always stretch and spanning cells
										// stretch only when they end in a master-flushed row.
										if (mode == MeasureMode.MasterFlush && entry1.SkipCounter == 1 || entry1.Cell.RowSpan == 1)
										{
											Cell cell = entry1.Cell;
											Area area = entry1.Area;
											area.Height = row_height - area.Top;
											Composition comp = area as Composition;
											if (comp != null)
											{
												comp.ResetScene();
												Obmevel.Report.Projection.Composition.AlignHorizontal(comp, cell.Alignment, Layout.Vertical);
												Obmevel.Report.Projection.Composition.AlignVertical(comp, cell.Alignment, Layout.Vertical);
											}
										}
									}
								}
								// Only MasterFlush advances the composition's ActiveHeight, using
								// up the row and its spacings.
								if (mode == MeasureMode.MasterFlush)
								{
									composition.ActiveHeight += max_height + _spacings.Top + _spacings.Bottom;
								}
								_activeHeight = max_height;
								composition.RestoreScene();
							}
							_state = MeasureState.End;
						}
						break;
				}
			}
			// A finished row is left in Create, so a later Measure call skips the Start and
			// CheckOffset states.
			_state = MeasureState.Create;
			return MeasureResult.Ok;
		}

		/// <summary>
		/// Cells are reset first so their partial layouts are discarded; then the row height and
		/// the base state are cleared.
		/// </summary>
		public override void Reset()
		{
			foreach (Cell cell in _cells)
			{
				cell.Reset();
			}
			_activeHeight = 0;
			base.Reset();
		}

		/// <summary>
		/// The visitor sees the row, then each cell in order, then the exit call.
		/// </summary>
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
