/*
 * Image atom holding a graphics image with its size, indents and alignment. It takes no style
 * argument and always uses Text.DefaultStyle. The image type is written in full because this
 * class's own name is also Image.
 */
using System;
using Obmevel.Graphics;

namespace Obmevel.Report.Text.Atoms
{
	//=================================================================================
	internal class Image: Atom
	{
		/// <summary>
		/// Only the hyperlink is passed through to Atom; the style is fixed.
		/// </summary>
		public Image(Obmevel.Graphics.Image value, Size size, Obmevel.Report.Indents indents, ImageAlignment alignment, Hyperlink hyperlink): 
			base(Text.DefaultStyle, hyperlink)
		{
			_value= value;
			_size= size;
			_indents= indents;
			_alignment= alignment;
		}

		//=========================================================================
		public override AtomType Type {
			get { return AtomType.Image; }
		}
		public Obmevel.Graphics.Image Value {
			get { return _value; }
		}
		public Size Size {
			get { return _size; }
		}
		public Obmevel.Report.Indents Indents {
			get { return _indents; }
		}
		public ImageAlignment Alignment {
			get { return _alignment; }
		}

		//=========================================================================
		private Obmevel.Graphics.Image _value;
		private Size _size;
		private Obmevel.Report.Indents _indents;
		private ImageAlignment _alignment;
	}
}
