/*
 * Group is a block that holds an ordered list of child elements and lays them out either stacked
 * (Vertical) or side by side (Horizontal). The factory methods create a child that shares the
 * group's report, append it to the content and return it, so call order is layout order. GetBounds
 * reports the group's min/max width. Measure is a resumable state machine: it keeps its place in
 * the inherited _state and in _marker between calls, creates a Composition for the group and
 * measures children into it. It returns BreakBefore or ContentBreak when the rest must go to a
 * fresh area, and the next call resumes from there. Reset rewinds all children and the marker.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;

using Obmevel.Graphics;
using Obmevel.Report.Projection;
using Obmevel.Report.QuickText;
namespace Obmevel.Report {
    internal class Group : DecoratedBlock, IGroup {
        /// <summary>
        /// Starts as Vertical; Measure and GetBounds both branch on it.
        /// </summary>
        protected Layout _layout;
        protected ContentAlignment _alignment;
        /// <summary>
        /// Children in layout order; every Add* method appends here.
        /// </summary>
        protected ElementCollection _content;
        /// <summary>
        /// When set and the group is not already at a fresh break, a child that breaks pushes the
        /// whole group to the next area instead of splitting it.
        /// </summary>
        protected bool _keepSolid;
        /// <summary>
        /// Index of the first child not yet fully placed in vertical layout. It survives between
        /// Measure calls so a continuation resumes at that child, and Reset sets it back to 0.
        /// </summary>
        protected int _marker;

        public Group(Report report) : base (report) {
            _layout = Layout.Vertical;
            _alignment = new ContentAlignment();
            _content = new ElementCollection();
        }

        public override ElementType Type {
            get {
                return ElementType.Group;
            }
        }
        public Layout Layout {
            get {
                return _layout;
            }
            set {
                _layout = value;
            }
        }
        public ContentAlignment Alignment {
            get {
                return _alignment;
            }
            set {
                // Null is rejected so _alignment always holds a value for the
                // AlignHorizontal/AlignVertical calls in Measure.
                if (value == null) {
                    throw new ArgumentNullException();
                }
                _alignment = value;
            }
        }
        public ElementCollection Content {
            get {
                return _content;
            }
        }
        public bool KeepSolid {
            get {
                return _keepSolid;
            }
            set {
                _keepSolid = value;
            }
        }
        /// <summary>
        /// Replaces the alignment with whatever ContentAlignment.Parse builds from the string.
        /// </summary>
        public void SetAlignment(string value) {
            _alignment = ContentAlignment.Parse(value);
        }
        #region Factory methods.
        /// <summary>
        /// Every factory below follows the same pattern: build the element with this group's
        /// report, append it to _content and return it so the caller can configure it. Null
        /// arguments are rejected before anything is added.
        /// </summary>
        public QuickText.IQuickText AddQuickText(string text) {
            if (text == null) {
                throw new ArgumentNullException("text");
            }
            QuickText.QuickText element = new QuickText.QuickText(_report, text);
            _content.Add(element);
            return element;
        }
        public IQuickImage AddQuickImage(Obmevel.Graphics.Image image) {
            if (image == null) {
                throw new ArgumentNullException("image");
            }
            QuickImage element = new QuickImage(_report, image);
            _content.Add(element);
            return element;
        }
        public QuickList.IQuickList AddQuickList() {
            QuickList.QuickList element = new QuickList.QuickList(_report);
            _content.Add(element);
            return element;
        }
        public QuickTable.IQuickTable AddQuickTable() {
            QuickTable.QuickTable element = new QuickTable.QuickTable(_report);
            _content.Add(element);
            return element;
        }
        public Text.IText AddText() {
            Text.Text element = new Text.Text(_report);
            _content.Add(element);
            return element;
        }
        public IImage AddImage(Obmevel.Graphics.Image image) {
            if (image == null) {
                throw new System.ArgumentNullException("image");
            }
            Image element = new Image(_report, image);
            _content.Add(element);
            return element;
        }
        public IMetafile AddMetafile(Obmevel.Graphics.Metafile metafile) {
            if (metafile == null) {
                throw new ArgumentNullException("metafile");
            }
            Metafile element = new Metafile(_report, metafile);
            _content.Add(element);
            return element;
        }
        public IRule AddRule() {
            Rule element = new Rule(_report);
            _content.Add(element);
            return element;
        }
        public IGap AddGap() {
            Gap element = new Gap(_report);
            _content.Add(element);
            return element;
        }
        public IGroup AddGroup() {
            Group element = new Group(_report);
            _content.Add(element);
            return element;
        }
        public IChain AddChain() {
            Chain element = new Chain(_report);
            _content.Add(element);
            return element;
        }
        public Band.IBand AddBand() {
            Band.Band element = new Band.Band(_report);
            _content.Add(element);
            return element;
        }
        public Table.ITable AddTable() {
            Table.Table element = new Table.Table(_report);
            _content.Add(element);
            return element;
        }
        public Grid.IGrid AddGrid() {
            Grid.Grid element = new Grid.Grid(_report);
            _content.Add(element);
            return element;
        }
        public Flow.IFlow AddFlow() {
            Flow.Flow element = new Flow.Flow(_report);
            _content.Add(element);
            return element;
        }
        public List.IList AddList() {
            List.List element = new List.List(_report);
            _content.Add(element);
            return element;
        }
        public Tree.ITree AddTree() {
            Tree.Tree element = new Tree.Tree(_report);
            _content.Add(element);
            return element;
        }
        public ISite AddSite() {
            Site element = new Site(_report);
            _content.Add(element);
            return element;
        }
        public ICanvas AddCanvas() {
            Canvas element = new Canvas(_report);
            _content.Add(element);
            return element;
        }
        public IRotator AddRotator() {
            Rotator element = new Rotator(_report);
            _content.Add(element);
            return element;
        }
        public IContainer AddContainer(string name) {
            if (name == null) {
                throw new ArgumentNullException("name");
            }
            Container element = new Container(_report, name);
            _content.Add(element);
            return element;
        }
        /// <summary>
        /// The container must be a concrete Container, because the cast throws otherwise. The
        /// condition is registered in the container's Conditions and also placed in this group's
        /// content.
        /// </summary>
        public ICondition AddCondition(IContainer container, bool fit) {
            if (container == null) {
                throw new ArgumentNullException("container");
            }
            Container c = (Container)container;
            Condition element = new Condition(_report, c, fit);
            c.Conditions.Add(element);
            _content.Add(element);
            return element;
        }
        public IStretcher AddStretcher() {
            Stretcher element = new Stretcher(_report);
            _content.Add(element);
            return element;
        }
        /// <summary>
        /// Adds a Dummy element; nothing is returned for the caller to configure.
        /// </summary>
        public void AddDummy() {
            _content.Add(new Dummy(_report));
        }
        public void AddPageBreak() {
            _content.Add(new PageBreak(_report));
        }
        /// <summary>
        /// Only the first TOC of a report is placed in content and registered on the report. Later
        /// calls return a new TOC that is attached to neither.
        /// </summary>
        public TOC.ITOC AddTOC() {
            TOC.TOC element = new TOC.TOC(_report);
            if (_report.TOC == null) {
                _content.Add(element);
                _report.TOC = element;
            }
            return element;
        }
        /// <summary>
        /// Same once-per-report rule as AddTOC, applied to the report's Index.
        /// </summary>
        public Index.IIndex AddIndex() {
            Index.Index element = new Index.Index(_report);
            if (_report.Index == null) {
                _content.Add(element);
                _report.Index = element;
            }
            return element;
        }
        #endregion
        #region Overrides for Element.
        /// <summary>
        /// Returns min and max width, including the group's horizontal spacings. Relative width
        /// leaves min at 0 unless a constraint changes it. For example, with scene width 500,
        /// spacings 10+10 and Relative 50: max = 480 * 0.5 = 240, giving (20, 260). Auto in
        /// horizontal layout sums the children: (30,80) and (40,100) give (70,180), and paddings
        /// 5+5 with no borders and no spacings make it (80,190).
        /// </summary>
        public override Bounds GetBounds(Composition composition, IGraphics graphics) {
            float min = 0f;
            float max = 0f;

            // Spacings count in every width type; paddings and borders are added only in the Auto
            // case.
            float residual = _spacings.Left + _spacings.Right;

            switch (_width.Type) {
            case WidthType.Fixed: {
                    min = ((FixedWidth)_width).Value;
                    max = min;
                } break;
            case WidthType.Relative: {
                    RelativeWidth relativeWidth = ((RelativeWidth)_width);
                    max = composition.Scene.Width - residual;
                    max *= (relativeWidth.Value / 100f);
                    if (relativeWidth.Constraint != null) {
                        // The constraint is applied to both bounds, so it can raise the minimum
                        // above 0.
                        min = relativeWidth.Constraint.Apply(min);
                        max = relativeWidth.Constraint.Apply(max);
                    }
                } break;
            case WidthType.Max: {
                    max = composition.Scene.Width - residual;
                } break;
            case WidthType.Auto: {
                    // Stacked children need only as much width as the widest child, while
                    // side-by-side children add up.
                    if (_layout == Layout.Vertical) {
                        foreach (Element element in _content) {
                            Bounds bounds = element.GetBounds(composition, graphics);
                            if (min < bounds.Min) min = bounds.Min;
                            if (max < bounds.Max) max = bounds.Max;
                        }
                    } else {
                        foreach (Element element in _content) {
                            Bounds bounds = element.GetBounds(composition, graphics);
                            min += bounds.Min;
                            max += bounds.Max;
                        }
                    }
                    residual += _paddings.Left + _paddings.Right;
                    // Only half of each side border's pen width counts.
                    if (_borders.Left.Pen != null) residual += _borders.Left.Pen.Width / 2f;
                    if (_borders.Right.Pen != null) residual += _borders.Right.Pen.Width / 2f;
                } break;
            }

            return new Bounds(min + residual, max + residual);
        }

        /// <summary>
        /// First fixes the group's width and height, then runs the state loop. Each state either
        /// sets the next state and continues, or returns a break result with _state set so the next
        /// call resumes. Reaching End leaves the loop and returns Ok.
        /// </summary>
        public override MeasureResult Measure(Composition composition, IGraphics graphics, MeasureMode mode) {
            Composition group = null;

            float groupW = 0f;
            switch (_width.Type) {
            case WidthType.Fixed: {
                    groupW = ((FixedWidth)_width).Value;
                } break;
            case WidthType.Relative: {
                    RelativeWidth relativeWidth = ((RelativeWidth)_width);
                    groupW = composition.Scene.Width - _spacings.Left - _spacings.Right;
                    groupW *= (relativeWidth.Value / 100f);
                    if (relativeWidth.Constraint != null) {
                        groupW = relativeWidth.Constraint.Apply(groupW);
                    }
                } break;
            case WidthType.Max: {
                    groupW = composition.Scene.Width - _spacings.Left - _spacings.Right;
                } break;
            case WidthType.Auto: {
                    // The group's own bounds already include spacings, so they are fitted to the
                    // scene width and the spacings taken off again.
                    groupW = GetBounds(composition, graphics).Fit(composition.Scene.Width) - _spacings.Left - _spacings.Right;
                } break;
            }
            // Negative widths, for example when spacings exceed the scene width, are clamped to 0.
            if (groupW < 0f) groupW = 0f;

            // This starting height stays 65535 only for Auto height in MasterFlush mode; every
            // other case replaces it.
            float groupH = 65535f;
            switch (_height.Type) {
            case HeightType.Fixed: {
                    groupH = ((FixedHeight)_height).Value;
                } break;
            case HeightType.Relative: {
                    RelativeHeight relativeHeight = ((RelativeHeight)_height);
                    // Relative height is taken from the parent's remaining height, not its full
                    // height. For example, residual 400, spacings 10+10 and Relative 50 give (400
                    // - 20) * 0.5 = 190.
                    groupH = composition.ResidualHeight - this._spacings.Top - this._spacings.Bottom;
                    groupH *= (relativeHeight.Value / 100f);
                    if (relativeHeight.Constraint != null) {
                        groupH = relativeHeight.Constraint.Apply(groupH);
                    }
                } break;
            case HeightType.Max: {
                    groupH = composition.ResidualHeight - _spacings.Top - _spacings.Bottom;
                } break;
            case HeightType.Auto: {
                    // In Normal and Flush modes an Auto group may use at most the space left in
                    // the parent.
                    if (mode != MeasureMode.MasterFlush) {
                        groupH = composition.ResidualHeight - _spacings.Top - _spacings.Bottom;
                    }
                } break;
            }
            if (groupH < 0f) groupH = 0f;

            for (; ; ) {
                switch (_state) {
                default:
                case MeasureState.End: break;

                // Start and FreshBreak differ only in _freshBreak. Normal mode first checks the
                // space left; Flush creates only if space remains and otherwise ends with nothing
                // added; MasterFlush always creates.
                case MeasureState.Start: {
                        _freshBreak = false;
                        switch (mode) {
                        case MeasureMode.Normal: {
                                _state = MeasureState.CheckOffset;
                            } continue;
                        case MeasureMode.Flush: {
                                if (composition.ResidualHeight > 0f) {
                                    _state = MeasureState.Create;
                                } else {
                                    _state = MeasureState.End;
                                }
                            } continue;
                        case MeasureMode.MasterFlush: {
                                _state = MeasureState.Create;
                            } continue;
                        }
                    } break;

                case MeasureState.FreshBreak: {
                        // Marks that this pass is the continuation right after a break, i.e. at
                        // the top of a new area. The layout code uses it to place children instead
                        // of breaking again endlessly.
                        _freshBreak = true;
                        switch (mode) {
                        case MeasureMode.Normal: {
                                _state = MeasureState.CheckOffset;
                            } continue;
                        case MeasureMode.Flush: {
                                if (composition.ResidualHeight > 0f) {
                                    _state = MeasureState.Create;
                                } else {
                                    _state = MeasureState.End;
                                }
                            } continue;
                        case MeasureMode.MasterFlush: {
                                _state = MeasureState.Create;
                            } continue;
                        }
                    } break;

                // The space needed is the vertical spacings plus, unless the height is Auto,
                // groupH. For example, residual 50, spacings 10+10 and fixed height 40 need 60, so
                // the group asks to break before and resumes in FreshBreak.
                case MeasureState.CheckOffset: {
                        float offsetY = _spacings.Top + _spacings.Bottom;
                        if (_height.Type != HeightType.Auto) {
                            offsetY += groupH;
                        }
                        if (composition.ResidualHeight < offsetY) {
                            _state = MeasureState.FreshBreak;
                            return MeasureResult.BreakBefore;
                        }
                        _state = MeasureState.Create;
                    } continue;

                // The group's composition is sized groupW x groupH and starts at the parent
                // scene's origin.
                case MeasureState.Create: {
                        group = new Composition();
                        group.Parent = composition;

                        group.Left = composition.Scene.Left;
                        group.Top = composition.Scene.Top;
                        group.Width = groupW;
                        group.Height = groupH;

                        group.Borders = _borders;
                        group.Spacings = _spacings;
                        group.Paddings = _paddings;
                        group.Background = _background;

                        // Without a panel the group is placed below the parent's used height plus
                        // its own spacings. On a panel, Left, Top and Angle come from the panel's
                        // attached properties (default 0), and spacings are not applied.
                        if (_panel == null) {
                            group.Left += _spacings.Left;
                            group.Top += composition.ActiveHeight + _spacings.Top;
                        } else {
                            PropertyCollection properties = _panel.AttachedProperties[this];
                            group.Left += properties.GetValue("Left", 0f);
                            group.Top += properties.GetValue("Top", 0f);
                            group.RotationAngle = properties.GetValue("Angle", 0f);
                        }

                        // ResetScene follows every change of the composition's position or size in
                        // this method, before any child is measured into it.
                        group.ResetScene();

                        // Only Normal mode with Auto height goes through Layout, where children
                        // may break. Fixed, relative and max heights, and both flush modes, go
                        // straight to Flush.
                        if (mode == MeasureMode.Normal && _height.Type == HeightType.Auto) {
                            _state = MeasureState.Layout;
                        } else {
                            _state = MeasureState.Flush;
                        }
                    } continue;

                case MeasureState.Layout: {
                        // Vertical layout measures children one after another, starting at
                        // _marker.
                        if (_layout == Layout.Vertical) {
                            bool conflict = false;
                            int i = _marker;
                            int count = _content.Count;
                            // Keep-solid: if a child breaks while the group is not fresh, the
                            // children from _marker through i are reset and the group asks to move
                            // whole to the next area. If it is fresh and the first pending child
                            // still breaks before, that break is passed up. Otherwise the loop
                            // stops and whatever fit stays.
                            if (_keepSolid) {
                                while (!conflict && i < count) {
                                    Element element = _content[i];
                                    MeasureResult result = element.Measure(group, graphics, MeasureMode.Normal);
                                    switch (result) {
                                    case MeasureResult.BreakBefore:
                                    case MeasureResult.ContentBreak: {
                                            if (!_freshBreak) {
                                                for (int j = _marker; j <= i; j++) {
                                                    element = _content[j];
                                                    element.Reset();
                                                }
                                                _state = MeasureState.FreshBreak;
                                                return MeasureResult.BreakBefore;
                                            }
                                            if (_marker == i && result == MeasureResult.BreakBefore) {
                                                _state = MeasureState.FreshBreak;
                                                return MeasureResult.BreakBefore;
                                            }
                                            conflict = true;
                                        } break;
                                    default: {
                                            ++i;
                                            break;
                                        }
                                    // A page break child counts as placed and the loop goes on.
                                    case MeasureResult.PageBreak: {
                                            ++i;
                                        } break;
                                    }
                                }
                            } else {
                                // The local copy stays true until some child measures Ok. A child
                                // that still breaks before at that point is forced in with Flush
                                // mode, so the same child cannot break forever. A conflict is
                                // raised only if children remain after it.
                                bool freshBreak = _freshBreak;
                                while (!conflict && i < count) {
                                    Element element = _content[i];
                                    MeasureResult result = element.Measure(group, graphics, MeasureMode.Normal);
                                    switch (result) {
                                    case MeasureResult.Ok: {
                                            ++i;
                                            freshBreak = false;
                                        } break;
                                    default: {
                                            if (freshBreak && result == MeasureResult.BreakBefore) {
                                                element.Measure(group, graphics, MeasureMode.Flush);
                                                ++i;
                                                if (i < count) {
                                                    conflict = true;
                                                }
                                            } else {
                                                // When the first pending child will not fit, the
                                                // group breaks before itself instead of leaving an
                                                // empty part here.
                                                if (_marker == i && result == MeasureResult.BreakBefore) {
                                                    _state = MeasureState.FreshBreak;
                                                    return MeasureResult.BreakBefore;
                                                }
                                                // A page break is consumed here, so the next pass
                                                // starts after it.
                                                if (result == MeasureResult.PageBreak) {
                                                    ++i;
                                                }
                                                conflict = true;
                                            }
                                        } break;
                                    }
                                }
                            }

                            // An empty composition is not added to the parent, and the parent's
                            // ActiveHeight is left unchanged.
                            bool empty = (group.Content.Count == 0);
                            if (!empty) {
                                composition.Content.Add(group);
                                // An Auto group shrinks to the height its children used: a group
                                // 400 high with 280 left over becomes 120 high.
                                if (group.ResidualHeight > 0f) {
                                    group.Height = group.Height - group.ResidualHeight;
                                    group.ResetScene();
                                }

                                if (_panel == null) {
                                    // Groups placed on a panel do not advance the parent's flow
                                    // height.
                                    composition.ActiveHeight += group.Height + _spacings.Top + _spacings.Bottom;
                                }

                                Composition.AlignHorizontal(group, _alignment, Layout.Vertical);
                                Composition.AlignVertical(group, _alignment, Layout.Vertical);
                            }
                            // Saving i lets the next call, which starts in FreshBreak, continue
                            // with the first child that did not fit.
                            _marker = i;
                            if (conflict) {
                                _state = MeasureState.FreshBreak;
                                return MeasureResult.ContentBreak;
                            } else {
                                _state = MeasureState.End;
                            }
                            continue;
                        }

                        // Horizontal layout. forward means a child broke before, so the whole row
                        // must move. breaker means a child split its content, so the row continues
                        // in the next area.
                        bool forward = false;
                        bool breaker = false;
                        {
                            float height = 0f;
                            bool empty = true;
                            // Horizontal layout walks all children from 0 on every call. Children
                            // already marked Measured get an empty placeholder area, so later
                            // children keep their horizontal position.
                            int i = 0;
                            int count = _content.Count;
                            while (!forward && i < count) {
                                Element element = _content[i];
                                // Page breaks take no column in a row.
                                if (element.Type == ElementType.PageBreak) {
                                    ++i;
                                    continue;
                                }
                                IBlock elementAsBlock = null;
                                if (element is IBlock) {
                                    elementAsBlock = (IBlock)element;
                                }
                                float residualW = 0f;
                                if (elementAsBlock != null) {
                                    // A child's column width is its bounds fitted to groupW, less
                                    // its own spacings. Non-block children start with 0.
                                    residualW = elementAsBlock.GetBounds(group, graphics).Fit(groupW) - elementAsBlock.Spacings.Left - elementAsBlock.Spacings.Right;
                                }
                                if (!element.Measured) {
                                    int oldCount = group.Content.Count;
                                    MeasureResult result = element.Measure(group, graphics, MeasureMode.Normal);
                                    switch (result) {
                                    case MeasureResult.BreakBefore: { forward = true; } break;
                                    case MeasureResult.ContentBreak: { breaker = true; } break;
                                    }
                                    // When the child produced a non-empty area, its real width
                                    // replaces the estimate, and the row height becomes the
                                    // tallest area plus that area's vertical spacings.
                                    if (!forward && oldCount < group.Content.Count) {
                                        Area area = group.Content[group.Content.Count - 1];
                                        if (!area.Empty) {
                                            residualW = area.Width;
                                            float areaH = area.Height + area.Spacings.Top + area.Spacings.Bottom;
                                            if (height < areaH) height = areaH;
                                            empty = false;
                                        }
                                    }
                                } else {
                                    // Placeholder for a child already finished in an earlier area.
                                    // It holds the column width and spacings so the columns line
                                    // up across parts.
                                    Area skip = new Area();
                                    skip.Left = group.Scene.Left;
                                    skip.Top = group.Scene.Top;
                                    skip.Width = residualW;
                                    if (elementAsBlock != null) {
                                        skip.Left += elementAsBlock.Spacings.Left;
                                        skip.Top += elementAsBlock.Spacings.Top;
                                        skip.Spacings = elementAsBlock.Spacings;
                                    }
                                    group.Content.Add(skip);
                                    skip.Parent = group;
                                }
                                // Moves to the next column. For example, a 100-wide column with
                                // spacings 5+5 puts the next child 110 further right.
                                group.Scene.Left += residualW;
                                if (elementAsBlock != null) {
                                    group.Scene.Left += elementAsBlock.Spacings.Left + elementAsBlock.Spacings.Right;
                                }
                                // Each child is measured from the top of the row.
                                group.ActiveHeight = 0f;
                                ++i;
                            }

                            // A keep-solid group that is not fresh turns any child split into a
                            // move of the whole row.
                            if (!_freshBreak && _keepSolid) {
                                if (breaker) {
                                    forward = true;
                                }
                            }

                            // Moving forward rewinds this group and its children and discards the
                            // areas built so far. A group that is already fresh flushes into this
                            // area instead of breaking again.
                            if (forward) {
                                Reset();
                                group.Content.Clear();
                                group.ResetScene();
                                if (!_freshBreak) {
                                    _state = MeasureState.FreshBreak;
                                    return MeasureResult.BreakBefore;
                                }
                                _state = MeasureState.Flush;
                                continue;
                            }

                            // The row's height is its tallest child plus paddings and half of the
                            // top and bottom border widths.
                            if (!empty) {
                                height += _paddings.Top + _paddings.Bottom;
                                if (_borders.Top.Pen != null) height += _borders.Top.Pen.Width / 2f;
                                if (_borders.Bottom.Pen != null) height += _borders.Bottom.Pen.Width / 2f;
                                group.Height = height;
                                group.ResetScene();
                                composition.Content.Add(group);

                                if (_panel == null) {
                                    composition.ActiveHeight += group.Height + _spacings.Top + _spacings.Bottom;
                                }

                                Composition.AlignHorizontal(group, _alignment, Layout.Horizontal);
                                Composition.AlignVertical(group, _alignment, Layout.Horizontal);
                            }

                            // The next call redoes the row in FreshBreak, where finished children
                            // show up as placeholders.
                            if (breaker) {
                                _state = MeasureState.FreshBreak;
                                return MeasureResult.ContentBreak;
                            }

                            _state = MeasureState.End;
                        }
                    } continue;

                // Flush places everything without breaking: children are measured in MasterFlush
                // mode and their results are ignored.
                case MeasureState.Flush: {
                        if (_layout == Layout.Vertical) {
                            int i = _marker;
                            int count = _content.Count;
                            while (i < count) {
                                Element element = _content[i];
                                element.Measure(group, graphics, MeasureMode.MasterFlush);
                                ++i;
                            }

                            // Unlike Layout, the vertical flush adds the composition even when no
                            // child produced anything.
                            composition.Content.Add(group);
                            // Only Auto height shrinks to the used height; fixed, relative and max
                            // heights keep groupH.
                            if (_height.Type == HeightType.Auto && group.ResidualHeight > 0f) {
                                group.Height = group.Height - group.ResidualHeight;
                                group.ResetScene();
                            }
                            if (_panel == null) {
                                composition.ActiveHeight += group.Height + _spacings.Top + _spacings.Bottom;
                            }

                            Composition.AlignHorizontal(group, _alignment, Layout.Vertical);
                            Composition.AlignVertical(group, _alignment, Layout.Vertical);
                            _marker = i;
                        } else {
                            // Horizontal flush follows the row logic of Layout, but in MasterFlush
                            // mode it never breaks.
                            float height = 0f;
                            bool empty = true;
                            int i = 0;
                            int count = _content.Count;
                            while (i < count) {
                                Element element = _content[i];
                                if (element.Type == ElementType.PageBreak) {
                                    ++i;
                                    continue;
                                }
                                IBlock elementAsBlock = null;
                                if (element is IBlock) {
                                    elementAsBlock = (IBlock)element;
                                }
                                float residualW = 0f;
                                if (elementAsBlock != null) {
                                    residualW = elementAsBlock.GetBounds(group, graphics).Fit(groupW) - elementAsBlock.Spacings.Left - elementAsBlock.Spacings.Right;
                                }
                                // A placeholder is added for finished children and also for
                                // unmeasured children that produced no area, so every child keeps
                                // its column.
                                bool fresh = true;
                                if (!element.Measured) {
                                    int oldCount = group.Content.Count;
                                    element.Measure(group, graphics, MeasureMode.MasterFlush);
                                    int newCount = group.Content.Count;
                                    if (oldCount < newCount) {
                                        Area area = group.Content[group.Content.Count - 1];
                                        if (!area.Empty) {
                                            residualW = area.Width;
                                            float areaH = area.Height + area.Spacings.Top + area.Spacings.Bottom;
                                            if (height < areaH) height = areaH;
                                            empty = false;
                                        }
                                        fresh = false;
                                    }
                                }
                                if (fresh) {
                                    Area skip = new Area();
                                    skip.Left = group.Scene.Left;
                                    skip.Top = group.Scene.Top;
                                    skip.Width = residualW;
                                    if (elementAsBlock != null) {
                                        skip.Left += elementAsBlock.Spacings.Left;
                                        skip.Top += elementAsBlock.Spacings.Top;
                                        skip.Spacings = elementAsBlock.Spacings;
                                    }
                                    group.Content.Add(skip);
                                    skip.Parent = group;
                                }
                                group.Scene.Left += residualW;
                                if (elementAsBlock != null) {
                                    group.Scene.Left += elementAsBlock.Spacings.Left + elementAsBlock.Spacings.Right;
                                }
                                group.ActiveHeight = 0f;
                                ++i;
                            }

                            if (!empty) {
                                // Non-Auto heights keep the computed groupH rather than the
                                // tallest child.
                                if (_height.Type != HeightType.Auto) {
                                    height = groupH;
                                } else {
                                    height += _paddings.Top + _paddings.Bottom;
                                    if (_borders.Top.Pen != null) height += _borders.Top.Pen.Width / 2f;
                                    if (_borders.Bottom.Pen != null) height += _borders.Bottom.Pen.Width / 2f;
                                }
                                group.Height = height;
                                group.ResetScene();
                                composition.Content.Add(group);

                                if (_panel == null) {
                                    composition.ActiveHeight += group.Height + _spacings.Top + _spacings.Bottom;
                                }

                                Composition.AlignHorizontal(group, _alignment, Layout.Horizontal);
                                Composition.AlignVertical(group, _alignment, Layout.Horizontal);
                            }
                        }
                        _state = MeasureState.End;
                    } continue;
                }
                break;
            }

            // Once _state is End, later calls return Ok at once without adding anything.
            return MeasureResult.Ok;
        }

        /// <summary>
        /// Children are rewound first, then the marker is cleared, then base.Reset handles the
        /// inherited state.
        /// </summary>
        public override void Reset() {
            foreach (Element element in _content) {
                element.Reset();
            }
            _marker = 0;
            base.Reset();
        }

        /// <summary>
        /// The visitor gets this group, then each child in content order, then Exit, so
        /// Process/Exit pairs show the nesting.
        /// </summary>
        public override void Process(Visitor visitor) {
            visitor.Process(this);
            foreach (Element element in _content) {
                element.Process(visitor);
            }
            visitor.Exit(this);
        }
        #endregion
    }
}
