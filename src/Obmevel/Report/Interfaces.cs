/*
 * Declares the public object model for building reports, plus a few internal enums. Container
 * interfaces such as sites, bands, flows, grids, lists and quick tables have Add methods that
 * return the interface of the new child, so a report is built as a tree by calling down from
 * parent to child. Many layout properties come in pairs: a typed property and a Set method that
 * takes a string. Projection interfaces expose finished pages with a size and a Draw call.
 * Preference interfaces group PDF, XPS and printing options. Several nested namespaces reuse
 * simple names such as IHeader, IRow and ILevel, so each name resolves to its own namespace's
 * declaration first.
 */
using System;
using System.Collections.Generic;
using Obmevel.Graphics;
using Obmevel.Report;
using Obmevel.Report.Shapes;
using Obmevel.Report.Text;
using Obmevel.Report.QuickText;
using Obmevel.Report.QuickTable;
using Obmevel.Report.QuickList;
using Obmevel.Report.Flow;
using Obmevel.Report.Band;
using Obmevel.Report.Table;
using Obmevel.Report.Grid;
using Obmevel.Report.List;
using Obmevel.Report.Tree;
using Obmevel.Report.Index;
using Obmevel.Report.TOC;
using Obmevel.Report.Bookmarks;
using Obmevel.Report.Projection;

namespace Obmevel.Report
{
  /// <summary>
  /// Every Add method here takes left and top coordinates, and each has a second overload that also
  /// takes an angle. The Add methods of bands, flows, list items and cells take no position at all.
  /// ISite has no quick items, gaps, chains, rotators, containers, conditions, stretchers, dummies,
  /// page breaks, TOC or index, so those can only be placed in the other containers.
  /// </summary>
  public interface ISite
  {
    /// <summary>
    /// The typed Width property and SetWidth, which takes a string, are separate members; how the
    /// string is read is up to the implementing class.
    /// </summary>
    Width Width { get; set;}
    void SetWidth(string value);

    Height Height { get; set;}
    void SetHeight(string value);
    
    Borders Borders { get; set;}
    void SetBorders(string value);

    Spacings Spacings { get; set;}
    void SetSpacings(string value);
		
    Paddings Paddings { get; set;}
    void SetPaddings(string value);
    
    Background Background { get; set;}
    void SetBackground(string value);

    /// <summary>
    /// Shapes is get-only, so callers work with the object the getter returns and cannot assign a
    /// different one.
    /// </summary>
    IShapes Shapes { get; }

    IText AddText(float left, float top);
    IText AddText(float left, float top, float angle);
    
    /// <summary>
    /// The fully qualified Obmevel.Graphics.Image names the graphics type directly, so lookup does
    /// not depend on whether any of the many imported namespaces also declares an Image.
    /// </summary>
    IImage AddImage(Obmevel.Graphics.Image image, float left, float top);
    IImage AddImage(Obmevel.Graphics.Image image, float left, float top, float angle);
    
    IMetafile AddMetafile(Obmevel.Graphics.Metafile metafile, float left, float top);
    IMetafile AddMetafile(Obmevel.Graphics.Metafile metafile, float left, float top, float angle);
    
    IRule AddRule(float left, float top);
    IRule AddRule(float left, float top, float angle);

    IGroup AddGroup(float left, float top);
    IGroup AddGroup(float left, float top, float angle);

    IBand AddBand(float left, float top);
    IBand AddBand(float left, float top, float angle);

    ITable AddTable(float left, float top);
    ITable AddTable(float left, float top, float angle);

    IGrid AddGrid(float left, float top);
    IGrid AddGrid(float left, float top, float angle);

    IFlow AddFlow(float left, float top);
    IFlow AddFlow(float left, float top, float angle);

    IList AddList(float left, float top);
    IList AddList(float left, float top, float angle);

    ITree AddTree(float left, float top);
    ITree AddTree(float left, float top, float angle);

    /// <summary>
    /// AddSite returns ISite, so sites can be nested inside sites through this same interface.
    /// </summary>
    ISite AddSite(float left, float top);
    ISite AddSite(float left, float top, float angle);
    
    ICanvas AddCanvas(float left, float top);
    ICanvas AddCanvas(float left, float top, float angle);

  } // Interface ISite
  
  /// <summary>
  /// This is the whole of what a caller can set on a stretcher. AddStretcher on bands, flows, grid
  /// cells, list items and quick table container cells returns this interface.
  /// </summary>
  public interface IStretcher
  {
    float Clearance { get; set;}
    
  } // Interface IStretcher

  /// <summary>
  /// This enum is internal, so C# forbids it in the signature of any public member; that keeps it
  /// out of the public interfaces below. Values follow declared order: Font 0, Image 1, Metafile 2.
  /// </summary>
  internal enum ResourceType
  { 
  	Font,
    Image,
    Metafile
    
  } // Enum ResourceType

  /// <summary>
  /// Internal, like the measure enums below. Values are Fixed 0, Relative 1, Max 2 and Auto 3, so
  /// default(WidthType) is Fixed.
  /// </summary>
  internal enum WidthType
  {
    Fixed,
    Relative,
    Max,
    Auto

  } // Enum WidthType

  /// <summary>
  /// This is a plain enum with values 0 to 4, not bit flags, so it holds one position only. OR-ing
  /// two members gives another member: Middle | Bottom is 1 | 2, which is 3, which is Left.
  /// </summary>
  public enum ImageAlignment : int
  {
    Top,
    Middle,
    Bottom,
    Left,
    Right

  } // Enum ImageAlignment

  /// <summary>
  /// Band dividers, headers and footers each expose a Layout property of this type. Horizontal is
  /// 0, so it is the default value.
  /// </summary>
  public enum Layout : int
  {
  	Horizontal,
  	Vertical
  	
  } // Enum Layout

  /// <summary>
  /// Values follow declared order, from Dots 0 to Spaces 3; if these numbers are stored or cast
  /// anywhere, inserting a member shifts every later value.
  /// </summary>
  public enum LeaderFormat : int
  {
    Dots,
    Dashes,
    Lines,
    Spaces

  } // Enum LeaderFormat

  /// <summary>
  /// Internal measuring mode. Normal is 0, so a field of this type that is never assigned reads as
  /// Normal.
  /// </summary>
  internal enum MeasureMode
  {
    Normal,
    Flush,
    MasterFlush
  
  } // Enum MeasureMode

  /// <summary>
  /// Ok is 0, so default(MeasureResult) and any unassigned field of this type mean Ok, not one of
  /// the three break results.
  /// </summary>
  internal enum MeasureResult
  {
    Ok,
    BreakBefore,
    ContentBreak,
    PageBreak
  
  } // Enum MeasureResult

  /// <summary>
  /// Start is 0 and End is 6. A new or unassigned value of this type is Start, and inserting a
  /// member renumbers every state after it.
  /// </summary>
  internal enum MeasureState
  {
    Start,
    FreshBreak,
    CheckOffset,
    Create,
    Layout,
    Flush,
    End

  } // Enum MeasureState

  /// <summary>
  /// Decimal is 0, so default(PageNumberFormat) gives decimal numbering. The other four members are
  /// 1 to 4 in declared order.
  /// </summary>
  public enum PageNumberFormat
  {
  	Decimal,
  	SmallLetters,
  	BigLetters,
  	SmallRoman,
  	BigRoman
  	
  } // Enum PageNumberFormat

  /// <summary>
  /// Portrait is 0 and Landscape is 1, while Printing.PaperOrientation puts them at 2 and 3. A
  /// numeric cast between the two enums therefore turns Portrait into Default and Landscape into
  /// Auto.
  /// </summary>
  public enum PageOrientation : int
  {
    Portrait,
    Landscape
  
  } // Enum PageOrientation

  /// <summary>
  /// Values follow declared order, so Normal is 0 and each H member's number equals its level: H1
  /// is 1 and H9 is 9.
  /// </summary>
  public enum TextHeading : int
  {
    Normal,
    H1,
    H2,
    H3,
    H4,
    H5,
    H6,
    H7,
    H8,
    H9
  
  } // Enum TextHeading

  /// <summary>
  /// All is 0 and is therefore the default. Even and Odd are 1 and 2.
  /// </summary>
  public enum MasterRange
  {
  	All,
    Even,
    Odd
    
  } // Enum MasterRange
  
} // Namespace Obmevel.Report

namespace Obmevel.Report.Band
{
  /// <summary>
  /// IBand, IFlow, grid ICell, list IItem and quick table IContainerCell declare the same set of
  /// content Add methods. Header, Footer and Divider are get-only: callers set up the objects those
  /// getters return and cannot replace them. Inside this namespace, IHeader, IFooter and IDivider
  /// resolve to the Band versions below, not to the Grid or QuickTable ones.
  /// </summary>
  public interface IBand
  {
    ContentAlignment Alignment { get; set;}
    void SetAlignment(string value);

    IHeader Header { get;}
    IFooter Footer { get;}
    IDivider Divider { get;}

    Width Width { get; set;}
    void SetWidth(string value);

    Height Height { get; set;}
    void SetHeight(string value);
    
    Borders Borders { get; set;}
    void SetBorders(string value);

    Spacings Spacings { get; set;}
    void SetSpacings(string value);
		
    Paddings Paddings { get; set;}
    void SetPaddings(string value);
    
    Background Background { get; set;}
    void SetBackground(string value);

    bool KeepSolid { get; set;}
    bool Stretch { get; set;}

    IQuickText AddQuickText(string text);
    IQuickImage AddQuickImage(Obmevel.Graphics.Image image);
    IQuickList AddQuickList();
    IQuickTable AddQuickTable();
    IText AddText();
    IImage AddImage(Obmevel.Graphics.Image image);
    IMetafile AddMetafile(Obmevel.Graphics.Metafile metafile);
    IRule AddRule();
    IGap AddGap();
    IGroup AddGroup();
    IChain AddChain();
    IBand AddBand();
    ITable AddTable();
    IGrid AddGrid();
    IFlow AddFlow();
    IList AddList();
    ITree AddTree();
    ISite AddSite();
    ICanvas AddCanvas();
    IRotator AddRotator();
    IContainer AddContainer(string name);
    /// <summary>
    /// The container parameter has the type AddContainer returns, so a container created with
    /// AddContainer can be passed here, together with the fit flag.
    /// </summary>
    ICondition AddCondition(IContainer container, bool fit);
    IStretcher AddStretcher();
    void AddDummy();
    void AddPageBreak();
    ITOC AddTOC();
    IIndex AddIndex();
    /// <summary>
    /// Measure takes no arguments, so the only inputs it can use are what has already been set on
    /// the band and added to it.
    /// </summary>
    Size Measure();
    
  } // Interface IBand

  /// <summary>
  /// Unlike IHeader and IFooter, this has Inner in place of Repeat. Its Add methods omit Chain,
  /// Condition, Stretcher, Dummy, PageBreak, TOC and Index, which only the band body offers.
  /// </summary>
  public interface IDivider
  {
    bool Inner { get; set;}
    Layout Layout { get; set;}

    ContentAlignment Alignment { get; set;}
    void SetAlignment(string value);

    Height Height { get; set;}
    void SetHeight(string value);
    
    Borders Borders { get; set;}
    void SetBorders(string value);

    new Spacings Spacings { get; set;}
    void SetSpacings(string value);
		
    Paddings Paddings { get; set;}
    void SetPaddings(string value);
    
    Background Background { get; set;}
    void SetBackground(string value);
    
    IQuickText AddQuickText(string text);
    IQuickImage AddQuickImage(Obmevel.Graphics.Image image);
    IQuickList AddQuickList();
    IQuickTable AddQuickTable();
    IText AddText();
    IImage AddImage(Obmevel.Graphics.Image image);
    IMetafile AddMetafile(Obmevel.Graphics.Metafile metafile);
    IRule AddRule();
    IGap AddGap();
    IGroup AddGroup();
    IBand AddBand();
    ITable AddTable();
    IGrid AddGrid();
    IFlow AddFlow();
    IList AddList();
    ITree AddTree();
    ISite AddSite();
    ICanvas AddCanvas();
    IRotator AddRotator();
    IContainer AddContainer(string name);

  } // Interface IDivider

  /// <summary>
  /// Repeat and Layout sit beside the same styling pairs and the same narrower Add set as the
  /// band's divider.
  /// </summary>
  public interface IFooter
  {
    bool Repeat { get; set;}
    Layout Layout { get; set;}

    ContentAlignment Alignment { get; set;}
    void SetAlignment(string value);

    Height Height { get; set;}
    void SetHeight(string value);
    
    Borders Borders { get; set;}
    void SetBorders(string value);

    new Spacings Spacings { get; set;}
    void SetSpacings(string value);
		
    Paddings Paddings { get; set;}
    void SetPaddings(string value);
    
    Background Background { get; set;}
    void SetBackground(string value);
    
    IQuickText AddQuickText(string text);
    IQuickImage AddQuickImage(Obmevel.Graphics.Image image);
    IQuickList AddQuickList();
    IQuickTable AddQuickTable();
    IText AddText();
    IImage AddImage(Obmevel.Graphics.Image image);
    IMetafile AddMetafile(Obmevel.Graphics.Metafile metafile);
    IRule AddRule();
    IGap AddGap();
    IGroup AddGroup();
    IBand AddBand();
    ITable AddTable();
    IGrid AddGrid();
    IFlow AddFlow();
    IList AddList();
    ITree AddTree();
    ISite AddSite();
    ICanvas AddCanvas();
    IRotator AddRotator();
    IContainer AddContainer(string name);

  } // Interface IFooter

  /// <summary>
  /// This declares exactly the same members as IFooter, but the two are unrelated interfaces. An
  /// IFooter cannot be passed where an IHeader is expected, even though their shapes match.
  /// </summary>
  public interface IHeader
  {
    bool Repeat { get; set;}
    Layout Layout { get; set;}

    ContentAlignment Alignment { get; set;}
    void SetAlignment(string value);

    Height Height { get; set;}
    void SetHeight(string value);
    
    Borders Borders { get; set;}
    void SetBorders(string value);

    new Spacings Spacings { get; set;}
    void SetSpacings(string value);
		
    Paddings Paddings { get; set;}
    void SetPaddings(string value);
    
    Background Background { get; set;}
    void SetBackground(string value);
    
    IQuickText AddQuickText(string text);
    IQuickImage AddQuickImage(Obmevel.Graphics.Image image);
    IQuickList AddQuickList();
    IQuickTable AddQuickTable();
    IText AddText();
    IImage AddImage(Obmevel.Graphics.Image image);
    IMetafile AddMetafile(Obmevel.Graphics.Metafile metafile);
    IRule AddRule();
    IGap AddGap();
    IGroup AddGroup();
    IBand AddBand();
    ITable AddTable();
    IGrid AddGrid();
    IFlow AddFlow();
    IList AddList();
    ITree AddTree();
    ISite AddSite();
    ICanvas AddCanvas();
    IRotator AddRotator();
    IContainer AddContainer(string name);

  } // Interface IHeader

} // Namespace Obmevel.Report.Band

namespace Obmevel.Report.Flow
{
  /// <summary>
  /// A flow column has styling and Width but no Height and no Add methods. Content goes into the
  /// flow itself, and column and row breaks are requested through IFlow.
  /// </summary>
  public interface IColumn
  {
    ContentAlignment Alignment { get; set;}
    void SetAlignment(string value);

    Width Width { get; set;}
    void SetWidth(string value);
    
    Borders Borders { get; set;}
    void SetBorders(string value);

    new Spacings Spacings { get; set;}
    void SetSpacings(string value);
		
    Paddings Paddings { get; set;}
    void SetPaddings(string value);
    
    Background Background { get; set;}
    void SetBackground(string value);
    
  } // Interface IColumn

  public interface IFlow
  {
    ContentAlignment Alignment { get; set;}
    void SetAlignment(string value);

    Width Width { get; set;}
    void SetWidth(string value);

    Height Height { get; set;}
    void SetHeight(string value);
    
    Borders Borders { get; set;}
    void SetBorders(string value);

    Spacings Spacings { get; set;}
    void SetSpacings(string value);
		
    Paddings Paddings { get; set;}
    void SetPaddings(string value);
    
    Background Background { get; set;}
    void SetBackground(string value);

    bool KeepSolid { get; set;}
    
    /// <summary>
    /// Inside this namespace, IColumn resolves to Flow.IColumn, not Grid.IColumn.
    /// </summary>
    IColumn AddColumn();
    
    /// <summary>
    /// Both break methods return void, so nothing about a break can be configured after it is
    /// added.
    /// </summary>
    void AddColumnBreak();
    void AddRowBreak();

    IQuickText AddQuickText(string text);
    IQuickImage AddQuickImage(Obmevel.Graphics.Image image);
    IQuickList AddQuickList();
    IQuickTable AddQuickTable();
    IText AddText();
    IImage AddImage(Obmevel.Graphics.Image image);
    IMetafile AddMetafile(Obmevel.Graphics.Metafile metafile);
    IRule AddRule();
    IGap AddGap();
    IGroup AddGroup();
    IChain AddChain();
    IBand AddBand();
    ITable AddTable();
    IGrid AddGrid();
    IFlow AddFlow();
    IList AddList();
    ITree AddTree();
    ISite AddSite();
    ICanvas AddCanvas();
    IRotator AddRotator();
    IContainer AddContainer(string name);
    ICondition AddCondition(IContainer container, bool fit);
    IStretcher AddStretcher();
    void AddDummy();
    void AddPageBreak();
    ITOC AddTOC();
    IIndex AddIndex();
    
    /// <summary>
    /// IFlow, IGrid and IList all accept the same Pattern type.
    /// </summary>
    void ApplyPattern(Pattern pattern);
    Size Measure();
    
  } // Interface IFlow
  
} // Namespace Obmevel.Report.Flow

namespace Obmevel.Report.Grid
{
  /// <summary>
  /// Grid columns take HorizontalSpacings, while grid rows, headers, footers and dividers take
  /// VerticalSpacings. Spacing between columns and spacing between rows are therefore set on
  /// different objects.
  /// </summary>
  public interface IColumn
  {
    Width Width { get; set;}
    void SetWidth(string value);

    HorizontalSpacings Spacings { get; set;}
    void SetSpacings(string value);
		
  } // Interface IColumn

  /// <summary>
  /// In a grid, the divider, header, footer and rows hold only cells, so content always goes
  /// through ICell.
  /// </summary>
  public interface IDivider
  {
    bool Inner { get; set;}

    Height Height { get; set;}
    void SetHeight(string value);
    
    new VerticalSpacings Spacings { get; set;}
    void SetSpacings(string value);
		
    ICell AddCell();

  } // Interface IDivider

  public interface IFooter
  {
    bool Repeat { get; set;}

    Height Height { get; set;}
    void SetHeight(string value);
    
    new VerticalSpacings Spacings { get; set;}
    void SetSpacings(string value);
		
    ICell AddCell();

  } // Interface IFooter

  public interface IHeader
  {
    bool Repeat { get; set;}

    Height Height { get; set;}
    void SetHeight(string value);
    
    new VerticalSpacings Spacings { get; set;}
    void SetSpacings(string value);
		
    ICell AddCell();

  } // Interface IHeader

  /// <summary>
  /// KeepSolid and KeepWithNext are independent flags, so a row can set either, both or neither.
  /// </summary>
  public interface IRow
  {
    Height Height { get; set;}
    void SetHeight(string value);
    
    new VerticalSpacings Spacings { get; set;}
    void SetSpacings(string value);
		
    bool KeepSolid { get; set;}
    bool KeepWithNext { get; set;}

    ICell AddCell();

  } // Interface IRow

  /// <summary>
  /// A grid cell can span both columns and rows, while quick table cells only have ColSpan. It has
  /// Height but neither Width nor Spacings, so those come from its column and row.
  /// </summary>
  public interface ICell
  {
    ContentAlignment Alignment { get; set;}
    void SetAlignment(string value);

    int ColSpan { get; set;}
    int RowSpan { get; set;}

    Height Height { get; set;}
    void SetHeight(string value);

    Borders Borders { get; set;}
    void SetBorders(string value);

    Paddings Paddings { get; set;}
    void SetPaddings(string value);
    
    Background Background { get; set;}
    void SetBackground(string value);
    
    IQuickText AddQuickText(string text);
    IQuickImage AddQuickImage(Obmevel.Graphics.Image image);
    IQuickList AddQuickList();
    IQuickTable AddQuickTable();
    IText AddText();
    IImage AddImage(Obmevel.Graphics.Image image);
    IMetafile AddMetafile(Obmevel.Graphics.Metafile metafile);
    IRule AddRule();
    IGap AddGap();
    IGroup AddGroup();
    IChain AddChain();
    IBand AddBand();
    ITable AddTable();
    IGrid AddGrid();
    IFlow AddFlow();
    IList AddList();
    ITree AddTree();
    ISite AddSite();
    ICanvas AddCanvas();
    IRotator AddRotator();
    IContainer AddContainer(string name);
    ICondition AddCondition(IContainer container, bool fit);
    IStretcher AddStretcher();
    void AddDummy();
    void AddPageBreak();
    ITOC AddTOC();
    IIndex AddIndex();
    
  } // Interface ICell
  
  /// <summary>
  /// A grid gets content only through AddRow and the cells of its rows, header, footer and divider.
  /// AddColumn returns the Grid version of IColumn.
  /// </summary>
  public interface IGrid
  {
    IHeader Header { get;}
    IFooter Footer { get;}
    IDivider Divider { get;}

    Width Width { get; set;}
    void SetWidth(string value);

    Height Height { get; set;}
    void SetHeight(string value);
    
    Borders Borders { get; set;}
    void SetBorders(string value);

    Spacings Spacings { get; set;}
    void SetSpacings(string value);

    Paddings Paddings { get; set;}
    void SetPaddings(string value);
    
    Background Background { get; set;}
    void SetBackground(string value);

    bool KeepSolid { get; set;}
    bool Stretch { get; set;}

    IColumn AddColumn();
    IRow AddRow();
    
    void ApplyPattern(Pattern pattern);
    Size Measure();
  
  } // Interface IGrid

} // Namespace Obmevel.Report.Grid

namespace Obmevel.Report.Bookmarks
{
  /// <summary>
  /// Both overloads return Bookmarks.ILevel, which is unrelated to Index.ILevel declared further
  /// down.
  /// </summary>
  public interface IBookmarks
  {
    ILevel AddLevel();
    ILevel AddLevel(bool opened);
    
  } // Interface IBookmarks

  public interface ILevel
  {
    /// <summary>
    /// Opened is settable as well as being an AddLevel argument, so a level's state can be changed
    /// after it is created.
    /// </summary>
    bool Opened { get; set;}
    
  } // Interface ILevel

} // Namespace Obmevel.Report.Bookmarks

namespace Obmevel.Report.Index
{
  /// <summary>
  /// Alphabet is get-only. AddLevel here returns Index.ILevel, whose members differ from the
  /// Bookmarks one.
  /// </summary>
  public interface IIndex
  {
    IAlphabet Alphabet { get;}
    
    ILevel AddLevel();
    
  } // Interface IIndex
  
  public interface IAlphabet
  {
    /// <summary>
    /// Text.Style resolves through the enclosing Obmevel.Report namespace to
    /// Obmevel.Report.Text.Style.
    /// </summary>
    Text.Style Style { get; set;}
    AlphabetAlignment Alignment { get; set;}
    Indents Indents { get; set;}
    void SetIndents(string value);
  
  } // Interface IAlphabet
  
  public interface ILevel
  {
    Text.Style Style { get; set;}
    Indents Indents { get; set;}
    void SetIndents(string value);
  
  } // Interface ILevel
  
} // Namespace Obmevel.Report.Index

namespace Obmevel.Report.List
{
  /// <summary>
  /// A list item has the same content Add methods as a band, but no styling of its own; width,
  /// borders and the rest belong to IList.
  /// </summary>
  public interface IItem
  {
    bool KeepSolid { get; set;}
    bool KeepWithNext { get; set;}

    IQuickText AddQuickText(string text);
    IQuickImage AddQuickImage(Obmevel.Graphics.Image image);
    IQuickList AddQuickList();
    IQuickTable AddQuickTable();
    IText AddText();
    IImage AddImage(Obmevel.Graphics.Image image);
    IMetafile AddMetafile(Obmevel.Graphics.Metafile metafile);
    IRule AddRule();
    IGap AddGap();
    IGroup AddGroup();
    IChain AddChain();
    IBand AddBand();
    ITable AddTable();
    IGrid AddGrid();
    IFlow AddFlow();
    IList AddList();
    ITree AddTree();
    ISite AddSite();
    ICanvas AddCanvas();
    IRotator AddRotator();
    IContainer AddContainer(string name);
    ICondition AddCondition(IContainer container, bool fit);
    IStretcher AddStretcher();
    void AddDummy();
    void AddPageBreak();
    ITOC AddTOC();
    IIndex AddIndex();

  } // Interface IItem

  /// <summary>
  /// This IList is Obmevel.Report.List.IList. Code that imports both System.Collections and this
  /// namespace must qualify the name to avoid an ambiguity.
  /// </summary>
  public interface IList
  {
    Bullets Bullets { get; set;}
    /// <summary>
    /// StartNumber is an int, so it can be set to zero or a negative number; this interface imposes
    /// no range.
    /// </summary>
    int StartNumber { get; set;}
    float Interval { get; set;}

    Width Width { get; set;}
    void SetWidth(string value);

    Height Height { get; set;}
    void SetHeight(string value);
    
    Borders Borders { get; set;}
    void SetBorders(string value);

    Spacings Spacings { get; set;}
    void SetSpacings(string value);
		
    Paddings Paddings { get; set;}
    void SetPaddings(string value);
    
    Background Background { get; set;}
    void SetBackground(string value);
    
    bool KeepSolid { get; set;}
    
    IItem AddItem();
    
    void ApplyPattern(Pattern pattern);
    Size Measure();

  } // Interface IList

} // Obmevel.Report.List

namespace Obmevel.Report.Preferences
{
  /// <summary>
  /// PDF, XPS and Printing here resolve relative to the enclosing namespace, to the nested
  /// Preferences.PDF, Preferences.XPS and Preferences.Printing namespaces.
  /// </summary>
  public interface IPreferences
  {
    PDF.IPreferences PDF { get;}
    XPS.IPreferences XPS { get;}
    Printing.IPreferences Printing { get;}
    
  } // Interface IPreferences

} // Namespace Obmevel.Report.Preferences

namespace Obmevel.Report.Preferences.PDF
{
  /// <summary>
  /// All four sub-objects are get-only, so PDF options are set through the returned objects, never
  /// by assignment.
  /// </summary>
  public interface IPreferences
  {
    IInfo Info { get;}
    IEncryptor Encryptor { get;}
    IViewer Viewer { get;}
    ISignature Signature{ get;}

  } // Interface IPreferences
  
  public interface IInfo
  {
    AuthorType AuthorType { get; set;}
    bool ShowCreator { get; set;}

  } // Interface IInfo
  
  /// <summary>
  /// Password and Permissions are get-only, while Cipher is settable. Default is 0, so an
  /// unassigned Cipher reads as Default, not AES.
  /// </summary>
  public interface IEncryptor
  {
    Cipher Cipher { get; set;}
    IPassword Password { get;}
    IPermissions Permissions { get;}

  } // Interface IEncryptor
  
  /// <summary>
  /// Owner and User are separate strings, and each can be set on its own.
  /// </summary>
  public interface IPassword
  {
    string Owner { get; set;}
    string User { get; set;}

  } // Interface IPassword
  
  /// <summary>
  /// Add, Copy, Modify and Print are four independent booleans.
  /// </summary>
  public interface IPermissions
  {
    bool Add { get; set;}
    bool Copy { get; set;}
    bool Modify { get; set;}
    bool Print { get; set;}

  } // Interface IPermissions
  
  public interface IViewer
  {
    bool HideToolbar { get; set;}
    bool HideMenubar { get; set;}
    bool HideWindowUI { get; set;}
    bool FitWindow { get; set;}
    bool CenterWindow { get; set;}
    
  } // Interface IViewer

  /// <summary>
  /// Certificate uses the standard X509Certificate2 type from
  /// System.Security.Cryptography.X509Certificates, so any certificate loaded with that class can
  /// be assigned. Reason, Location and ContactInfo are plain strings.
  /// </summary>
  public interface ISignature
  {
    System.Security.Cryptography.X509Certificates.X509Certificate2 Certificate { get; set;}
    string Reason { get; set;}
    string Location { get; set;}
    string ContactInfo { get; set;}
    
  } // Interface ISignature

  /// <summary>
  /// Author is 0 here, but it is 1 in XPS.CreatorType, because that enum inserts Creator first. A
  /// numeric cast between the two enums shifts every value by one: Manager 1 becomes Author.
  /// </summary>
  public enum AuthorType : int
  {
    Author,
    Manager,
    Company
  
  } // Enum AuthorType
  
  public enum Cipher : int
  {
    Default,
    AES
  
  } // Enum Cipher

} // Namespace Obmevel.Report.Preferences.PDF

namespace Obmevel.Report.Preferences.XPS
{
  public interface IPreferences
  {
    IInfo Info { get;}

  } // Interface IPreferences
  
  public interface IInfo
  {
    CreatorType CreatorType { get; set;}

  } // Interface IInfo
  
  /// <summary>
  /// Creator is 0, so the default XPS creator type is Creator; Author, Manager and Company follow
  /// as 1 to 3.
  /// </summary>
  public enum CreatorType : int
  {
    Creator,
    Author,
    Manager,
    Company
  
  } // Enum CreatorType

} // Namespace Obmevel.Report.Preferences.XPS

namespace Obmevel.Report.Preferences.Printing
{
  /// <summary>
  /// PaperSize and PaperOrientation are both settable. FitToMargins is a separate flag.
  /// </summary>
  public interface IPreferences
  {
    PaperSize PaperSize { get; set;}
    PaperOrientation PaperOrientation { get; set;}
    bool FitToMargins { get; set;}
    
  } // Interface IPreferences

  /// <summary>
  /// Default is 0 and Auto is 1, so an unassigned value reads as Default; Portrait and Landscape
  /// are 2 and 3.
  /// </summary>
  public enum PaperOrientation : int
  {
    Default,
    Auto,
    Portrait,
    Landscape
  
  } // Enum PaperOrientation
  
  /// <summary>
  /// Default 0 and Auto 1 come before the named sizes, so Letter is 2 and A3 is 12. Adding a size
  /// anywhere but the end renumbers every size after it.
  /// </summary>
  public enum PaperSize : int
  {
    Default,
    Auto,
    Letter,
    Legal,
    Tabloid,
    Ledger,
    Statement,
    Executive,
    Folio,
    Quarto,
    A5,
    A4,
    A3
  
  } // Enum PaperSize
  
} // Namespace Obmevel.Report.Preferences.Printing

namespace Obmevel.Report.QuickText
{
  /// <summary>
  /// Only Spacings has a string setter here; Font, Brush and the TextAlignment-typed Alignment are
  /// set through their typed properties alone.
  /// </summary>
  public interface IQuickText
  {
    Obmevel.Graphics.Font Font { get; set;}
    Obmevel.Graphics.Brush Brush { get; set;}
    TextAlignment Alignment { get; set;}

    Spacings Spacings { get; set;}
    void SetSpacings(string value);

    float Indent { get; set;}
    float Interval { get; set;}
    bool KeepSolid { get; set;}

  } // Interface IQuickText
  
  /// <summary>
  /// Internal, and it lives in the QuickText namespace, so public members cannot use it. Word is 0,
  /// Space 1 and EOL 2.
  /// </summary>
  internal enum UnitType
  { 
  	Word,
  	Space,
  	EOL
  	
  } // Enum UnitType

} // Namespace Obmevel.Report.QuickText

namespace Obmevel.Report.QuickTable
{
  /// <summary>
  /// A quick table container cell takes the full content Add set, unlike ITextCell and IImageCell,
  /// which hold fixed text or an image.
  /// </summary>
  public interface IContainerCell
  {
    ContentAlignment Alignment { get; set;}
    void SetAlignment(string value);

    Borders Borders { get; set;}
    void SetBorders(string value);

    Spacings Spacings { get; set;}
    void SetSpacings(string value);
		
    Paddings Paddings { get; set;}
    void SetPaddings(string value);
    
    Background Background { get; set;}
    void SetBackground(string value);
    
    int ColSpan { get; set;}

    IQuickText AddQuickText(string text);
    IQuickImage AddQuickImage(Obmevel.Graphics.Image image);
    IQuickList AddQuickList();
    IQuickTable AddQuickTable();
    IText AddText();
    IImage AddImage(Obmevel.Graphics.Image image);
    IMetafile AddMetafile(Obmevel.Graphics.Metafile metafile);
    IRule AddRule();
    IGap AddGap();
    IGroup AddGroup();
    IChain AddChain();
    IBand AddBand();
    ITable AddTable();
    IGrid AddGrid();
    IFlow AddFlow();
    IList AddList();
    ITree AddTree();
    ISite AddSite();
    ICanvas AddCanvas();
    IRotator AddRotator();
    IContainer AddContainer(string name);
    ICondition AddCondition(IContainer container, bool fit);
    IStretcher AddStretcher();
    void AddDummy();
    void AddPageBreak();
    ITOC AddTOC();
    IIndex AddIndex();
    
  } // Interface IContainerCell

  /// <summary>
  /// AddCell is chosen by its argument: none gives an IContainerCell, a string gives an ITextCell,
  /// and an Image gives an IImageCell. The header, footer and rows of a quick table use the same
  /// three overloads.
  /// </summary>
  public interface IDivider
  {
    bool Inner { get; set;}

    Height Height { get; set;}
    void SetHeight(string value);

    IContainerCell AddCell();
    ITextCell AddCell(string text);
    IImageCell AddCell(Obmevel.Graphics.Image image);

  } // Interface IDivider

  public interface IFooter
  {
    bool Repeat { get; set;}

    Height Height { get; set;}
    void SetHeight(string value);

    IContainerCell AddCell();
    ITextCell AddCell(string text);
    IImageCell AddCell(Obmevel.Graphics.Image image);

  } // Interface IFooter

  public interface IHeader
  {
    bool Repeat { get; set;}

    Height Height { get; set;}
    void SetHeight(string value);

    IContainerCell AddCell();
    ITextCell AddCell(string text);
    IImageCell AddCell(Obmevel.Graphics.Image image);

  } // Interface IHeader
  
  /// <summary>
  /// TransparentColor can be set as a typed color or through SetTransparentColor with a string.
  /// Alpha is a plain float, and this interface sets no range for it.
  /// </summary>
  public interface IImageCell
  {
    ContentAlignment Alignment { get; set;}
    void SetAlignment(string value);

    Borders Borders { get; set;}
    void SetBorders(string value);

    Spacings Spacings { get; set;}
    void SetSpacings(string value);
		
    Paddings Paddings { get; set;}
    void SetPaddings(string value);
    
    Background Background { get; set;}
    void SetBackground(string value);
    
    int ColSpan { get; set;}
    
    Obmevel.Graphics.Color TransparentColor { get; set;}
    float Alpha { get; set;}
    void SetTransparentColor(string value);

  } // Interface IImageCell

  /// <summary>
  /// A quick table has no Width or Height. AddColumn takes only a float width and returns void, so
  /// a column cannot be styled after it is added, unlike Grid.IColumn.
  /// </summary>
  public interface IQuickTable
  {
    IHeader Header { get;}
    IFooter Footer { get;}
    IDivider Divider { get;}

    Borders Borders { get; set;}
    void SetBorders(string value);

    Spacings Spacings { get; set;}
    void SetSpacings(string value);

    Paddings Paddings { get; set;}
    void SetPaddings(string value);
    
    Background Background { get; set;}
    void SetBackground(string value);
    
    bool KeepSolid { get; set;}
    bool Stretch { get; set;}
    
    void AddColumn(float width);
    
    IRow AddRow();
  
  } // Interface IQuickTable
  
  /// <summary>
  /// Inside this namespace, IRow resolves to QuickTable.IRow. It shares KeepSolid and KeepWithNext
  /// with the grid row but has no Spacings.
  /// </summary>
  public interface IRow
  {
    Height Height { get; set;}
    void SetHeight(string value);
    
    bool KeepSolid { get; set;}
    bool KeepWithNext { get; set;}

    IContainerCell AddCell();
    ITextCell AddCell(string text);
    IImageCell AddCell(Obmevel.Graphics.Image image);

  } // Interface IRow
  
  /// <summary>
  /// This cell has Font, Brush, Indent and Interval for its text, alongside the same styling pairs
  /// as the other quick table cells.
  /// </summary>
  public interface ITextCell
  {
    Obmevel.Graphics.Font Font { get; set;}
    Obmevel.Graphics.Brush Brush { get; set;}
    ContentAlignment Alignment { get; set;}
    void SetAlignment(string value);

    Borders Borders { get; set;}
    void SetBorders(string value);

    Spacings Spacings { get; set;}
    void SetSpacings(string value);
		
    Paddings Paddings { get; set;}
    void SetPaddings(string value);
    
    Background Background { get; set;}
    void SetBackground(string value);
    
    int ColSpan { get; set;}

    float Indent { get; set;}
    float Interval { get; set;}

  } // Interface ITextCell
  
} // Namespace Obmevel.Report.QuickTable

namespace Obmevel.Report.QuickList
{
  /// <summary>
  /// A quick list item offers only the two keep flags. Its text comes solely from the string passed
  /// to IQuickList.AddItem.
  /// </summary>
  public interface IItem
  {
    bool KeepSolid { get; set;}
    bool KeepWithNext { get; set;}

  } // Interface IItem

  /// <summary>
  /// Numbered is a single flag, so a quick list has no bullet or start-number settings; those exist
  /// only on IList.
  /// </summary>
  public interface IQuickList
  {
    Obmevel.Graphics.Font Font { get; set;}
    Obmevel.Graphics.Brush Brush { get; set;}

    Spacings Spacings { get; set;}
    void SetSpacings(string value);

    bool Numbered { get; set;}
    float Interval { get; set;}
    
    bool KeepSolid { get; set;}
    
    IItem AddItem(string text);

  } // Interface IQuickList

} // Obmevel.Report.QuickList

namespace Obmevel.Report.Projection
{
  /// <summary>
  /// Width and Height are read-only floats. Draw renders the page onto whatever IGraphics it is
  /// given.
  /// </summary>
  public interface IPage
  {
    float Width { get;}
    float Height { get;}
    
    void Draw(Obmevel.Graphics.IGraphics graphics);
    
  } // Interface IPage

  /// <summary>
  /// Because this extends IEnumerable&lt;IPage&gt;, it can be used in foreach and with LINQ, and an
  /// implementation must supply both the generic and the non-generic GetEnumerator. Count and the
  /// indexer add direct access by position.
  /// </summary>
  public interface IPageCollection : IEnumerable<IPage>
  {
    int Count { get;}
    IPage this[int index] { get;}
    
  } // Interface IPageCollection

} // Namespace Obmevel.Report.Projection
