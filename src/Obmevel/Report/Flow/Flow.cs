/*
 * Lays out an ordered list of child elements inside a block, either as rows that wrap at the
 * available width or, when columns are defined, down a series of side-by-side columns. The same
 * layout can be split across several areas. The public Add methods create each child bound to the
 * same report and append it, in call order, to the content list. GetBounds reports the block's
 * width range, and Measure uses it when the width is Auto. Measure is a resumable state machine:
 * each call continues from the inherited _state and from _marker, the index of the next unplaced
 * element, so Reset must run before the content is laid out again from the start.
 */
using System;
using Obmevel;
using Obmevel.Graphics;
using Obmevel.Report.Flow;
using Obmevel.Report.Index;
using Obmevel.Report.QuickList;
using Obmevel.Report.QuickTable;
using Obmevel.Report.QuickText;
using Obmevel.Report.Projection;
using Obmevel.Report.TOC;
using Obmevel.Report.Band;
using Obmevel.Report.Grid;
using Obmevel.Report.List;
using Obmevel.Report.Table;
using Obmevel.Report.Text;
using Obmevel.Report.Tree;


namespace Obmevel.Report.Flow
{

    /// <summary>
    /// Block whose content is arranged by Measure in one of two ways. With no columns, ComposeRows
    /// packs the content into rows. With at least one column, the content is poured from column to
    /// column.
    /// </summary>
    internal class Flow: DecoratedBlock, IFlow
    {

        /// <summary>
        /// Never null through the Alignment property. In column layout it aligns the whole body
        /// horizontally; in row layout it aligns each row composition.
        /// </summary>
        private ContentAlignment  _alignment;
        /// <summary>
        /// A non-empty collection switches Measure from row layout to column layout. The Create
        /// state recomputes each column's ActiveWidth on every pass.
        /// </summary>
        private ColumnCollection  _columns;
        /// <summary>
        /// Kept in insertion order; _marker and the reset loops in Measure and ComposeRows address
        /// elements by their index here.
        /// </summary>
        private ElementCollection _content;
        /// <summary>
        /// When true, an overflow that does not happen straight after a break undoes the whole pass
        /// and returns BreakBefore, moving the flow to a fresh area. The content is split only when
        /// it still overflows there.
        /// </summary>
        private bool              _keepSolid;
        /// <summary>
        /// Set only by ApplyPattern. AddColumn reads it so that columns created afterwards take the
        /// pattern's column settings.
        /// </summary>
        private Pattern           _pattern;
        /// <summary>
        /// Index of the first content element not yet completely placed. It carries progress
        /// between Measure calls, only grows during layout, and goes back to 0 in Reset.
        /// </summary>
        private int               _marker;

        public Flow(Report report): base(report)
        {
            _alignment = new ContentAlignment();
            _columns = new ColumnCollection();
            _content = new ElementCollection();
        }

        public override ElementType Type
        {
            get {return ElementType.Flow;}
        }
        
        public ContentAlignment Alignment
        {
            get
            {
                return _alignment;
            }
            set
            {
                // Null is rejected because Measure passes this value straight to the alignment
                // calls without checking it.
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                _alignment = value;
            }
        }

        public ColumnCollection Columns
        {
            get {return _columns;}
        }

        public ElementCollection Content
        {
            get {return _content;}
        }

        public bool KeepSolid
        {
            get
            {
                return _keepSolid;
            }
            set
            {
                _keepSolid = value;
            }
        }

        public Pattern Pattern
        {
            get {return _pattern;}
        }

        /// <summary>
        /// Replaces the alignment with one parsed from text. Unlike the property setter, there is
        /// no null check here, so invalid or null input is handled however ContentAlignment.Parse
        /// handles it.
        /// </summary>
        public void SetAlignment(string value)
        {
            _alignment = ContentAlignment.Parse(value);
        }

        /// <summary>
        /// Creates a column owned by this flow. If a pattern has already been applied, its column
        /// settings go onto the new column before it is added. Adding any column turns on column
        /// layout in Measure.
        /// </summary>
        public IColumn AddColumn()
        {
            Column column = new Column(_report, this);
            if (_pattern != null)
            {
                _pattern.Column.Apply(column);
            }
            _columns.Add(column);
            return column;
        }

        /// <summary>
        /// Appends a column-break entry to the content. In column layout, Measure treats any
        /// element whose type is FlowColumnBreak as a signal to consume it and continue in the next
        /// column.
        /// </summary>
        public void AddColumnBreak()
        {
            ColumnBreak columnBreak = new ColumnBreak(_report);
            _content.Add(columnBreak);
        }

        /// <summary>
        /// Appends a row-break entry. ComposeRows ends the current row whenever it reaches an
        /// element of type FlowRowBreak, even if the row has room left.
        /// </summary>
        public void AddRowBreak()
        {
            RowBreak rowBreak = new RowBreak(_report);
            _content.Add(rowBreak);
        }

        /// <summary>
        /// The null check runs before anything is created, so a rejected call leaves the content
        /// list unchanged. The image and metafile methods below follow the same rule.
        /// </summary>
        public IQuickText AddQuickText(string text)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }
            Obmevel.Report.QuickText.QuickText quickText = new Obmevel.Report.QuickText.QuickText(_report, text);
            _content.Add(quickText);
            return quickText;
        }

        public IQuickImage AddQuickImage(Obmevel.Graphics.Image image)
        {
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }
            QuickImage quickImage = new QuickImage(_report, image);
            _content.Add(quickImage);
            return quickImage;
        }

        public IQuickList AddQuickList()
        {
            Obmevel.Report.QuickList.QuickList quickList = new Obmevel.Report.QuickList.QuickList(_report);
            _content.Add(quickList);
            return quickList;
        }

        public IQuickTable AddQuickTable()
        {
            Obmevel.Report.QuickTable.QuickTable quickTable = new Obmevel.Report.QuickTable.QuickTable(_report);
            _content.Add(quickTable);
            return quickTable;
        }

        public IText AddText()
        {
            Obmevel.Report.Text.Text text = new Obmevel.Report.Text.Text(_report);
            _content.Add(text);
            return text;
        }

        public IImage AddImage(Obmevel.Graphics.Image image)
        {
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }
            Image img = new Image(_report, image);
            _content.Add(img);
            return img;
        }

        public IMetafile AddMetafile(Obmevel.Graphics.Metafile metafile)
        {
            if (metafile == null)
            {
                throw new ArgumentNullException("metafile");
            }
            Metafile mft = new Metafile(_report, metafile);
            _content.Add(mft);
            return mft;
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
            Obmevel.Report.Band.Band band = new Obmevel.Report.Band.Band(_report);
            _content.Add(band);
            return band;
        }

        public ITable AddTable()
        {
            Obmevel.Report.Table.Table table = new Obmevel.Report.Table.Table(_report);
            _content.Add(table);
            return table;
        }

        public IGrid AddGrid()
        {
            Obmevel.Report.Grid.Grid grid = new Obmevel.Report.Grid.Grid(_report);
            _content.Add(grid);
            return grid;
        }

        /// <summary>
        /// The nested flow shares this report and is just another content element. When this flow
        /// lays it out, it is sized through its own GetBounds and Measure.
        /// </summary>
        public IFlow AddFlow()
        {
            Flow flow = new Flow(_report);
            _content.Add(flow);
            return flow;
        }

        public IList AddList()
        {
            Obmevel.Report.List.List list = new Obmevel.Report.List.List(_report);
            _content.Add(list);
            return list;
        }

        public ITree AddTree()
        {
            Obmevel.Report.Tree.Tree tree = new Obmevel.Report.Tree.Tree(_report);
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

        /// <summary>
        /// Requires a name, which is passed to the Container. The returned container is also what
        /// AddCondition expects to receive.
        /// </summary>
        public IContainer AddContainer(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            Container container = new Container(_report, name);
            _content.Add(container);
            return container;
        }

        /// <summary>
        /// The argument must actually be the concrete Container type, as AddContainer returns, or
        /// the cast throws. The new condition is registered in two places, the container's
        /// Conditions and this flow's content, so it is both laid out here and reachable from the
        /// container.
        /// </summary>
        public ICondition AddCondition(IContainer container, bool fit)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }
            Container cn = (Container)container;
            Condition condition = new Condition(_report, cn, fit);
            cn.Conditions.Add(condition);
            _content.Add(condition);
            return condition;
        }

        public IStretcher AddStretcher()
        {
            Stretcher stretcher = new Stretcher(_report);
            _content.Add(stretcher);
            return stretcher;
        }

        /// <summary>
        /// Appends a Dummy element and, unlike most Add methods, returns nothing, so the caller
        /// cannot configure it.
        /// </summary>
        public void AddDummy()
        {
            _content.Add(new Dummy(_report));
        }

        /// <summary>
        /// In row layout under Normal mode, a page break ends the current pass with ContentBreak,
        /// so later content continues on the next call. In the Flush and MasterFlush modes it only
        /// ends the current row.
        /// </summary>
        public void AddPageBreak()
        {
            _content.Add(new PageBreak(_report));
        }

        /// <summary>
        /// Only the first TOC in the report is added to this content and registered on the report.
        /// Once _report.TOC is set, later calls return a new TOC that is attached to nothing.
        /// </summary>
        public ITOC AddTOC()
        {
            Obmevel.Report.TOC.TOC toc = new Obmevel.Report.TOC.TOC(_report);
            if (_report.TOC == null)
            {
                _content.Add(toc);
                _report.TOC = toc;
            }
            return toc;
        }

        /// <summary>
        /// Works like AddTOC: the first index in the report is placed here and stored on the
        /// report, and later calls return a detached Index.
        /// </summary>
        public IIndex AddIndex()
        {
            Obmevel.Report.Index.Index index = new Obmevel.Report.Index.Index(_report);
            if (_report.Index == null)
            {
                _content.Add(index);
                _report.Index = index;
            }
            return index;
        }

        /// <summary>
        /// Stores the pattern for later AddColumn calls and applies it to the flow itself. Passing
        /// null clears the stored pattern but does not undo settings applied earlier.
        /// </summary>
        public void ApplyPattern(Pattern pattern)
        {
            _pattern = pattern;
            if (_pattern != null)
            {
                _pattern.Apply(this);
            }
        }
        
        /// <summary>
        /// Returns the smallest and largest outer width the flow can take in the given composition.
        /// Spacings are added to both ends in every case.
        /// </summary>
        public override Bounds GetBounds(Composition composition, IGraphics graphics)
        {

            float min = 0;
            float max = 0;
            float fixedSpacables = _spacings.Left + _spacings.Right;
            switch (_width.Type)
            {

            // A fixed width gives equal min and max, for example value 120 with spacings 10+10
            // gives bounds (140, 140).
            case WidthType.Fixed:
                min = ((FixedWidth)_width).Value;
                max = min;
                break;

            // Relative width is a percentage of the scene width after spacings. With scene width
            // 200, spacings 10+10 and 50%, max = (200-20)*50/100 = 90, and with no constraint the
            // bounds are (20, 110).
            case WidthType.Relative:
                RelativeWidth relativeWidth = (RelativeWidth)_width;
                max = composition.Scene.Width - fixedSpacables;
                max *= relativeWidth.Value / 100;
                if (relativeWidth.Constraint != null)
                {
                    // min starts at 0 here, so the constraint alone decides the lower bound.
                    min = relativeWidth.Constraint.Apply(min);
                    max = relativeWidth.Constraint.Apply(max);
                }
                break;

            // Max width leaves min at 0 and lets the flow grow to the whole scene width less its
            // spacings.
            case WidthType.Max:
                max = composition.Scene.Width - fixedSpacables;
                break;

            // Auto width takes, separately, the largest child minimum and the largest child
            // maximum. Children are never summed, because a content element either sits in its own
            // row or its own column slot.
            case WidthType.Auto:
                foreach (Element e in _content)
                {
                    Bounds bounds = e.GetBounds(composition, graphics);
                    if (min < bounds.Min)
                    {
                        min = bounds.Min;
                    }
                    if (max < bounds.Max)
                    {
                        max = bounds.Max;
                    }
                }
                // Only the Auto case adds paddings and half of each side border's pen width. For
                // example, paddings 4+4 and a left pen of width 2 add 9 to the spacings before
                // they are applied to both bounds.
                fixedSpacables += _paddings.Left + _paddings.Right;
                if (_borders.Left.Pen != null)
                {
                    fixedSpacables += _borders.Left.Pen.Width / 2;
                }
                if (_borders.Right.Pen != null)
                {
                    fixedSpacables += _borders.Right.Pen.Width / 2;
                } 
                break;

            }
            return new Bounds(min + fixedSpacables, max + fixedSpacables);

        }

        /// <summary>
        /// Places as much of the flow as fits in the composition and reports Ok when done,
        /// BreakBefore when the flow must start in a fresh area, or ContentBreak when part was
        /// placed and the rest continues on the next call. Width and height are worked out first on
        /// every call, and then the state loop runs. A body composition is created per pass, filled
        /// through column or row layout, and added to the parent only when the pass placed
        /// something.
        /// </summary>
        public override MeasureResult Measure(Composition composition, IGraphics graphics, MeasureMode mode)
        {

            // Assigned only in the Create state. Layout and Flush are reached only from Create
            // within the same call and never stay as the saved state, so they always see this
            // body.
            Composition body = null;
            // Holds GetBounds for Auto width so that Auto-width columns in the Create state can
            // reuse it instead of computing it again.
            Bounds width = null;
            float w = 0;
            switch (_width.Type)
            {

            case WidthType.Fixed:
                w = ((FixedWidth)_width).Value;
                break;

            case WidthType.Relative:
                RelativeWidth relativeWidth = (RelativeWidth)_width;
                w = composition.Scene.Width - _spacings.Left - _spacings.Right;
                w *= relativeWidth.Value / 100;
                if (relativeWidth.Constraint != null)
                {
                    w = relativeWidth.Constraint.Apply(w);
                }
                break;

            case WidthType.Max:
                w = composition.Scene.Width - _spacings.Left - _spacings.Right;
                break;

            case WidthType.Auto:
                width = GetBounds(composition, graphics);
                // The Auto bounds are fitted to the scene width and then spacings are removed,
                // because GetBounds includes them.
                w = width.Fit(composition.Scene.Width) - _spacings.Left - _spacings.Right; 
                break;

            }
            // A negative width, from spacings larger than the scene, is clamped so later column
            // arithmetic starts from zero.
            if (w < 0)
            {
                w = 0;
            }

            // Default height. It is kept only for Auto height in MasterFlush mode, where the
            // remaining height does not limit the body.
            float h = 65535;
            switch (_height.Type)
            {

            case HeightType.Fixed:
                h = ((FixedHeight)_height).Value;
                break;

            case HeightType.Relative:
                RelativeHeight relativeHeight = (RelativeHeight)_height;
                // Relative height is a share of the parent's remaining height after vertical
                // spacings, for example residual 400, spacings 10+10 and 50% give 190.
                h = composition.ResidualHeight - _spacings.Top - _spacings.Bottom;
                h *= relativeHeight.Value / 100;
                if (relativeHeight.Constraint != null)
                {
                    h = relativeHeight.Constraint.Apply(h);
                }
                break;
            
            case HeightType.Max:
                h = composition.ResidualHeight - _spacings.Top - _spacings.Bottom;
                break;

            case HeightType.Auto:
                // Outside MasterFlush, Auto height may use everything left in the parent. The
                // layout later shrinks the body to its used height.
                if (mode != MeasureMode.MasterFlush)
                {
                    h = composition.ResidualHeight - _spacings.Top - _spacings.Bottom;
                }
                break;

            }
            if (h < 0)
            {
                h = 0;
            }

            // Each case either returns or sets the next state and breaks back into this loop, so
            // one call can run several states, for example Start, CheckOffset, Create and Layout.
            while (true)
            {

                switch (_state)
                {
                    
                // A finished flow reports Ok again without adding anything until Reset is called.
                case MeasureState.End:
                    return MeasureResult.Ok;

                // First pass after Reset: not a fresh area. Normal mode checks the room first,
                // Flush places content only if height remains, and MasterFlush always places
                // content.
                case MeasureState.Start:
                    _freshBreak = false;
                    switch (mode)
                    {
                    
                    case MeasureMode.Normal:
                        _state = MeasureState.CheckOffset;
                        break;

                    case MeasureMode.Flush:
                        if (composition.ResidualHeight > 0)
                        {
                            _state = MeasureState.Create;
                        }
                        else
                        {
                            _state = MeasureState.End;
                        }
                        break;

                    case MeasureMode.MasterFlush:
                        _state = MeasureState.Create;
                        break;

                    }
                    break;
                   
                // Entered on the call after this flow returned a break. _freshBreak tells Layout
                // that the area is new, so content that still does not fit is forced in rather
                // than breaking again.
                case MeasureState.FreshBreak:
                    _freshBreak = true;
                    switch (mode)
                    {
                        
                    case MeasureMode.Normal:
                        _state = MeasureState.CheckOffset;
                        break;

                    case MeasureMode.Flush:
                        if (composition.ResidualHeight > 0)
                        {
                            _state = MeasureState.Create;
                        }
                        else
                        {
                            _state = MeasureState.End;
                        }
                        break;

                    case MeasureMode.MasterFlush:
                        _state = MeasureState.Create;
                        break;

                    }
                    break;
                    
                // Checks that at least the vertical spacings, plus a fixed or relative height,
                // fit. For example, spacings 5+5 and a fixed height of 100 need 110, so a residual
                // of 80 returns BreakBefore.
                case MeasureState.CheckOffset:
                    float fullH = _spacings.Top + _spacings.Bottom;
                    if (_height.Type != HeightType.Auto)
                    {
                        fullH += h;
                    }
                    if (composition.ResidualHeight < fullH)
                    {
                        _state = MeasureState.FreshBreak;
                        return MeasureResult.BreakBefore;
                    }
                    _state = MeasureState.Create;
                    break;

                // Builds the body at the parent's scene origin with this flow's size and
                // decoration. Its position is then offset below existing content, or taken from
                // the panel.
                case MeasureState.Create:
                    body = new Composition();
                    body.Parent = composition;
                    body.Left = composition.Scene.Left;
                    body.Top = composition.Scene.Top;
                    body.Width = w;
                    body.Height = h;
                    body.Borders = _borders;
                    body.Spacings = _spacings;
                    body.Paddings = _paddings;
                    body.Background = _background;
                    // Outside a panel, the body stacks below what the parent has already placed.
                    // Inside one, its position and rotation come from the properties the panel
                    // attached to this flow, with 0 when a property is missing.
                    if (_panel == null)
                    {
                        body.Left += _spacings.Left;
                        body.Top += composition.ActiveHeight + _spacings.Top;
                    }
                    else
                    {
                        PropertyCollection pc = _panel.AttachedProperties[this];
                        body.Left += pc.GetValue("Left", 0f);
                        body.Top += pc.GetValue("Top", 0f);
                        body.RotationAngle = pc.GetValue("Angle", 0f);
                    }
                    body.ResetScene();
                    // Column widths are shared out in two passes. The first pass totals the fixed
                    // columns and the preferred widths of all other columns. The second pass
                    // scales the other columns into the room the fixed ones leave.
                    if (_columns.Count > 0)
                    {
                        // colSpacing collects fixed widths plus their spacings; w2 collects the
                        // preferred outer widths of Relative, Max and Auto columns.
                        float colSpacing = 0;
                        float w2 = 0;
                        foreach (Column c in _columns)
                        {
                            float cs = c.Spacings.Left + c.Spacings.Right;
                            switch (c.Width.Type)
                            {

                            case WidthType.Fixed:
                                colSpacing += ((FixedWidth)c.Width).Value + cs;
                                break;

                            case WidthType.Relative:
                                RelativeWidth relativeWidth = (RelativeWidth)c.Width;
                                float ww = (composition.Scene.Width - cs) * relativeWidth.Value / 100;
                                if (relativeWidth.Constraint != null)
                                {
                                    ww = relativeWidth.Constraint.Apply(ww);
                                }
                                w2 += ww + cs;
                                break;

                            // A Max column prefers the whole scene width, so two Max columns split
                            // the remaining room evenly.
                            case WidthType.Max:
                                w2 += composition.Scene.Width;
                                break;

                            // Auto columns all prefer the flow's own maximum bound, computed here
                            // only if the Auto width case did not already do so.
                            case WidthType.Auto:
                                if (width == null)
                                {
                                    width = GetBounds(composition, graphics);
                                }
                                w2 += width.Max;
                                break;

                            }
                        }
                        // Room left for the non-fixed columns, clamped at zero when the fixed
                        // columns already exceed the body.
                        float rw = body.Scene.Width - colSpacing;
                        if (rw < 0)
                        {
                            rw = 0;
                        }
                        // Example: body scene width 300, one fixed column of 100 and two 50%
                        // Relative columns on a scene of 300, all without spacings. colSpacing =
                        // 100, w2 = 300 and rw = 200, so each Relative column gets 150*200/300 =
                        // 100.
                        foreach (Column c in _columns)
                        {
                            float cs = c.Spacings.Left + c.Spacings.Right;
                            switch (c.Width.Type)
                            {

                            case WidthType.Fixed:
                                c.ActiveWidth = ((FixedWidth)c.Width).Value;
                                break;

                            case WidthType.Relative:
                                // When w2 is 0 there are no non-fixed preferences, and the
                                // ActiveWidth from an earlier pass is left as it was.
                                if (w2 > 0)
                                {
                                    RelativeWidth relativeWidth = (RelativeWidth)c.Width;
                                    float ww = (composition.Scene.Width - cs) * relativeWidth.Value / 100;
                                    if (relativeWidth.Constraint != null)
                                    {
                                        ww = relativeWidth.Constraint.Apply(ww);
                                    }
                                    float w1 = ww + cs;
                                    c.ActiveWidth = w1 * rw / w2 - cs;
                                }
                                break;

                            case WidthType.Max:
                                if (w2 > 0)
                                {
                                    c.ActiveWidth = composition.Scene.Width * rw / w2 - cs;
                                }
                                break;

                            case WidthType.Auto:
                                if (w2 > 0)
                                {
                                    c.ActiveWidth = width.Max * rw / w2 - cs;
                                }
                                break;

                            }
                        }
                    }
                    // Only Normal mode with Auto height may break inside the content. Fixed,
                    // relative or max height, and both flush modes, go through Flush, which places
                    // everything remaining in one body.
                    if (mode == MeasureMode.Normal && _height.Type == HeightType.Auto)
                    {
                        _state = MeasureState.Layout;
                    }
                    else
                    {
                        _state = MeasureState.Flush;
                    }
                    break;

                // Lays out content from _marker onward. contentBreak records that the pass stopped
                // with content left for the next call.
                case MeasureState.Layout:
                    bool contentBreak = false;
                    if (_columns.Count > 0)
                    {
                        bool colBreak = false;
                        int mark = _marker;
                        int n = _content.Count;
                        int i = 0;
                        int m = _columns.Count;
                        Column column = _columns[i];
                        Composition col = CreateColumnBody(body, column);
                        // Keep-solid column layout: elements go into columns in order. An overflow
                        // in the last column, when the area is not fresh, undoes the whole pass.
                        if (_keepSolid)
                        {
                            while (!contentBreak && mark < n)
                            {
                                Element element = _content[mark];
                                if (element.Type == ElementType.FlowColumnBreak)
                                {
                                    colBreak = true;
                                } 
                                else
                                {
                                    colBreak = false;
                                }
                                MeasureResult er = element.Measure(col, graphics, MeasureMode.Normal);
                                if (colBreak || er == MeasureResult.BreakBefore || er == MeasureResult.ContentBreak)
                                {
                                    // No column left and not yet in a fresh area: every element
                                    // touched in this pass is reset and the flow asks to move as a
                                    // whole. _marker itself is not advanced.
                                    if (!_freshBreak && i == m - 1)
                                    {
                                        for (int j = _marker; j <= mark; j++)
                                        {
                                            element = _content[j];
                                            element.Reset();
                                        }
                                        _state = MeasureState.FreshBreak;
                                        return MeasureResult.BreakBefore;
                                    }
                                    // A column-break entry is consumed; an element that overflowed
                                    // is not consumed and is retried in the next column.
                                    if (colBreak)
                                    {
                                        mark++;
                                    }
                                    contentBreak = true;
                                    i = i + 1;
                                    // Moves the column origin right by the finished column's width
                                    // and spacings, and opens the next column body. Clearing
                                    // contentBreak lets the loop go on while columns remain.
                                    if (i < m)
                                    {
                                        body.Scene.Left += column.ActiveWidth + column.Spacings.Left + column.Spacings.Right;
                                        column = _columns[i];
                                        col = CreateColumnBody(body, column);
                                        contentBreak = false;
                                        // An element that refused to start in the previous column
                                        // is reset so that its retry starts clean. A ContentBreak
                                        // element keeps its partial state and continues.
                                        if (er == MeasureResult.BreakBefore)
                                        {
                                            element.Reset();
                                        }
                                    }
                                }
                                else if (er == MeasureResult.Ok || er == MeasureResult.PageBreak)
                                    {
                                    // Ok and PageBreak both count the element as done, and the
                                    // loop keeps filling the same column.
                                    mark++;
                                }
                            }
                        }
                        else
                        {
                            // freshCol stays true only until the first element of this pass is
                            // placed Ok. It lets the first overflow in the last column of a fresh
                            // area force placement instead of looping on breaks.
                            bool freshCol = _freshBreak;
                            while (!contentBreak && mark < n)
                            {
                                Element element = _content[mark];
                                if (element.Type == ElementType.FlowColumnBreak)
                                {
                                    colBreak = true;
                                } 
                                else
                                {
                                    colBreak = false;
                                }
                                MeasureResult er = element.Measure(col, graphics, MeasureMode.Normal);
                                if (colBreak || er != MeasureResult.Ok)
                                {
                                    // Even a fresh area's last column cannot take the element, so
                                    // it is measured in Flush mode and consumed. contentBreak is
                                    // set only when more content remains.
                                    if (freshCol && er == MeasureResult.BreakBefore && i == m - 1)
                                    {
                                        element.Measure(col, graphics, MeasureMode.Flush);
                                        mark++;
                                        if (mark < n)
                                        {
                                            contentBreak = true;
                                        }
                                    }
                                    else
                                    {
                                        // Column breaks are consumed. A PageBreak result also
                                        // counts its element as done, and the pass then stops
                                        // without moving to another column.
                                        if (colBreak || er == MeasureResult.PageBreak)
                                        {
                                            mark++;
                                        }
                                        contentBreak = true;
                                        if (er != MeasureResult.PageBreak)
                                        {
                                            i++;
                                            if (i < m)
                                            {
                                                body.Scene.Left += column.ActiveWidth + column.Spacings.Left + column.Spacings.Right;
                                                column = _columns[i];
                                                col = CreateColumnBody(body, column);
                                                contentBreak = false;
                                                if (er == MeasureResult.BreakBefore)
                                                {
                                                    element.Reset();
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // A normal placement consumes the element and ends the
                                    // fresh-area allowance.
                                    mark++;
                                    freshCol = false;
                                }
                            }
                        }
                        bool empty = true;
                        // i is the column last used, or m after an overflow. Empty bodies are
                        // created for every later column so that body.Content holds one
                        // composition per column, in order, for the alignment loop below.
                        i++;
                        for (; i < m; i++)
                        {
                            body.Scene.Left += column.ActiveWidth + column.Spacings.Left + column.Spacings.Right;
                            column = _columns[i];
                            col = CreateColumnBody(body, column);
                        }
                        // The row height is the tallest column, counting each column's used height
                        // plus its vertical spacings.
                        float rh = 0;
                        foreach (Area a in body.Content)
                        {
                            if (a is Composition)
                            {
                                // Turns each column's allotted height into its used height by
                                // removing what is left unused.
                                a.Height -= ((Composition)a).ResidualHeight;
                            } 
                            if (!a.Empty)
                            {
                                empty = false;
                            }
                            float bh = a.Height + a.Spacings.Top + a.Spacings.Bottom;
                            if (rh < bh)
                            {
                                rh = bh;
                            }
                        }
                        // The body grows by the tallest column, and then every column is stretched
                        // to that same outer height, so their backgrounds and borders line up.
                        body.ActiveHeight += rh;
                        i = 0;
                        foreach (Area a in body.Content)
                        {
                            a.Height = rh - a.Spacings.Top - a.Spacings.Bottom;
                            if (a is Composition)
                            {
                                a.ResetScene();
                                column = _columns[i];
                                // The index i walks _columns in step with the column compositions,
                                // so each column is aligned by its own Alignment.
                                Composition.AlignHorizontal((Composition)a, column.Alignment, Layout.Vertical);
                                Composition.AlignVertical((Composition)a, column.Alignment, Layout.Vertical);
                                i++;
                            }
                        }
                        // A pass that placed nothing visible leaves no body in the parent and does
                        // not use any of its height.
                        if (!empty)
                        {
                            composition.Content.Add(body);
                            if (body.ResidualHeight > 0)
                            {
                                // Trims the body to what was used, so the parent's ActiveHeight
                                // below advances only by the real height.
                                body.Height -= body.ResidualHeight;
                            }
                            if (_panel == null)
                            {
                                // Inside a panel the position comes from attached properties, so
                                // the parent's running height is not advanced.
                                composition.ActiveHeight += body.Height + _spacings.Top + _spacings.Bottom;
                            }
                            body.ResetScene();
                            Composition.AlignHorizontal(body, _alignment, Layout.Horizontal);
                        }
                        // Saves progress; the next call continues from the first element that was
                        // not consumed.
                        _marker = mark;
                    }
                    else
                    {
                        // Row layout: ComposeRows packs elements into wrapping rows and moves mark
                        // past completed rows.
                        int mark = _marker;
                        if (_keepSolid)
                        {
                            // Keep-solid rows: BreakBefore means nothing fit, so the flow moves
                            // whole to a fresh area.
                            MeasureResult er = ComposeRows(body, graphics, _content, ref mark, MeasureMode.Normal);
                            if (er == MeasureResult.BreakBefore)
                            {
                                _state = MeasureState.FreshBreak;
                                return MeasureResult.BreakBefore;
                            }
                            if (er == MeasureResult.ContentBreak)
                            {
                                // A partial result outside a fresh area is undone back to _marker
                                // and turned into BreakBefore. Inside a fresh area the completed
                                // rows are kept and the rest continues.
                                if (!_freshBreak)
                                {
                                    for (int j = _marker; j <= mark; j++)
                                    {
                                        Element element = _content[j];
                                        element.Reset();
                                    }
                                    _state = MeasureState.FreshBreak;
                                    return MeasureResult.BreakBefore;
                                }
                                contentBreak = true;
                            }
                        }
                        else
                        {
                            // Non-solid rows always keep what fit. Only a failure to place even
                            // the first row needs special handling.
                            MeasureResult er = ComposeRows(body, graphics, _content, ref mark, MeasureMode.Normal);
                            if (er != MeasureResult.Ok)
                            {
                                // Nothing fit even in a fresh area, so the body is cleared and the
                                // rows are composed again in Flush mode, which forces them in
                                // instead of breaking forever.
                                if (_freshBreak && er == MeasureResult.BreakBefore)
                                {
                                    body.Content.Clear();
                                    ComposeRows(body, graphics, _content, ref mark, MeasureMode.Flush);
                                }
                                else
                                {
                                    if (er == MeasureResult.BreakBefore)
                                    {
                                        _state = MeasureState.FreshBreak;
                                        return MeasureResult.BreakBefore;
                                    }
                                    contentBreak = true;
                                }
                            }
                        }
                        // Each row composition that ComposeRows kept holds content, so an empty
                        // body means nothing was placed in this pass.
                        bool empty = body.Content.Count == 0;
                        if (!empty)
                        {
                            composition.Content.Add(body);
                            if (body.ResidualHeight > 0)
                            {
                                body.Height -= body.ResidualHeight;
                            }
                            if (_panel == null)
                            {
                                composition.ActiveHeight += body.Height + _spacings.Top + _spacings.Bottom;
                            }
                            body.ResetScene();
                            // Each row is aligned as a whole by the flow's alignment, so for
                            // example a centered alignment centers every row's items within the
                            // body width.
                            foreach (Area child in body.Content)
                            {
                                if (child is Composition)
                                {
                                    child.ResetScene();
                                    Composition.AlignHorizontal((Composition)child, _alignment, Layout.Horizontal);
                                    Composition.AlignVertical((Composition)child, _alignment, Layout.Horizontal);
                                }
                            }
                        }
                        _marker = mark;
                    }
                    // Partial progress sets FreshBreak, so the next call knows it starts in a new
                    // area and skips the CheckOffset test.
                    if (contentBreak)
                    {
                        _state = MeasureState.FreshBreak;
                        return MeasureResult.ContentBreak;
                    }
                    _state = MeasureState.End;
                    break; 

                // Places all remaining content into a single body without asking for breaks. It is
                // used for non-Auto height and for the flush modes.
                case MeasureState.Flush:
                    if (_columns.Count > 0)
                    {
                        int mark = _marker;
                        int n = _content.Count;
                        int i = 0;
                        int m = _columns.Count;
                        Column column = _columns[i];
                        Composition col = CreateColumnBody(body, column);
                        bool colBreak = false;
                        // Starts in Normal mode so that columns can still overflow into one
                        // another. Once the last column overflows, it switches to MasterFlush so
                        // that everything left is forced into that column.
                        MeasureMode subMode = MeasureMode.Normal;
                        while (mark < n)
                        {
                            Element element = _content[mark];
                            if (element.Type == ElementType.FlowColumnBreak)
                            {
                                colBreak = true;
                            } 
                            else
                            {
                                colBreak = false;
                            }
                            MeasureResult er = element.Measure(col, graphics, subMode);
                            if (colBreak || er != MeasureResult.Ok)
                            {
                                if (colBreak || er == MeasureResult.PageBreak)
                                {
                                    mark++;
                                }
                                if (er != MeasureResult.PageBreak)
                                {
                                    i ++;
                                    if (i < m)
                                    {
                                        body.Scene.Left += column.ActiveWidth + column.Spacings.Left + column.Spacings.Right;
                                        column = _columns[i];
                                        col = CreateColumnBody(body, column);
                                    }
                                    else
                                    {
                                        // When no column remains, column creation stops. Later
                                        // elements are measured into the last column in
                                        // MasterFlush mode.
                                        subMode = MeasureMode.MasterFlush;
                                    }
                                }
                            }
                            else
                            {
                                mark++;
                            }
                        }
                        i++;
                        for (; i < m; i++)
                        {
                            body.Scene.Left += column.ActiveWidth + column.Spacings.Left + column.Spacings.Right;
                            column = _columns[i];
                            col = CreateColumnBody(body, column);
                        }
                        float rh = 0;
                        // With a set height, columns fill the body's inner height, that is, the
                        // height minus the paddings and half of each top and bottom border pen
                        // width. For example, 200 - (5+5) - 1 = 189 with a top pen of width 2.
                        if (_height.Type != HeightType.Auto)
                        {
                            rh = body.Height;
                            if (_paddings != null)
                            {
                                rh -= _paddings.Top + _paddings.Bottom;
                            }
                            if (_borders != null)
                            {
                                if (_borders.Top.Pen != null)
                                {
                                    rh -= _borders.Top.Pen.Width / 2;
                                }
                                if (_borders.Bottom.Pen != null)
                                {
                                    rh -= _borders.Bottom.Pen.Width / 2;
                                }
                            }
                        } 
                        else
                        {
                            // With Auto height the columns take the tallest used height, as in
                            // Layout.
                            foreach (Area a in body.Content)
                            {
                                if (a is Composition)
                                {
                                    a.Height -= ((Composition)a).ResidualHeight;
                                } 
                                float bh = a.Height + a.Spacings.Top + a.Spacings.Bottom;
                                if (rh < bh)
                                {
                                    rh = bh;
                                }
                            }
                        }
                        body.ActiveHeight += rh;
                        i = 0;
                        foreach (Area a in body.Content)
                        {
                            a.Height = rh - a.Spacings.Top - a.Spacings.Bottom;
                            if (a is Composition)
                            {
                                a.ResetScene();
                                column = _columns[i];
                                Composition.AlignHorizontal((Composition)a, column.Alignment, Layout.Vertical);
                                Composition.AlignVertical((Composition)a, column.Alignment, Layout.Vertical);
                                i++;
                            }
                        }
                        // Unlike Layout, the body is added even if it is empty, since a flush must
                        // finish the flow.
                        composition.Content.Add(body);
                        // Only Auto height is trimmed; a set height keeps its full size.
                        if (_height.Type == HeightType.Auto && body.ResidualHeight > 0)
                        {
                            body.Height -= body.ResidualHeight;
                        }
                        if (_panel == null)
                        {
                            composition.ActiveHeight += body.Height + _spacings.Top + _spacings.Bottom;
                        }
                        body.ResetScene();
                        Composition.AlignHorizontal(body, _alignment, Layout.Horizontal);
                        _marker = mark;
                    }
                    else
                    {
                        int mark = _marker;
                        // In MasterFlush mode ComposeRows never returns early for page breaks, so
                        // all remaining content is placed here.
                        ComposeRows(body, graphics, _content, ref mark, MeasureMode.MasterFlush);
                        composition.Content.Add(body);
                        if (_height.Type == HeightType.Auto && body.ResidualHeight > 0)
                        {
                            body.Height -= body.ResidualHeight;
                        }
                        if (_panel == null)
                        {
                            composition.ActiveHeight += body.Height + _spacings.Top + _spacings.Bottom;
                        }
                        body.ResetScene();
                        foreach (Area child in body.Content)
                        {
                            if (child is Composition)
                            {
                                child.ResetScene();
                                Composition.AlignHorizontal((Composition)child, _alignment, Layout.Horizontal);
                                Composition.AlignVertical((Composition)child, _alignment, Layout.Horizontal);
                            }
                        }
                        _marker = mark;
                    }
                    _state = MeasureState.End;
                    break;
  
                }

            }
        
        }

        /// <summary>
        /// Packs content from marker into row compositions that are stacked down the body, and
        /// returns Ok, BreakBefore or ContentBreak. marker advances to the start of each completed
        /// row and, on Ok, to the end of the content, so the caller can resume from it.
        /// </summary>
        private static MeasureResult ComposeRows(Composition body, IGraphics graphics, ElementCollection content, ref int marker, MeasureMode mode)
        {
        
            // rw is the width used so far in the current row, rh the tallest element in that row,
            // and m the count of elements already in it.
            float w = body.Scene.Width;
            float rw = 0;
            float rh = 0;
            Composition row = CreateRowBody(body);
            int m = 0;
            int i = marker;
            int n = content.Count;
            while (i < n)
            {
                Element element = content[i];
                // A row or page break closes the current row. An empty row composition is removed
                // instead of being kept with zero height.
                if (element.Type == ElementType.FlowRowBreak || element.Type == ElementType.PageBreak)
                {
                    if (row.Content.Count > 0)
                    {
                        row.Height = rh;
                        body.ActiveHeight += rh;
                    } 
                    else
                    {
                        body.Content.RemoveAt(body.Content.Count - 1);
                    }
                    i++;
                    marker = i;
                    // In Normal mode a page break stops the pass after its row, with marker just
                    // past the break, so the caller reports a content break.
                    if (mode == MeasureMode.Normal && element.Type == ElementType.PageBreak)
                    {
                        return MeasureResult.ContentBreak;
                    }
                    m = 0;
                    rw = 0;
                    rh = 0;
                    row = CreateRowBody(body);
                } 
                else
                {
                    IBlock block = null;
                    if (element is IBlock)
                    {
                        block = (IBlock)element;
                    }
                    float ew = 0;
                    if (block != null)
                    {
                        // Only IBlock elements have a width. Other elements count as zero width
                        // plus no spacings, so they never force a wrap.
                        ew = block.GetBounds(body, graphics).Fit(w) - block.Spacings.Left - block.Spacings.Right;
                    }
                    rw += ew;
                    if (block != null)
                    {
                        rw += block.Spacings.Left + block.Spacings.Right;
                    } 
                    // Wraps when the element would overflow the row, unless the row is still
                    // empty. For example, with width 100 and elements of outer width 40, the third
                    // gives rw = 120 with m = 2, so the row closes and that element is retried at
                    // the start of a new row.
                    if (rw <= w || m == 0)
                    {
                        MeasureResult er = element.Measure(row, graphics, mode);
                        switch (er)
                        {
                        
                        case MeasureResult.Ok:
                            if (rh < row.ActiveHeight)
                            {
                                rh = row.ActiveHeight;
                            }
                            // The next element starts to the right of this one. ActiveHeight is
                            // cleared so that every element in the row is measured from the row's
                            // top.
                            row.Scene.Left += ew;
                            if (block != null)
                            {
                                row.Scene.Left += block.Spacings.Left + block.Spacings.Right;
                            }
                            row.ActiveHeight = 0;
                            i++;
                            m++;
                            break;                    

                        // The element could not be placed: the current row is dropped and every
                        // element from the row's start through this one is reset, so the row is
                        // rebuilt completely next time.
                        case MeasureResult.BreakBefore:
                        case MeasureResult.ContentBreak:
                            body.Content.RemoveAt(body.Content.Count - 1);
                            for (int j = marker; j <= i; j++)
                            {
                                element = content[j];
                                element.Reset();
                            }
                            // BreakBefore only when no row is left in the body, meaning nothing
                            // from this call remains; otherwise ContentBreak keeps the completed
                            // rows and marker points at the failed row's first element.
                            if (body.Content.Count == 0)
                            {
                                return MeasureResult.BreakBefore;
                            }
                            return MeasureResult.ContentBreak; 
                        
                        }
                    } 
                    else
                    {
                        // Closes the full row at its tallest element. i is not advanced, so the
                        // element that did not fit is measured again at the start of the new row.
                        row.Height = rh;
                        body.ActiveHeight += rh;
                        marker = i;
                        m = 0;
                        rw = 0;
                        rh = 0;
                        row = CreateRowBody(body);
                    }
                }
            }
            // The final row is kept only if it holds something; otherwise its empty composition is
            // removed.
            if (row.Content.Count > 0)
            {
                row.Height = rh;
                body.ActiveHeight += rh;
            }
            else
            {
                body.Content.RemoveAt(body.Content.Count - 1);
            }
            marker = i;
            return MeasureResult.Ok;

        }

        /// <summary>
        /// Creates the composition for one column, at the parent scene's current left edge, which
        /// the callers move right between columns. It sits below the parent's used height and is as
        /// tall as the remaining height. It is appended to the parent's content, and Measure relies
        /// on that order.
        /// </summary>
        private static Composition CreateColumnBody(Composition composition, Column column)
        {
            
            Composition result = new Composition();
            result.Left = composition.Scene.Left + column.Spacings.Left;
            result.Top = composition.Scene.Top + composition.ActiveHeight + column.Spacings.Top;
            result.Width = column.ActiveWidth;
            result.Height = composition.ResidualHeight - column.Spacings.Top - column.Spacings.Bottom;
            result.Borders = column.Borders;
            result.Spacings = column.Spacings;
            result.Paddings = column.Paddings;
            result.Background = column.Background;
            result.ResetScene();
            composition.Content.Add(result);
            result.Parent = composition;
            return result;
        
        }

        /// <summary>
        /// Creates a row composition marked Fake that spans the full scene width and the remaining
        /// height below the rows already placed, and appends it as the parent's last content item.
        /// ComposeRows removes it by that position.
        /// </summary>
        private static Composition CreateRowBody(Composition composition)
        {

            Composition result = new Composition();
            result.Fake = true;
            result.Left = composition.Scene.Left;
            result.Top = composition.Scene.Top + composition.ActiveHeight;
            result.Width = composition.Scene.Width;
            result.Height = composition.ResidualHeight;
            result.ResetScene();
            composition.Content.Add(result);
            result.Parent = composition;
            return result;
        
        }

        /// <summary>
        /// Clears all layout progress: each column's and each element's saved state, the content
        /// position, and then the base block state, so the next Measure starts again from the first
        /// element.
        /// </summary>
        public override void Reset()
        {
            
            foreach (Column column in _columns)
            {
                column.Reset();
            }
            foreach (Element element in _content)
            {
                element.Reset();
            }
            _marker = 0;
            base.Reset();

        }
 
        /// <summary>
        /// Visits the flow first, then every column, then every content element in order, and
        /// finally signals Exit for the flow, so a visitor sees the children between the entry and
        /// the exit of their flow.
        /// </summary>
        public override void Process(Visitor visitor)
        {
            visitor.Process(this);
            foreach (Column column in _columns)
            {
                column.Process(visitor);
            }
            foreach (Element e in _content)
            {
                e.Process(visitor);
            }            
            visitor.Exit(this);
        }
        
    }
        
}
