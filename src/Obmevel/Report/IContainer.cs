/*
 * Declares a named container. Its decoration is exposed as typed properties, each paired with a
 * Set method that takes a string. It has Add methods for each kind of element, including nested
 * containers and conditions. Four Load overloads read its content from report XML given as a file
 * name, a stream, a text reader or an XmlTextReader.
 */
using System.IO;
using System.Xml;

namespace Obmevel.Report
{
	/// <summary>
	/// A named container of elements (Container); its content can also be loaded from a report XML fragment.
	/// </summary>
	public interface IContainer
	{
		/// <summary>
		/// Read-only here: the name is fixed by the AddContainer(name) call that creates the
		/// container, and conditions refer to the container by this name.
		/// </summary>
		string Name { get; }

		ContentAlignment Alignment { get; set; }
		void SetAlignment(string value);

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
		/// <summary>
		/// The container argument is the one the condition depends on. The XML reader finds it in
		/// _containers by the condition element's Container attribute, and reads fit from the Fit
		/// attribute, which defaults to false.
		/// </summary>
		ICondition AddCondition(IContainer container, bool fit);
		IStretcher AddStretcher();
		void AddPageBreak();
		TOC.ITOC AddTOC();
		Index.IIndex AddIndex();

		void Load(string fileName);
		void Load(Stream stream);
		void Load(TextReader reader);
		void Load(XmlTextReader reader);

	} // Interface IContainer

} // Namespace Obmevel.Report
