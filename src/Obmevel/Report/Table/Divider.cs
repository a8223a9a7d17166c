/*
 * Row kind used as a table divider: cells added to it take defaults from the table pattern's
 * Divider section, and it identifies itself as TableDivider.
 */
namespace Obmevel.Report.Table
{
    internal class Divider : Row, IDivider
    {
        bool _inner;

        public Divider(Report report, Table table)
            : base(report, table)
        {
        }

        public override ElementType Type
        {
            get { return ElementType.TableDivider; }
        }

        public bool Inner
        {
            get { return _inner; }
            set { _inner = value; }
        }

        protected override void ApplyPattern(ICell cell)
        {
            // Without a table pattern the new cell keeps its own values.
            if (_table.Pattern != null) _table.Pattern.Divider.Cell.Apply(cell);
        }

        /// <summary>
        /// Visits the divider, then its cells in order, then exits it.
        /// </summary>
        public override void Process(Visitor visitor)
        {
            visitor.Process(this);
            foreach (Cell cell in _cells) cell.Process(visitor);
            visitor.Exit(this);
        }
    }
}
