/*
 * Leader atom that keeps the LeaderFormat to draw with, plus the usual style and optional
 * hyperlink; its Type is always AtomType.Leader.
 */
using System;
using Obmevel.Utils;

namespace Obmevel.Report.Text.Atoms
{
	//=================================================================================
	internal class Leader: Atom
	{
		public Leader(LeaderFormat format, Style style, Hyperlink hyperlink): base(style, hyperlink)
		{
			_format= format;
		}

		//=========================================================================
		public override AtomType Type {
			get { return AtomType.Leader; }
		}
		public LeaderFormat Format {
			get { return _format; }
		}

		//=========================================================================
		private LeaderFormat _format;
	}
}
