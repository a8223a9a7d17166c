/*
 * Unit that carries a Destination into a laid-out line. It always uses Text.DefaultStyle and a
 * null hyperlink, and its Type is UnitType.Target.
 */
using System;

namespace Obmevel.Report.Text.Blocks
{
	//=================================================================================
	internal class Target: Unit
	{
		public Target(Obmevel.Report.Projection.Destination destination): base(Text.DefaultStyle, null)
		{
			_destination= destination;
		}

		//=========================================================================
		public override UnitType Type {
			get { return UnitType.Target; }
		}
		public Obmevel.Report.Projection.Destination Destination {
			get { return _destination; }
		}

		//=========================================================================
		private Obmevel.Report.Projection.Destination _destination;
	}
}
