/*
 * Abstract base of units placed in a line: each holds its style, an optional hyperlink and a
 * settable ExtraWidth. Reset does nothing here; Leader and TabSeparator override it to restore
 * their width.
 */
using System;
using Obmevel.Graphics;

namespace Obmevel.Report.Text.Blocks
{
	//=================================================================================
	internal abstract class Unit: Block
	{
		public Unit(Style style, Hyperlink hyperlink)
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
		public virtual void Reset()
		{
		}
		public abstract UnitType Type { get; }
		public float ExtraWidth {
			get { return _extraWidth; }
			set { _extraWidth= value; }
		}

		//=========================================================================
		protected Style _style;
		protected Hyperlink _hyperlink;
		protected float _extraWidth;
	}
}
