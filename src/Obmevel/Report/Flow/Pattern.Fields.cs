/*
 * Declares the flow pattern's column pattern, which holds alignment, borders, spacings, paddings
 * and background.
 */
namespace Obmevel.Report.Flow
{
	public partial class Pattern
	{
		private ColumnPattern _column;

		public partial class ColumnPattern
		{
			private ContentAlignment _alignment;
			private Borders _borders;
			private Spacings _spacings;
			private Paddings _paddings;
			private Background _background;
		}
	}
}
