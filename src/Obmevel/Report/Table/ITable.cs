/*
 * Declares a table. It has one Header, Footer and Divider reached through read-only properties,
 * and body rows added through AddRow. Size, margins and background have typed properties and
 * string setters. ApplyPattern takes a Pattern, and Measure returns a Size.
 */
namespace Obmevel.Report.Table
{
	public interface ITable
	{
		/// <summary>
		/// Get-only, so each table exposes one header, one footer and one divider rather than
		/// adding them.
		/// </summary>
		IHeader Header { get; }
		IFooter Footer { get; }
		IDivider Divider { get; }

		void SetWidth(string value);
		void SetHeight(string value);
		void SetBorders(string value);
		void SetSpacings(string value);
		void SetPaddings(string value);
		void SetBackground(string value);
		
		Width Width { get; set; }
		Height Height { get; set; }
		Borders Borders { get; set; }
		Spacings Spacings { get; set; }
		Paddings Paddings { get; set; }

		Background Background { get; set; }

		bool KeepSolid { get; set; }
		bool Stretch { get; set; }

		IRow AddRow();

		void ApplyPattern(Pattern pattern);

		/// <summary>
		/// Returns a Size from Obmevel.Graphics.
		/// </summary>
		Obmevel.Graphics.Size Measure();
	}
}
