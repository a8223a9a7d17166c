using System;
using Obmevel.Graphics;
using Obmevel.PDF.Atoms;

namespace Obmevel.PDF
{
	/// <summary>
	/// Represents an abstract object.
	/// </summary>
	internal class Object : IObject, IAtom
	{
		/// <summary>
		/// A document instance.
		/// </summary>
		protected Document _document;
		/// <summary>
		/// An object identifier.
		/// </summary>
		protected int _id;
		/// <summary>
		/// An object value.
		/// </summary>
		protected IAtom _value;

		/// <summary>
		/// Creates a new instance of the Object.
		/// </summary>
		public Object() { }

		/// <summary>
		/// Creates a new instance of the Object with the specifded value.
		/// </summary>
		/// <param name="value">
		/// An IAtom object to store.
		/// </param>
		public Object(IAtom value)
		{
			// No null check here; Write handles a null value.
			_value = value;
		}

		/// <summary>
		/// Gets or sets a document.
		/// </summary>
		public Document Document
		{
			get { return _document; }
			set { _document = value; }
		}

		/// <summary>
		/// Gets or sets an object identifier.
		/// </summary>
		public int Id
		{
			get { return _id; }
			set { _id = value; }
		}

		/// <summary>
		/// Gets or sets an object value.
		/// </summary>
		public IAtom Value
		{
			get { return _value; }
			set { _value = value; }
		}

		/// <summary>
		/// Occurs when the object was added into the document.
		/// </summary>
		public virtual void AddNotify() { }

		/// <summary>
		/// Writes the object in PDF format.
		/// </summary>
		/// <param name="writer">
		/// A Writer object to use.
		/// </param>
		public virtual void Write(Writer writer)
		{
			// The generation number is always written as 0, so id 12 gives the header "12 0 obj".
			writer.Write(_id); writer.Write(" 0 obj");
			// Line breaks around the body are a single LF byte (0x0A).
			writer.Write((byte)'\x0A');
			// A null value leaves the body empty but still writes a complete obj/endobj pair.
			if (_value != null)
				_value.Write(writer);
			writer.Write((byte)'\x0A');
			writer.Write("endobj"); writer.Write((byte)'\x0A');
		}
	}
}
