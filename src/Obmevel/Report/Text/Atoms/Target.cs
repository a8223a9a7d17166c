/*
 * Atom wrapping a report target, created with Text.DefaultStyle and a null hyperlink regardless of
 * context; its Type is AtomType.Target.
 */
using System;

namespace Obmevel.Report.Text.Atoms
{
	//=================================================================================
	internal class Target: Atom
	{
		public Target(Obmevel.Report.Targets.Target value): base(Text.DefaultStyle, null)
		{
			_value= value;
		}

		//=========================================================================
		public override AtomType Type {
			get { return AtomType.Target; }
		}
		public Obmevel.Report.Targets.Target Value {
			get { return _value; }
		}

		//=========================================================================
		private Targets.Target _value;
	}
}
