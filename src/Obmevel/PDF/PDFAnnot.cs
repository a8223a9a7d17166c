using System;
using Obmevel.Graphics;
using Obmevel.PDF.Atoms;

namespace Obmevel.PDF
{
	/// <summary>
	/// Represents an annotation.
	/// </summary>
	internal class Annot : Object
	{
		private Obmevel.Graphics.Rectangle _rectangle;
		private Action _action;

		/// <summary>
		/// Creates a new instance of the Annot with the specifed parameters.
		/// </summary>
		/// <param name="rectangle">
		/// A Rectangle object that defines the annotation.
		/// </param>
		/// <param name="action">
		/// An Action object that indicates what to do.
		/// </param>
		public Annot(Obmevel.Graphics.Rectangle rectangle, Action action)
		{
			if (rectangle == null)
				throw new ArgumentNullException("rectangle");
			if (action == null)
				throw new ArgumentNullException("action");
			_rectangle = rectangle;
			_action = action;
		}
		
		/// <summary>
		/// Try to merge the specified parameters with the annot and does not write these parameters into the document.
		/// </summary>
		/// <param name="rectangle">
		/// A rectangle to merge to.
		/// </param>
		/// <param name="action">
		/// An action to check.
		/// </param>
		/// <returns>
		/// True, if the parameters have been merged with the annot.
		/// </returns>
		public bool TryMerge(Obmevel.Graphics.Rectangle rectangle, Action action)
		{
			if (rectangle == null)
				throw new ArgumentNullException("rectangle");
			if (action == null)
				throw new ArgumentNullException("action");
			// Merging needs the very same action instance and an exactly equal vertical band (Y
			// and Height). Two links to equal URIs held in separate actions stay separate
			// annotations.
			if ( ((object)_action == (object)action) &&
				(_rectangle.Y == rectangle.Y && _rectangle.Height == rectangle.Height) )
			{
				// Edges are scaled by 1000 and truncated, and both right edges get 1 added.
				// Rectangles that touch, or miss by under about 0.001, still count as overlapping.
				// Example: existing X=10, Width=5 gives la=15001; a new X=15.0005 gives ra=15000,
				// so they merge.
				int rb = (int)((rectangle.X + rectangle.Width) * 1000) + 1;
				int lb = (int)(_rectangle.X * 1000);
				int ra = (int)(rectangle.X * 1000);
				int la = (int)((_rectangle.X + _rectangle.Width) * 1000) + 1;
				// The new rectangle's right edge is not left of the old left edge, and its left
				// edge is not right of the old right edge.
				if (rb >= lb && ra <= la)
				{
					// merged
					_rectangle = _rectangle.Union(rectangle);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Writes the Annot object in PDF format.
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
			dictionary.Add(new Name("Type"), new Name("Annot"));
			dictionary.Add(new Name("Subtype"), new Name("Link"));
			dictionary.Add(new Name("Rect"), new Atoms.Rectangle(_rectangle));
			// A border array of [0 0 0] draws no border around the link area.
			Atoms.Array border = new Atoms.Array();
			border.Add(new Real(0));
			border.Add(new Real(0));
			border.Add(new Real(0));
			dictionary.Add(new Name("Border"), border);
			// /H /N disables highlighting when the link is clicked.
			dictionary.Add(new Name("H"), new Name("N"));
			// The action is written as an indirect reference, so it must carry its own object id.
			dictionary.Add(new Name("A"), new Reference(_action));
			dictionary.Write(writer);

			writer.Write((byte)'\x0A');
			writer.Write("endobj"); writer.Write((byte)'\x0A');
		}
	}

	/// <summary>
	/// Represents a collection of annotations.
	/// </summary>
	internal class AnnotCollection : System.Collections.Generic.List<Obmevel.PDF.Annot>
	{
		/// <summary>
		/// Creates a new isntance of the AnnotCollection.
		/// </summary>
		public AnnotCollection() { }
	}
}
