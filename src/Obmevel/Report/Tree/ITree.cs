/*
 * Declares a tree block: box settings, each also settable from a string, and a KeepSolid flag.
 * Nodes are reached through the get-only Root, and ApplyPattern takes a Pattern.
 */
namespace Obmevel.Report.Tree
{
	/// <summary>
	/// A tree of captioned nodes (Tree).
	/// </summary>
	public interface ITree
	{
		Width Width { get; set; }
		void SetWidth(string value);

		Height Height { get; set; }
		void SetHeight(string value);

		Borders Borders { get; set; }
		void SetBorders(string value);

		Spacings Spacings { get; set; }
		void SetSpacings(string value);

		Paddings Paddings { get; set; }
		void SetPaddings(string value);

		Background Background { get; set; }
		void SetBackground(string value);

		bool KeepSolid { get; set; }

		INode Root { get; }

		void ApplyPattern(Pattern pattern);

	} // Interface ITree

} // Namespace Obmevel.Report.Tree
