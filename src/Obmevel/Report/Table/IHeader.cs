/*
 * Declares a table header row with the same members as the table footer: Repeat, Height, vertical
 * Spacings, their string setters and AddCell.
 */
namespace Obmevel.Report.Table
{
	public interface IHeader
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
