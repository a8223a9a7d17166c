/*
 * A grid row that reports itself as a footer element and adds a Repeat flag. A visitor sees the
 * footer, then each of its cells in order, then the exit call.
 */
using System;

namespace Obmevel.Report.Grid
{
	internal class Footer : Row, IFooter
	{
		private bool _repeat;

		public Footer(Report report, Grid grid) :
			base(report, grid)
		{
		}

		public override ElementType Type
		{
			get { return ElementType.GridFooter; }
		}

		public bool Repeat
		{
			get { return _repeat; }
			set { _repeat = value; }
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
