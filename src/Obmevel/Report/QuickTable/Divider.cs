/*
 * Table row variant carrying an Inner flag and its own element type; the visitor pass enters the
 * divider, visits each cell in list order, then exits it.
 */
using System;
using Obmevel.Report.Projection;

namespace Obmevel.Report.QuickTable
{
	internal class Divider : Row, IDivider
	{
		private bool _inner;

		public Divider(Report report, QuickTable table)
			: base(report, table)
		{
		}

		public override ElementType Type
		{
			get
			{
				return ElementType.QuickTableDivider;
			}
		}

		public bool Inner
		{
			get
			{
				return _inner;
			}
			set
			{
				_inner = value;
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
