using System;
using Obmevel.Graphics;

namespace Obmevel.Report.Tree {
	/// <summary>
	/// Представляет шаблон дерева.
	/// </summary>
	public partial class Pattern {
		private Borders _borders;
		private Spacings _spacings;
		private Paddings _paddings;
		private Background _background;

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="Pattern"/>.
		/// </summary>
		public Pattern() {
			_borders = new Borders();
			_spacings = new Spacings();
			_paddings = new Paddings();
			_background = new Background();
			_node = new NodePattern();
		}

		/// <summary>
		/// Возвращает или задает обрамления элементов дерева.
		/// </summary>
		public Borders Borders {
			get {
				return _borders;
			}
			set {
				// The setters reject null, so Apply never hands a null to the tree.
				if (value == null) {
					throw new ArgumentNullException();
				}
				_borders = value;
			}
		}

		/// <summary>
		/// Возвращает или задает отступы элементов дерева.
		/// </summary>
		public Spacings Spacings {
			get {
				return _spacings;
			}
			set {
				if (value == null) {
					throw new ArgumentNullException();
				}

				_spacings = value;
			}
		}

		/// <summary>
		/// Возвращает или задает внутренние отступы элементов дерева.
		/// </summary>
		public Paddings Paddings {
			get {
				return _paddings;
			}
			set {
				if (value == null) {
					throw new ArgumentNullException();
				}

				_paddings = value;
			}
		}

		/// <summary>
		/// Возвращает или задает фон элементов дерева.
		/// </summary>
		public Background Background {
			get {
				return _background;
			}
			set {
				if (value == null) {
					throw new ArgumentNullException();
				}

				_background = value;
			}
		}

		/// <summary>
		/// Возвращает шаблон узлов дерева.
		/// </summary>
		public NodePattern Node {
			get {
				return _node;
			}
		}

		/// <summary>
		/// Применяет данный шаблон к указанному дереву.
		/// </summary>
		/// <param name="tree">Дерево.</param>
		public void Apply(ITree tree) {
			// Apply alone does not set Tree.Pattern, so nodes added later do not receive the node
			// pattern. Tree.ApplyPattern does both.
			if (tree == null) {
				throw new ArgumentNullException("tree");
			}

			tree.Borders = _borders;
			tree.Spacings = _spacings;
			tree.Paddings = _paddings;
			tree.Background = _background;
			// The root gets the node pattern here. Nodes added afterwards get it in Node.AddNode.
			_node.Apply(tree.Root);
		}
	}	// Pattern
}	// Obmevel.Report.Tree
