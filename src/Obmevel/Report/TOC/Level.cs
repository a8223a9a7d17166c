using System;
using Obmevel.Report.Text;

namespace Obmevel.Report.TOC {
	/// <summary>
	/// Представляет уровень оглавления.
	/// </summary>
	internal class Level : ILevel {
		private Style _style;
		private Indents _indents;
		private LeaderFormat _leader;

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="Level"/>.
		/// </summary>
		public Level() {
			// Style and Indents start non-null and their setters reject null, so Item.Measure can
			// read them without checks.
			_style = Text.Text.DefaultStyle;
			_indents = new Indents();
			_leader = LeaderFormat.Dots;
		}

		/// <summary>
		/// Возвращает или задает стиль текста элементов уровня.
		/// </summary>
		public Style Style {
			get {
				return _style;
			}
			set {
				// A null style is rejected here; Item.Measure reads Style.Font with no null check.
				if (value == null) {
					throw new ArgumentNullException();
				}

				_style = value;
			}
		}

		/// <summary>
		/// Возвращает или задает отступы элементов уровня.
		/// </summary>
		public Indents Indents {
			get {
				return _indents;
			}
			set {
				if (value == null) {
					throw new ArgumentNullException();
				}

				_indents = value;
			}
		}

		/// <summary>
		/// Возвращает или задает формат заполнителей.
		/// </summary>
		public LeaderFormat Leader {
			get {
				return _leader;
			}
			set {
				_leader = value;
			}
		}

		/// <summary>
		/// Устанавливает отступы элементов уровня.
		/// </summary>
		public void SetIndents(string value) {
			_indents = Obmevel.Report.Indents.Parse(value);
		}
	}	// Level
}	// Obmevel.Report.TOC
