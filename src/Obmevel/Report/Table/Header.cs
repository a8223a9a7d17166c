/*
 * Row kind used as a table header: cells added to it take defaults from the table pattern's Header
 * section, it identifies itself as TableHeader, and it stores a Repeat flag.
 */
namespace Obmevel.Report.Table
{
    internal class Header : Row, IHeader
    {
        bool _repeat;

        public Header(Report report, Table table)
            : base(report, table)
        {
        }

        public override ElementType Type
        {
            get { return ElementType.TableHeader; }
        }

        public bool Repeat
        {
            get { return _repeat; }
            set { _repeat = value; }
        }

        protected override void ApplyPattern(ICell cell)
        {
            // Without a table pattern the new cell keeps its own values.
            if (_table.Pattern != null) _table.Pattern.Header.Cell.Apply(cell);
        }

        /// <summary>
        /// Visits the header, then its cells in order, then exits it.
        /// </summary>
        public override void Process(Visitor visitor)
        {
            visitor.Process(this);
            foreach (Cell cell in _cells) cell.Process(visitor);
            visitor.Exit(this);
        }
    }
}
