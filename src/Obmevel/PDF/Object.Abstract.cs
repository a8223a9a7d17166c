/*
 * Shared base for indirect PDF objects, holding the owning document and the object number; both
 * virtual hooks do nothing by default.
 */
namespace Obmevel.PDF {
	using Obmevel.PDF.Atoms;

	internal abstract class Object: IObject {
		protected Document  _document;
		protected int       _id;

		public Document Document {
			get {
				return _document;
			}
			set {
				_document = value;
			}
		}

		public int Id {
			get {
				return _id;
			}
			set {
				_id = value;
			}
		}

		/// <summary>
		/// Overridden to register dependent objects with _document.
		/// </summary>
		public virtual void AddNotify() {
		}

		public virtual void Write(Writer writer) {
		}
	}
}
