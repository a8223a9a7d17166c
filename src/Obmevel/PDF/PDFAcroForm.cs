using System;
using Obmevel.Graphics;
using Obmevel.PDF.Atoms;

namespace Obmevel.PDF
{
    /// <summary>
	/// Represents an interactive form dictionary.
	/// </summary>
	internal class AcroForm : Object
	{
		private SignatureField _sf;

		/// <summary>
		/// Creates a new instance of the AcroForm.
		/// </summary>
		/// <param name="signature">
		/// A Signature object that indicates the value of the AcroForm.
		/// </param>
		public AcroForm(Signature signature)
		{
			_sf = new SignatureField(signature);
		}
		
		/// <summary>
		/// Occurs when the object was added into the document.
		/// </summary>
		public override void AddNotify()
		{
			// The signature field joins the document only when the form does, so the Fields
			// reference points into the same document.
			_document.Add(_sf);
		}

		/// <summary>
		/// Writes the AcroForm object in PDF format.
		/// </summary>
		/// <param name="writer">
		/// A Writer object to use.
		/// </param>
		public override void Write(Writer writer)
		{
			writer.Write(_id); writer.Write(" 0 obj");
			writer.Write((byte)'\x0A');

			Atoms.Dictionary dictionary = new Atoms.Dictionary();
			dictionary.WrapBound = 1;
			Atoms.Array fields = new Atoms.Array();
			fields.Add(new Reference(_sf));
			dictionary.Add(new Name("Fields"), fields);
			// SigFlags 3 sets bits 1 and 2 (1 + 2): signatures exist, and the file should only be
			// changed by incremental appends.
			dictionary.Add(new Name("SigFlags"), new Integer(3));
			
			dictionary.Write(writer);
			
			writer.Write((byte)'\x0A');
			writer.Write("endobj"); writer.Write((byte)'\x0A');
		}
	}
}
