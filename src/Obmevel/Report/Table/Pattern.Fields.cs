/*
 * Fields of a table pattern. The pattern owns one sub-pattern for each kind of row: header,
 * footer, divider and plain row. Each sub-pattern pairs the shared cell-pattern type with vertical
 * spacings. Header and footer each add a repeat flag, and the divider adds an inner flag. The cell
 * pattern carries the box settings of a single cell.
 */
namespace Obmevel.Report.Table
{
	public partial class Pattern
	{
		private HeaderPattern _header;
		private FooterPattern _footer;
		private DividerPattern _divider;
		private RowPattern _row;

		public partial class CellPattern
		{
			private ContentAlignment _alignment;
			private Borders _borders;
			private HorizontalSpacings _spacings;
			private Paddings _paddings;
			private Background _background;
		}

		public partial class HeaderPattern
		{
			private CellPattern _cell;
			private bool _repeat;
			private VerticalSpacings _spacings;
		}

		public partial class FooterPattern
		{
			private CellPattern _cell;
			private bool _repeat;
			private VerticalSpacings _spacings;
		}

		public partial class DividerPattern
		{
			private CellPattern _cell;
			private bool _inner;
			private VerticalSpacings _spacings;
		}

		public partial class RowPattern
		{
			private CellPattern _cell;
			private VerticalSpacings _spacings;
		}
	}
}
