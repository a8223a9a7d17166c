using Obmevel.Graphics;
using Obmevel.Report.Projection;

namespace Obmevel.Report.Tree {
	/// <summary>
	/// Представляет линии связи элементов дерева между собой.
	/// </summary>
	public class Lines {
		/// <summary>
		/// This stays null after the parameterless constructor, and the setter also accepts null.
		/// </summary>
		private Pen _pen;

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="Lines"/>.
		/// </summary>
		public Lines() { }

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="Lines"/>.
		/// </summary>
		/// <param name="pen">Перо линий связи.</param>
		public Lines(Pen pen) {
			_pen = pen;
		}

		/// <summary>
		/// Возвращает или задает перо линий связи.
		/// </summary>
		public Pen Pen {
			get {
				return _pen;
			}
			set {
				_pen = value;
			}
		}
	}	// Lines
}	// Obmevel.Report.Tree
