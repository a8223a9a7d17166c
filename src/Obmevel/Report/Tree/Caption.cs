using System;
using Obmevel.Graphics;
using Obmevel.Report.Projection;
using Obmevel.Report.Projection.Tree;
using Composition = Obmevel.Report.Projection.Composition;

namespace Obmevel.Report.Tree {
	/// <summary>
	/// Представляет заголовок узла.
	/// </summary>
	internal class Caption : Group, ICaption {
		/// <summary>
		/// A caption is always slot 0 of its node's content, and the node's connector lines are
		/// anchored to it.
		/// </summary>
		private Node _node;

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="Caption"/>.
		/// </summary>
		/// <param name="report">Отчет, которому принадлежит данный элемент.</param>
		/// <param name="node">Узел, которому принадлежит данный элемент.</param>
		public Caption(Report report, Node node) : base(report) {
			_node = node;
		}

		public override ElementType Type {
			get { return ElementType.TreeCaption; }
		}

		/// <summary>
		/// Возвращает узел, которому принадлежит данный элемент.
		/// </summary>
		public Node Node {
			get {
				return _node;
			}
		}

		/// <summary>
		/// Children are visited between Process and Exit, so the visitor sees them nested inside
		/// the caption.
		/// </summary>
		public override void Process(Visitor visitor) {
			visitor.Process(this);

			foreach (Element element in _content) {
				element.Process(visitor);
			}

			visitor.Exit(this);
		}
	}	// Caption
}	// Obmevel.Report.Tree
