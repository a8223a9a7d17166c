/*
 * Abstract unit whose Type is always UnitType.Separator; subclasses state their own kind through
 * ISeparator.Type.
 */
using System;
using Obmevel.Graphics;

namespace Obmevel.Report.Text.Blocks
{
	//=================================================================================
	internal abstract class Separator: Unit
	{
		public Separator(Style style, Hyperlink hyperlink): base(style, hyperlink)
		{
		}

		//=========================================================================
		public override UnitType Type {
			get { return UnitType.Separator; }
		}
	}
}
