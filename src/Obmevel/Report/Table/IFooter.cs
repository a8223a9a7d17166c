/*
 * Declares a table footer row with a Repeat flag, a height and vertical spacings settable by type
 * or string. Its cells come from AddCell.
 */
namespace Obmevel.Report.Table
{
	public interface IFooter
	{
		bool Repeat { get; set; }

		//Row
		Height Height { get; set; }
		VerticalSpacings Spacings { get; set; }
		void SetHeight(string value);
		void SetSpacings(string value);
		
		ICell AddCell();
	}
}
