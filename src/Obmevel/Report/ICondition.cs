namespace Obmevel.Report
{
	/// <summary>
	/// Content shown in place of a container's when the container does not fit (Condition).
	/// </summary>
	public interface ICondition
	{
		/// <summary>
		/// Offers the same Add methods as IContainer but no layout properties, so a condition
		/// carries content only.
		/// </summary>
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
		IChain AddChain();
		Band.IBand AddBand();
		Table.ITable AddTable();
		Grid.IGrid AddGrid();
		Flow.IFlow AddFlow();
		List.IList AddList();
		Tree.ITree AddTree();
		ISite AddSite();
		ICanvas AddCanvas();
		IRotator AddRotator();
		IContainer AddContainer(string name);
		ICondition AddCondition(IContainer container, bool fit);
		IStretcher AddStretcher();
		void AddPageBreak();
		TOC.ITOC AddTOC();
		Index.IIndex AddIndex();

	} // Interface ICondition

} // Namespace Obmevel.Report
