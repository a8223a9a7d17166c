/*
 * A grid row that reports itself as a divider element and carries an Inner flag. New cells take
 * their styling from the grid pattern's divider cell settings, not its row settings, and visitors
 * walk its cells as with any row.
 */
using System;

namespace Obmevel.Report.Grid
{
	internal class Divider : Row, IDivider
	{
		private bool _inner;

		public Divider(Report report, Grid grid) :
			base(report, grid)
		{
		}

		public override ElementType Type
		{
			get { return ElementType.GridDivider; }
		}

		public bool Inner
		{
			get { return _inner;}
			set { _inner = value; }
		}

		protected override void ApplyPattern(ICell cell)
		{
			if (_grid.Pattern != null)
			{
				_grid.Pattern.Divider.Cell.Apply(cell);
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
