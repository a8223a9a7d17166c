/*
 * Lays out one node of a tree: its caption, followed by its child nodes, each child indented and
 * separated by a fixed interval. GetBounds combines the width ranges of the caption and children.
 * Measure is a resumable state machine that places the content list into a NodeComposition,
 * keeping in _marker the next content index across page breaks. While placing, it records
 * connector points A and B and switches lines A, B and C on the body depending on which parts
 * landed on the page. Reset clears the per-layout state recursively so the node can be laid out
 * again.
 */
using System;
using Obmevel.Graphics;
using Obmevel.Report.Projection;
using Obmevel.Report.Projection.Tree;
using Composition = Obmevel.Report.Projection.Composition;

namespace Obmevel.Report.Tree {
	/// <summary>
	/// Представляет узел дерева.
	/// </summary>
	internal class Node : Element, INode {
		private Tree _tree;
		private Caption _caption;
		private float _indent;
		private float _interval;
		private Lines _lines;
		private bool _keepSolid;
		private NodeCollection _nodes;
		/// <summary>
		/// Built on the first Create as the caption followed by every child node, so content index
		/// 0 is the caption and index i is child i-1. Reset clears it so that nodes added later are
		/// included.
		/// </summary>
		private ElementCollection _content;
		/// <summary>
		/// Index into _content of the next element to place.
		/// </summary>
		private int _marker;

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="Node"/>.
		/// </summary>
		/// <param name="report">Отчет, которому принадлежит данный элемент.</param>
		/// <param name="tree">Дерево, которому принадлежит данный элемент.</param>
		public Node(Report report, Tree tree) : base(report) {
			_tree = tree;
			_caption = new Caption(_report, this);
			// By default, children are indented by 10 and separated by 5.
			_indent = 10F;
			_interval = 5F;
			_lines = new Lines();
			_nodes = new NodeCollection();
		}

		public override ElementType Type {
			get { return ElementType.TreeNode; }
		}

		/// <summary>
		/// Возвращает дерево, которому принадлежит данный узел.
		/// </summary>
		public Tree Tree {
			get {
				return _tree;
			}
		}

		/// <summary>
		/// Возвращает заголовок данного узла.
		/// </summary>
		public ICaption Caption {
			get {
				return _caption;
			}
		}

		/// <summary>
		/// Возвращает или задает отступ дочерних узлов.
		/// </summary>
		public float Indent {
			get {
				return _indent;
			}
			set {
				_indent = value;
			}
		}

		/// <summary>
		/// Возвращает или задает промежуток между дочерними узлами.
		/// </summary>
		public float Interval {
			get {
				return _interval;
			}
			set {
				_interval = value;
			}
		}

		/// <summary>
		/// Возвращает или задает линии связи элементов данного узла.
		/// </summary>
		public Lines Lines {
			get {
				return _lines;
			}
			set {
				if (value == null) {
					throw new ArgumentNullException();
				}

				_lines = value;
			}
		}

		/// <summary>
		/// Возвращает или задает значение, определяющее, нужно ли оставлять дочерние узлы жестко связанными.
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
		/// Возвращает коллекцию дочерних узлов.
		/// </summary>
		public NodeCollection Nodes {
			get {
				return _nodes;
			}
		}

		/// <summary>
		/// Создает новый дочерний узел и добавляет его в коллекцию дочерних узлов.
		/// </summary>
		/// <returns>Добавленный узел.</returns>
		public INode AddNode() {
			Node node = new Node(_report, _tree);

			// A new child takes the node pattern of the tree's pattern, if one has been applied.
			if (_tree.Pattern != null) {
				_tree.Pattern.Node.Apply(node);
			}

			_nodes.Add(node);
			return node;
		}

		public override Bounds GetBounds(Composition composition, IGraphics graphics) {
			float min = 0F;
			float max = 0F;
			float width = 0F;

			// Children are shifted right by the indent before being compared. Example: caption
			// bounds (40, 100) and a child with (30, 120) and indent 10 turn the child into (40,
			// 130), so the node returns (40, 130), the larger value on each side.
			Bounds bounds = _caption.GetBounds(composition, graphics);
			min = bounds.Min;
			max = bounds.Max;

			foreach (Node node in _nodes) {
				bounds = node.GetBounds(composition, graphics);
				bounds.Min += _indent;
				bounds.Max += _indent;

				if (min < bounds.Min) {
					min = bounds.Min;
				}

				if (max < bounds.Max) {
					max = bounds.Max;
				}
			}

			return new Bounds(min + width, max + width);
		}

		public override MeasureResult Measure(Composition composition, IGraphics graphics, MeasureMode mode) {
			Obmevel.Report.Projection.Tree.NodeComposition body = null;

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
								// Flush modes create the body even when no height remains.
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
							case MeasureMode.MasterFlush:
								_state = MeasureState.Create;
								break;
						}
						break;
					case MeasureState.CheckOffset:
						if (composition.ResidualHeight < 0) {
							_state = MeasureState.FreshBreak;
							return MeasureResult.BreakBefore;
						} else {
							_state = MeasureState.Create;
						}
						break;
					case MeasureState.Create:
						body = new Obmevel.Report.Projection.Tree.NodeComposition(this);
						body.Parent = composition;

						body.Left = composition.Scene.Left;
						body.Top = composition.Scene.Top + composition.ActiveHeight;
						body.Width = composition.Scene.Width;
						// The body spans all remaining height and is cut to the height used after
						// layout.
						body.Height = composition.ResidualHeight;

						body.ResetScene();

						// Заполняем контент
						if (_content == null) {
							// The content list is built once and reused across the calls of one
							// layout.
							_content = new ElementCollection();
							_content.Add(_caption);

							foreach (Node node in _nodes) {
								_content.Add(node);
							}
						}

						// Устанавливаем маркер для отрисовки линий
						if (_marker > 0) {
							// A positive marker means the caption was placed on an earlier page,
							// so this body starts directly with indented children. Point B is set
							// at the caption's left spacing and point A half an indent further
							// right. The scene is then saved and narrowed by the indent, and line
							// B is turned off.
							float left = body.Scene.Left + _caption.Spacings.Left;
							float top = body.Scene.Top + body.ActiveHeight;
							body.PointB = new Point(left, top);

							left += _indent / 2F;
							body.PointA = new Point(left, top);
							body.SaveScene();

							body.Scene.Left += _indent + _caption.Spacings.Left;
							body.Scene.Width -= _indent + _caption.Spacings.Left;

							body.DrawLineB = false;
						}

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
							int cnt = _content.Count;

							// With KeepSolid, a break inside the node moves the whole node to the
							// next page, unless the node already started on a fresh one.
							if (_keepSolid) {
								while (!over && index < cnt) {
									Element element = _content[index];
									MeasureResult result = element.Measure(body, graphics, MeasureMode.Normal);

									if ((result == MeasureResult.BreakBefore) || (result == MeasureResult.ContentBreak)) {
										// When not on a fresh page, every element measured in this
										// pass, including the one that broke, is reset so they lay
										// out again from scratch, and the node reports
										// BreakBefore.
										if (!_freshBreak) {
											for (int i = _marker; i <= index; i++) {
												element = _content[i];
												element.Reset();
											}

											_state = MeasureState.FreshBreak;
											return MeasureResult.BreakBefore;
										} else if (_marker == index && result == MeasureResult.BreakBefore) {
											// On a fresh page, a break before the first element of
											// the pass means nothing fits at all. Any other break
											// there just ends the pass.
											_state = MeasureState.FreshBreak;
											return MeasureResult.BreakBefore;
										} else {
											over = true;
										}
									} else if (result == MeasureResult.Ok) {
										index++;

										// index reaching 1 means the caption was just placed.
										// Update then records the connector points from the
										// caption area and indents the scene for the children.
										if (index == 1) {
											Update(body, _lines, _indent);
										}

										// The interval is added only between elements, never after
										// the last one.
										if (index < cnt) {
											body.ActiveHeight += _interval;
										}
									}
								}
							} else {
								bool fresh = _freshBreak;

								while (!over && index < cnt) {
									Element element = _content[index];
									MeasureResult result = element.Measure(body, graphics, MeasureMode.Normal);

									if (result != MeasureResult.Ok) {
										// On a fresh page, the first element that still does not
										// fit is forced in with Flush so layout always makes
										// progress. The pass then stops if more content follows.
										if (fresh && (result == MeasureResult.BreakBefore)) {
											element.Measure(body, graphics, MeasureMode.Flush);

											index++;

											if (index == 1) {
												Update(body, _lines, _indent);
											}

											if (index < cnt) {
												body.ActiveHeight += _interval;
												over = true;
											}
										} else {
											// A break before the first element of the pass moves
											// the whole node. Any other non-Ok result, including
											// ContentBreak, ends the pass with the broken element
											// still at index, so layout resumes there.
											if ((_marker == index) && (result == MeasureResult.BreakBefore)) {
												_state = MeasureState.FreshBreak;
												return MeasureResult.BreakBefore;
											}

											over = true;
										}
									} else {
										index++;

										if (index == 1) {
											Update(body, _lines, _indent);
										}

										if (index < cnt) {
											body.ActiveHeight += _interval;
										}

										fresh = false;
									}
								}
							}

							bool valid = body.Content.Count == 0;

							if (!valid) {
								// index 0 means the caption itself was split. The points then come
								// from what was placed, and lines A and C are turned off.
								if (index == 0) {
									Update(body, _lines, _indent);
									body.DrawLineA = false;
									body.DrawLineC = false;
								} else {
									if (over) {
										// index equal to cnt - 1 means the break happened in the
										// last child, content[index], which is _nodes[index - 1].
										// If that child's caption is marked Measured, line C is
										// turned off.
										if (index == cnt - 1) {
											// На следующей странице будет только заголовок (который мы не разрывали).
											// Проверяем, не размещен ли весь подчиненный контент на текущей странице.
											Node node = _nodes[index - 1];

											if (node._caption.Measured) {
												body.DrawLineC = false;
											}
										}
									} else if (index == cnt) {
										// When every element was placed, line C is turned off, and
										// a node without children never draws lines A or C.
										body.DrawLineC = false;
									}

									if (_nodes.Count == 0) {
										body.DrawLineA = false;
										body.DrawLineC = false;
									}
								}

								// RestoreScene pairs with the SaveScene made by Update or by the
								// continuation setup in Create, and undoes the indent before the
								// body is added.
								body.RestoreScene();
								composition.Content.Add(body);

								// Корректируем фактическую высоту композиции
								if (body.ResidualHeight > 0) {
									body.Height -= body.ResidualHeight;
								}

								// Inside a panel, the parent's active height is not advanced.
								if (_panel == null) {
									composition.ActiveHeight += body.Height;
								}
							}

							// Storing index lets the next call resume either at the element that
							// broke or at the one after the last element placed.
							_marker = index;

							if (over) {
								// Размечен прерывистый контент
								_state = MeasureState.FreshBreak;
								return MeasureResult.ContentBreak;
							} else {
								_state = MeasureState.End;
							}
						}
						break;
					case MeasureState.Flush: {
							// Разметка визуальной части
							int index = _marker;
							// Flush places every remaining element with MasterFlush, using the
							// same caption update and intervals as Layout. It then treats the node
							// as finished by turning off line C.
							int cnt = _content.Count;

							while (index < cnt) {
								Element element = _content[index];
								element.Measure(body, graphics, MeasureMode.MasterFlush);

								index++;

								if (index == 1) {
									Update(body, _lines, _indent);
								}

								if (index < cnt) {
									body.ActiveHeight += _interval;
								}
							}

							body.DrawLineC = false;

							if (_nodes.Count == 0) {
								body.DrawLineA = false;
							}

							body.RestoreScene();
							composition.Content.Add(body);

							// Корректируем фактическую высоту композиции
							if (body.ResidualHeight > 0) {
								body.Height -= body.ResidualHeight;
							}

							if (_panel == null) {
								composition.ActiveHeight += body.Height;
							}

							_marker = index;

							_state = MeasureState.End;
						}
						break;
					case MeasureState.End:
						return MeasureResult.Ok;
				}	// switch
			}	// while

		}

		private static void Update(NodeComposition body, Lines lines, float indent) {
			if (body.Content.Count > 0) {
				// Uses the last area added to the body, which is the caption's area when called
				// right after the caption. Example: area Left 20, Top 100, Height 16 and indent 10
				// give point B (20, 108) at its middle and point A (25, 116) at its bottom. The
				// scene then moves right by 10 plus the area's left spacing.
				Projection.Area element = body.Content[body.Content.Count - 1];

				float left = element.Left;
				float top = element.Top + element.Height / 2F;
				body.PointB = new Point(left, top);

				left = element.Left + indent / 2F;
				top = element.Top + element.Height;
				body.PointA = new Point(left, top);

				body.SaveScene();

				body.Scene.Left += indent + element.Spacings.Left;
				body.Scene.Width -= indent + element.Spacings.Left;
			}
		}

		public override void Reset() {
			_caption.Reset();

			foreach (Node node in _nodes) {
				node.Reset();
			}

			// Clearing _content makes the next Create rebuild it from the current children.
			_content = null;
			_marker = 0;

			base.Reset();
		}

		public override void Process(Visitor visitor) {
			visitor.Process(this);

			_caption.Process(visitor);

			foreach (Node node in _nodes) {
				node.Process(visitor);
			}

			visitor.Exit(this);
		}
	}	// Node
}	// Obmevel.Report.Tree
