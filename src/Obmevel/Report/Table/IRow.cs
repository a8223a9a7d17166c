/*
 * Declares a table body row. It has a height and vertical spacings, settable by type or string,
 * KeepSolid and KeepWithNext flags, and AddCell for its cells.
 */
namespace Obmevel.Report.Table
{
	public interface IRow
	{
		//Height
		Height Height { get; set; }
		VerticalSpacings Spacings { get; set; }
		void SetHeight(string value);
		void SetSpacings(string value);
		bool KeepSolid { get; set; }
		bool KeepWithNext { get; set; }
		
		ICell AddCell();
	}
}
