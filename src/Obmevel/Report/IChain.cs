/*
 * Declares the Add methods of a chain, each returning the interface of the element it adds.
 * Compared with IContainer and IGroup, a chain has no decoration properties. It also offers no
 * AddChain, AddRotator, AddPageBreak or AddDummy, so a chain cannot nest a chain or force a page
 * break.
 */
namespace Obmevel.Report
{
	/// <summary>
	/// Elements kept together on one line of flow (Chain).
	/// </summary>
	public interface IChain
	{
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
		TOC.ITOC AddTOC();
		Index.IIndex AddIndex();

	} // Interface IChain

} // Namespace Obmevel.Report
