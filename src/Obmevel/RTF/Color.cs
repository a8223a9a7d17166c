/*
 * Holds one colour as three byte channels, each 0 to 255, with unchecked get and set.
 */
namespace Obmevel.RTF {
	public class Color {
		private byte _r;
		private byte _g;
		private byte _b;

		public byte R {
			get { return _r; }
			set { _r = value; }
		}

		public byte G {
			get { return _g; }
			set { _g = value; }
		}

		public byte B {
			get { return _b; }
			set { _b = value; }
		}
	}
}
