/*
 * Bulleted or numbered list block that owns its items and lays them into one child composition per
 * area. Measure is a resumable state machine: it checks room for the spacings, creates an inset
 * child composition, measures items in order from _marker, and adds the Interval between them. It
 * returns ContentBreak when the list goes on in a later area, and BreakBefore when it should start
 * over in a fresh one. KeepSolid moves the rest of the list when a split is not allowed; otherwise
 * runs of KeepWithNext items are rolled back together.
 */
using System;
using Obmevel;
using Obmevel.Graphics;

using Obmevel.Report.Projection;

using Obmevel.Report.QuickList;

namespace Obmevel.Report.QuickList
{
	#region - QuickList -

	internal class QuickList : Block, IQuickList
	{
		#region fields

		private Font _font;
		private Brush _brush;
		private bool _numbered;
		private float _interval;
		private ItemCollection _items;
		private bool _keepSolid;
		/// <summary>
		/// Index of the first item not yet fully placed; measuring resumes there.
		/// </summary>
		private int _marker;

		#endregion

		#region constructors

		public QuickList(Report report)
			: base(report)
		{
			_font = Fonts.Arial;
			_brush = Brushes.Black;
			// Default gap of 5 units between consecutive items.
			_interval = 5F;
			_items = new ItemCollection();
		}

		#endregion

		#region properties

		public override ElementType Type
		{
			get { return ElementType.QuickList; }
		}

		public Font Font
		{
			get { return _font; }
			set
			{
				if (value == null)
					throw new ArgumentNullException();
				_font = value;
			}
		}

		public Brush Brush
		{
			get { return _brush; }
			set
			{
				if (value == null)
					throw new ArgumentNullException();
				_brush = value;
			}
		}

		public bool Numbered
		{
			get { return _numbered; }
			set { _numbered = value; }
		}

		public float Interval
		{
			get { return _interval; }
			set { _interval = value; }
		}

		public ItemCollection Items
		{
			get { return _items; }
		}

	
		public bool KeepSolid
		{
			get { return _keepSolid; }
			set { _keepSolid = value; }
		}

		#endregion

		#region methods

		/// <summary>
		/// Null text is rejected. Items are appended in order; each one's Index is assigned later,
		/// during measuring.
		/// </summary>
		public IItem AddItem(string text)
		{
			if (text == null)
				throw new ArgumentNullException("text");

			Item item = new Item(_report, this, text);

			_items.Add(item);
			return item;
		}

		public override MeasureResult Measure(Projection.Composition composition, IGraphics graphics, MeasureMode mode)
		{
			Projection.Composition item = null;

			graphics.Font = _font;
			graphics.CharSpacing = 0F;

			while (true)
				switch (_state)
				{
					case MeasureState.Start:
						_freshBreak = false;
						switch (mode)
						{
							case MeasureMode.Normal:
								_state = MeasureState.CheckOffset;
								break;
							case MeasureMode.Flush:
								// Flush with no room left ends without adding anything.
								if (composition.ResidualHeight > 0F)
									_state = MeasureState.Create;
								else
									_state = MeasureState.End;
								break;
							case MeasureMode.MasterFlush:
								_state = MeasureState.Create;
								break;
						}
						// break leaves only the switch; the enclosing loop then runs the newly
						// chosen state.
						break;
					case MeasureState.FreshBreak:
						_freshBreak = true;
						switch (mode)
						{
							case MeasureMode.Normal:
								_state = MeasureState.CheckOffset;
								break;
							case MeasureMode.Flush:
								if (composition.ResidualHeight > 0F)
									_state = MeasureState.Create;
								else
									_state = MeasureState.End;
								break;
							case MeasureMode.MasterFlush:
								_state = MeasureState.Create;
								break;
						}
						break;
					case MeasureState.CheckOffset:
						// Needs room for at least the top and bottom spacings; with spacings 5 and
						// 5, a residual height of 8 triggers BreakBefore.
						float offset = _spacings.Top + _spacings.Bottom;
						if (composition.ResidualHeight < offset)
						{
							_state = MeasureState.FreshBreak;
							return MeasureResult.BreakBefore;
						}
						else
						{
							_state = MeasureState.Create;
							continue;
						}
					case MeasureState.Create:
						item = new Projection.Composition();
						item.Parent = composition;
						// The child composition is inset by the spacings on every side and takes
						// all the remaining height.
						item.Left = composition.Scene.Left + _spacings.Left;
						item.Top = composition.Scene.Top + composition.ActiveHeight + _spacings.Top;
						item.Width = composition.Scene.Width - _spacings.Left - _spacings.Right;
						item.Height = composition.ResidualHeight - _spacings.Top - _spacings.Bottom;
                        item.Spacings = this._spacings;
						item.ResetScene();
						switch (mode)
						{
							case MeasureMode.Normal:
								_state = MeasureState.Layout;
								break;
							case MeasureMode.Flush:
							case MeasureMode.MasterFlush:
								_state = MeasureState.Flush;
								break;
						}
						continue;
					case MeasureState.Layout:
						// measure items
						bool contentBreak = false;
						int i = _marker;
						int count = _items.Count;

						if (_keepSolid)
						{
							while (!contentBreak && i < count)
							{
								Item li = _items[i];
								li.Index = i;

								MeasureResult whole = li.Measure(item, graphics, MeasureMode.Normal);

								if (whole == MeasureResult.BreakBefore || whole == MeasureResult.ContentBreak)
								{
									// In KeepSolid mode, when not in a fresh area, items from
									// _marker to i are reset so they measure again later, and the
									// whole remainder moves to a fresh area.
									if (!_freshBreak)
									{
										for (int r = _marker; r <= i; r++)
										{
											li = _items[r];
											li.Reset();
										}

										_state = MeasureState.FreshBreak;
										return MeasureResult.BreakBefore;
									}
									else
									{
										// The first item of this call did not fit even in a fresh
										// area.
										if (_marker == i && whole == MeasureResult.BreakBefore)
										{
											_state = MeasureState.FreshBreak;
											return MeasureResult.BreakBefore;
										}
										else
										{
											contentBreak = true;
											break;
										}
									}
								}
								else if (whole == MeasureResult.Ok)
								{
									i++;
									// The interval goes only between items, never after the last
									// one.
									if (i < count)
										item.ActiveHeight += this._interval;
								}
							}
						}
						else
						{
                            // Stays true only until the first item fits in this area.
                            bool freshCache = _freshBreak;
                            int groupStart = -1;

							while (!contentBreak && i < count)
							{
								Item li = _items[i];
								li.Index = i;

								// Opens a KeepWithNext group and marks the composition so the
								// group's layout can be undone.
								if (!freshCache && li.KeepWithNext && groupStart == -1)
								{
									groupStart = i;
                                    item.Mark();
								}

								MeasureResult whole = li.Measure(item, graphics, MeasureMode.Normal);

								if (whole == MeasureResult.BreakBefore || whole == MeasureResult.ContentBreak)
								{
									// In a fresh area, an item that did not fit is flushed so it
									// is placed anyway; if items remain, the list continues in the
									// next area.
									if (freshCache && whole == MeasureResult.BreakBefore)
									{
										// just release and break;
										li.Measure(item, graphics, MeasureMode.Flush);

										// reset group
										groupStart = -1;

										i++;
										if (i < count)
										{
											item.ActiveHeight += this._interval;
											contentBreak = true;
											break;
										}
									}
									else
									{
										if (_marker == i && whole == MeasureResult.BreakBefore)
										{
											_state = MeasureState.FreshBreak;
											return MeasureResult.BreakBefore;
										}
	
										if (whole == MeasureResult.BreakBefore || whole == MeasureResult.ContentBreak)
										{
											// Undoes the open group when the current item belongs
											// to it or did not start at all. For example, if items
											// 3 and 4 have KeepWithNext and item 5 breaks, layout
											// rolls back to item 3, items 3 to 5 are reset, and
											// _marker becomes 3.
											if (groupStart >= 0 && (li.KeepWithNext || whole == MeasureResult.BreakBefore))
											{
                                                item.Rollback();

												// clear items
												for (int s = groupStart; s <= i; s++)
												{
													li = _items[s];
													li.Reset();
												}

												// set new initial position
												i = groupStart;
												
												// reset group
												groupStart = -1;
											}
										}
										else
										{
											// reset group
											groupStart = -1;
										}
										contentBreak = true;
										break;
									}
								}
								else
								{
									i++;
									if (i < count)
										item.ActiveHeight += this._interval;

									freshCache = false;
								}

								// reset group
								if (!li.KeepWithNext)
									groupStart = -1;
							}
						}

						// A composition with no placed items is not added to the parent.
						bool empty = item.Content.Count == 0;
						if (!empty)
						{
							composition.Content.Add(item);
							if (item.ResidualHeight > 0F)
								item.Height -= item.ResidualHeight;

							// The parent advances by the used height plus the spacings that were
							// subtracted when the child was created.
							composition.ActiveHeight += item.Height + _spacings.Top + _spacings.Bottom;
						}

						_marker = i;
						if (contentBreak)
						{
							_state = MeasureState.FreshBreak;
							return MeasureResult.ContentBreak;
						}
						else
						{
							_state = MeasureState.End;
						}
						break;
					// Measures every remaining item in MasterFlush mode, with no fit checks.
					case MeasureState.Flush:
						// force items
						i = _marker;
						count = _items.Count;

						while (i < count)
						{
							Item li = _items[i];
							li.Index = i;
							li.Measure(item, graphics, MeasureMode.MasterFlush);

							i++;
							if (i < count)
								item.ActiveHeight += this._interval;
						}

						composition.Content.Add(item);
						if (item.ResidualHeight > 0F)
							item.Height -= item.ResidualHeight;

						composition.ActiveHeight += item.Height + _spacings.Top + _spacings.Bottom;

						_marker = i;
						_state = MeasureState.End;
						break;
					case MeasureState.End:
						return MeasureResult.Ok;
				}
		}

		/// <summary>
		/// Resets all items, not just those after _marker, so remeasuring starts clean.
		/// </summary>
		public override void Reset()
		{
			foreach (Item li in _items)
				li.Reset();
			_marker = 0;

			base.Reset();
		}

		/// <summary>
		/// Visits the list, then each item in order, then exits the list.
		/// </summary>
		public override void Process(Visitor visitor)
		{
			visitor.Process(this);

			foreach (Item li in _items)
			{
				li.Process(visitor);
			}

			visitor.Exit(this);
		}

		#endregion
	}

	#endregion
}
