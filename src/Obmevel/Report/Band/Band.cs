/*
 * Builds a report band, a vertical container that owns child elements plus a header, footer and
 * divider, and lays them out page by page. The Add methods create children bound to the same
 * report and append them to Content in order. GetBounds reports the band's horizontal size range,
 * and Measure uses it for auto width. Measure is a resumable state machine kept in _state, _marker
 * and _bodyCounter. Each call either adds one band piece to the parent composition or returns
 * BreakBefore or ContentBreak, and the caller must call Measure again to continue. Reset rewinds
 * all of this state.
 */
using System;
using Obmevel.Graphics;
using Obmevel.Report.Projection;
using Obmevel.Report.QuickText;
using Obmevel.Report.QuickTable;
using Obmevel.Report.QuickList;
using Obmevel.Report.Text;
using Obmevel.Report.Table;
using Obmevel.Report.Grid;
using Obmevel.Report.Flow;
using Obmevel.Report.List;
using Obmevel.Report.Tree;
using Obmevel.Report.TOC;
using Obmevel.Report.Index;

namespace Obmevel.Report.Band
{
    /// <summary>
    /// Content elements are measured into a body composition placed between an optional header and
    /// footer; when content splits across pieces, the divider is added where the split happens.
    /// </summary>
    internal class Band : DecoratedBlock, IBand
    {
        /// <summary>
        /// Used by Measure to align the body's content both horizontally and vertically; the setter
        /// keeps it non-null.
        /// </summary>
        private ContentAlignment _alignment;
        private ElementCollection _content;

        private Header _header;
        private Footer _footer;
        private Divider _divider;

        private bool _keepSolid;
        private bool _stretch;

        /// <summary>
        /// Number of band pieces added to a parent since the last Reset; while it is zero, a
        /// non-repeating header is still laid out.
        /// </summary>
        private int _bodyCounter;
        /// <summary>
        /// Index of the first content element not yet fully placed; each Layout or Flush pass
        /// resumes from here.
        /// </summary>
        private int _marker;

        public Band(Report report)
            : base(report)
        {
            _alignment = new ContentAlignment();
            _content = new ElementCollection();

            // The three parts always exist, so layout code tests whether each has content rather
            // than testing for null.
            _header = new Header(_report, this);
            _footer = new Footer(_report, this);
            _divider = new Divider(_report, this);
        }

        public override ElementType Type
        {
            get { return ElementType.Band; }
        }

        public ContentAlignment Alignment
        {
            get { return _alignment; }
            set
            {
                // Rejects null, so Measure can pass _alignment to the align calls without checking
                // it.
                if (value == null) throw new ArgumentNullException();
                _alignment = value;
            }
        }

        public ElementCollection Content
        {
            get { return _content; }
        }

        public IHeader Header
        {
            get { return _header; }
        }

        public IFooter Footer
        {
            get { return _footer; }
        }

        public IDivider Divider
        {
            get { return _divider; }
        }

        public bool KeepSolid
        {
            get { return _keepSolid; }
            set { _keepSolid = value; }
        }

        public bool Stretch
        {
            get { return _stretch; }
            set { _stretch = value; }
        }

        public void SetAlignment(string value)
        {
            // Replaces the whole alignment with the object that ContentAlignment.Parse builds from
            // the string.
            _alignment = ContentAlignment.Parse(value);
        }

        /// <summary>
        /// Each Add method follows the same pattern: create the element for this band's report,
        /// append it to Content so Measure lays it out in insertion order, and return it so the
        /// caller can configure it.
        /// </summary>
        public IQuickText AddQuickText(string text)
        {
            if (text == null) throw new ArgumentNullException("text");

            QuickText.QuickText qt = new QuickText.QuickText(_report, text);
            _content.Add(qt);
            return qt;
        }

        public IQuickImage AddQuickImage(Obmevel.Graphics.Image image)
        {
            if (image == null) throw new ArgumentNullException("image");

            QuickImage qi = new QuickImage(_report, image);
            _content.Add(qi);
            return qi;
        }

        public IQuickList AddQuickList()
        {
            QuickList.QuickList qlist = new QuickList.QuickList(_report);
            _content.Add(qlist);
            return qlist;
        }

        public IQuickTable AddQuickTable()
        {
            QuickTable.QuickTable qt = new QuickTable.QuickTable(_report);
            _content.Add(qt);
            return qt;
        }

        public IText AddText()
        {
            Text.Text text = new Text.Text(_report);
            _content.Add(text);
            return text;
        }

        public IImage AddImage(Obmevel.Graphics.Image image)
        {
            if (image == null) throw new ArgumentNullException("image");

            Image i = new Image(_report, image);
            _content.Add(i);
            return i;
        }

        public IMetafile AddMetafile(Obmevel.Graphics.Metafile metafile)
        {
            if (metafile == null) throw new ArgumentNullException("metafile");

            Metafile m = new Metafile(_report, metafile);
            _content.Add(m);
            return m;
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

        /// <summary>
        /// A nested band is a full Band with its own header, footer, divider and measure state, and
        /// it is measured as a single child of this band.
        /// </summary>
        public IBand AddBand()
        {
            Band band = new Band(_report);
            _content.Add(band);
            return band;
        }

        public ITable AddTable()
        {
            Table.Table table = new Table.Table(_report);
            _content.Add(table);
            return table;
        }

        public IGrid AddGrid()
        {
            Grid.Grid grid = new Grid.Grid(_report);
            _content.Add(grid);
            return grid;
        }

        public IFlow AddFlow()
        {
            Flow.Flow flow = new Flow.Flow(_report);
            _content.Add(flow);
            return flow;
        }

        public IList AddList()
        {
            List.List list = new List.List(_report);
            _content.Add(list);
            return list;
        }

        public ITree AddTree()
        {
            Tree.Tree tree = new Tree.Tree(_report);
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

        public ICondition AddCondition(IContainer container, bool fit)
        {
            if (container == null) throw new ArgumentNullException("container");
            // The cast requires the Container class itself; any other IContainer implementation
            // throws InvalidCastException here.
            Container cont = (Container)container;
            Condition condition = new Condition(_report, cont, fit);
            // The condition is linked both to its container, through Conditions, and to this
            // band's content, so it also takes part in layout at this position.
            cont.Conditions.Add(condition);
            _content.Add(condition);
            return condition;
        }

        public IStretcher AddStretcher()
        {
            Stretcher stretcher = new Stretcher(_report);
            _content.Add(stretcher);
            return stretcher;
        }

        public void AddDummy()
        {
            // Nothing is returned because a dummy has no interface to configure; it is only
            // appended to the content.
            _content.Add(new Dummy(_report));
        }

        public void AddPageBreak()
        {
            _content.Add(new PageBreak(_report));
        }

        public ITOC AddTOC()
        {
            TOC.TOC toc = new TOC.TOC(_report);
            // Only the first TOC in the report is placed and registered. If the report already has
            // one, the new TOC is still returned but is neither added to Content nor stored on the
            // report.
            if (_report.TOC == null)
            {
                _content.Add(toc);
                _report.TOC = toc;
            }
            return toc;
        }

        public IIndex AddIndex()
        {
            Index.Index index = new Index.Index(_report);
            // Same rule as AddTOC: only the first index in the report is added to content and
            // registered on the report.
            if (_report.Index == null)
            {
                _content.Add(index);
                _report.Index = index;
            }
            return index;
        }

        /// <summary>
        /// Returns the minimum and maximum widths the band can take. Both always include the
        /// horizontal spacings, and for auto width they also include paddings and half of each side
        /// border's pen width.
        /// </summary>
        public override Bounds GetBounds(Composition composition, IGraphics graphics)
        {
            float min = 0;
            float max = 0;

            // Left plus right spacing; this is added to both bounds at the end for every width
            // type.
            float spacings = _spacings.Left + _spacings.Right;
            switch (_width.Type)
            {
                // Fixed width gives equal bounds. For example, width 200 with spacings 5 and 5
                // returns (210, 210).
                case WidthType.Fixed:
                    min = ((FixedWidth)_width).Value;
                    max = min;
                    break;
                case WidthType.Relative:
                    // The maximum is the given percentage of the scene width that remains after
                    // spacings. The minimum starts at 0, and both bounds then pass through the
                    // optional constraint.
                    RelativeWidth relative = (RelativeWidth)_width;
                    max = composition.Scene.Width - spacings;
                    max *= relative.Value / 100;
                    if (relative.Constraint != null)
                    {
                        min = relative.Constraint.Apply(min);
                        max = relative.Constraint.Apply(max);
                    }
                    break;
                case WidthType.Max:
                    // The minimum stays 0. For example, scene width 600 with spacings 5 and 5
                    // gives max 590, and the method returns (10, 600).
                    max = composition.Scene.Width - spacings;
                    break;
                case WidthType.Auto:
                    // Calculate stand alone widths required by Header, Footer, Content and Divider
                    Bounds bounds = null;
                    // Takes the largest minimum and the largest maximum over the header, footer,
                    // divider and every content element, so the band is as wide as its widest part
                    // needs.
                    Width oldWidth = null;
                    Width autoWidth = new AutoWidth();
                    //we could calculate bounds of child elements manually here very easy, instead we just modify widths of header,footer and divider 
                    if (_header.Content.Count > 0)
                    {
                        oldWidth = _header.Width;
                        // Swaps each part's width to auto only for this query and then restores
                        // it, so the part's own configured width is left as it was.
                        _header.Width = autoWidth;
                        bounds = _header.GetBounds(composition, graphics);
                        if (min < bounds.Min) min = bounds.Min;
                        if (max < bounds.Max) max = bounds.Max;
                        _header.Width = oldWidth;
                    }
                    if (_footer.Content.Count > 0)
                    {
                        oldWidth = _footer.Width;
                        _footer.Width = autoWidth;
                        bounds = _footer.GetBounds(composition, graphics);
                        if (min < bounds.Min) min = bounds.Min;
                        if (max < bounds.Max) max = bounds.Max;
                        _footer.Width = oldWidth;
                    }
                    if (_divider.Content.Count > 0)
                    {
                        oldWidth = _divider.Width;
                        _divider.Width = autoWidth;
                        bounds = _divider.GetBounds(composition, graphics);
                        if (min < bounds.Min) min = bounds.Min;
                        if (max < bounds.Max) max = bounds.Max;
                        _divider.Width = oldWidth;
                    }
                    // Content elements are queried with their own width settings and are not
                    // swapped to auto.
                    foreach (Element element in _content)
                    {
                        bounds = element.GetBounds(composition, graphics);
                        if (min < bounds.Min) min = bounds.Min;
                        if (max < bounds.Max) max = bounds.Max;
                    }
                    // Only the auto case adds paddings and half border widths; the other cases
                    // already express the width they want directly.
                    spacings += _paddings.Left + _paddings.Right;
                    if (_borders.Left.Pen != null)
                        spacings += _borders.Left.Pen.Width / 2;
                    if (_borders.Right.Pen != null)
                        spacings += _borders.Right.Pen.Width / 2;
                    break;
            }
            return new Bounds(min + spacings, max + spacings);
        }

        /// <summary>
        /// Lays out one piece of the band into the parent composition per call and returns what the
        /// caller must do next. The local compositions exist only within this call, so the Create
        /// state always runs in the same call as the Layout or Flush state that follows it.
        /// </summary>
        public override MeasureResult Measure(Composition composition, IGraphics graphics, MeasureMode mode)
        {
            Composition band = null;
            Composition body = null;
            Composition header = null;
            Composition footer = null;
            Composition divider = null;

            float bodyWidth;
            // 65535 acts as an effectively unbounded height. It survives only when auto height is
            // measured in MasterFlush mode, and the real height is later trimmed to the used
            // space.
            float bodyHeight = 65535f;

            // Calculating measures, including spacing
            bodyWidth = 0;
            // The body width excludes spacings, which are applied as the band composition's offset
            // in the Create state.
            switch (_width.Type)
            {
                case WidthType.Fixed:
                    bodyWidth = ((FixedWidth)_width).Value;
                    break;
                case WidthType.Relative:
                    RelativeWidth relative = (RelativeWidth)_width;
                    bodyWidth = composition.Scene.Width - _spacings.Left - _spacings.Right;
                    bodyWidth *= relative.Value / 100;
                    if (relative.Constraint != null)
                    {
                        bodyWidth = relative.Constraint.Apply(bodyWidth);
                    }
                    break;
                case WidthType.Max:
                    bodyWidth = composition.Scene.Width - _spacings.Left - _spacings.Right;
                    break;
                case WidthType.Auto:
                    // GetBounds includes the spacings, so they are subtracted again after fitting
                    // the bounds to the scene width. The result still includes paddings and
                    // borders.
                    bodyWidth = GetBounds(composition, graphics).Fit(composition.Scene.Width) - _spacings.Left - _spacings.Right;
                    break;
                default:
                    break;
            }
            // A negative result can occur when the scene is narrower than the spacings; it is
            // clamped to zero.
            if (bodyWidth < 0)
                bodyWidth = 0;

            bodyHeight = 65535;
            switch (_height.Type)
            {
                case HeightType.Fixed:
                    bodyHeight = ((FixedHeight)_height).Value;
                    break;
                case HeightType.Relative:
                    RelativeHeight relative = (RelativeHeight)_height;
                    bodyHeight = composition.ResidualHeight - _spacings.Top - _spacings.Bottom;
                    bodyHeight *= relative.Value / 100;
                    if (relative.Constraint != null)
                    {
                        bodyHeight = relative.Constraint.Apply(bodyHeight);
                    }
                    break;
                case HeightType.Max:
                    bodyHeight = composition.ResidualHeight - _spacings.Top - _spacings.Bottom;
                    break;
                // Auto height normally takes all remaining vertical space and is cropped after
                // layout; in MasterFlush mode it keeps the 65535 default.
                case HeightType.Auto:
                    if (mode != MeasureMode.MasterFlush)
                        bodyHeight = composition.ResidualHeight - _spacings.Top - _spacings.Bottom;
                    break;
                default:
                    break;
            }
            if (bodyHeight < 0)
                bodyHeight = 0;

            // Steps through states until one returns. _state persists between calls, so a call
            // that returns a break resumes from FreshBreak on the next call.
            while (true)
            {
                switch (_state)
                {
                    case MeasureState.End:
                        return MeasureResult.Ok;
                    // First entry after Reset. _freshBreak records whether this piece starts
                    // straight after a break this band asked for.
                    case MeasureState.Start:
                        _freshBreak = false;
                        switch (mode)
                        {
                            case MeasureMode.Normal:
                                _state = MeasureState.CheckOffset;
                                break;
                            case MeasureMode.Flush:
                                // In Flush mode, a parent with no residual height ends the band at
                                // once without adding anything.
                                if (composition.ResidualHeight > 0)
                                    _state = MeasureState.Create;
                                else
                                    _state = MeasureState.End;
                                break;
                            case MeasureMode.MasterFlush:
                                _state = MeasureState.Create;
                                break;
                            default:
                                break;
                        }
                        break;
                    // Reached on the call after this band returned a break. Setting _freshBreak
                    // lets the Layout state split the content instead of requesting yet another
                    // break.
                    case MeasureState.FreshBreak:
                        _freshBreak = true;
                        switch (mode)
                        {
                            case MeasureMode.Normal:
                                _state = MeasureState.CheckOffset;
                                break;
                            case MeasureMode.Flush:
                                if (composition.ResidualHeight > 0)
                                    _state = MeasureState.Create;
                                else
                                    _state = MeasureState.End;
                                break;
                            case MeasureMode.MasterFlush:
                                _state = MeasureState.Create;
                                break;
                            default:
                                break;
                        }
                        break;
                    case MeasureState.CheckOffset:
                        //Offset check
                        float requiredHeight = _spacings.Top + _spacings.Bottom;
                        if (_height.Type != HeightType.Auto)
                            requiredHeight += bodyHeight;
                        if (composition.ResidualHeight < requiredHeight)
                        {
                            _state = MeasureState.FreshBreak;
                            return MeasureResult.BreakBefore;
                        }
                        _state = MeasureState.Create;
                        break;
                    // Builds the band composition and its body, and reserves header, footer and
                    // divider space by measuring each of them into a fake composition.
                    case MeasureState.Create:
                        band = new Composition();
                        band.Parent = composition;
                        band.Left = composition.Scene.Left;
                        band.Top = composition.Scene.Top;
                        band.Width = bodyWidth;
                        band.Height = bodyHeight;
                        band.Borders = _borders;
                        band.Spacings = _spacings;
                        band.Paddings = _paddings;
                        band.Background = _background;
                        // Outside a panel, the band stacks below what the parent has already
                        // placed. Inside a panel, the position and rotation come from the
                        // properties attached to this band.
                        if (_panel == null)
                        {
                            band.Left += _spacings.Left;
                            band.Top += composition.ActiveHeight + _spacings.Top;
                        }
                        else
                        {
                            PropertyCollection properties = _panel.AttachedProperties[this];
                            band.Left += properties.GetValue("Left", 0f);
                            band.Top += properties.GetValue("Top", 0f);
                            band.RotationAngle = properties.GetValue("Angle", 0f);
                        }
                        band.ResetScene();
                        // _state is chosen before the parts are built because the footer and
                        // divider checks below read it. Only Normal mode with auto height may
                        // split content; every other case flushes all remaining content.
                        if (mode == MeasureMode.Normal && _height.Type == HeightType.Auto)
                            _state = MeasureState.Layout;
                        else
                            _state = MeasureState.Flush;
                        //body composition creation
                        body = new Composition();
                        body.Parent = band;
                        body.Left = band.Scene.Left;
                        body.Top = band.Scene.Top;
                        // The body first takes the band's whole scene; the header, footer and
                        // divider heights are subtracted from it below.
                        body.Width = band.Scene.Width;
                        body.Height = band.Scene.Height;
                        //header composition creation
                        if (_header.Content.Count > 0)
                        {
                            // A non-repeating header appears only on the first piece, which is
                            // when _bodyCounter is still 0.
                            if (_header.Repeat || _bodyCounter == 0)
                            {
                                header = new Composition();
                                header.Parent = band;
                                header.Fake = true;
                                header.Left = band.Scene.Left;
                                header.Top = band.Scene.Top;
                                header.Width = band.Scene.Width;
                                header.Height = band.Scene.Height;
                                header.ResetScene();
                                _header.Reset();
                                _header.Measure(header, graphics, MeasureMode.MasterFlush);
                                // The part lays out fully in MasterFlush mode, and the unused
                                // residual is then cut off. For example, a height of 1000 with 960
                                // residual becomes 40, and the body loses those 40.
                                if (header.ResidualHeight > 0)
                                    header.Height -= header.ResidualHeight;
                                body.Height -= header.Height;
                            }
                        }
                        //footer composition creation
                        if (_footer.Content.Count > 0)
                        {
                            // A repeating footer is reserved on every piece. A non-repeating
                            // footer is reserved here only in Flush state, because that piece
                            // holds all remaining content; in Layout it is reserved just before
                            // the last element.
                            if (_footer.Repeat || _state == MeasureState.Flush)
                            {
                                footer = new Composition();
                                footer.Parent = band;
                                footer.Fake = true;
                                footer.Left = band.Scene.Left;
                                footer.Top = band.Scene.Top;
                                footer.Width = band.Scene.Width;
                                footer.Height = band.Scene.Height;
                                footer.ResetScene();
                                _footer.Reset();
                                _footer.Measure(footer, graphics, MeasureMode.MasterFlush);
                                if (footer.ResidualHeight > 0)
                                    footer.Height -= footer.ResidualHeight;
                                body.Height -= footer.Height;
                            }
                        }
                        //divider composition creation
                        if (_divider.Content.Count > 0 && _state == MeasureState.Layout)
                        {
                            divider = new Composition();
                            divider.Parent = band;
                            divider.Fake = true;
                            divider.Left = band.Scene.Left;
                            divider.Top = band.Scene.Top;
                            divider.Width = band.Scene.Width;
                            divider.Height = band.Scene.Height;
                            divider.ResetScene();
                            _divider.Reset();
                            _divider.Measure(divider, graphics, MeasureMode.MasterFlush);
                            if (divider.ResidualHeight > 0)
                                divider.Height -= divider.ResidualHeight;
                            body.Height -= divider.Height;
                        }
                        // The body scene is reset only after all reservations, so elements measure
                        // against the space actually left for them.
                        body.ResetScene();
                        break;
                    case MeasureState.Layout:
                        bool contentBreak = false;
                        // Resumes from the first element that the previous piece did not finish.
                        int offset = _marker;
                        int count = _content.Count;
                        // A keep-solid band that did not start fresh moves to the next page as a
                        // whole rather than splitting.
                        if (_keepSolid)
                        {
                            while (!contentBreak && offset < count)
                            {
                                Element element = _content[offset];
                                // Before the last element, the non-repeating footer is measured.
                                // Its height comes off both body.Height and body.Scene.Height,
                                // because the scene was already reset, and both are clamped at
                                // zero.
                                if (offset == count - 1 && _footer.Content.Count > 0 && !_footer.Repeat)
                                {
                                    footer = new Composition();
                                    footer.Parent = band;
                                    footer.Fake = true;
                                    footer.Left = band.Scene.Left;
                                    footer.Top = band.Scene.Top;
                                    footer.Width = band.Scene.Width;
                                    footer.Height = band.Scene.Height;
                                    footer.ResetScene();
                                    _footer.Reset();
                                    _footer.Measure(footer, graphics, MeasureMode.MasterFlush);
                                    if (footer.ResidualHeight > 0)
                                        footer.Height -= footer.ResidualHeight;
                                    body.Height -= footer.Height;
                                    body.Scene.Height -= footer.Height;
                                    if (body.Height < 0)
                                        body.Height = 0;
                                    if (body.Scene.Height < 0)
                                        body.Scene.Height = 0;
                                }
                                MeasureResult result = element.Measure(body, graphics, MeasureMode.Normal);
                                if (result == MeasureResult.BreakBefore || result == MeasureResult.ContentBreak)
                                {
                                    // This piece did not start right after a break. Every element
                                    // measured so far in this piece is reset, and the band asks to
                                    // be moved whole, so a keep-solid band splits only when it
                                    // already starts fresh.
                                    if (!_freshBreak)
                                    {
                                        for (int resetIndex = _marker; resetIndex <= offset; resetIndex++)
                                        {
                                            element = _content[resetIndex];
                                            element.Reset();
                                        }
                                        _state = MeasureState.FreshBreak;
                                        return MeasureResult.BreakBefore;
                                    }
                                    else
                                    {
                                        // Even on a fresh start, if the piece's first element
                                        // cannot begin here, nothing is placed and the break
                                        // request is repeated. Otherwise the piece ends and the
                                        // element resumes on the next piece.
                                        if (_marker == offset && result == MeasureResult.BreakBefore)
                                        {
                                            _state = MeasureState.FreshBreak;
                                            return MeasureResult.BreakBefore;
                                        }
                                        else
                                        {
                                            contentBreak = true;
                                        }
                                    }
                                }
                                else if (result == MeasureResult.Ok || result == MeasureResult.PageBreak)
                                {
                                    // In keep-solid layout, a PageBreak result counts as placed
                                    // and the loop carries on with the next element in the same
                                    // piece.
                                    offset++;
                                }
                            }//End of while loop
                        }
                        else//In case when "Keep Solid" flag is not set
                        {
                            // freshFlag stays true only until the first element in this piece is
                            // placed with Ok.
                            bool freshFlag = _freshBreak;
                            while (!contentBreak && offset < count)
                            {
                                Element element = _content[offset];
                                if (offset == count - 1 && _footer.Content.Count > 0 && !_footer.Repeat)
                                {
                                    footer = new Composition();
                                    footer.Parent = band;
                                    footer.Fake = true;
                                    footer.Left = band.Scene.Left;
                                    footer.Top = band.Scene.Top;
                                    footer.Width = band.Scene.Width;
                                    footer.Height = band.Scene.Height;
                                    footer.ResetScene();
                                    _footer.Reset();
                                    _footer.Measure(footer, graphics, MeasureMode.MasterFlush);
                                    if (footer.ResidualHeight > 0)
                                        footer.Height -= footer.ResidualHeight;
                                    body.Height -= footer.Height;
                                    body.Scene.Height -= footer.Height;
                                    if (body.Height < 0)
                                        body.Height = 0;
                                    if (body.Scene.Height < 0)
                                        body.Scene.Height = 0;
                                }
                                MeasureResult result = element.Measure(body, graphics, MeasureMode.Normal);
                                if (result == MeasureResult.Ok)
                                {
                                    offset++;
                                    freshFlag = false;
                                }
                                else if (freshFlag && result == MeasureResult.BreakBefore)
                                {
                                    // The element will not start even though the band starts fresh
                                    // and nothing has been placed yet, so waiting would not help.
                                    // It is forced in with Flush mode. For example, with marker 2
                                    // and count 5, element 2 is flushed, offset becomes 3, and the
                                    // piece ends.
                                    element.Measure(body, graphics, MeasureMode.Flush);
                                    offset++;
                                    if (offset < count)
                                        contentBreak = true;
                                }
                                else//Some block broke currently calculated composition
                                {
                                    // Nothing has been placed in this not-fresh piece, so the
                                    // whole band asks to start on the next page.
                                    if (_marker == offset && result == MeasureResult.BreakBefore)
                                    {
                                        _state = MeasureState.FreshBreak;
                                        return MeasureResult.BreakBefore;
                                    }
                                    else
                                    {
                                        // An element returning PageBreak counts as placed. A
                                        // ContentBreak, or a BreakBefore after the first element,
                                        // leaves offset unchanged so that element continues in the
                                        // next piece.
                                        if (result == MeasureResult.PageBreak)
                                            offset++;
                                        contentBreak = true;
                                        break;
                                    }
                                }
                            }
                        }
                        // When the body received no content, no band piece is added and the
                        // parent's ActiveHeight is unchanged, but _marker and _state still advance
                        // below.
                        bool accept = body.Content.Count == 0;
                        if (!accept)
                        {
                            //Band content collecting
                            composition.Content.Add(band);
                            // Counting added pieces is what limits a non-repeating header to the
                            // first piece.
                            _bodyCounter++;
                            if (header != null)
                            {
                                band.Content.Add(header);
                                header.Parent = band;
                                // Each part is placed at the band's current ActiveHeight, which
                                // stacks header, body, divider and footer from top to bottom.
                                header.Top = band.Scene.Top + band.ActiveHeight;
                                band.ActiveHeight += header.Height;
                            }
                            band.Content.Add(body);
                            body.Parent = band;
                            // Without stretch, the body shrinks to its used height. With stretch,
                            // the body keeps its full reserved height.
                            if (!_stretch)
                            {//If band is not stretchable - then crop the band height to appropriate content with.
                                if (body.ResidualHeight > 0)
                                    body.Height -= body.ResidualHeight;
                            }
                            else
                            {//Band is stretchable - extend it on height given by divider
                                // Divider space was reserved in Create. When no split happens the
                                // divider is not added, so a stretched body takes back that space.
                                if (divider != null && !contentBreak)
                                    body.Height += divider.Height;
                            }
                            body.Top = band.Scene.Top + band.ActiveHeight;
                            band.ActiveHeight += body.Height;
                            body.ResetScene();
                            // Aligns the body's content within the body, in both directions, using
                            // the band's alignment.
                            Composition.AlignHorizontal(body, _alignment, Layout.Vertical);
                            Composition.AlignVertical(body, _alignment, Layout.Vertical);
                            //order depends on divider inner/outer flag
                            if (_divider.Inner && divider != null)
                            {
                                // An inner divider goes before the footer and appears only when
                                // content continues in a later piece.
                                if (contentBreak)
                                {
                                    band.Content.Add(divider);
                                    divider.Parent = band;
                                    divider.Top = band.Scene.Top + band.ActiveHeight;
                                    band.ActiveHeight += divider.Height;
                                }
                            }
                            if (footer != null)
                            {
                                // A repeating footer is added on every piece. A non-repeating
                                // footer, created before the last element, is added only when that
                                // element finished and nothing broke.
                                if (_footer.Repeat || !contentBreak)
                                {
                                    band.Content.Add(footer);
                                    footer.Parent = band;
                                    footer.Top = band.Scene.Top + band.ActiveHeight;
                                    band.ActiveHeight += footer.Height;
                                }
                            }
                            // An outer divider goes after the footer, again only on a split.
                            if (!_divider.Inner && divider != null)
                            {
                                if (contentBreak)
                                {
                                    band.Content.Add(divider);
                                    divider.Parent = band;
                                    divider.Top = band.Scene.Top + band.ActiveHeight;
                                    band.ActiveHeight += divider.Height;
                                }
                            }
                            // Crops the band to the parts it actually holds.
                            if (band.ResidualHeight > 0)
                                band.Height -= band.ResidualHeight;
                            if (_panel == null)
                            {
                                // Advances the parent by the band plus its vertical spacings; for
                                // example, a band of 120 with spacings 5 and 5 adds 130. Bands in
                                // a panel are positioned by attached properties and do not advance
                                // it.
                                composition.ActiveHeight += band.Height + _spacings.Top + _spacings.Bottom;
                            }
                        }
                        // Records where the next piece resumes.
                        _marker = offset;
                        if (contentBreak)
                        {
                            // The next call then starts with _freshBreak set, so the remaining
                            // content may split rather than move whole.
                            _state = MeasureState.FreshBreak;
                            return MeasureResult.ContentBreak;
                        }
                        else
                        {
                            _state = MeasureState.End;
                        }
                        break;
                    case MeasureState.Flush:
                        // Flush lays out every remaining element with MasterFlush and ignores the
                        // results, so this piece always completes the band.
                        int flushOffset = _marker;
                        for (; flushOffset < _content.Count; flushOffset++)
                        {
                            Element element = _content[flushOffset];
                            element.Measure(body, graphics, MeasureMode.MasterFlush);
                        }
                        //body->band
                        composition.Content.Add(band);
                        // Unlike Layout, the band is added to the parent even when the body is
                        // empty, so the header and footer still appear.
                        _bodyCounter++;
                        if (header != null)
                        {
                            band.Content.Add(header);
                            header.Parent = band;
                            header.Top = band.Scene.Top + band.ActiveHeight;
                            band.ActiveHeight += header.Height;
                        }
                        //Resetting height in case when block is auto-sized in height.
                        if (_height.Type == HeightType.Auto)
                        {
                            // For auto height, the body shrinks to what the flushed content used.
                            // For other height types, it takes what the band has left below the
                            // header, minus the footer height when a footer was measured.
                            if (body.ResidualHeight > 0)
                                body.Height -= body.ResidualHeight;
                        }
                        else if (footer != null)
                            body.Height = band.ResidualHeight - footer.Height;
                        else
                            body.Height = band.ResidualHeight;
                        //body residue case.
                        if (body.Height > 0)
                        {
                            // A body with no height left is not added, and the footer follows the
                            // header directly.
                            band.Content.Add(body);
                            body.Parent = band;
                            body.Top = band.Scene.Top + band.ActiveHeight;
                            band.ActiveHeight += body.Height;
                            body.ResetScene();
                            Composition.AlignHorizontal(body, _alignment, Layout.Vertical);
                            Composition.AlignVertical(body, _alignment, Layout.Vertical);
                        }
                        if (footer != null)
                        {
                            // In Flush, the footer is added whenever it was measured, with no
                            // check for a split.
                            band.Content.Add(footer);
                            footer.Parent = band;
                            footer.Top = band.Scene.Top + band.ActiveHeight;
                            band.ActiveHeight += footer.Height;
                        }
                        // Only auto-height bands crop to their content; fixed, relative and max
                        // heights keep their computed size.
                        if (_height.Type == HeightType.Auto)
                            if (band.ResidualHeight > 0)
                                band.Height -= band.ResidualHeight;
                        if (_panel == null)
                        {
                            //Self active height increasing
                            composition.ActiveHeight += band.Height + _spacings.Top + _spacings.Bottom;
                        }
                        // All content is now placed, so the marker moves to the end and the next
                        // call returns Ok.
                        _marker = flushOffset;
                        _state = MeasureState.End;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Rewinds the content and the band's own counters so the band can be measured again from
        /// the start. The header, footer and divider are not reset here; Measure resets each of
        /// them right before it measures them.
        /// </summary>
        public override void Reset()
        {
            foreach (Element e in _content)
            {
                e.Reset();
            }
            _bodyCounter = 0;
            _marker = 0;
            base.Reset();
        }

        public override void Process(Visitor visitor)
        {
            // Visits the band first, then the header, footer, divider and content in that order,
            // and finally signals Exit, so a visitor sees the band's parts nested inside it.
            visitor.Process(this);
            _header.Process(visitor);
            _footer.Process(visitor);
            _divider.Process(visitor);
            foreach (Element e in _content)
            {
                e.Process(visitor);
            }
            visitor.Exit(this);
        }
    }
}
