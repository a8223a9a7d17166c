/*
 * Text atom holding a single character together with the style and optional hyperlink passed to
 * it; its Type is always AtomType.Char.
 */
using System;
using Obmevel.Utils;

namespace Obmevel.Report.Text.Atoms
{
	//=================================================================================
	internal class Char: Atom
	{
		public Char(char value, Style style, Hyperlink hyperlink): base(style, hyperlink)
		{
			_value= value;
		}

		//=========================================================================
		public override AtomType Type {
			get { return AtomType.Char; }
		}
		public char Value {
			get { return _value; }
		}

		//=========================================================================
		private char _value;
	}
}
