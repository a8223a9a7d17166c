/*
 * Lays out one table row as cell areas placed side by side in a projection composition; Divider,
 * Footer and Header subclass it and override the cell pattern and element type. Measure is a state
 * machine driven by the inherited _state. Start or FreshBreak leads to CheckOffset or Create
 * depending on mode, and Create splits the scene width between fixed and stretchable cells. Layout
 * (normal auto-height rows) or Flush then places the cells, gives them one common height and adds
 * the row height to the composition. A BreakBefore or ContentBreak result leaves _state at
 * FreshBreak for the next call, and Reset clears cells and height so the row can start over.
 */
using Obmevel.Graphics;
using Obmevel.Report.Projection;
using System;
using System.Collections.Generic;

namespace Obmevel.Report.Table
{
    internal class Row : Element, IRow
    {
        /// <summary>
        /// Owning table; its Pattern supplies cell defaults in ApplyPattern.
        /// </summary>
        protected Table _table;
        protected Height _height;
        protected VerticalSpacings _spacings;
        protected CellCollection _cells;
        protected bool _keepSolid;
        protected bool _keepWithNext;
        /// <summary>
        /// Set in Create and read by Layout and Flush: _fw sums the max widths of fixed cells, _sw
        /// sums those of stretchable cells, and _dw is the scene width left for the stretchable
        /// cells.
        /// </summary>
        protected float _fw;
        protected float _dw;
        protected float _sw;
        /// <summary>
        /// Height given to the cells on the last layout; 0 after Reset or for a row with no
        /// content.
        /// </summary>
        protected float _activeHeight;

        /// <summary>
        /// A new row has auto height, default vertical spacings and no cells.
        /// </summary>
        public Row(Report report, Table table)
            : base(report)
        {
            _table = table;
            _height = new AutoHeight();
            _spacings = new VerticalSpacings();
            _cells = new CellCollection();
        }

        public override ElementType Type
        {
            get { return ElementType.TableRow; }
        }

        public Table Table
        {
            get { return _table; }
        }

        public Height Height
        {
            get { return _height; }
            set
            {
                if (value == null) throw new System.ArgumentNullException();
                _height = value;
            }
        }

        public VerticalSpacings Spacings
        {
            get { return _spacings; }
            set
            {
                if (value == null) throw new System.ArgumentNullException();
                _spacings = value;
            }
        }

        public CellCollection Cells
        {
            get { return _cells; }
        }

        public bool KeepSolid
        {
            get { return _keepSolid; }
            set { _keepSolid = value; }
        }

        public bool KeepWithNext
        {
            get { return _keepWithNext; }
            set { _keepWithNext = value; }
        }

        public float ActiveHeight
        {
            get { return _activeHeight; }
            set { _activeHeight = value; }
        }

        public void SetHeight(string value)
        {
            _height = Obmevel.Report.Height.Parse(value);
        }

        public void SetSpacings(string value)
        {
            _spacings = VerticalSpacings.Parse(value);
        }

        /// <summary>
        /// The pattern is applied before the cell is returned, so pattern values act as defaults
        /// that the caller can still override on the cell.
        /// </summary>
        public ICell AddCell()
        {
            Cell result = new Cell(_report, this);
            ApplyPattern(result);
            _cells.Add(result);
            return result;
        }

        /// <summary>
        /// Subclasses read their own pattern section here; a table without a pattern leaves cells
        /// untouched.
        /// </summary>
        protected virtual void ApplyPattern(ICell cell)
        {
            if (_table.Pattern != null) _table.Pattern.Row.Cell.Apply(cell);
        }

        /// <summary>
        /// Cells sit side by side, so the row bounds are the sums of the cell bounds; e.g. cells
        /// (10,40) and (20,30) give (30,70). No cells give (0,0).
        /// </summary>
        public override Bounds GetBounds(Projection.Composition composition, IGraphics graphics)
        {
            float min = 0, max = 0;
            foreach (Cell cell in _cells)
            {
                Bounds bounds = cell.GetBounds(composition, graphics);
                min += bounds.Min;
                max += bounds.Max;
            }
            return new Bounds(min, max);
        }

        public override MeasureResult Measure(Projection.Composition composition,
            IGraphics graphics, MeasureMode mode)
        {
            // Target height for non-auto rows. Fixed uses its value. Relative takes a percentage
            // of the residual height minus top and bottom spacings, e.g. residual 200, spacings
            // 5+5 and value 50 give 95, and then applies any constraint. Max takes all of that
            // room. Auto stays 0, and negative results clamp to 0.
            float height = 0;
            switch (_height.Type)
            {
                case HeightType.Fixed:
                    height = ((FixedHeight)_height).Value;
                    break;
                case HeightType.Relative:
                    RelativeHeight rh = (RelativeHeight)_height;
                    height = composition.ResidualHeight -
                        _spacings.Top - _spacings.Bottom;
                    height *= rh.Value / 100;
                    if (rh.Constraint != null) height = rh.Constraint.Apply(height);
                    break;
                case HeightType.Max:
                    height = composition.ResidualHeight - _spacings.Top - _spacings.Bottom;
                    break;
                default:
                    break;
            }
            if (height < 0) height = 0;

            // Loops until a case returns; each case either returns or moves _state on, so one call
            // can run from Start through CheckOffset and Create to Layout or Flush and End.
            for(;;) switch (_state)
                {
                    case MeasureState.End:
                        return MeasureResult.Ok;
                    // Start clears the fresh-break flag and FreshBreak sets it, marking that the
                    // row is being placed right after a break.
                    case MeasureState.Start:
                        _freshBreak = false;
                        switch (mode)
                        {
                            case MeasureMode.Normal:
                                _state = MeasureState.CheckOffset;
                                break;
                            // Flush modes skip the space check and place the row in whatever room
                            // is left.
                            case MeasureMode.Flush:
                            case MeasureMode.MasterFlush:
                                _state = MeasureState.Create;
                                break;
                        }
                        break;
                    case MeasureState.FreshBreak:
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
                    case MeasureState.CheckOffset:
                        // Breaks before the row when the residual height cannot hold its spacings
                        // plus, for non-auto rows, its target height; e.g. spacings 4+4 with fixed
                        // height 20 need 28. The state becomes FreshBreak so the next call knows
                        // it follows a break.
                        float threshold = _spacings.Top + _spacings.Bottom;
                        if (_height.Type != HeightType.Auto) threshold += height;
                        if (composition.ResidualHeight < threshold)
                        {
                            _state = MeasureState.FreshBreak;
                            return MeasureResult.BreakBefore;
                        }
                        _state = MeasureState.Create;
                        break;
                    case MeasureState.Create:
                        // The scene is saved so it can be restored after layout, then moved down
                        // past the height already used plus the top spacing and shrunk to the room
                        // left.
                        composition.SaveScene();

                        composition.Scene.Top += composition.ActiveHeight + _spacings.Top;
                        composition.Scene.Height = composition.ResidualHeight - _spacings.Top - _spacings.Bottom;

                        // Fixed cells add their max width to _fw, and all other width types add
                        // theirs to _sw; the stretchable cells later share _dw in proportion to
                        // it.
                        _fw = 0;
                        _sw = 0;

                        foreach (Cell cell in _cells)
                        {
                            switch (cell.Width.Type)
                            {
                                case WidthType.Fixed:
                                    _fw += cell.GetBounds(composition, graphics).Max;
                                    break;
                                case WidthType.Relative:
                                case WidthType.Max:
                                case WidthType.Auto:
                                    _sw += cell.GetBounds(composition, graphics).Max;
                                    break;
                                default:
                                    break;
                            }
                        }

                        // Width left for stretchable cells, clamped at 0 when fixed cells
                        // overflow; e.g. scene 300 with fixed 120 gives 180.
                        _dw = composition.Scene.Width - _fw;
                        if (_dw < 0) _dw = 0;

                        // Only normal auto-height rows go through Layout, which may break; other
                        // heights and the flush modes go straight to Flush.
                        if (mode == MeasureMode.Normal && _height.Type == HeightType.Auto)
                        {
                            _state = MeasureState.Layout;
                        }
                        else
                        {
                            _state = MeasureState.Flush;
                        }
                        break;
                    case MeasureState.Layout:
                        {
                            // Content index where this row's areas start, used to drop or resize
                            // them afterwards.
                            int position = composition.Content.Count;

                            bool breakBefore, contentBreak, fake;

                            breakBefore = false;
                            contentBreak = false;

                            float max = 0;
                            // max tracks the tallest non-empty cell area, and fake stays true
                            // while no cell has produced a non-empty area.
                            fake = true;

                            int l = 0;
                            int u = _cells.Count;
                            while (!breakBefore && l < u)
                            {
                                Cell cell = _cells[l];

                                // Cells that report Measured are not measured again; they get a
                                // new Area carrying their borders, side spacings, paddings and
                                // background, keeping one area per cell.
                                if (!cell.Measured)
                                {
                                    switch (cell.Width.Type)
                                    {
                                        case WidthType.Fixed:
                                            cell.ActiveWidth = ((FixedWidth)cell.Width).Value;
                                            break;
                                        case WidthType.Relative:
                                        case WidthType.Max:
                                        case WidthType.Auto:
                                            // A stretchable cell's share of _dw follows its max
                                            // bound, minus its side spacings; e.g. _dw 180, _sw 90
                                            // and cell max 30 give 60 less spacings. With _sw at 0
                                            // the ActiveWidth is left as it was.
                                            if (_sw > 0) cell.ActiveWidth = cell.GetBounds(composition, graphics).Max *
                                                _dw / _sw - cell.Spacings.Left - cell.Spacings.Right;
                                            break;
                                        default:
                                            break;
                                    }

                                    // BreakBefore stops the cell loop, while ContentBreak lets the
                                    // remaining cells continue.
                                    MeasureResult result = cell.Measure(composition, graphics, MeasureMode.Normal);

                                    switch (result)
                                    {
                                        case MeasureResult.BreakBefore:
                                            breakBefore = true;
                                            break;
                                        case MeasureResult.ContentBreak:
                                            contentBreak = true;
                                            break;
                                    }

                                    if (!breakBefore)
                                    {
                                        // The cell's area is taken to be the last one added to the
                                        // content.
                                        Area area = composition.Content[composition.Content.Count - 1];
                                        if (!area.Empty)
                                        {
                                            float h = area.Height;
                                            if (max < h) max = h;
                                            fake = false;
                                        }
                                    }
                                }
                                else
                                {
                                    Area area = new Area();

                                    area.Left = composition.Scene.Left + cell.Spacings.Left;
                                    area.Top = composition.Scene.Top;
                                    area.Width = cell.ActiveWidth;
                                    area.Borders = cell.Borders;
                                    area.Spacings = new Spacings(cell.Spacings.Left, cell.Spacings.Right, 0, 0);
                                    area.Paddings = cell.Paddings;
                                    area.Background = cell.Background;
                                    composition.Content.Add(area);
                                    area.Parent = composition;
                                }

                                // Moves the scene's left edge past this cell and its side
                                // spacings, ready for the next cell.
                                composition.Scene.Left += cell.ActiveWidth + cell.Spacings.Left + cell.Spacings.Right; ;
                                ++l;
                            }

                            // A KeepSolid row treats a content break as a break before the row,
                            // unless the row is already being placed after a fresh break.
                            if (!_freshBreak && _keepSolid)
                            {
                                if (contentBreak) breakBefore = true;
                            }

                            // On a break, the cells and height are reset, this row's areas removed
                            // and the scene restored, so nothing partial stays in the composition.
                            if (breakBefore)
                            {
                                Reset();

                                composition.Content.RemoveRange(position, composition.Content.Count - position);

                                composition.RestoreScene();

                                // A first break returns BreakBefore. A break right after a fresh
                                // break instead saves the scene again and goes to Flush, which
                                // places the row anyway.
                                if (!_freshBreak)
                                {
                                    _state = MeasureState.FreshBreak;
                                    return MeasureResult.BreakBefore;
                                }
                                else
                                {
                                    composition.SaveScene();
                                    composition.Scene.Top += composition.ActiveHeight + _spacings.Top;
                                    composition.Scene.Height = composition.ResidualHeight - _spacings.Top - _spacings.Bottom;
                                    _state = MeasureState.Flush;
                                    break;
                                }
                            }
                            else if (fake)
                            {
                                // A row with no content drops its areas and does not advance the
                                // composition's ActiveHeight.
                                composition.Content.RemoveRange(position, composition.Content.Count - position);
                            }
                            else
                            {
                                // Every area of the row gets the tallest height and nested
                                // compositions are realigned to their cell's alignment; area index
                                // minus position maps back to the cell.
                                l = position;
                                u = composition.Content.Count;
                                while (l < u)
                                {
                                    Cell cell = _cells[l - position];
                                    Area area = composition.Content[l];

                                    area.Height = max;

                                    if (area is Projection.Composition)
                                    {
                                        area.ResetScene();
                                        Projection.Composition.AlignHorizontal((Projection.Composition)area, cell.Alignment, Layout.Vertical);
                                        Projection.Composition.AlignVertical((Projection.Composition)area, cell.Alignment, Layout.Vertical);
                                    }
                                    ++l;
                                }
                                // Advances the used height by the row height plus its spacings;
                                // e.g. max 40 with spacings 2+3 adds 45.
                                composition.ActiveHeight += max + _spacings.Top + _spacings.Bottom;
                            }

                            // Reached only when the row did not break before; for a row with no
                            // content this stores 0.
                            _activeHeight = max;

                            composition.RestoreScene();

                            // The row is placed, but it returns ContentBreak with state FreshBreak
                            // so the next call continues it on new space.
                            if (contentBreak)
                            {
                                _state = MeasureState.FreshBreak;
                                return MeasureResult.ContentBreak;
                            }
                            _state = MeasureState.End;
                            break;
                        }
                    case MeasureState.Flush:
                        {
                            // Flush is like Layout, except that cells are measured in MasterFlush
                            // mode and their results are ignored, so every cell is visited.
                            int position = composition.Content.Count;

                            {
                                float max = 0;
                                bool fake = true;

                                int l = 0;
                                int u = _cells.Count;
                                while (l < u)
                                {
                                    Cell cell = _cells[l];
                                    bool add = true;
                                    if (!cell.Measured)
                                    {
                                        switch (cell.Width.Type)
                                        {
                                            case WidthType.Fixed:
                                                cell.ActiveWidth = ((FixedWidth)cell.Width).Value;
                                                break;
                                            case WidthType.Relative:
                                            case WidthType.Max:
                                            case WidthType.Auto:
                                                if (_sw > 0) cell.ActiveWidth = cell.GetBounds(composition, graphics).Max *
                                                    _dw / _sw - cell.Spacings.Left - cell.Spacings.Right;
                                                break;
                                            default:
                                                break;
                                        }

                                        // A cell counts as having added an area only when the
                                        // content grew; otherwise a placeholder area is added for
                                        // it.
                                        int count = composition.Content.Count;

                                        cell.Measure(composition, graphics, MeasureMode.MasterFlush);

                                        int count2 = composition.Content.Count;
                                        if (count < count2)
                                        {
                                            Area area = composition.Content[composition.Content.Count - 1];
                                            if (!area.Empty)
                                            {
                                                float h = area.Height;
                                                if (max < h) max = h;
                                                fake = false;
                                            }
                                            add = false;
                                        }
                                    }

                                    if (add)
                                    {
                                        Area area = new Area();

                                        area.Left = composition.Scene.Left + cell.Spacings.Left;
                                        area.Top = composition.Scene.Top;
                                        area.Width = cell.ActiveWidth;
                                        area.Borders = cell.Borders;
                                        area.Spacings = new Spacings(cell.Spacings.Left, cell.Spacings.Right, 0, 0);
                                        area.Paddings = cell.Paddings;
                                        area.Background = cell.Background;
                                        composition.Content.Add(area);
                                        area.Parent = composition;
                                    }

                                    composition.Scene.Left += cell.ActiveWidth + cell.Spacings.Left + cell.Spacings.Right;

                                    ++l;
                                }

                                if (fake)
                                {
                                    composition.Content.RemoveRange(position, composition.Content.Count - position);
                                }
                                else
                                {
                                    // Non-auto rows take their target height instead of the
                                    // tallest cell height.
                                    if (_height.Type != HeightType.Auto) max = height;

                                    l = position;
                                    u = composition.Content.Count;
                                    while (l < u)
                                    {
                                        Cell cell = _cells[l - position];
                                        Area area = composition.Content[l];

                                        area.Height = max;

                                        if (area is Projection.Composition)
                                        {
                                            area.ResetScene();
                                            Projection.Composition.AlignHorizontal((Projection.Composition)area, cell.Alignment, Layout.Vertical);
                                            Projection.Composition.AlignVertical((Projection.Composition)area, cell.Alignment, Layout.Vertical);
                                        }
                                        ++l;
                                    }
                                    composition.ActiveHeight += max + _spacings.Top + _spacings.Bottom;
                                }

                                _activeHeight = max;
                            }

                            composition.RestoreScene();

                            _state = MeasureState.End;
                            break;
                        }
                }
        }

        /// <summary>
        /// Expects this row's areas to be the last Cells.Count entries in the content. It extends
        /// them down to the scene bottom and realigns nested compositions; e.g. scene top 100,
        /// height 500 and area top 420 give height 180.
        /// </summary>
        public void Stretch(Projection.Composition composition)
        {
            float bottom = composition.Scene.Top + composition.Scene.Height;

            int position = composition.Content.Count - _cells.Count;
            foreach (Cell cell in _cells)
            {
                Area area = composition.Content[position];
                area.Height = bottom - area.Top;

                if (area is Projection.Composition)
                {
                    area.ResetScene();
                    Projection.Composition.AlignHorizontal((Projection.Composition)area, cell.Alignment, Layout.Vertical);
                    Projection.Composition.AlignVertical((Projection.Composition)area, cell.Alignment, Layout.Vertical);
                }

                ++position;
            }
        }

        /// <summary>
        /// Resets the cells and the row height before the base reset.
        /// </summary>
        public override void Reset()
        {
            foreach (Cell cell in _cells) cell.Reset();
            _activeHeight = 0;
            base.Reset();
        }

        /// <summary>
        /// Visits the row, then each cell in order, then exits the row.
        /// </summary>
        public override void Process(Visitor visitor)
        {
            visitor.Process(this);
            foreach (Cell cell in _cells) cell.Process(visitor);
            visitor.Exit(this);
        }
    }

    internal class RowCollection : List<Row>
    {
    }
}
