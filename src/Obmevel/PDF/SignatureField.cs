/*
 * Adds an invisible signature form field with a zero-size Rect, attached to the first page. V
 * points at the Signature that AddNotify registers with the document.
 */
namespace Obmevel.PDF {
	using System;
	using Obmevel.PDF.Atoms;

	internal class SignatureField: Object {
		Signature _signature;

		public SignatureField(Signature signature): base() {
			_signature = signature;
		}

		public override void AddNotify() {
			_document.Add(_signature);
		}

		public override void Write(Writer writer) {
			writer.Write(_id);
			writer.Write(" 0 obj");
			writer.Write((byte)0x0A);
			Dictionary dictionary = new Dictionary();
			dictionary.WrapBound = 1;
			dictionary.Add(new Name("FT"),   new Name("Sig"));
			dictionary.Add(new Name("T"),    new Obmevel.PDF.Atoms.String("Signature"));
			dictionary.Add(new Name("Rect"), new Obmevel.PDF.Atoms.Rectangle(0, 0, 0, 0));
			// Needs the document to have at least one page.
			dictionary.Add(new Name("P"),    new Reference(_document.Pages[0]));
			dictionary.Add(new Name("V"),    new Reference(_signature));
			// Field flag 1 sets the read-only bit.
			dictionary.Add(new Name("Ff"),   new Integer(1));
			dictionary.Write(writer);
			writer.Write((byte)0x0A);
			writer.Write("endobj");
			writer.Write((byte)0x0A);
		}
	}
}
