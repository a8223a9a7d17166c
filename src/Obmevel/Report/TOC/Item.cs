/*
 * Lays out one table-of-contents entry as a single ItemArea of fixed height inside a parent
 * composition. Measure is a resumable state machine driven by the inherited _state field. A Normal
 * call either places the area or returns BreakBefore so the caller can retry on a fresh page.
 * Flush and MasterFlush place the area whenever any height remains. Once End is reached, later
 * calls return Ok without placing anything until the inherited state is reset.
 */
using System;
using Obmevel.Graphics;
using Obmevel.Report.Projection;
using Composition = Obmevel.Report.Projection.Composition;
using ItemArea = Obmevel.Report.Projection.TOC.ItemArea;

namespace Obmevel.Report.TOC {
	/// <summary>
	/// Представляет элемент оглавления.
	/// </summary>
	internal class Item : Element {
		private TOC _toc;
		private Level _level;
		private Obmevel.Report.Text.Text _text;

		public Item(Report report, TOC toc, Level level, Obmevel.Report.Text.Text text) : base(report) {
			_toc = toc;
			_level = level;
			_text = text;
		}

		public override ElementType Type {
			get { return ElementType.TOCItem; }
		}

		/// <summary>
		/// Возвращает оглавление, которому принадлежит данный элемент.
		/// </summary>
		public TOC TOC {
			get {
				return _toc;
			}
		}

		/// <summary>
		/// Возвращает уровень данного элемента.
		/// </summary>
		public Level Level {
			get {
				return _level;
			}
		}

		/// <summary>
		/// Возвращает текст элемента.
		/// </summary>
		public Obmevel.Report.Text.Text Text {
			get {
				return _text;
			}
		}

		public override MeasureResult Measure(Composition composition, IGraphics graphics, MeasureMode mode) {
			ItemArea area = null;

			// The level's font must be set before FontMetrics is read, because the entry height
			// comes from it. Example: font height 12 with top indent 2 and bottom indent 3 gives
			// height 17, so with 15 units left CheckOffset returns BreakBefore.
			graphics.Font = _level.Style.Font;
			float height = graphics.FontMetrics.Height + _level.Indents.Top + _level.Indents.Bottom;

			while (true) {
				switch (_state) {
					case MeasureState.Start:
						_freshBreak = false;
						switch (mode) {
							case MeasureMode.Normal:
								_state = MeasureState.CheckOffset;
								break;
							case MeasureMode.Flush:
							case MeasureMode.MasterFlush:
								// Flush modes skip the height check: the entry is placed even if
								// it does not fully fit, as long as some positive height remains.
								// With none left, the entry is dropped and Ok is returned.
								if (composition.ResidualHeight > 0) {
									_state = MeasureState.Create;
								} else {
									_state = MeasureState.End;
								}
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
							case MeasureMode.MasterFlush:
								if (composition.ResidualHeight > 0) {
									_state = MeasureState.Create;
								} else {
									_state = MeasureState.End;
								}
								break;
						}
						break;
					case MeasureState.CheckOffset:
						if (composition.ResidualHeight < height) {
							// Leaving the state at FreshBreak makes the next call record that it
							// starts on a fresh page before it checks again.
							_state = MeasureState.FreshBreak;
							return MeasureResult.BreakBefore;
						} else {
							_state = MeasureState.Create;
						}
						break;
					case MeasureState.Create:
						// Create always falls through to Layout within the same call, so the local
						// area is already set when Layout adds it.
						area = new ItemArea(this);
						area.Parent = composition;

						area.Left = composition.Scene.Left;
						area.Top = composition.Scene.Top + composition.ActiveHeight;
						area.Width = composition.Scene.Width;
						area.Height = height;
						// The level indents become the area's paddings, matching the top and
						// bottom indents already counted in height.
						area.Paddings = new Paddings(_level.Indents.Left, _level.Indents.Right, _level.Indents.Top, _level.Indents.Bottom);

						area.ResetScene();

						_state = MeasureState.Layout;
						break;
					case MeasureState.Layout:
						composition.Content.Add(area);

						composition.ActiveHeight += height;

						_state = MeasureState.End;
						break;
					case MeasureState.End:
						return MeasureResult.Ok;
				}	// switch
			}	// while
		}

		public override void Process(Visitor visitor) {
			visitor.Process(this);
			visitor.Exit(this);
		}
	}	// Item
}	// Obmevel.Report.TOC
