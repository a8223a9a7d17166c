/*
 * Lays out a table of columns and rows, with an optional header, footer and divider row, into a
 * report composition, and can split it across several compositions. GetBounds and the private
 * AdjustBounds collect per-column minimum and maximum widths in a BoundsManager. Measure runs a
 * resumable state machine: it sizes the columns, reserves space for the header, footer and
 * divider, then measures rows one by one with a shared SpanManager that tracks cells spanning
 * several rows. It returns BreakBefore or ContentBreak when content must continue elsewhere.
 * _state, _marker, _bodyCounter and _spanManager carry progress between calls, so Reset is needed
 * before measuring again from the first row.
 */
using System;
using Obmevel.Report.Projection;
using Obmevel.Graphics;

namespace Obmevel.Report.Grid
{
    /// <summary>
    /// Header, Footer and Divider are row-like parts owned by the grid. Each piece that Measure
    /// emits is one head composition holding an optional header, the body rows, and optionally a
    /// divider and a footer.
    /// </summary>
    internal class Grid : DecoratedBlock, IGrid
    {
        /// <summary>
        /// Laid out at the top of the first piece, or of every piece when its Repeat flag is set.
        /// </summary>
        private Header _header;
        /// <summary>
        /// A repeating footer is reserved on every piece; a non-repeating one is measured only once
        /// the last row is reached, or up front in Flush.
        /// </summary>
        private Footer _footer;
        /// <summary>
        /// Space for the divider is reserved only in Layout, and the divider is placed only on a
        /// piece that ends in a break.
        /// </summary>
        private Divider _divider;

        /// <summary>
        /// Column order matches the BoundsManager and SpanManager entries, which are indexed by
        /// column position.
        /// </summary>
        private ColumnCollection _columns;
        private RowCollection _rows;

        /// <summary>
        /// When set, Layout splits the grid only if the current piece began at a fresh break.
        /// Otherwise a row that does not fit rolls the whole piece back and returns BreakBefore.
        /// </summary>
        private bool _keepSolid;
        /// <summary>
        /// When set, the closing cells of each piece are stretched to the bottom of the body
        /// instead of the body shrinking to its content.
        /// </summary>
        private bool _stretch;

        /// <summary>
        /// While set, AddColumn and AddRow apply its column and row parts to every item they
        /// create.
        /// </summary>
        private Pattern _pattern;
        /// <summary>
        /// Per-column span state, created on the first Create with one entry per column. It is kept
        /// across breaks and dropped in Reset.
        /// </summary>
        private SpanManager _spanManager;

        /// <summary>
        /// Counts the pieces added by Layout or Flush; while it is zero the next piece is the
        /// first, which decides whether a non-repeating header is shown.
        /// </summary>
        private int _bodyCounter;
        /// <summary>
        /// Index of the first row not yet finished. Layout and Flush resume from it after a break.
        /// </summary>
        private int _marker;

        /// <summary>
        /// The header, footer and divider are created with this grid as their owner. Columns and
        /// rows start empty, and no pattern is set.
        /// </summary>
        public Grid(Report report) : base(report)
        {
            _header = new Header(_report, this);
            _footer = new Footer(_report, this);
            _divider = new Divider(_report, this);
            _columns = new ColumnCollection();
            _rows = new RowCollection();
        }

        override public ElementType Type { get { return ElementType.Grid; } }

        public IHeader Header { get { return _header; } }

        public IFooter Footer { get { return _footer; } }

        public IDivider Divider { get { return _divider; } }

        public ColumnCollection Columns { get { return _columns; } }

        public RowCollection Rows { get { return _rows; } }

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

        public Pattern Pattern { get { return _pattern; } }

        /// <summary>
        /// The pattern's column part is applied before the column is appended, so it joins the
        /// collection already styled. Its position in Columns is its index in the bounds and span
        /// entries.
        /// </summary>
        public IColumn AddColumn()
        {
            Column column = new Column(_report, this);
            if (_pattern != null) _pattern.Column.Apply(column);
            _columns.Add(column);
            return column;
        }

        /// <summary>
        /// Same as AddColumn, but for rows, using the pattern's row part. A row's position in Rows
        /// is the index that _marker counts.
        /// </summary>
        public IRow AddRow()
        {
            Row row = new Row(_report, this);
            if (_pattern != null) _pattern.Row.Apply(row);
            _rows.Add(row);
            return row;
        }

        /// <summary>
        /// Passing null only clears the pattern for later additions. This method does not touch
        /// columns or rows that already exist.
        /// </summary>
        public void ApplyPattern(Pattern pattern)
        {
            _pattern = pattern;
            if (_pattern != null) _pattern.Apply(this);
        }

        /// <summary>
        /// Uses a fresh BoundsManager with one entry per column, so width measuring does not depend
        /// on any earlier Measure call.
        /// </summary>
        override public Bounds GetBounds(Composition composition, IGraphics graphics)
        {
            return GetBounds(composition, graphics, new BoundsManager(_columns.Count));
        }

        /// <summary>
        /// Returns minimum and maximum outer widths. Only Auto looks at the content; the other
        /// width types depend on the scene width alone. The offset is added to both limits.
        /// </summary>
        private Bounds GetBounds(Composition composition, IGraphics graphics, BoundsManager boundsManager)
        {
            float minWidth = 0, maxWidth = 0;
            // Horizontal spacings always lie outside the content width, so they are added to both
            // limits at the end.
            float offset = _spacings.Left + _spacings.Right;
            switch (_width.Type)
            {
                case WidthType.Fixed:
                    minWidth = ((FixedWidth)_width).Value;
                    maxWidth = minWidth;
                    break;
                case WidthType.Relative:
                    RelativeWidth relativeWidth = (RelativeWidth)_width;
                    maxWidth = composition.Scene.Width - offset;
                    // For example, a scene width of 500, spacings of 10 on each side and a value
                    // of 50 give maxWidth = 480 * 0.5 = 240, and bounds of (20, 260).
                    maxWidth *= relativeWidth.Value / 100;
                    if (relativeWidth.Constraint != null)
                    {
                        // minWidth is still 0 here, so the constraint is applied to 0 and to the
                        // proportional width alike.
                        minWidth = relativeWidth.Constraint.Apply (minWidth);
                        maxWidth = relativeWidth.Constraint.Apply (maxWidth);
                    }
                    break;
                // The grid can take the whole scene width less its spacings, and its minimum stays
                // 0.
                case WidthType.Max:
                    maxWidth = composition.Scene.Width - offset;
                    break;
                case WidthType.Auto:
                    // Fills boundsManager from the header, footer, divider and rows, then sums
                    // each column's Min and Max.
                    AdjustBounds(composition, graphics, boundsManager);
                    for (int i = 0, n = _columns.Count; i < n; i++)
                    {
                        BoundsManager.Entry entry = boundsManager[i];
                        minWidth += entry.Min;
                        maxWidth += entry.Max;
                    }
                    // The summed column widths are inner content width. The Auto case therefore
                    // also adds both paddings and half of each side border's pen width, counting a
                    // side only if it has a pen.
                    offset += _paddings.Left + _paddings.Right;
                    if (_borders.Left.Pen != null) offset += _borders.Left.Pen.Width / 2;
                    if (_borders.Right.Pen != null) offset += _borders.Right.Pen.Width / 2;
                    break;
            }
            return new Bounds(minWidth + offset, maxWidth + offset);
        }

        /// <summary>
        /// Feeds the header, footer and divider, each only if it has cells, and then every body row
        /// into the same BoundsManager. Reset is called after each of the three parts, and Next
        /// after each row.
        /// </summary>
        private void AdjustBounds(Composition composition, IGraphics graphics, BoundsManager boundsManager)
        {
            if (_header.Cells.Count > 0)
            {
                _header.AdjustBounds(composition, graphics, boundsManager);
                boundsManager.Reset();
            }
            if (_footer.Cells.Count > 0)
            {
                _footer.AdjustBounds(composition, graphics, boundsManager);
                boundsManager.Reset();
            }
            if (_divider.Cells.Count > 0)
            {
                _divider.AdjustBounds(composition, graphics, boundsManager);
                boundsManager.Reset();
            }
            foreach (Row row in _rows)
            {
                row.AdjustBounds(composition, graphics, boundsManager);
                boundsManager.Next();
            }
        }

        /// <summary>
        /// Produces one piece per call. A caller keeps calling with a new composition after
        /// BreakBefore or ContentBreak, until the result is Ok. BreakBefore means nothing of this
        /// piece was kept; ContentBreak means a piece was added and rows remain.
        /// </summary>
        override public MeasureResult Measure(Composition composition, 
                                                IGraphics graphics, MeasureMode mode)
        {
            // These compositions are built anew in Create on every call and are used only by the
            // Layout or Flush step of that same call.
            Composition bodyComposition = null;
            Composition headerComposition = null;
            Composition footerComposition = null;
            Composition dividerComposition = null;
            Composition headComposition = null;

            // Every width branch fills this manager, Auto through GetBounds, because the column
            // sizing in Create reads its entries.
            BoundsManager boundsManager = new BoundsManager(_columns.Count);
            float width = 0;
            switch (_width.Type)
            {
                case WidthType.Fixed:
                   width = ((FixedWidth)_width).Value;
                   AdjustBounds(composition, graphics, boundsManager);
                   break;
                case WidthType.Relative:
                   RelativeWidth relativeWidth = (RelativeWidth)_width;
                   width = composition.Scene.Width - _spacings.Left - 
                           _spacings.Right;
                   width *= relativeWidth.Value / 100;
                   if (relativeWidth.Constraint != null)
                       width = relativeWidth.Constraint.Apply (width);
                   AdjustBounds(composition, graphics, boundsManager);
                   break;
                case WidthType.Max:
                   width = composition.Scene.Width - _spacings.Left - 
                           _spacings.Right;
                   AdjustBounds(composition, graphics, boundsManager);
                   break;
                case WidthType.Auto:
                   // GetBounds includes the spacings, so they are taken off again after Fit
                   // against the scene width.
                   width = GetBounds(composition, graphics, boundsManager).Fit(
                               composition.Scene.Width) - _spacings.Left - 
                               _spacings.Right;
                   break;
            }
            // A negative result, such as spacings wider than the scene, is clamped to 0.
            if (width < 0) width = 0;
            // This value survives only for Auto height in MasterFlush mode. Every other case below
            // replaces it.
            float height = 65535;
            switch (_height.Type)
            {
                case HeightType.Fixed:
                   height = ((FixedHeight)_height).Value;
                   break;
                case HeightType.Relative:
                   RelativeHeight relativeHeight = (RelativeHeight)_height;
                   height = composition.ResidualHeight - _spacings.Top - 
                            _spacings.Bottom;
                   height *= relativeHeight.Value / 100;
                   if (relativeHeight.Constraint != null)
                       height = relativeHeight.Constraint.Apply (height);
                   break;
                case HeightType.Max:
                   height = composition.ResidualHeight - _spacings.Top - 
                            _spacings.Bottom;
                   break;
                case HeightType.Auto:
                   // In Normal and Flush modes an Auto grid is still limited by the residual
                   // height of the composition.
                   if (mode != MeasureMode.MasterFlush)
                       height = composition.ResidualHeight - _spacings.Top - 
                                _spacings.Bottom;
                   break;
            }
            // Each state either sets the next _state and breaks back into this loop, or returns.
            // Only End, Layout and CheckOffset return.
            if (height < 0) height = 0;
            while (true)
            {
                switch (_state)
                {
                    case MeasureState.End:
                        return MeasureResult.Ok;
                    // A first call clears _freshBreak. Normal mode checks the space first; Flush
                    // mode ends at once if no height is left, and MasterFlush always builds.
                    case MeasureState.Start:
                        _freshBreak = false;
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
                        }
                        break;
                    // Reached after a break was returned. _freshBreak tells Layout that this piece
                    // starts at the top of a new composition, which allows a row that does not fit
                    // to be split or forced.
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
                        }
                        break;
                    // For example, spacings of 5 and 5 with a fixed height of 100 need 110. With a
                    // residual of 80 the grid returns BreakBefore and waits in FreshBreak. For
                    // Auto height only the spacings are checked.
                    case MeasureState.CheckOffset:
                        float offset = _spacings.Top + _spacings.Bottom;
                        if (_height.Type != HeightType.Auto) offset += height;
                        if (composition.ResidualHeight < offset)
                        {
                            _state = MeasureState.FreshBreak;
                            return MeasureResult.BreakBefore;
                        }
                        _state = MeasureState.Create;
                        break;
                    // Builds the outer head composition that carries the grid's borders, spacings,
                    // paddings and background.
                    case MeasureState.Create:
                        headComposition = new Composition ();
                        headComposition.Parent = composition;
                        headComposition.Left = composition.Scene.Left;
                        headComposition.Top = composition.Scene.Top;
                        headComposition.Width = width;
                        headComposition.Height = height;
                        headComposition.Borders = _borders;
                        headComposition.Spacings = _spacings;
                        headComposition.Paddings = _paddings;
                        headComposition.Background = _background;
                        // Without a panel the grid flows below the content already placed in the
                        // parent. With a panel, its position and angle come from attached
                        // properties, each defaulting to 0.
                        if (_panel == null)
                        {
                            headComposition.Left += _spacings.Left;
                            headComposition.Top += composition.ActiveHeight + 
                                                   _spacings.Top;
                        }
                        else
                        {
                            PropertyCollection prop;
                            prop = _panel.AttachedProperties[this];
                            headComposition.Left += prop.GetValue ("Left", 0f);
                            headComposition.Top += prop.GetValue ("Top", 0f);
                            headComposition.RotationAngle = prop.GetValue (
                                                            "Angle", 0f);
                        }
                        // The head's Scene is read just below for the column widths and child
                        // compositions, so it is reset after all its geometry and decoration are
                        // set.
                        headComposition.ResetScene();
                        if (_spanManager == null)
                            _spanManager = new SpanManager(_columns.Count);

                        // Sums entry.Max for Fixed columns into minWidth and for the flexible
                        // columns into maxWidth. The two names here are a fixed total and a
                        // flexible total, not bounds.
                        float minWidth = 0, maxWidth = 0;
                        int counter = 0;
                        foreach (Column column in _columns)
                        {
                            BoundsManager.Entry entry;
                            entry = boundsManager[counter];
                            switch (column.Width.Type)
                            {
                              case WidthType.Fixed:
                                 minWidth += entry.Max;
                                 break;
                              case WidthType.Relative:
                              case WidthType.Max:
                              case WidthType.Auto:
                                 maxWidth += entry.Max;
                                 break;
                            }
                            counter++;
                        }
                        // For example, a scene width of 400 with a Fixed column whose Max is 100
                        // and Auto columns whose Max is 60 and 90 gives expand 300. The Auto
                        // columns get 120 and 180, less their own spacings.
                        float expand = headComposition.Scene.Width - minWidth;
                        if (expand < 0) expand = 0;
                        counter = 0;
                        foreach (Column column in _columns)
                        {
                            BoundsManager.Entry entry;
                            entry = boundsManager[counter];
                            switch (column.Width.Type)
                            {
                              case WidthType.Fixed:
                                 column.ActiveWidth = ((FixedWidth)column.Width).Value;
                                 break;
                              case WidthType.Relative:
                              case WidthType.Max:
                              case WidthType.Auto:
                                 // When no flexible column has a width, maxWidth is 0 and those
                                 // columns keep their previous ActiveWidth, which avoids a
                                 // division by zero.
                                 if (maxWidth > 0)
                                     column.ActiveWidth = 
                                         entry.Max * expand / maxWidth -
                                         column.Spacings.Left - 
                                         column.Spacings.Right;
                                 break;
                            }
                            counter++;
                        }
                        // The body starts as the whole head scene. The header, footer and divider
                        // heights are then taken out of it before its Scene is reset.
                        bodyComposition = new Composition();
                        bodyComposition.Parent = headComposition;
                        bodyComposition.Left = headComposition.Scene.Left;
                        bodyComposition.Top = headComposition.Scene.Top;
                        bodyComposition.Width = headComposition.Scene.Width;
                        bodyComposition.Height = headComposition.Scene.Height;
                        // Only Normal mode with Auto height can break between rows. Fixed,
                        // Relative or Max height, and both flush modes, place every remaining row
                        // in Flush.
                        if (mode == MeasureMode.Normal && 
                            _height.Type == HeightType.Auto)
                            _state = MeasureState.Layout;
                        else
                            _state = MeasureState.Flush;
                        if (_header.Cells.Count > 0)
                        {
                            // A non-repeating header goes only on the first piece, which is why
                            // _bodyCounter must still be zero there. It is measured fully in
                            // MasterFlush, and its height with spacings is reserved from the body.
                            if (_header.Repeat || _bodyCounter == 0)
                            {
                                headerComposition = new Composition();
                                headerComposition.Parent = headComposition;
                                headerComposition.Fake = true;
                                headerComposition.Left = headComposition.Scene.Left;
                                headerComposition.Top = headComposition.Scene.Top;
                                headerComposition.Width = headComposition.Scene.Width;
                                headerComposition.Height = headComposition.Scene.Height;
                                headerComposition.ResetScene();
                                _header.Reset();
                                _header.Measure(headerComposition, graphics, 
                                                MeasureMode.MasterFlush);
                                headerComposition.Height = _header.ActiveHeight + 
                                     _header.Spacings.Top + _header.Spacings.Bottom;
                                bodyComposition.Height -= 
                                               headerComposition.Height;
                            }
                        }
                        if (_footer.Cells.Count > 0)
                        {
                            // A repeating footer is reserved on every piece, and any footer is
                            // reserved in Flush, where all rows follow. In Layout a non-repeating
                            // footer waits for the last row.
                            if (_footer.Repeat || _state == MeasureState.Flush)
                            {
                                footerComposition = new Composition();
                                footerComposition.Parent = headComposition;
                                footerComposition.Fake = true;
                                footerComposition.Left = 
                                                   headComposition.Scene.Left;
                                footerComposition.Top = 
                                                    headComposition.Scene.Top;
                                footerComposition.Width = 
                                            headComposition.Scene.Width;
                                footerComposition.Height = 
                                            headComposition.Scene.Height;
                                footerComposition.ResetScene();
                                _footer.Reset();
                                _footer.Measure(footerComposition, graphics, 
                                                MeasureMode.MasterFlush);
                                footerComposition.Height = 
                                _footer.ActiveHeight + _footer.Spacings.Top + 
                                _footer.Spacings.Bottom;
                                bodyComposition.Height -= 
                                              footerComposition.Height;
                            }
                        }
                        // The divider is reserved only in Layout, the one state that can end a
                        // piece with a break. Its height is given back in Stretch mode if no break
                        // happens.
                        if (_divider.Cells.Count > 0 && _state == MeasureState.Layout)
                        {
                            dividerComposition = new Composition();
                            dividerComposition.Parent = headComposition;
                            dividerComposition.Fake = true;
                            dividerComposition.Left = 
                                               headComposition.Scene.Left;
                            dividerComposition.Top = 
                                                headComposition.Scene.Top;
                            dividerComposition.Width = 
                                        headComposition.Scene.Width;
                            dividerComposition.Height = 
                                        headComposition.Scene.Height;
                            dividerComposition.ResetScene();
                            _divider.Reset();
                            _divider.Measure(dividerComposition, graphics, 
                                            MeasureMode.MasterFlush);
                            dividerComposition.Height = _divider.ActiveHeight + 
                                     _divider.Spacings.Top + _divider.Spacings.Bottom;
                            bodyComposition.Height -= dividerComposition.Height;
                        }
                        // The body scene is reset only after all reservations, so the rows see the
                        // height that is left.
                        bodyComposition.ResetScene();
                        break;
                    // Measures rows from _marker onwards until one forces a break or all are done.
                    // The local marker advances while _marker keeps the piece's first row, which
                    // rollbacks and first-row checks compare against until it is saved at the end.
                    case MeasureState.Layout:
                        bool interrupt = false;
                        bool blockBreak = false;
                        int marker = _marker;
                        int rowCount = _rows.Count;
                        int i = 0;
                        int columnCount = _columns.Count;
                        // Sets the span checkpoint that Rollback returns to if the piece is
                        // abandoned.
                        _spanManager.Mark();

                        // The KeepSolid path rejects a split unless the piece began at a fresh
                        // break.
                        if (_keepSolid)
                        {
                            while (!interrupt && marker < rowCount)
                            {
                                Row row = _rows[marker];
                                // At the last row a non-repeating footer is measured and taken out
                                // of the body. Both Height and Scene.Height are reduced because
                                // the body scene was already reset, and each is clamped at 0.
                                if (marker == rowCount - 1 && _footer.Cells.Count > 0 &&
                                    !_footer.Repeat)
                                {
                                    footerComposition = new Composition();
                                    footerComposition.Parent = headComposition;
                                    footerComposition.Fake = true;
                                    footerComposition.Left = 
                                                       headComposition.Scene.Left;
                                    footerComposition.Top = 
                                                        headComposition.Scene.Top;
                                    footerComposition.Width = 
                                                headComposition.Scene.Width;
                                    footerComposition.Height = 
                                                headComposition.Scene.Height;
                                    footerComposition.ResetScene();
                                    _footer.Reset();
                                    _footer.Measure(footerComposition, graphics, 
                                                    MeasureMode.MasterFlush);
                                    footerComposition.Height = _footer.ActiveHeight + 
                                                               _footer.Spacings.Top + 
                                                               _footer.Spacings.Bottom;
                                    bodyComposition.Height -= footerComposition.Height;
                                    bodyComposition.Scene.Height -= footerComposition.Height;
                                    if (bodyComposition.Height < 0)
                                        bodyComposition.Height = 0;
                                    if (bodyComposition.Scene.Height < 0)
                                        bodyComposition.Scene.Height = 0;
                                }
                                MeasureResult result;
                                result = row.Measure(bodyComposition, graphics, 
                                              MeasureMode.Normal, _spanManager);
                                // After any row is measured the piece is no longer at a fresh
                                // start for spanning cells.
                                _spanManager.FreshBreak = false;
                                if (result == MeasureResult.BreakBefore ||
                                    result == MeasureResult.ContentBreak)
                                {
                                    interrupt = true;
                                    _spanManager.BreakAhead = false;
                                    // Not at a fresh break: every row of this piece is reset and
                                    // the spans rolled back, so the whole grid moves on with
                                    // BreakBefore.
                                    if (!_freshBreak)
                                    {
                                        for (int i2 = _marker; i2 <= marker; i2++)
                                        {
                                            row = _rows[i2];
                                            row.Reset();
                                        }
                                        _spanManager.Rollback();
                                        _spanManager.FreshBreak = true;
                                        _state = MeasureState.FreshBreak;
                                        return MeasureResult.BreakBefore;
                                    }
                                    // Even at a fresh break, when the very first row of the piece
                                    // reports BreakBefore, nothing is kept and BreakBefore is
                                    // returned again.
                                    if (_marker == marker && 
                                        result == MeasureResult.BreakBefore)
                                    {
                                        _spanManager.Rollback();
                                        _spanManager.FreshBreak = true;
                                        _state = MeasureState.FreshBreak;
                                        return MeasureResult.BreakBefore;
                                    }
                                    // A ContentBreak counts as covered when no column with
                                    // SkipCounter 1 holds an unmeasured cell. In that case the row
                                    // is counted as done, BreakAhead is set and the loop goes on
                                    // with the next row.
                                    if (result == MeasureResult.ContentBreak)
                                    {
                                        i = 0;
                                        bool unmeasured = false;
                                        while (!unmeasured && i < columnCount)
                                        {
                                            SpanManager.Entry entry = _spanManager[i];
                                            if (entry.SkipCounter == 1)
                                            {
                                                Cell cell = entry.Cell;
                                                if (cell != null && !cell.Measured)
                                                    unmeasured = true;
                                            }
                                            i++;
                                        }
                                        if (!unmeasured)
                                        {
                                            marker++;
                                            interrupt = false;
                                            _spanManager.BreakAhead = true;
                                            _spanManager.Next();
                                        }
                                    }
                                    // A broken row with a Height stops the row bottom from being
                                    // used for y, and forces every closing cell to be stretched
                                    // below.
                                    if (row.Height != null) blockBreak = true;
                                }
                                else if (result == MeasureResult.Ok)
                                {
                                    // After a good row, a spanning cell that still has rows ahead
                                    // (SkipCounter above 1) but is not yet measured sets
                                    // BreakAhead for the coming rows.
                                    i = 0;
                                    bool unmeasured = false;
                                    while (!unmeasured && i < columnCount)
                                    {
                                        SpanManager.Entry entry = _spanManager[i];
                                        if (entry.SkipCounter > 1)
                                        {
                                            Cell cell = entry.Cell;
                                            if (cell != null && !cell.Measured)
                                                unmeasured = true;
                                        }
                                        i++;
                                    }
                                    if (unmeasured) _spanManager.BreakAhead = true;
                                    marker++;
                                    _spanManager.Next();
                                }
                                // y starts at the bottom of this row unless it broke, and then
                                // grows to the lowest closing cell.
                                float y = 0;
                                if (!blockBreak && row.Height != null)
                                    y = bodyComposition.Scene.Top +
                                        bodyComposition.ActiveHeight +
                                        row.Spacings.Top + row.ActiveHeight;
                                bool autoHeight = row.Height.Type == 
                                                  HeightType.Auto ||
                                                  blockBreak;
                                // Takes the lowest bottom among the cells that close here. Entries
                                // still spanning on (SkipCounter not 0) count only when the piece
                                // is interrupted; for a row with its own height, single-row cells
                                // are skipped.
                                i = 0;
                                for (; i < columnCount; i++)
                                {
                                    SpanManager.Entry entry = _spanManager[i];
                                    if (entry.Cell == null || entry.Area == null)
                                        continue;
                                    if (!autoHeight && entry.Cell.RowSpan <= 1)
                                        continue;
                                    if (!interrupt && entry.SkipCounter != 0)
                                        continue;
                                    Area area = entry.Area;
                                    float newY = area.Top + area.Height;
                                    if (y < newY) y = newY;
                                }
                                // Stretches every closing cell area down to y and realigns its
                                // content, so all cells of the row end on one line.
                                i = 0;
                                for (; i < columnCount; i++)
                                {
                                    SpanManager.Entry entry = _spanManager[i];
                                    if (entry.Cell == null || entry.Area == null)
                                        continue;
                                    if (!interrupt && entry.SkipCounter != 0)
                                        continue;
                                    Cell cell = entry.Cell;
                                    Area area = entry.Area;
                                    area.Height = y - area.Top;
                                    if (area is Composition)
                                    {
                                        area.ResetScene();
                                        Composition.AlignHorizontal((Composition)area,
                                            cell.Alignment, Layout.Vertical);
                                        Composition.AlignVertical((Composition)area,
                                            cell.Alignment, Layout.Vertical);
                                    }
                                }
                                // For example, Scene.Top 100, ActiveHeight 40, a row top spacing
                                // of 2 and a row ActiveHeight of 20 give y = 162. A spanning cell
                                // with Top 120 and Height 50 raises y to 170, so ActiveHeight
                                // becomes 70 plus the row's bottom spacing.
                                bodyComposition.ActiveHeight =
                                  y - bodyComposition.Scene.Top + 
                                  row.Spacings.Bottom;
                            }
                        }
                        else
                        {
                            // The local freshBreak stays true only until the first row of the
                            // piece is finished.
                            bool freshBreak = _freshBreak;
                            int keepMarker = -1;
                            while (!interrupt && marker < rowCount)
                            {
                                Row row = _rows[marker];
                                if (marker == rowCount - 1 && _footer.Cells.Count > 0 && !_footer.Repeat)
                                {
                                    footerComposition = new Composition();
                                    footerComposition.Parent = headComposition;
                                    footerComposition.Fake = true;
                                    footerComposition.Left = headComposition.Scene.Left;
                                    footerComposition.Top = headComposition.Scene.Top;
                                    footerComposition.Width = headComposition.Scene.Width;
                                    footerComposition.Height = headComposition.Scene.Height;
                                    footerComposition.ResetScene();
                                    _footer.Reset();
                                    _footer.Measure(footerComposition, graphics, MeasureMode.MasterFlush);
                                    footerComposition.Height = _footer.ActiveHeight + _footer.Spacings.Top + _footer.Spacings.Bottom;
                                    bodyComposition.Height -= footerComposition.Height;
                                    bodyComposition.Scene.Height -= footerComposition.Height;
                                    if (bodyComposition.Height < 0) bodyComposition.Height = 0;
                                    if (bodyComposition.Scene.Height < 0) bodyComposition.Scene.Height = 0;
                                }
                                // The first KeepWithNext row of a chain sets a checkpoint on both
                                // the body and the spans. A chain is not started at a fresh break,
                                // since moving it on would gain nothing.
                                if (!freshBreak && row.KeepWithNext && keepMarker == -1)
                                {
                                    keepMarker = marker;
                                    bodyComposition.Mark();
                                    _spanManager.Mark();
                                }
                                MeasureResult result = row.Measure(bodyComposition, 
                                                 graphics, MeasureMode.Normal, _spanManager);
                                _spanManager.FreshBreak = false;
                                if (result == MeasureResult.Ok)
                                {
                                    i = 0;
                                    bool unmeasured = false;
                                    while (!unmeasured && i < columnCount)
                                    {
                                        SpanManager.Entry entry = _spanManager[i];
                                        if (entry.SkipCounter > 1)
                                        {
                                            Cell cell = entry.Cell;
                                            if (cell != null && !cell.Measured)
                                                unmeasured = true;
                                        }
                                        i++;
                                    }
                                    if (unmeasured) _spanManager.BreakAhead = true;
                                    marker++;
                                    freshBreak = false;
                                    _spanManager.Next();
                                }
                                else
                                {
                                    // A row that does not fit even at the top of a fresh
                                    // composition is forced in with Flush, so progress is always
                                    // made. The piece breaks after it only if rows remain.
                                    if (freshBreak && result == MeasureResult.BreakBefore)
                                    {
                                        row.Measure(bodyComposition, graphics, MeasureMode.Flush, _spanManager);
                                        keepMarker = -1;
                                        marker++;
                                        if (marker < rowCount)
                                            interrupt = true;
                                    }
                                    else
                                    {
                                        // The first row of a piece that is not at a fresh break
                                        // does not fit, so the piece is dropped and retried after
                                        // a break.
                                        if (_marker == marker && result == MeasureResult.BreakBefore)
                                        {
                                            _spanManager.Rollback();
                                            _spanManager.FreshBreak = true;
                                            _spanManager.BreakAhead = false;
                                            _state = MeasureState.FreshBreak;
                                            return MeasureResult.BreakBefore;
                                        }
                                        bool atomic = false;
                                        if (result == MeasureResult.BreakBefore || result == MeasureResult.ContentBreak)
                                        {
                                            // When a KeepWithNext chain is open and this row
                                            // breaks, the body and spans go back to the
                                            // checkpoint. The chain's rows are reset and the
                                            // marker returns to the chain's start, so the whole
                                            // group moves on together.
                                            if (keepMarker >= 0 && (row.KeepWithNext || result == MeasureResult.BreakBefore))
                                            {
                                                bodyComposition.Rollback();
                                                _spanManager.Rollback();
                                                atomic = true;
                                                for (int i2 = keepMarker; i2 <= marker; i2++)
                                                {
                                                    row = _rows[i2];
                                                    row.Reset();
                                                }
                                                marker = keepMarker;
                                                keepMarker = -1;
                                            }
                                        }
                                        else
                                        {
                                            // A result that is neither Ok nor a break closes any
                                            // open keep chain.
                                            keepMarker = -1;
                                        }
                                        interrupt = true;
                                        _spanManager.BreakAhead = false;
                                        // Uses the same covered ContentBreak check as the
                                        // KeepSolid path. It is skipped after a rollback, since
                                        // the broken row was reset.
                                        if (!atomic && result == MeasureResult.ContentBreak)
                                        {
                                            i = 0;
                                            bool unmeasured = false;
                                            while (!unmeasured && i < columnCount)
                                            {
                                                SpanManager.Entry entry = _spanManager[i];
                                                if (entry.SkipCounter == 1)
                                                {
                                                    Cell cell = entry.Cell;
                                                    if (cell != null && !cell.Measured)
                                                        unmeasured = true;
                                                }
                                                i++;
                                            }
                                            if (!unmeasured)
                                            {
                                                marker++;
                                                freshBreak = false;
                                                interrupt = false;
                                                _spanManager.BreakAhead = true;
                                                _spanManager.Next();
                                            }
                                        }
                                        if (row.Height != null) blockBreak = true;
                                    }
                                }
                                // Matches the KeepSolid computation, but adds Scene.Top first so
                                // that a blockBreak still starts at the top of the scene.
                                float y = bodyComposition.Scene.Top;
                                if (!blockBreak && row.Height != null)
                                    y += bodyComposition.ActiveHeight +
                                         row.ActiveHeight + row.Spacings.Top;
                                bool autoHeight = row.Height.Type ==
                                                  HeightType.Auto || blockBreak;
                                i = 0;
                                for (; i < columnCount; i++)
                                {
                                    SpanManager.Entry entry = _spanManager[i];
                                    if (entry.Cell == null || entry.Area == null)
                                        continue;
                                    if (!autoHeight && entry.Cell.RowSpan <= 1)
                                        continue;
                                    if (!interrupt && entry.SkipCounter != 0)
                                        continue;
                                    Area area = entry.Area;
                                    float newY = area.Top + area.Height;
                                    if (y < newY) y = newY;
                                }
                                i = 0;
                                for (; i < columnCount; i++)
                                {
                                    SpanManager.Entry entry = _spanManager[i];
                                    if (entry.Cell == null || entry.Area == null)
                                        continue;
                                    if (!interrupt && entry.SkipCounter != 0)
                                        continue;
                                    Cell cell = entry.Cell;
                                    Area area = entry.Area;
                                    area.Height = y - area.Top;
                                    if (area is Composition)
                                    {
                                        area.ResetScene();
                                        Composition.AlignHorizontal((Composition)area,
                                            cell.Alignment, Layout.Vertical);
                                        Composition.AlignVertical((Composition)area,
                                            cell.Alignment, Layout.Vertical);
                                    }
                                }
                                bodyComposition.ActiveHeight = y - 
                                                 bodyComposition.Scene.Top + 
                                                 row.Spacings.Bottom;
                                // A chain lasts only while consecutive rows keep KeepWithNext.
                                if (!row.KeepWithNext) keepMarker = -1;
                            }
                        }

                        // A piece whose body got no content is not added, and _bodyCounter is not
                        // increased, so a non-repeating header is still shown on the next piece.
                        bool empty = bodyComposition.Content.Count == 0;
                        if (!empty)
                        {
                            composition.Content.Add(headComposition);
                            _bodyCounter++;

                            if (headerComposition != null)
                            {
                                headComposition.Content.Add(headerComposition);
                                headerComposition.Parent = headComposition;
                                headerComposition.Top = headComposition.Scene.Top + 
                                                        headComposition.ActiveHeight;
                                headComposition.ActiveHeight += 
                                                       headerComposition.Height;
                            }

                            headComposition.Content.Add(bodyComposition);
                            bodyComposition.Parent = headComposition;
                            // Without Stretch the body shrinks to its used height. With Stretch it
                            // keeps the full height, and the closing cells are extended to its
                            // bottom.
                            if (!_stretch)
                            {
                                if (bodyComposition.ResidualHeight > 0)
                                    bodyComposition.Height -= 
                                                    bodyComposition.ResidualHeight;
                            }
                            else
                            {
                                // The divider is drawn only on interrupted pieces, so an
                                // uninterrupted piece gets its reserved height back.
                                if (dividerComposition != null && !interrupt)
                                {
                                    bodyComposition.Height += 
                                        dividerComposition.Height;
                                    bodyComposition.Scene.Height += 
                                        dividerComposition.Height;
                                }

                                // trimY is the bottom of the body scene; every closing cell area
                                // is extended to it.
                                float trimY = bodyComposition.Scene.Top + 
                                              bodyComposition.Scene.Height;
                                i = 0;
                                for (; i < columnCount; i++)
                                {
                                    SpanManager.Entry entry = _spanManager[i];
                                    if (entry.Cell == null || entry.Area == null)
                                        continue;
                                    if (!interrupt && entry.SkipCounter != 0)
                                        continue;
                                    Cell cell = entry.Cell;
                                    Area area = entry.Area;
                                    area.Height = trimY - area.Top;
                                    if (area is Composition)
                                    {
                                        area.ResetScene();
                                        Composition.AlignHorizontal((Composition)area,
                                            cell.Alignment, Layout.Vertical);
                                        Composition.AlignVertical((Composition)area,
                                            cell.Alignment, Layout.Vertical);
                                    }
                                }
                            }

                            // Stacking order in the head: header, body, then the divider and
                            // footer in the order below, each placed at the head's current
                            // ActiveHeight.
                            bodyComposition.Top = headComposition.Scene.Top +
                                                  headComposition.ActiveHeight;
                            headComposition.ActiveHeight += 
                                                    bodyComposition.Height;
                            bodyComposition.ResetScene();

                            // An Inner divider sits above the footer and is placed only when the
                            // piece ends in a break.
                            if (_divider.Inner && dividerComposition != null)
                            {
                                if (interrupt)
                                {
                                    headComposition.Content.Add(dividerComposition);
                                    dividerComposition.Parent = headComposition;
                                    dividerComposition.Top = 
                                               headComposition.Scene.Top + 
                                               headComposition.ActiveHeight;
                                    headComposition.ActiveHeight += 
                                                     dividerComposition.Height;
                                }
                            }

                            if (footerComposition != null)
                            {
                                // A repeating footer goes on every piece, a non-repeating one only
                                // on the piece that finishes the rows.
                                if (_footer.Repeat || !interrupt)
                                {
                                    headComposition.Content.Add(footerComposition);
                                    footerComposition.Parent = headComposition;
                                    footerComposition.Top = 
                                                       headComposition.Scene.Top + 
                                                       headComposition.ActiveHeight;
                                    headComposition.ActiveHeight += 
                                                      footerComposition.Height;
                                }
                            }

                            // A divider that is not Inner goes below the footer, again only on
                            // interrupted pieces.
                            if (!_divider.Inner && dividerComposition != null)
                            {
                                if (interrupt)
                                {
                                    headComposition.Content.Add(dividerComposition);
                                    dividerComposition.Parent = headComposition;
                                    dividerComposition.Top = 
                                               headComposition.Scene.Top + 
                                               headComposition.ActiveHeight;
                                    headComposition.ActiveHeight += 
                                                     dividerComposition.Height;
                                }
                            }

                            // The head shrinks to the stacked content, so unused height is not
                            // left in the parent.
                            if (headComposition.ResidualHeight > 0)
                                headComposition.Height -= 
                                                  headComposition.ResidualHeight;

                            // A panel-placed grid is positioned absolutely and does not push later
                            // content down.
                            if (_panel == null)
                                composition.ActiveHeight += 
                                            headComposition.Height + 
                                            _spacings.Top + _spacings.Bottom;
                        }
                        // Saving the marker lets the next call resume at the first unfinished row,
                        // or at a kept chain's start after a rollback.
                        _marker = marker;
                        // After a ContentBreak the next call begins in FreshBreak, with the span
                        // state marked fresh and BreakAhead cleared.
                        if (interrupt)
                        {
                            _spanManager.FreshBreak = true;
                            _spanManager.BreakAhead = false;
                            _state = MeasureState.FreshBreak;
                            return MeasureResult.ContentBreak;
                        }
                        else
                        {
                            _state = MeasureState.End;
                        }
                        break;
                    // Places all remaining rows without breaking. The piece is added even when its
                    // body is empty.
                    case MeasureState.Flush:
                        marker = _marker;
                        rowCount = _rows.Count;
                        // Each row is measured in MasterFlush, so no row can refuse, and the spans
                        // advance once per row.
                        while (marker < rowCount)
                        {
                            Row row = _rows[marker];
                            row.Measure(bodyComposition, graphics, 
                                        MeasureMode.MasterFlush, _spanManager);
                            _spanManager.Next();
                            marker++;
                        }

                        composition.Content.Add(headComposition);
                        _bodyCounter++;

                        if (headerComposition != null)
                        {
                            headComposition.Content.Add(headerComposition);
                            headerComposition.Parent = headComposition;
                            headerComposition.Top = headComposition.Scene.Top + 
                                                    headComposition.ActiveHeight;
                            headComposition.ActiveHeight += 
                                                   headerComposition.Height;
                        }

                        // Auto height shrinks the body to its content. Other heights make the body
                        // fill whatever the head has left after the header, less the footer.
                        if (_height.Type == HeightType.Auto)
                        {
                            if (bodyComposition.ResidualHeight > 0)
                                bodyComposition.Height -= 
                                                bodyComposition.ResidualHeight;
                        }
                        else
                        {
                            if (footerComposition != null)
                                bodyComposition.Height =
                                        headComposition.ResidualHeight -
                                        footerComposition.Height;
                            else
                                bodyComposition.Height =
                                                headComposition.ResidualHeight;
                        }

                        // A body with no height left, for example when the header and footer use
                        // up a fixed height, is omitted.
                        if (bodyComposition.Height > 0)
                        {
                            headComposition.Content.Add(bodyComposition);
                            bodyComposition.Parent = headComposition;
                            bodyComposition.Top = headComposition.Scene.Top + 
                                                  headComposition.ActiveHeight;
                            headComposition.ActiveHeight += 
                                                    bodyComposition.Height;
                            bodyComposition.ResetScene();
                        }

                        if (footerComposition != null)
                        {
                            headComposition.Content.Add(footerComposition);
                            footerComposition.Parent = headComposition;
                            footerComposition.Top = headComposition.Scene.Top + 
                                                    headComposition.ActiveHeight;
                            headComposition.ActiveHeight += 
                                              footerComposition.Height;
                        }

                        // Only an Auto height head is trimmed. A fixed, relative or max height
                        // keeps its full size.
                        if (_height.Type == HeightType.Auto && 
                            headComposition.ResidualHeight > 0)
                            headComposition.Height -= 
                                            headComposition.ResidualHeight;

                        if (_panel == null)
                            composition.ActiveHeight += 
                                        headComposition.Height + 
                                        _spacings.Top + _spacings.Bottom;

                        _marker = marker;
                        _state = MeasureState.End;
                        break;
                }
            }
        }

        /// <summary>
        /// Resets every column and row and drops the span state, so the next Measure starts again
        /// at row 0 with a new SpanManager and treats the header as the first piece.
        /// </summary>
        override public void Reset()
        {
            foreach (Column column in _columns)
                column.Reset();
            foreach (Row row in _rows)
                row.Reset();
            _spanManager = null;
            _bodyCounter = 0;
            _marker = 0;
            base.Reset();
        }

        /// <summary>
        /// Visits the grid, then its columns, header, footer and divider, then the body rows, and
        /// finally calls Exit on the grid.
        /// </summary>
        override public void Process(Visitor visitor)
        {
            visitor.Process(this);
            foreach (Column column in _columns)
                column.Process(visitor);
            _header.Process(visitor);
            _footer.Process(visitor);
            _divider.Process(visitor);
            foreach (Row row in _rows)
                row.Process(visitor);
            visitor.Exit(this);
        }
    }
}
