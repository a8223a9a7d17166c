/*
 * Lays out a decorated tree block that holds a root node. GetBounds reports the width range the
 * tree can take for each width type. Measure resolves width and height, creates a bordered
 * composition placed either in the flow or by attached panel properties, and passes the content to
 * the root node. Auto height is laid out page by page through Layout with break handling, while
 * fixed, relative and max heights go through Flush and place the whole root at once. Reset resets
 * the root before the inherited state.
 */
using System;
using Obmevel.Graphics;
using Obmevel.Report.Projection;
using Composition = Obmevel.Report.Projection.Composition;
using Paddings = Obmevel.Report.Paddings;

namespace Obmevel.Report.Tree {
	/// <summary>
	/// Представляет дерево.
	/// </summary>
	internal class Tree : DecoratedBlock, ITree {
		private Node _root;
		private bool _keepSolid;
		/// <summary>
		/// Set by ApplyPattern and read by nodes created through AddNode.
		/// </summary>
		private Pattern _pattern;

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="Tree"/>.
		/// </summary>
		/// <param name="report">Отчет, которому принадлежит данный элемент.</param>
		public Tree(Report report) : base(report) {
			_root = new Node(_report, this);
		}

		public override ElementType Type {
			get { return ElementType.Tree; }
		}

		/// <summary>
		/// Возвращает корневой узел дерева.
		/// </summary>
		public INode Root {
			get {
				return _root;
			}
		}

		/// <summary>
		/// Возвращает или задает значение, определяющее, нужно ли оставлять узлы дерева жестко связанными.
		/// </summary>
		public bool KeepSolid {
			get {
				return _keepSolid;
			}
			set {
				_keepSolid = value;
			}
		}

		/// <summary>
		/// Возвращает шаблон дерева.
		/// </summary>
		public Pattern Pattern {
			get {
				return _pattern;
			}
		}

		/// <summary>
		/// Применяет шаблон к дереву.
		/// </summary>
		/// <param name="pattern">Шаблон дерева.</param>
		public void ApplyPattern(Pattern pattern) {
			// Passing null clears the stored pattern and leaves the current borders, spacings and
			// other settings as they are.
			_pattern = pattern;

			if (_pattern != null) {
				_pattern.Apply(this);
			}
		}

		public override Bounds GetBounds(Composition composition, IGraphics graphics) {
			float min = 0F;
			float max = 0F;

			// Horizontal spacings are subtracted when a width is derived from the scene, and added
			// back to the returned range.
			float overlay = _spacings.Left + _spacings.Right;

			switch (_width.Type) {
				case WidthType.Fixed:
					min = ((FixedWidth)_width).Value;
					max = min;
					break;
				// Example: scene width 500, spacings 10 and 10, and 50 percent give max 480 × 0.5
				// = 240. min stays 0 unless the constraint raises it, so the result is (20, 260).
				case WidthType.Relative: {
						RelativeWidth width = (RelativeWidth)_width;
						max = composition.Scene.Width - overlay;
						max *= width.Value / 100F;

						if (width.Constraint != null) {
							min = width.Constraint.Apply(min);
							max = width.Constraint.Apply(max);
						}
					}
					break;
				case WidthType.Max:
					max = composition.Scene.Width - overlay;
					break;
				case WidthType.Auto: {
						Bounds bounds = _root.GetBounds(composition, graphics);
						min = bounds.Min;
						max = bounds.Max;

						// For Auto, the range also covers the paddings and half of each side
						// border's pen width, on top of the root's own range.
						overlay += _paddings.Left + _paddings.Right;

						if (_borders.Left.Pen != null) {
							overlay += _borders.Left.Pen.Width / 2F;
						}

						if (_borders.Right.Pen != null) {
							overlay += _borders.Right.Pen.Width / 2F;
						}
					}
					break;
			}

			return new Bounds(min + overlay, max + overlay);
		}

		public override MeasureResult Measure(Composition composition, IGraphics graphics, MeasureMode mode) {
			Composition body = null;
			float width = 0F;

			switch (_width.Type) {
				case WidthType.Fixed:
					width = ((FixedWidth)_width).Value;
					break;
				case WidthType.Relative: {
						RelativeWidth widths = (RelativeWidth)_width;
						width = composition.Scene.Width - _spacings.Left - _spacings.Right;
						width *= widths.Value / 100F;

						if (widths.Constraint != null) {
							width = widths.Constraint.Apply(width);
						}
					}
					break;
				case WidthType.Max:
					width = composition.Scene.Width - _spacings.Left - _spacings.Right;
					break;
				case WidthType.Auto:
					// Auto width fits the bounds into the scene width, then removes the spacings
					// that GetBounds added.
					width = GetBounds(composition, graphics).Fit(composition.Scene.Width) - _spacings.Left - _spacings.Right;
					break;
			}

			// Negative sizes from narrow scenes or large spacings are clamped to zero.
			if (width < 0F) {
				width = 0F;
			}

			// Auto height in MasterFlush keeps this large value, so the root is laid out without a
			// page limit. Flush then cuts the body to the height actually used.
			float height = 65535F;

			switch (_height.Type) {
				case HeightType.Fixed:
					height = ((FixedHeight)_height).Value;
					break;
				case HeightType.Relative: {
						RelativeHeight heights = (RelativeHeight)_height;
						// Example: residual 400, spacings 20 and 20, and 50 percent give 180
						// before any constraint is applied.
						height = composition.ResidualHeight - _spacings.Top - _spacings.Bottom;
						height *= heights.Value / 100F;

						if (heights.Constraint != null) {
							height = heights.Constraint.Apply(height);
						}
					}
					break;
				case HeightType.Max:
					height = composition.ResidualHeight - _spacings.Top - _spacings.Bottom;
					break;
				case HeightType.Auto:
					if (mode != MeasureMode.MasterFlush) {
						height = composition.ResidualHeight - _spacings.Top - _spacings.Bottom;
					}
					break;
			}

			if (height < 0F) {
				height = 0F;
			}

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
						float overlay = _spacings.Top + _spacings.Bottom;

						// Auto height only requires the spacings to fit. Other heights also need
						// the full computed height to fit, otherwise BreakBefore is returned.
						if (_height.Type != HeightType.Auto) {
							overlay += height;
						}

						if (composition.ResidualHeight < overlay) {
							_state = MeasureState.FreshBreak;
							return MeasureResult.BreakBefore;
						} else {
							_state = MeasureState.Create;
						}
						break;
					case MeasureState.Create:
						body = new Obmevel.Report.Projection.Composition();
						body.Parent = composition;

						body.Left = composition.Scene.Left;
						body.Top = composition.Scene.Top;
						body.Width = width;
						body.Height = height;

						body.Borders = _borders;
						body.Spacings = _spacings;
						body.Paddings = _paddings;
						body.Background = _background;

						// Outside a panel, the body follows the flow below the parent's active
						// height. Inside a panel, it is positioned by the panel's Left, Top and
						// Angle attached values, each defaulting to 0.
						if (_panel == null) {
							body.Left += _spacings.Left;
							body.Top += composition.ActiveHeight + _spacings.Top;
						} else {
							PropertyCollection properties = _panel.AttachedProperties[this];
							body.Left += properties.GetValue("Left", 0F);
							body.Top += properties.GetValue("Top", 0F);
							body.RotationAngle = properties.GetValue("Angle", 0F);
						}

						body.ResetScene();

						// Only Auto height in Normal mode can break across pages. Any other height
						// is placed whole through Flush.
						if (mode == MeasureMode.Normal && _height.Type == HeightType.Auto) {
							_state = MeasureState.Layout;
						} else {
							_state = MeasureState.Flush;
						}
						break;
					case MeasureState.Layout: {
							// Разметка визуальной части
							bool over = false;

							// With KeepSolid, a break moves the whole tree to the next page by
							// resetting the root. If the tree already started on a fresh page, a
							// ContentBreak is accepted and continued on the next page.
							if (_keepSolid) {
								MeasureResult result = _root.Measure(body, graphics, MeasureMode.Normal);

								if ((result == MeasureResult.BreakBefore) || (result == MeasureResult.ContentBreak)) {
									if (!_freshBreak) {
										_root.Reset();
										_state = MeasureState.FreshBreak;
										return MeasureResult.BreakBefore;
									} else if (result == MeasureResult.BreakBefore) {
										_state = MeasureState.FreshBreak;
										return MeasureResult.BreakBefore;
									} else { // результат == MeasureResult.ContentBreak
										over = true;
									}
								}
							} else {
								MeasureResult result = _root.Measure(body, graphics, MeasureMode.Normal);

								if (result != MeasureResult.Ok) {
									// On a fresh page, a root that does not fit is forced in with
									// Flush. Elsewhere, BreakBefore moves the tree, and any other
									// non-Ok result ends the pass as content that continues on the
									// next page.
									if (_freshBreak && (result == MeasureResult.BreakBefore)) {
										_root.Measure(body, graphics, MeasureMode.Flush);
									} else {
										if (result == MeasureResult.BreakBefore) {
											_state = MeasureState.FreshBreak;
											return MeasureResult.BreakBefore;
										}

										over = true;
									}
								}
							}

							bool valid = body.Content.Count == 0;

							if (!valid) {
								composition.Content.Add(body);

								// Корректируем фактическую высоту композиции
								if (body.ResidualHeight > 0) {
									body.Height -= body.ResidualHeight;
								}

								if (_panel == null) {
									// The parent advances by the used height plus both vertical
									// spacings.
									composition.ActiveHeight += body.Height + _spacings.Top + _spacings.Bottom;
								}
							}

							if (over) {
								// Размечен прерывистый контент
								_state = MeasureState.FreshBreak;
								return MeasureResult.ContentBreak;
							} else {
								_state = MeasureState.End;
							}
						}
						break;
					case MeasureState.Flush:
						_root.Measure(body, graphics, MeasureMode.MasterFlush);
						// Flush adds the body even if the root placed nothing. Fixed, relative and
						// max heights keep their computed size, since only Auto is shrunk.
						composition.Content.Add(body);

						// Корректируем фактическую высоту композиции с автоматической высотой
						if ((_height.Type == HeightType.Auto) && body.ResidualHeight > 0) {
							body.Height -= body.ResidualHeight;
						}

						if (_panel == null) {
							composition.ActiveHeight += body.Height + _spacings.Top + _spacings.Bottom;
						}

						_state = MeasureState.End;
						break;
					case MeasureState.End:
						return MeasureResult.Ok;
				}	// switch
			}	// while
		}

		public override void Reset() {
			_root.Reset();
			base.Reset();
		}

		public override void Process(Visitor visitor) {
			visitor.Process(this);
			_root.Process(visitor);
			visitor.Exit(this);
		}
	}	// Tree
}	// Obmevel.Report.Tree
