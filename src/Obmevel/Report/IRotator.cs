/*
 * Declares the members of a block that turns its content by a quarter turn. Its box settings each
 * come as a typed property plus a Set method taking a string. The Add methods each append one
 * child element and return an interface for configuring it.
 */
namespace Obmevel.Report
{
	/// <summary>
	/// A block that turns its content by a quarter turn (Rotator).
	/// </summary>
	public interface IRotator
	{
		ContentAlignment Alignment { get; set; }
		void SetAlignment(string value);

		bool Backward { get; set; }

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

		QuickText.IQuickText AddQuickText(string text);
		IQuickImage AddQuickImage(Obmevel.Graphics.Image image);
		QuickList.IQuickList AddQuickList();
		QuickTable.IQuickTable AddQuickTable();
		Text.IText AddText();
		IImage AddImage(Obmevel.Graphics.Image image);
		IMetafile AddMetafile(Obmevel.Graphics.Metafile metafile);
		IRule AddRule();
		IGap AddGap();
		IGroup AddGroup();
		Band.IBand AddBand();
		Table.ITable AddTable();
		Grid.IGrid AddGrid();
		Flow.IFlow AddFlow();
		List.IList AddList();
		Tree.ITree AddTree();
		ISite AddSite();
		ICanvas AddCanvas();
		IContainer AddContainer(string name);
		ICondition AddCondition(IContainer container, bool fit);
		IStretcher AddStretcher();
		/// <summary>
		/// Unlike the other Add methods, AddDummy returns nothing, so the element it adds cannot be
		/// configured through this interface.
		/// </summary>
		void AddDummy();

	} // Interface IRotator

} // Namespace Obmevel.Report
