/*
 * Splits the Alignment enum into two axes and holds one value for each: Left, Center, Right and
 * Justify are horizontal, and Top, Middle and Bottom are vertical. The two-argument constructor
 * and both setters throw ArgumentException for a value from the wrong axis. The one-argument
 * constructor places its value on its own axis and fills the other with Left or Top. Parse feeds
 * up to two string sections through these constructors.
 */
using System;
using Obmevel.Utils;

namespace Obmevel.Report {
	public class TextAlignment {
		private Alignment _h;
		private Alignment _v;

		public TextAlignment()
			: this(Alignment.Left, Alignment.Top) {}

		/// <summary>
		/// For example Middle gives Left and Middle; a value in neither group leaves both fields at
		/// default(Alignment).
		/// </summary>
		public TextAlignment(Alignment alignment) {
			switch (alignment) {
				case Alignment.Left:
				case Alignment.Center:
				case Alignment.Right:
				case Alignment.Justify:
					_h = alignment;
					_v = Alignment.Top;
					break;
				case Alignment.Top:
				case Alignment.Middle:
				case Alignment.Bottom:
					_h = Alignment.Left;
					_v = alignment;
					break;
			}
		}

		public TextAlignment(Alignment h, Alignment v) {
			switch (h) {
				case Alignment.Left:
				case Alignment.Center:
				case Alignment.Right:
				case Alignment.Justify:
					_h = h;
					break;
				default:
					throw new ArgumentException("Left, Center, Right, Justify", "h");
			}

			switch (v) {
				case Alignment.Top:
				case Alignment.Middle:
				case Alignment.Bottom:
					_v = v;
					break;
				default:
					throw new ArgumentException("Top, Middle, Bottom", "v");
			}
		}

		/// <summary>
		/// These shared instances stay mutable through Horizontal and Vertical, so changing one
		/// alters it for every later caller.
		/// </summary>
		private static TextAlignment _alignmentLeft = new TextAlignment(Alignment.Left);
		public static TextAlignment Left {
			get { return _alignmentLeft; }
		}

		private static TextAlignment _alignmentCenter = new TextAlignment(Alignment.Center);
		public static TextAlignment Center {
			get { return _alignmentCenter; }
		}

		private static TextAlignment _alignmentRight = new TextAlignment(Alignment.Right);
		public static TextAlignment Right {
			get { return _alignmentRight; }
		}

		private static TextAlignment _alignmentJustify = new TextAlignment(Alignment.Justify);
		public static TextAlignment Justify {
			get { return _alignmentJustify; }
		}

		public Alignment Horizontal {
			get { return _h; }
			set {
				switch (value) {
					case Alignment.Left:
					case Alignment.Center:
					case Alignment.Right:
					case Alignment.Justify:
						_h = value;
						break;
					default:
						throw new ArgumentException("Left, Center, Right, Justify");
				}
			}
		}

		public Alignment Vertical {
			get { return _v; }
			set {
				switch (value) {
					case Alignment.Top:
					case Alignment.Middle:
					case Alignment.Bottom:
						_v = value;
						break;
					default:
						throw new ArgumentException("Top, Middle, Bottom");
				}
			}
		}

		public static TextAlignment Parse(string value) {
			if (value == null) {
				throw new ArgumentNullException("value");
			}
			string[] sections = Converter.Split(value);
			int count = sections.Length;
			if (count == 0) {
				return new TextAlignment();
			}
			// Enum.Parse throws on a name it does not recognise. A lone vertical name such as
			// Bottom succeeds, yielding Left and Bottom, but as the first of two sections it
			// throws, and sections past the second are ignored.
			Alignment h = (Alignment)Enum.Parse(typeof(Alignment), sections[0]);
			if (count == 1) {
				return new TextAlignment(h);
			}
			Alignment v = (Alignment)Enum.Parse(typeof(Alignment), sections[1]);
			return new TextAlignment(h, v);
		}
	}
}
