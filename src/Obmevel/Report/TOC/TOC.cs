/*
 * Lays out a table of contents as a list of entries placed one after another into a fake
 * composition that spans the parent's remaining height. _marker holds the index of the first entry
 * not yet placed, so repeated Measure calls across page breaks continue where the previous page
 * stopped. Reset sets _marker back to zero and resets every entry. Levels and items are only
 * collected here, with each item keeping its own level. Process walks the entries between the
 * visitor's Process and Exit calls.
 */
using System;
using Obmevel.Graphics;
using Obmevel.Report.Projection;

namespace Obmevel.Report.TOC {
	/// <summary>
	/// Представляет оглавление.
	/// </summary>
	internal class TOC : Element, ITOC {
		private LevelCollection _levels;
		private ItemCollection _items;
		/// <summary>
		/// Index of the next entry to lay out. It is advanced at the end of each Layout or Flush
		/// pass.
		/// </summary>
		private int _marker;

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="TOC"/>.
		/// </summary>
		/// <param name="report">Отчет, которому принадлежит данный элемент.</param>
		public TOC(Report report) : base(report) {
			_levels = new LevelCollection();
			_items = new ItemCollection();
		}

		public override ElementType Type {
			get { return ElementType.TOC; }
		}

		/// <summary>
		/// Возвращает коллекцию уровней.
		/// </summary>
		public LevelCollection Levels {
			get {
				return _levels;
			}
		}

		/// <summary>
		/// Возвращает коллекцию элементов.
		/// </summary>
		public ItemCollection Items {
			get {
				return _items;
			}
		}

		/// <summary>
		/// Создает новый уровень и добавляет его в коллекцию уровней.
		/// </summary>
		/// <returns>Добавленный уровень.</returns>
		public ILevel AddLevel() {
			Level level = new Level();
			_levels.Add(level);
			return level;
		}

		/// <summary>
		/// Создает новый элемент оглавления и добавляет его в коллекцию элементов.
		/// </summary>
		/// <param name="level">Уровень элемента.</param>
		/// <param name="text">Текст элемента.</param>
		/// <returns>Добавленный элемент.</returns>
		public Item AddItem(Level level, Obmevel.Report.Text.Text text) {
			Item item = new Item(_report, this, level, text);
			_items.Add(item);
			return item;
		}

		public override MeasureResult Measure(Composition composition, IGraphics graphics, MeasureMode mode) {
			Obmevel.Report.Projection.Composition body = null;

			while (true) {
				switch (_state) {
					case MeasureState.Start:
						_freshBreak = false;
						switch (mode) {
							case MeasureMode.Normal:
								_state = MeasureState.CheckOffset;
								break;
							case MeasureMode.Flush:
								if (composition.ResidualHeight > 0) {
									_state = MeasureState.Create;
								} else {
									_state = MeasureState.End;
								}
								break;
							// Unlike Flush, MasterFlush creates the body even when no height is
							// left.
							case MeasureMode.MasterFlush:
								_state = MeasureState.Create;
								break;
						}
						break;
					case MeasureState.FreshBreak:
						_freshBreak = true;
						switch (mode) {
							case MeasureMode.Normal:
								_state = MeasureState.CheckOffset;
								break;
							case MeasureMode.Flush:
								if (composition.ResidualHeight > 0) {
									_state = MeasureState.Create;
								} else {
									_state = MeasureState.End;
								}
								break;
							case MeasureMode.MasterFlush:
								_state = MeasureState.Create;
								break;
						}
						break;
					case MeasureState.CheckOffset:
						// Only a negative residual forces a break here, because each entry checks
						// its own height during Layout.
						if (composition.ResidualHeight < 0) {
							_state = MeasureState.FreshBreak;
							return MeasureResult.BreakBefore;
						} else {
							_state = MeasureState.Create;
						}
						break;
					case MeasureState.Create:
						body = new Obmevel.Report.Projection.Composition();
						body.Fake = true;
						body.Parent = composition;

						body.Left = composition.Scene.Left;
						body.Top = composition.Scene.Top + composition.ActiveHeight;
						body.Width = composition.Scene.Width;
						// The body takes all remaining height and is cut down to the height
						// actually used once the entries are placed.
						body.Height = composition.ResidualHeight;

						body.ResetScene();

						if (mode == MeasureMode.Normal) {
							_state = MeasureState.Layout;
						} else {
							_state = MeasureState.Flush;
						}
						break;
					case MeasureState.Layout: {
							// Разметка визуальной части
							bool over = false;
							int index = _marker;
							int cnt = _items.Count;
							// fresh stays true only until the first entry on a fresh page
							// succeeds, so only that first entry may be forced in.
							bool fresh = _freshBreak;

							while (!over && (index < cnt)) {
								Item item = _items[index];
								MeasureResult result = item.Measure(body, graphics, MeasureMode.Normal);

								if (result != MeasureResult.Ok) {
									// On a fresh page, an entry that still does not fit is forced
									// in with Flush so layout cannot stall. If entries remain
									// after it, the pass stops there and continues on the next
									// page.
									if (fresh && (result == MeasureResult.BreakBefore)) {
										item.Measure(body, graphics, MeasureMode.Flush);
										index++;

										if (index < cnt) {
											over = true;
										}
									} else {
										// If the very first entry of this pass breaks before
										// itself, nothing has been placed, so the whole TOC asks
										// to move to the next page. A PageBreak result counts its
										// entry as done.
										if ((_marker == index) && (result == MeasureResult.BreakBefore)) {
											_state = MeasureState.FreshBreak;
											return MeasureResult.BreakBefore;
										} else if (result == MeasureResult.PageBreak) {
											index++;
										}

										over = true;
									}
								} else {
									index++;
									fresh = false;
								}
							}

							// The body is added to the parent only when it holds at least one
							// area.
							bool valid = body.Content.Count == 0;

							if (!valid) {
								composition.Content.Add(body);

								// Корректируем фактическую высоту композиции
								if (body.ResidualHeight > 0) {
									// Example: a body of height 500 with 320 used leaves residual
									// 180, so the body shrinks to 320 and the parent advances by
									// 320.
									body.Height -= body.ResidualHeight;
								}

								composition.ActiveHeight += body.Height;
							}

							// Example: with 5 entries and room for 3, entries 0–2 return Ok and
							// entry 3 returns BreakBefore. _marker becomes 3 and ContentBreak is
							// returned, and the next call resumes at entry 3 with fresh set.
							_marker = index;

							if (over) {
								_state = MeasureState.FreshBreak;
								return MeasureResult.ContentBreak;
							} else {
								_state = MeasureState.End;
							}
						}
						break;
					case MeasureState.Flush: {
							// Flush places every remaining entry with MasterFlush, whether or not
							// it fits, and leaves _marker at the entry count.
							int cnt = _marker;
							for (int index = _items.Count; cnt < index; cnt++) {
								Item item = _items[cnt];
								item.Measure(body, graphics, MeasureMode.MasterFlush);
							}

							composition.Content.Add(body);

							if (body.ResidualHeight > 0) {
								body.Height -= body.ResidualHeight;
							}

							composition.ActiveHeight += body.Height;

							_marker = cnt;

							_state = MeasureState.End;
						}
						break;
					case MeasureState.End:
						return MeasureResult.Ok;
				}	// switch
			}	// while
		}

		public override void Reset() {
			foreach (Element item in _items) {
				item.Reset();
			}

			_marker = 0;

			base.Reset();
		}

		public override void Process(Visitor visitor) {
			visitor.Process(this);

			foreach (Element item in _items) {
				item.Process(visitor);
			}

			visitor.Exit(this);
		}
	}	// TOC
}	// Obmevel.Report.TOC
