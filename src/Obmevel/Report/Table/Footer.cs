/*
 * Row kind used as a table footer: cells added to it take defaults from the table pattern's Footer
 * section, it identifies itself as TableFooter, and it stores a Repeat flag.
 */
namespace Obmevel.Report.Table
{
    internal class Footer : Row, IFooter
    {
        bool _repeat;

        public Footer(Report report, Table table)
            : base(report, table)
        {
        }

        public override ElementType Type
        {
            get { return ElementType.TableFooter; }
        }

        public bool Repeat
        {
            get { return _repeat; }
            set { _repeat = value; }
        }

        protected override void ApplyPattern(ICell cell)
        {
            // Without a table pattern the new cell keeps its own values.
            if (_table.Pattern != null) _table.Pattern.Footer.Cell.Apply(cell);
        }

        /// <summary>
        /// Visits the footer, then its cells in order, then exits it.
        /// </summary>
        public override void Process(Visitor visitor)
        {
            visitor.Process(this);
            foreach (Cell cell in _cells) cell.Process(visitor);
            visitor.Exit(this);
        }
    }
}
