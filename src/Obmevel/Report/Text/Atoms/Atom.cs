/*
 * Base of all text atoms: each holds a style, an optional hyperlink and reports its kind through
 * the abstract Type, which subclasses fix to one AtomType value.
 */
using System;

namespace Obmevel.Report.Text.Atoms
{
	//=================================================================================
	internal abstract class Atom
	{
		public Atom(Style style, Hyperlink hyperlink)
		{
			_style= style;
			_hyperlink= hyperlink;
		}

		//=========================================================================
		public Style Style {
			get { return _style; }
		}
		public Hyperlink Hyperlink {
			get { return _hyperlink; }
		}
		/// <summary>
		/// Each subclass returns a single fixed value here.
		/// </summary>
		public abstract AtomType Type { get; }

		//=========================================================================
		protected Style _style;
		protected Hyperlink _hyperlink; // Тут может быть null
	}
}
