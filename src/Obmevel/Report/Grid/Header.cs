/*
 * A grid header row with a Repeat flag: Grid.Measure lays it out on every piece when Repeat is
 * set, otherwise only on the first piece.
 */
using System;

namespace Obmevel.Report.Grid
{
    internal class Header : Row, IHeader
    {
        private bool _repeat;

        public Header(Report report, Grid grid) : base(report, grid)
        {   }

        override public ElementType Type { get { return ElementType.GridHeader; } }

        public bool Repeat
        {
            get { return _repeat; }
            set { _repeat = value; }
        }

        override public void Process(Visitor visitor)
        {
            visitor.Process(this);
            foreach (Cell cell in _cells)
                cell.Process(visitor);
            visitor.Exit(this);
        }
    }
}
