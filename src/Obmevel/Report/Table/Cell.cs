/*
 * A table cell element that owns an ordered list of child elements, reports the smallest and
 * largest width it needs, and lays out its content into its own child Composition. The Add methods
 * append new elements bound to the same report, in call order. Measure can take several calls:
 * _state and _marker record where layout stopped after a break, so the next call resumes at the
 * first element not yet placed. ActiveWidth is assigned from outside and becomes the width of the
 * cell's composition. Reset clears the marker and active width, and it resets every child.
 */
namespace Obmevel.Report.Table
{
    using System;
    using System.Collections.Generic;

    using Obmevel.Report.Projection;
    using Obmevel.Report.QuickList;
    using Obmevel.Report.QuickTable;
    using Obmevel.Report.QuickText;
    using Obmevel.Report.Text;

    using IGraphics = Obmevel.Graphics.IGraphics;

    using IList = Obmevel.Report.List.IList;
    using List = Obmevel.Report.List.List;

    using ITOC = Obmevel.Report.TOC.ITOC;
    using TOC = Obmevel.Report.TOC.TOC;

    using IIndex = Obmevel.Report.Index.IIndex;
    using Index = Obmevel.Report.Index.Index;

    using IGrid = Obmevel.Report.Grid.IGrid;
    using Grid = Obmevel.Report.Grid.Grid;

    using IFlow = Obmevel.Report.Flow.IFlow;
    using Flow = Obmevel.Report.Flow.Flow;

    using ITree = Obmevel.Report.Tree.ITree;
    using Tree = Obmevel.Report.Tree.Tree;

    using IBand = Obmevel.Report.Band.IBand;
    using Band = Obmevel.Report.Band.Band;

    internal class Cell : Element, ICell
    {
        /// <summary>
        /// The owning row, fixed at construction and read-only through the Row property.
        /// </summary>
        private Row   _row;
        private ContentAlignment _alignment;
        private Width _width;
        private Height _height;
        private Borders _borders;
        private HorizontalSpacings _spacings;
        private Paddings _paddings;
        private Background _background;
        private ElementCollection _content;

        /// <summary>
        /// The width Measure gives the cell's composition; it stays 0 until assigned and goes back
        /// to 0 on Reset.
        /// </summary>
        private float _activeWidth;
        /// <summary>
        /// Index in _content of the first element not yet placed. It carries progress from one
        /// Measure call to the next after a split.
        /// </summary>
        private int   _marker;

        #region Constructor

        /// <summary>
        /// Every style member starts as a fresh default object, so the style getters never return
        /// null; the setters keep it that way by rejecting null.
        /// </summary>
        public Cell(Report report, Row row) : base(report)
        {
            _row        = row;
            _alignment  = new ContentAlignment();
            _width      = new MaxWidth();
            _height     = new AutoHeight();
            _borders    = new Borders();
            _spacings   = new HorizontalSpacings();
            _paddings   = new Paddings();
            _background = new Background();
            _content    = new ElementCollection();
            
            }

        #endregion

        #region Element - Interface

        public override ElementType Type
        {
            get { return ElementType.TableCell; }
        }

        #endregion

        #region ICell - Interface

        public Row Row
        {
            get { return _row; }
        }

        public ContentAlignment Alignment
        {
            get { return _alignment; }
            set
            {
                if (value == null) throw new ArgumentNullException();
                _alignment = value;
            }
        }

        public Width Width
        {
            get { return _width; }
            set
            {
                if (value == null) throw new ArgumentNullException();
                _width = value;
            }
        }

        public Height Height
        {
            get { return _height; }
            set
            {
                if (value == null) throw new ArgumentNullException();
                _height = value;
            }
        }

        public Borders Borders
        {
            get { return _borders; }
            set
            {
                if (value == null) throw new ArgumentNullException();
                _borders = value;
            }
        }

        public HorizontalSpacings Spacings
        {
            get { return _spacings; }
            set
            {
                if (value == null) throw new ArgumentNullException();
                _spacings = value;
            }
        }

        public Paddings Paddings
        {
            get { return _paddings; }
            set
            {
                if (value == null) throw new ArgumentNullException();
                _paddings = value;
            }
        }

        public Background Background
        {
            get { return _background; }
            set
            {
                if (value == null) throw new ArgumentNullException();
                _background = value;
            }
        }

        public ElementCollection Content
        {
            get { return _content; }
        }

        public float ActiveWidth
        {
            get { return _activeWidth; }
            set { _activeWidth = value; }
        }

        /// <summary>
        /// The Set methods replace the current value with whatever the matching Parse returns.
        /// Unlike the property setters, they do not check for null themselves.
        /// </summary>
        public void SetAlignment(string value)
        {
            _alignment = ContentAlignment.Parse(value);
        }

        public void SetWidth(string value)
        {
            _width = Width.Parse(value);
        }

        public void SetHeight(string value)
        {
            _height = Height.Parse(value);
        }

        public void SetBorders(string value)
        {
            _borders = Borders.Parse(value);
        }


        public void SetSpacings(string value)
        {
            _spacings = HorizontalSpacings.Parse(value);
        }


        public void SetPaddings(string value)
        {
            _paddings = Paddings.Parse(value);
        }

        public void SetBackground(string value)
        {
            _background = Background.Parse(value);
        }

        /// <summary>
        /// Each Add method below creates the element for this cell's report, appends it to the end
        /// of _content and returns it, so content order follows call order.
        /// </summary>
        public IQuickText AddQuickText(string text)
        {
            if (text == null) throw new ArgumentNullException("text");
            QuickText quickText = new QuickText(_report, text);
            _content.Add(quickText);
            return quickText;
        }

        public IQuickImage AddQuickImage(Obmevel.Graphics.Image image)
        {
            if (image == null) throw new ArgumentNullException("image");
            QuickImage quickImage = new QuickImage(_report, image);
            _content.Add(quickImage);
            return quickImage;
        }

        public IQuickList AddQuickList()
        {
            QuickList quickList = new QuickList(_report);
            _content.Add(quickList);
            return quickList;
        }

        public IQuickTable AddQuickTable()
        {
            QuickTable quickTable = new QuickTable(_report);
            _content.Add(quickTable);
            return quickTable;
        }

        public IText AddText()
        {
            Text text = new Text(_report);
            _content.Add(text);
            return text;
        }

        public IImage AddImage(Obmevel.Graphics.Image image)
        {
            if (image == null) throw new ArgumentNullException("image");
            Image element = new Image(_report, image);
            _content.Add(element);
            return element;
        }

        public IMetafile AddMetafile(Obmevel.Graphics.Metafile metafile)
        {
            if (metafile == null) throw new ArgumentNullException("metafile");
            Metafile element = new Metafile(_report, metafile);
            _content.Add(element);
            return element;
        }

        public IRule AddRule()
        {
            Rule rule = new Rule(_report);
            _content.Add(rule);
            return rule;
        }

        public IGap AddGap()
        {
            Gap gap = new Gap(_report);
            _content.Add(gap);
            return gap;
        }

        public IGroup AddGroup()
        {
            Group group = new Group(_report);
            _content.Add(group);
            return group;
        }

        public IChain AddChain()
        {
            Chain chain = new Chain(_report);
            _content.Add(chain);
            return chain;
        }

        public IBand AddBand()
        {
            Band band = new Band(_report);
            _content.Add(band);
            return band;
        }

        public ITable AddTable()
        {
            Table table = new Table(_report);
            _content.Add(table);
            return table;
        }

        public IGrid AddGrid()
        {
            Grid grid = new Grid(_report);
            _content.Add(grid);
            return grid;
        }

        public IFlow AddFlow()
        {
            Flow flow = new Flow(_report);
            _content.Add(flow);
            return flow;
        }

        public IList AddList()
        {
            List list = new List(_report);
            _content.Add(list);
            return list;
        }

        public ITree AddTree()
        {
            Tree tree = new Tree(_report);
            _content.Add(tree);
            return tree;
        }

        public ISite AddSite()
        {
            Site site = new Site(_report);
            _content.Add(site);
            return site;
        }

        public ICanvas AddCanvas()
        {
            Canvas canvas = new Canvas(_report);
            _content.Add(canvas);
            return canvas;
        }

        public IRotator AddRotator()
        {
            Rotator rotator = new Rotator(_report);
            _content.Add(rotator);
            return rotator;
        }

        public IContainer AddContainer(string name)
        {
            if (name == null) throw new ArgumentNullException("name");
            Container container = new Container(_report, name);
            _content.Add(container);
            return container;
        }

        /// <summary>
        /// Casting to Container throws InvalidCastException for any other IContainer
        /// implementation. The condition is registered with its container and also placed in this
        /// cell's content.
        /// </summary>
        public ICondition AddCondition(IContainer container, bool fit)
        {
            if (container == null) throw new ArgumentNullException("container");
            Container cont = (Container) container;
            Condition cond = new Condition(_report, cont, fit);

            cont.Conditions.Add(cond);
            _content.Add(cond);
            return cond;
        }

        public IStretcher AddStretcher()
        {
            Stretcher stretcher = new Stretcher(_report);
            _content.Add(stretcher);
            return stretcher;
        }

        public void AddDummy()
        {
            _content.Add(new Dummy(_report));
        }

        public void AddPageBreak()
        {
            _content.Add(new PageBreak(_report));
        }

        /// <summary>
        /// Only the first TOC in the report is added and registered. Later calls still return a new
        /// TOC, but it is neither placed in this cell nor stored on the report.
        /// </summary>
        public ITOC AddTOC()
        {
            TOC toc = new TOC(_report);
            if (_report.TOC == null)
            {
                _content.Add(toc);
                _report.TOC = toc;
            }
            return toc;
        }

        /// <summary>
        /// Same rule as AddTOC: the report keeps one index, and extra calls return an instance that
        /// is not attached anywhere.
        /// </summary>
        public IIndex AddIndex()
        {
            Index index = new Index(_report);
            if (_report.Index == null)
            {
                _content.Add(index);
                _report.Index = index;
            }
            return index;
        }
        #endregion

        #region Element - Overrides

#pragma warning disable 168
        /// <summary>
        /// Returns minimum and maximum widths including horizontal overhead. Fixed gives the value
        /// for both. Relative takes a percent of the scene width less the spacings; the minimum
        /// stays 0 before any constraint: scene 500, spacings 10+10, value 50 gives max 240, so
        /// Bounds(20, 260). Max uses the scene width less spacings, with minimum 0. Auto takes the
        /// largest child minimum and maximum and also adds paddings and half of each side border's
        /// pen width.
        /// </summary>
        public override Bounds GetBounds(Composition composition, IGraphics graphics)
        {
            float minWidth = 0f, maxWidth = 0f;

            // Only the spacings count as overhead for Fixed, Relative and Max; paddings and
            // borders are added to it in the Auto case alone.
            float overhead = _spacings.Left + _spacings.Right;

            switch (_width.Type)
            {
            case WidthType.Fixed:
                minWidth = ((FixedWidth) _width).Value;
                maxWidth = minWidth;
                break;
            case WidthType.Relative:
                RelativeWidth relativeWidth = (RelativeWidth) _width;

                maxWidth  = composition.Scene.Width - overhead;
                maxWidth *= relativeWidth.Value / 100f;

                if (relativeWidth.Constraint != null)
                {
                    minWidth = relativeWidth.Constraint.Apply(minWidth);
                    maxWidth = relativeWidth.Constraint.Apply(maxWidth);
                }
                break;
            case WidthType.Max:
                maxWidth  = composition.Scene.Width - overhead;
                break;
            case WidthType.Auto:
                
                // Children mins 30 and 50 with maxes 100 and 80 give 50 and 100. With spacings
                // 5+5, paddings 2+2 and 1-wide pens on both sides, the overhead is 15, so the
                // result is Bounds(65, 115).
                foreach (Element element in _content)
                {
                    Bounds bounds = element.GetBounds(composition, graphics);
                    if (minWidth < bounds.Min) minWidth = bounds.Min;
                    if (maxWidth < bounds.Max) maxWidth = bounds.Max;
                }

                overhead += _paddings.Left + _paddings.Right;
                if (_borders.Left.Pen  != null) overhead += _borders.Left.Pen.Width  / 2f;
                if (_borders.Right.Pen != null) overhead += _borders.Right.Pen.Width / 2f;
                break;
            }
            return new Bounds(minWidth + overhead, maxWidth + overhead);
        }

        /// <summary>
        /// Works out the cell height first, then runs the state machine. It returns BreakBefore
        /// when nothing could be placed, ContentBreak when some content was placed and more
        /// remains, and Ok once the cell is finished. On each non-Ok return, _state is FreshBreak,
        /// so the next call is treated as starting on fresh space.
        /// </summary>
        public override MeasureResult Measure(Composition composition, IGraphics graphics, MeasureMode mode)
        {
            Composition cell   = null;

            float height = 0f;

            switch (_height.Type)
            {
            case HeightType.Fixed:
                height = ((FixedHeight) _height).Value;
                break;
            case HeightType.Relative:
                RelativeHeight relativeHeight = (RelativeHeight) _height;
                // A percent of the scene height: scene 800 with value 25 gives 200, before the
                // optional constraint is applied.
                height  = composition.Scene.Height * relativeHeight.Value / 100f;

                if (relativeHeight.Constraint != null)
                {
                    height = relativeHeight.Constraint.Apply(height);
                }
                break; 
            case HeightType.Max:
            case HeightType.Auto:
                // Max and Auto both start from all the remaining scene height; for Auto, Layout
                // later cuts off the unused part.
                height = composition.Scene.Height;
                break; 
            }
            // Clamping keeps a shrunken scene or a constraint from giving the composition a
            // negative height.
            if (height < 0f) height = 0f;

            bool eof = false;
            while (!eof)
            {
                switch (_state)
                {
                #region MeasureState.Start
                case MeasureState.Start:
                    
                    // A normal entry clears the fresh-break flag. The flush modes skip the fit
                    // check and go straight to building the composition.
                    _freshBreak = false;
                    switch (mode)
                    {
                    case MeasureMode.Normal:
                        _state = MeasureState.CheckOffset;
                        break;
                    case MeasureMode.Flush:
                    case MeasureMode.MasterFlush:
                        _state = MeasureState.Create;
                        break;
                    }
                    break;
                #endregion
                #region MeasureState.FreshBreak
                case MeasureState.FreshBreak:

                    // Marks that this pass begins on fresh space after an earlier break. Layout
                    // reads this to decide whether an element that still does not fit must be
                    // forced.
                    _freshBreak = true;
                    switch (mode)
                    {
                    case MeasureMode.Normal:
                        _state = MeasureState.CheckOffset;
                        break;
                    case MeasureMode.Flush:
                    case MeasureMode.MasterFlush:
                        _state = MeasureState.Create;
                        break;
                    }
                    break;
                #endregion
                #region MeasureState.CheckOffset
                case MeasureState.CheckOffset:

                    float activeHeight = 0f;
                    // Auto height asks for no space up front and always passes; other height types
                    // need their computed height to fit in the scene.
                    if (_height.Type != HeightType.Auto)
                    {
                        activeHeight += height;
                    }

                    if (composition.Scene.Height < activeHeight)
                    {
                        _state = MeasureState.FreshBreak;
                        // The cell does not fit here, so nothing is added and the caller is asked
                        // to break before it; the next call comes through FreshBreak.
                        return MeasureResult.BreakBefore;
                    }

                    _state = MeasureState.Create;
                    break;
                #endregion
                #region MeasureState.Create
                case MeasureState.Create:
                    cell = new Composition();

                    cell.Parent        = composition;
                    // The composition is shifted right by the left spacing and given ActiveWidth.
                    // Borders, paddings and background are the cell's own objects, assigned by
                    // reference, and the spacings keep only their horizontal part.
                    cell.Left          = composition.Scene.Left + _spacings.Left;
                    cell.Top           = composition.Scene.Top;
                    cell.Width         = _activeWidth;
                    cell.Height        = height;
                    cell.Borders       = _borders;
                    cell.Spacings      = new Spacings(_spacings.Left, _spacings.Right, 0f, 0f);
                    cell.Paddings      = _paddings;
                    cell.Background    = _background;
                    cell.ResetScene();

                    // Only an auto-height cell in normal mode lays out element by element with
                    // break handling. Every other case goes to Flush, which places all remaining
                    // content in one pass.
                    if (mode == MeasureMode.Normal && _height.Type == HeightType.Auto)
                    {
                        _state = MeasureState.Layout;
                    }
                    else
                    {
                        _state = MeasureState.Flush;
                    }
                    break;
                #endregion
                #region MeasureState.Layout
                case MeasureState.Layout:

                    bool split = false;

                    // Starts from _marker, so a resumed call skips elements already placed. The
                    // local freshBreak is true only until the first element fits.
                    int pos = _marker;
                    int end = _content.Count;
                    
                    bool freshBreak = _freshBreak;
                    while (!split && pos < end)
                    {
                        Element element = _content[pos];
                        MeasureResult result = element.Measure(cell, graphics, MeasureMode.Normal);

                        if (result != MeasureResult.Ok)
                        {
                            // On fresh space an element that still answers BreakBefore cannot fit
                            // anywhere, so it is forced in with Flush and passed over. If more
                            // elements follow, the cell splits there.
                            if (freshBreak && result == MeasureResult.BreakBefore)
                            {
                                element.Measure(cell, graphics, MeasureMode.Flush);

                                pos++;

                                if (pos < end)
                                {
                                    split = true;
                                }
                            }
                            else
                            {
                                // If the very first element of this pass will not fit and the
                                // space is not fresh, nothing was placed, so the cell returns
                                // BreakBefore without adding its composition.
                                if (_marker == pos && result == MeasureResult.BreakBefore)
                                {
                                    _state = MeasureState.FreshBreak;
                                    return MeasureResult.BreakBefore;
                                }

                                // A page break element is consumed so the resumed pass does not
                                // hit it again. Other breaks keep pos on the element, so it
                                // resumes from its own saved state.
                                if (result == MeasureResult.PageBreak) pos++;

                                split = true;
                            }
                        }
                        else 
                        {
                            pos++;
                            freshBreak = false;
                        }
                    }

                    composition.Content.Add(cell);

                    // Removes the unused height so an auto-height cell shrinks to its content.
                    if (cell.ResidualHeight > 0f)
                    {
                        cell.Height -= cell.ResidualHeight;
                    }

                    if (cell.Content.Count == 0)
                    {
                        cell.Empty = true;
                    }

                    // Example: with three elements where the second returns ContentBreak, pos
                    // stays at 1, so _marker becomes 1 and ContentBreak is returned. The next call
                    // enters through FreshBreak and starts again at the second element.
                    _marker = pos;
                    if (split)
                    {
                        _state = MeasureState.FreshBreak;
                        return MeasureResult.ContentBreak;
                    }

                    _state = MeasureState.End;
                    break;
                #endregion
                #region MeasureState.Flush
                case MeasureState.Flush:

                    // Every remaining element is measured with MasterFlush and the results are
                    // ignored, so a flush always completes the cell in this call.
                    int index = _marker;
                    int count = _content.Count;
                    for (; index < count; index++)
                    {
                        Element element = _content[index];
                        element.Measure(cell, graphics, MeasureMode.MasterFlush);
                    }

                    composition.Content.Add(cell);

                    // Only auto height shrinks to its content here; fixed, relative and max
                    // heights keep the height computed at the start.
                    if (_height.Type == HeightType.Auto && cell.ResidualHeight > 0f)
                    {
                        cell.Height -= cell.ResidualHeight;
                    }

                    if (cell.Content.Count == 0)
                    {
                        cell.Empty = true;
                    }

                    // After the loop index equals the content count, so a later Measure before
                    // Reset finds nothing left to place.
                    _marker = index;
                    _state = MeasureState.End;
                    break;
                #endregion
                #region MeasureState.End
                case MeasureState.End:
                    eof = true;
                    break;
                #endregion
                #region MeasureState.Bogus
                default:
                    break;
                #endregion
                }
            }
            return MeasureResult.Ok;
        }

        /// <summary>
        /// Children are reset first, then this cell's layout progress, then the base element state.
        /// </summary>
        public override void Reset()
        {
            foreach (Element element in _content) element.Reset();
            _activeWidth = 0f;
            _marker = 0;
            base.Reset();
        }

        /// <summary>
        /// Depth-first: the cell is processed, then each child in content order, and Exit runs
        /// after all of them.
        /// </summary>
        public override void Process(Visitor visitor)
        {
            visitor.Process(this);
            foreach (Element element in _content) element.Process(visitor);
            visitor.Exit(this);
        }

        #endregion
    }

    /// <summary>
    /// A plain list of cells with no added members.
    /// </summary>
    internal class CellCollection : List<Cell>
	{
    }
}
