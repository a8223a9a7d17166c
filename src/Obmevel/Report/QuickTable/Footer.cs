/*
 * Table row variant carrying a Repeat flag and its own element type; the visitor pass enters the
 * footer, visits each cell in list order, then exits it.
 */
using System;
using Obmevel.Report.Projection;

namespace Obmevel.Report.QuickTable
{
	internal class Footer : Row, IFooter
	{
		private bool _repeat;

		public Footer(Report report, QuickTable table)
			: base(report, table)
		{
		}

		public override ElementType Type
		{
			get
			{
				return ElementType.QuickTableFooter;
			}
		}

		public bool Repeat
		{
			get
			{
				return _repeat;
			}
			set
			{
				_repeat = value;
			}
		}

		public override void Process(Visitor visitor)
		{
			visitor.Process(this);
			foreach (Cell cell in _cells)
			{
				cell.Process(visitor);
			}
			visitor.Exit(this);
		}
	}
}
