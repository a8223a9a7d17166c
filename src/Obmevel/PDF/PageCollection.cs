/*
 * Root of the page tree: a list of pages that is itself a PDF object. It is written as a Pages
 * node whose Kids reference each page in list order and whose Count is the number of pages. Each
 * Page names it as Parent.
 */
namespace Obmevel.PDF {
	using System.Collections.Generic;
	using Obmevel.PDF.Atoms;

	/// <summary>
	/// Derives from List, so it implements IObject directly instead of inheriting Object.
	/// </summary>
	internal class PageCollection: List<Page>, IObject, IAtom {
		private Document          _document;
		private int               _id;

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

		public void AddNotify() {
		}

		public void Write(Writer writer) {
			writer.Write(_id);
			writer.Write(" 0 obj");
			writer.Write((byte)0x0A);
			Dictionary dictionary = new Dictionary();
			dictionary.WrapBound = 1;
			dictionary.Add(
				new Name("Type"),
				new Name("Pages")
			);
			Array kids = new Array();
			kids.WrapBound = 16;
			foreach(Page page in this) {
				kids.Add(
					new Reference(page)
				);
			}
			dictionary.Add(
				new Name("Kids"),
				kids
			);
			dictionary.Add(
				new Name("Count"),
				new Integer(this.Count)
			);
			dictionary.Write(writer);
			writer.Write((byte)0x0A);
			writer.Write("endobj");
			writer.Write((byte)0x0A);
		}
	}
}
