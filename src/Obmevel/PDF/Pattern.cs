/*
 * Base for pattern objects, keeping the index behind the resource name and a matrix that
 * subclasses write.
 */
namespace Obmevel.PDF {
	using System;

	internal class Pattern: Object {
		protected int             _index;
		protected Obmevel.Graphics.Matrix _matrix;

		public Pattern(int index): base() {
			_index = index;
			_matrix = new Obmevel.Graphics.Matrix();
		}

		public Obmevel.Graphics.Matrix Matrix {
			set {
				if(value == null) {
					throw new ArgumentNullException();
				}
				_matrix = value;
			}
		}

		/// <summary>
		/// For example, index 3 gives "P3".
		/// </summary>
		public string ResourceName() {
			return "P" + _index.ToString();
		}
	}
}
