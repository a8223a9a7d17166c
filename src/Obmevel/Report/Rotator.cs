/*
 * Lays out child elements inside a box turned a quarter turn, so that content is drawn along the
 * page's vertical axis. Each Add method builds one child for the same report and appends it to the
 * content collection, in call order. Measure sizes the outer box and asks for a page break when
 * the box does not fit. Otherwise it builds an outer composition and an inner Fake composition
 * with width and height swapped, and measures every child into the inner one. It then sets the
 * inner composition's pivot, rotation angle and remapped alignment. Reset and Process pass through
 * every child.
 */
using System;
using Obmevel.Graphics;
using Obmevel.Report.Text;
using Obmevel.Report.Projection;
using Obmevel.Report.QuickList;
using Obmevel.Report.QuickTable;

namespace Obmevel.Report {
    internal class Rotator: DecoratedBlock, IRotator {
        /// <summary>
        /// Alignment is given for the visible box, and Measure remaps it onto the rotated canvas's
        /// axes. The property setter refuses null.
        /// </summary>
        private ContentAlignment _alignment;
        /// <summary>
        /// Chooses the turn: true rotates the canvas by +90 anchored at the right edge of the box,
        /// false by -90 anchored at its bottom edge.
        /// </summary>
        private bool             _backward;
        /// <summary>
        /// Children in the order they were added; Measure and Process walk them in that order.
        /// </summary>
        private ElementCollection _content;

        public Rotator(Report report): base(report) {
            _alignment = new ContentAlignment();
            _content = new ElementCollection();
        }
        public override ElementType Type {
            get { return ElementType.Rotator; }
        }
        public ContentAlignment Alignment {
            get { return _alignment; }
            set {
                if (value == null) {
                    throw new ArgumentNullException();
                }
                _alignment = value;
            }
        }
        public bool Backward {
            get { return _backward; }
            set { _backward = value; }
        }
        /// <summary>
        /// No setter: the collection is created once in the constructor and only grows through the
        /// Add methods.
        /// </summary>
        public ElementCollection Content {
            get { return _content; }
        }
        /// <summary>
        /// Replaces the whole alignment with what ContentAlignment.Parse returns; this path has no
        /// null check of its own.
        /// </summary>
        public void SetAlignment(string value) {
            _alignment = ContentAlignment.Parse(value);
        }
        /// <summary>
        /// Each Add method below creates one child for the same report, appends it to the end of
        /// the content and returns it for further setup. Arguments that must not be null are
        /// checked before anything is added, so a failed call leaves the content unchanged.
        /// </summary>
        public QuickText.IQuickText AddQuickText(string text) {
            if (text == null) {
                throw new ArgumentNullException("text");
            }
            QuickText.QuickText ret = new QuickText.QuickText(_report, text);
            _content.Add(ret);
            return ret;
        }
        public IQuickImage AddQuickImage(Obmevel.Graphics.Image image) {
            if (image == null) {
                throw new ArgumentNullException("image");
            }
            QuickImage ret = new QuickImage(_report, image);
            _content.Add(ret);
            return ret;
        }
        public IQuickList AddQuickList() {
            QuickList.QuickList ret = new QuickList.QuickList(_report);
            _content.Add(ret);
            return ret;
        }
        public IQuickTable AddQuickTable() {
            QuickTable.QuickTable ret = new QuickTable.QuickTable(_report);
            _content.Add(ret);
            return ret;
        }
        public IText AddText() {
            Text.Text ret = new Text.Text(_report);
            _content.Add(ret);
            return ret;
        }
        /// <summary>
        /// The parameter is the graphics image being wrapped; the Image created below is a
        /// different type, built from the report and that graphics image.
        /// </summary>
        public IImage AddImage(Obmevel.Graphics.Image image) {
            if (image == null) {
                throw new ArgumentNullException("image");
            }
            Image ret = new Image(_report, image);
            _content.Add(ret);
            return ret;
        }
        public IMetafile AddMetafile(Obmevel.Graphics.Metafile metafile) {
            if (metafile == null) {
                throw new ArgumentNullException("metafile");
            }
            Metafile ret = new Metafile(_report, metafile);
            _content.Add(ret);
            return ret;
        }
        public IRule AddRule() {
            Rule ret = new Rule(_report);
            _content.Add(ret);
            return ret;
        }
        public IGap AddGap() {
            Gap ret = new Gap(_report);
            _content.Add(ret);
            return ret;
        }
        public IGroup AddGroup() {
            Group ret = new Group(_report);
            _content.Add(ret);
            return ret;
        }
        public Obmevel.Report.Band.IBand AddBand() {
            Obmevel.Report.Band.Band ret = new Obmevel.Report.Band.Band(_report);
            _content.Add(ret);
            return ret;
        }
        public Obmevel.Report.Table.ITable AddTable() {
            Obmevel.Report.Table.Table ret = new Obmevel.Report.Table.Table(_report);
            _content.Add(ret);
            return ret;
        }
        public Obmevel.Report.Grid.IGrid AddGrid() {
            Obmevel.Report.Grid.Grid ret = new Obmevel.Report.Grid.Grid(_report);
            _content.Add(ret);
            return ret;
        }
        public Obmevel.Report.Flow.IFlow AddFlow() {
            Obmevel.Report.Flow.Flow ret = new Obmevel.Report.Flow.Flow(_report);
            _content.Add(ret);
            return ret;
        }
        public Obmevel.Report.List.IList AddList() {
            Obmevel.Report.List.List ret = new Obmevel.Report.List.List(_report);
            _content.Add(ret);
            return ret;
        }
        public Obmevel.Report.Tree.ITree AddTree() {
            Obmevel.Report.Tree.Tree ret = new Obmevel.Report.Tree.Tree(_report);
            _content.Add(ret);
            return ret;
        }
        public ISite AddSite() {
            Site ret = new Site(_report);
            _content.Add(ret);
            return ret;
        }
        public ICanvas AddCanvas() {
            Canvas ret = new Canvas(_report);
            _content.Add(ret);
            return ret;
        }
        /// <summary>
        /// The name is only checked for null here; duplicates are not checked.
        /// </summary>
        public IContainer AddContainer(string name) {
            if (name == null) {
                throw new ArgumentNullException("name");
            }
            Container ret = new Container(_report, name);
            _content.Add(ret);
            return ret;
        }
        /// <summary>
        /// Links the condition both ways: it is added to the container's Conditions and to this
        /// Rotator's content. The cast requires the container to be the internal Container class,
        /// otherwise an InvalidCastException is thrown before anything is added.
        /// </summary>
        public ICondition AddCondition(IContainer container, bool fit) {
            if (container == null) {
                throw new ArgumentNullException("container");
            }
            Container cnt = (Container)container;
            Condition ret = new Condition(_report, cnt, fit);
            cnt.Conditions.Add(ret);
            _content.Add(ret);
            return ret;
        }
        public IStretcher AddStretcher() {
            Stretcher ret = new Stretcher(_report);
            _content.Add(ret);
            return ret;
        }
        /// <summary>
        /// Adds a Dummy child and gives no handle back.
        /// </summary>
        public void AddDummy() {
            _content.Add(new Dummy(_report));
        }
        /// <summary>
        /// Reports the horizontal range the box can take, outer spacings included. Example: scene
        /// width 500, spacings 10 and 10, relative 50%: max = (500 - 20) * 0.5 = 240, so the bounds
        /// are 20..260. Fixed width gives min equal to max, and Auto and Max leave min at 0.
        /// </summary>
        public override Bounds GetBounds(Composition composition, IGraphics graphics) {
            float min = 0;
            float max = 0;
            // Spacings are taken off before the percentage is applied and added back to both ends
            // of the result.
            float ext = _spacings.Left + _spacings.Right;

            switch (_width.Type) {
                case WidthType.Fixed: {
                    FixedWidth width = (FixedWidth)_width;
                    min = width.Value;
                    max = min;
                    break;
                }
                case WidthType.Relative: {
                    RelativeWidth width = (RelativeWidth)_width;
                    max = composition.Scene.Width - ext;
                    max *= width.Value / 100;
                    // The constraint is applied to both ends, so it can lift min above 0 as well
                    // as clamp max.
                    if (width.Constraint != null) {
                        min = width.Constraint.Apply(min);
                        max = width.Constraint.Apply(max);
                    }
                    break;
                }
                case WidthType.Auto:
                case WidthType.Max: {
                    max = composition.Scene.Width - ext;
                    break;
                }
            }
            return new Bounds(min + ext, max + ext);
        }
        /// <summary>
        /// Width and height are resolved on every call, before the state machine runs, because the
        /// residual height they use changes from page to page.
        /// </summary>
        public override MeasureResult Measure(
            Composition composition, IGraphics graphics, MeasureMode mode) {
            
            Composition local = null;
            Composition rotated = null;
            // Outer width before rotation. After local's scene is reset, its scene width becomes
            // the rotated canvas's height.
            float maximum = 0;

            // Вычисляем ширину
            switch (_width.Type) {
                case WidthType.Fixed: {
                    FixedWidth width = (FixedWidth)_width;
                    maximum = width.Value;
                    break;
                }
                case WidthType.Relative: {
                    RelativeWidth width = (RelativeWidth)_width;
                    maximum = composition.Scene.Width - _spacings.Left - _spacings.Right;
                    maximum *= width.Value / 100;
                    if (width.Constraint != null) {
                        maximum = width.Constraint.Apply(maximum);
                    }
                    break;
                }
                case WidthType.Auto:
                case WidthType.Max: {
                    maximum = composition.Scene.Width - _spacings.Left - _spacings.Right;
                    break;
                }
            }
            // Spacings wider than the scene would give a negative width; it is clamped to 0.
            if (maximum < 0) {
                maximum = 0;
            }
            // Вычисляем высоту
            float height = 0;
            switch (_height.Type) {
                case HeightType.Fixed: {
                    FixedHeight spread = (FixedHeight)_height;
                    height = spread.Value;
                    break;
                }
                case HeightType.Relative: {
                    RelativeHeight spread = (RelativeHeight)_height;
                    // Relative and Max heights are taken from ResidualHeight, the space still free
                    // in the parent, not from its full height.
                    height = composition.ResidualHeight - _spacings.Top - _spacings.Bottom;
                    height *= spread.Value / 100;
                    if (spread.Constraint != null) {
                        height = spread.Constraint.Apply(height);
                    }
                    break;
                }
                case HeightType.Max: {
                    height = composition.ResidualHeight - _spacings.Top - _spacings.Bottom;
                    break;
                }
                // A turned child's preferred width becomes this box's height. Auto therefore takes
                // the largest child max bound plus vertical paddings and half of each vertical
                // border pen. Example: child bounds 120 and 80, paddings 5 and 5, pens 2 wide: 120
                // + 10 + 1 + 1 = 132. With no children the height stays 0.
                case HeightType.Auto: {
                    float ext = _paddings.Top + _paddings.Bottom;
                    if (_borders.Top.Pen != null) {
                        ext += _borders.Top.Pen.Width / 2;
                    }
                    if (_borders.Bottom.Pen != null) {
                        ext += _borders.Bottom.Pen.Width / 2;
                    }
                    foreach (Element element in _content) {
                        Bounds bounds = element.GetBounds(composition, graphics);
                        if (height < bounds.Max + ext) {
                            height = bounds.Max + ext;
                        }
                    }
                    break;
                }
            }
            // A residual smaller than the spacings makes the height negative; it is clamped to 0.
            if (height < 0) {
                height = 0;
            }
            // Выясняем необходимость создания разрыва страницы перед Rotator
            while (true) {
                switch (_state) {
                    // Normal mode checks the fit first. Flush and MasterFlush skip that check and
                    // place the box whenever any residual height is left; otherwise they end
                    // without adding anything.
                    case MeasureState.Start: {
                        _freshBreak = false;
                        switch (mode) {
                            case MeasureMode.Normal: {
                                _state = MeasureState.CheckOffset;
                                continue;
                            }
                            case MeasureMode.Flush:
                            case MeasureMode.MasterFlush: {
                                if (composition.ResidualHeight > 0) {
                                    _state = MeasureState.Create;
                                    continue;
                                } else {
                                    _state = MeasureState.End;
                                    continue;
                                }
                            }
                            default: {
                                continue;
                            }
                        }
                    }
                    // Same routing as Start, but records that the box is being placed right after
                    // a break it asked for.
                    case MeasureState.FreshBreak: {
                        _freshBreak = true;
                        switch (mode) {
                            case MeasureMode.Normal: {
                                _state = MeasureState.CheckOffset;
                                continue;
                            }
                            case MeasureMode.Flush:
                            case MeasureMode.MasterFlush: {
                                if (composition.ResidualHeight > 0) {
                                    _state = MeasureState.Create;
                                    continue;
                                } else {
                                    _state = MeasureState.End;
                                    continue;
                                }
                            }
                            default: {
                                continue;
                            }
                        }
                    }
                    // The box needs its height plus top and bottom spacings. Example: height 132
                    // with spacings 4 and 4 needs 140, so a residual of 130 returns BreakBefore.
                    case MeasureState.CheckOffset: {
                        float offset = height + _spacings.Top + _spacings.Bottom;
                        if (composition.ResidualHeight < offset) {
                            _state = MeasureState.FreshBreak;
                            return MeasureResult.BreakBefore;
                        } else {
                            _state = MeasureState.Create;
                            continue;
                        }
                    }
                    // local is the visible box, placed below what the parent has already laid out
                    // and carrying borders, paddings and background. local.Scene is read only
                    // after ResetScene, once all these are set.
                    case MeasureState.Create: {
                        local = new Composition();
                        local.Parent = composition;
                        local.Left = composition.Scene.Left + _spacings.Left;
                        local.Top = composition.Scene.Top + composition.ActiveHeight + _spacings.Top;
                        local.Width = maximum;
                        local.Height = height;
                        local.Borders = _borders;
                        local.Spacings = _spacings;
                        local.Paddings = _paddings;
                        local.Background = _background;
                        local.ResetScene();
                        // The rotated canvas takes local's scene size with the two sides swapped,
                        // so children lay out across a width equal to the visible height.
                        rotated = new Composition();
                        rotated.Fake = true;
                        rotated.Parent = local;
                        rotated.Width = local.Scene.Height;
                        rotated.Height = local.Scene.Width;
                        rotated.ResetScene();
                        _state = MeasureState.Layout;
                        continue;
                    }
                    // Every child is measured in MasterFlush mode, and the results are not looked
                    // at.
                    case MeasureState.Layout: {
                        foreach (Element element in _content) {
                            element.Measure(rotated, graphics, MeasureMode.MasterFlush);
                        }
                        // Auto width shrinks the box to the content. The unused residual height of
                        // the canvas is cut off, and the visible width becomes the used height
                        // plus horizontal paddings and half of each side border pen. Example:
                        // canvas height 300 with 120 unused becomes 180; paddings 5 and 5 make
                        // local 190 wide.
                        if (_width.Type == WidthType.Auto) {
                            if (rotated.ResidualHeight > 0f) {
                                // Воссоздаем rotated с учетом ResidualHeight
                                rotated.Height -= rotated.ResidualHeight;
                                rotated.ResetScene();
                            }
                            local.Width = rotated.Height +
                                _paddings.Left + _paddings.Right;
                            if (_borders.Left.Pen != null) {
                                local.Width += _borders.Left.Pen.Width / 2;
                            }
                            if (_borders.Right.Pen != null) {
                                local.Width += _borders.Right.Pen.Width / 2;
                            }
                            local.ResetScene();
                        }
                        // local goes into the parent only now, after its final width is known. The
                        // parent's active height grows by the box plus its spacings, so the next
                        // sibling starts below it.
                        local.Content.Add(rotated);
                        composition.Content.Add(local);
                        composition.ActiveHeight += local.Height +
                            _spacings.Top + _spacings.Bottom;
                        // The canvas pivot is set from local's final scene, so this must run after
                        // any Auto-width resize.
                        if (_backward) {
                            rotated.Left = local.Scene.Left + local.Scene.Width;
                            rotated.Top = local.Scene.Top;
                            rotated.RotationAngle = 90f;
                        } else {
                            rotated.Left = local.Scene.Left;
                            rotated.Top =  local.Scene.Top + local.Scene.Height;
                            rotated.RotationAngle = -90f;
                        }
                        // The caller's alignment refers to the visible box and is mapped onto the
                        // canvas axes: its vertical alignment drives the canvas's horizontal
                        // alignment and vice versa. Top/Bottom and Left/Right swap with the turn
                        // direction. Example: Vertical Top with a forward turn becomes Horizontal
                        // Right. Any unmatched value leaves the new ContentAlignment's default.
                        ContentAlignment alignment = new ContentAlignment();
                        switch (_alignment.Vertical) {
                            case Obmevel.Report.Alignment.Top: {
                                alignment.Horizontal = (_backward)? Obmevel.Report.Alignment.Left: Obmevel.Report.Alignment.Right;
                                break;
                            }
                            case Obmevel.Report.Alignment.Middle: {
                                alignment.Horizontal = Obmevel.Report.Alignment.Center;
                                break;
                            }
                            case Obmevel.Report.Alignment.Bottom: {
                                alignment.Horizontal = (_backward)? Obmevel.Report.Alignment.Right: Obmevel.Report.Alignment.Left;
                                break;
                            }
                            case Obmevel.Report.Alignment.Justify: {
                                alignment.Horizontal = Obmevel.Report.Alignment.Justify;
                                break;
                            }
                        }
                        switch (_alignment.Horizontal) {
                            case Obmevel.Report.Alignment.Left: {
                                alignment.Vertical = (_backward)? Obmevel.Report.Alignment.Bottom: Obmevel.Report.Alignment.Top;
                                break;
                            }
                            case Obmevel.Report.Alignment.Center: {
                                alignment.Vertical = Obmevel.Report.Alignment.Middle;
                                break;
                            }
                            case Obmevel.Report.Alignment.Right: {
                                alignment.Vertical = (_backward)? Obmevel.Report.Alignment.Top: Obmevel.Report.Alignment.Bottom;
                                break;
                            }
                            case Obmevel.Report.Alignment.Justify: {
                                alignment.Vertical = Obmevel.Report.Alignment.Justify;
                                break;
                            }
                        }
                        // Both alignment passes act on the rotated canvas after all children have
                        // been measured into it.
                        Composition.AlignHorizontal(rotated, alignment, Layout.Vertical);
                        Composition.AlignVertical(rotated, alignment, Layout.Vertical);
                        _state = MeasureState.End;
                        // break only leaves the switch; the loop then reaches End and returns Ok.
                        break;
                    }
                    case MeasureState.End: {
                        return MeasureResult.Ok;
                    }
                }
            }
        }
        /// <summary>
        /// Children are reset first, then this element's own state through the base class.
        /// </summary>
        public override void Reset() {
            foreach (Element element in _content) {
                element.Reset();
            }
            base.Reset();
        }
        /// <summary>
        /// The visitor gets Process before the children and Exit after them, so it can follow the
        /// nesting.
        /// </summary>
        public override void Process(Visitor visitor) {
            visitor.Process(this);
            foreach (Element element in _content) {
                element.Process(visitor);
            }
            visitor.Exit(this);
        }
    }
}
