/*
 * Writes a shading pattern that wraps a separate Shading object. AddNotify registers the shading
 * with the document so it gets its own object number. Write references that shading alongside the
 * inherited matrix.
 */
namespace Obmevel.PDF {
	using System;
	using Obmevel.PDF.Atoms;

	internal class ShadingPattern: Pattern {
		private Shading _shading;

		public ShadingPattern(int index, Shading shading): base(index) {
			if(shading == null) {
				throw new ArgumentNullException("shading");
			}
			_shading = shading;
		}

		public Shading Shading {
			get {
				return _shading;
			}
		}

		public override void AddNotify() {
			_document.Add(_shading);
		}

		public override void Write(Writer writer) {
			writer.Write(_id);
			writer.Write(" 0 obj");
			writer.Write((byte)0x0A);
			Dictionary dictionary = new Dictionary();
			dictionary.WrapBound = 1;
			dictionary.Add(
				new Name("Type"),
				new Name("Pattern")
			);
			// PatternType 2 marks a shading pattern, as opposed to 1 for tiling.
			dictionary.Add(
				new Name("PatternType"),
				new Integer(2)
			);
			// The matrix is written in the order a b c d e f: M11, M12, M21, M22, OffsetX,
			// OffsetY.
			Atoms.Array matrix = new Atoms.Array();
			matrix.Add(new Real(_matrix.M11));
			matrix.Add(new Real(_matrix.M12));
			matrix.Add(new Real(_matrix.M21));
			matrix.Add(new Real(_matrix.M22));
			matrix.Add(new Real(_matrix.OffsetX));
			matrix.Add(new Real(_matrix.OffsetY));
			dictionary.Add(
				new Name("Matrix"),
				matrix
			);
			dictionary.Add(
				new Name("Shading"),
				new Reference(_shading)
			);
			dictionary.Write(writer);
			writer.Write((byte)0x0A);
			writer.Write("endobj");
			writer.Write((byte)0x0A);
		}
	}
}
