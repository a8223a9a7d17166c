/*
 * Implements a decorated list block: it owns its items, bullet settings, start number and
 * inter-item interval, computes its width range for automatic sizing, and lays its items out area
 * by area. Measure first resolves a concrete width and height from the width and height settings,
 * then runs a state machine that creates one composition per portion, places items from _marker
 * onward with the interval between them, and returns BreakBefore, ContentBreak or Ok like the
 * items it measures. KeepSolid and each item's KeepWithNext decide which items a break may
 * separate. Reset rewinds the list and every item for another pass.
 */
using System;

using Obmevel.Graphics;
using Obmevel.Report.Projection;

namespace Obmevel.Report.List
{
    internal class List : DecoratedBlock, IList
    {
        #region Private fields

        // Параметры плавающего объекта
        private Bullets _bullets;           // маркеры нумерованного пункта списка
        private int _startNumber;           // номер начального пункта списка
        private float _interval;            // интервал между пунктами списка
        private ItemCollection _items;       // пункты списка
        private bool _keepSolid;            // нельзя разбивать на части при переносе
        private Pattern _pattern;           // использованный шаблон

        // Рабочие атрибуты
        private int _marker;                // индекс очередного пункта списка, выводимого в композицию

        #endregion

        #region Construction

        public List(Report report)
            : base(report)
        {
            // A new Bullets object (black circle, 15 indent, default style) rather than the shared
            // Bullets.BlackCircle instance; numbering starts at 1 with an interval of 5 between
            // items.
            _bullets = new Bullets();
            _startNumber = 1;
            _interval = 5f;
            _items = new ItemCollection();
        }

        #endregion

        #region Properties

        public override ElementType Type
        {
            get { return ElementType.List; }
        }

        public Bullets Bullets
        {
            get { return _bullets; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException();
                _bullets = value;
            }
        }

        public int StartNumber
        {
            get { return _startNumber; }
            set { _startNumber = value; }
        }

        public float Interval
        {
            get { return _interval; }
            set { _interval = value; }
        }

        public ItemCollection Items
        {
            get { return _items; }
        }

        public bool KeepSolid
        {
            get { return _keepSolid; }
            set { _keepSolid = value; }
        }

        public Pattern Pattern
        {
            get { return _pattern; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// The item gets a back reference to this list and is appended, so its position in Items is
        /// the index Measure assigns to it.
        /// </summary>
        public IItem AddItem()
        {
            Item e = new Item(_report, this);
            _items.Add(e);
            return e;
        }

        /// <summary>
        /// A null pattern clears the stored reference but leaves the current settings as they are;
        /// a non-null pattern overwrites them through Pattern.Apply.
        /// </summary>
        public void ApplyPattern(Pattern pattern)
        {
            _pattern = pattern;
            if (_pattern != null)
                _pattern.Apply(this);
        }

        #endregion

        #region Composition

        /// <summary>
        /// Returns the minimum and maximum width the list can take, horizontal spacings included.
        /// Fixed gives value to value; Relative takes a percentage of the scene width less
        /// spacings, with the minimum left at zero unless the constraint raises it; Max spans the
        /// whole scene width; Auto uses the widest item bounds.
        /// </summary>
        public override Bounds GetBounds(Projection.Composition composition, IGraphics graphics)
        {
            float min = 0f;
            float max = 0f;
            float addings = _spacings.Left + _spacings.Right;

            switch (_width.Type)
            {
                case WidthType.Fixed:
                    {
                        FixedWidth width = (FixedWidth)_width;
                        min = width.Value;
                        max = min;
                    }
                    break;
                case WidthType.Relative:
                    {
                        RelativeWidth width = (RelativeWidth)_width;
                        max = composition.Scene.Width - addings;
                        // Example: a 500-wide scene with spacings 10 and 10 and a value of 50
                        // gives (500 - 20) * 50 / 100 = 240, and after spacings are added back the
                        // result is (20, 260).
                        max *= width.Value / 100;
                        if (width.Constraint != null)
                        {
                            min = width.Constraint.Apply(min);
                            max = width.Constraint.Apply(max);
                        }
                    }
                    break;
                case WidthType.Max:
                    max = composition.Scene.Width - addings;
                    break;
                case WidthType.Auto:
                    {
                        foreach (Item item in _items)
                        {
                            Bounds bounds = item.GetBounds(composition, graphics);
                            if (min < bounds.Min)
                                min = bounds.Min;
                            if (max < bounds.Max)
                                max = bounds.Max;
                        }

                        // Only Auto also counts paddings, half of each side border's pen width
                        // and, when there are items, the bullet indent. Example: item bounds (40,
                        // 100), spacings 5+5, paddings 2+2, 2-wide pens on both sides and indent
                        // 15 give addings of 10 + 4 + 1 + 1 + 15 = 31 and bounds (71, 131).
                        addings += _paddings.Left + _paddings.Right;

                        if (_borders.Left.Pen != null)
                            addings += _borders.Left.Pen.Width / 2;
                        if (_borders.Right.Pen != null)
                            addings += _borders.Right.Pen.Width / 2;

                        if (_items.Count > 0)
                            addings += _bullets.Indent;
                    }
                    break;
            }

            return new Bounds(min + addings, max + addings);
        }

        #endregion

        #region Measure

        public override MeasureResult Measure(Projection.Composition composition, IGraphics graphics, MeasureMode mode)
        {
            #region Declarations
            Projection.Composition lc = null;
            #endregion
            #region Compute measure values
            // Определить реальную ширину списка
            float width = 0;
            // Width resolution mirrors GetBounds but yields one value without spacings; Auto fits
            // the bounds into the scene width and then removes the spacings. A negative result is
            // clamped to zero.
            switch (_width.Type)
            {
                case WidthType.Fixed:
                    width = ((FixedWidth)_width).Value;
                    break;
                case WidthType.Relative:
                    {
                        RelativeWidth rw = (RelativeWidth)_width;
                        width = composition.Scene.Width - _spacings.Left - _spacings.Right;
                        width *= rw.Value / 100f;
                        if (rw.Constraint != null)
                            width = rw.Constraint.Apply(width);
                    }
                    break;
                case WidthType.Max:
                    width = composition.Scene.Width - _spacings.Left - _spacings.Right;
                    break;
                case WidthType.Auto:
                    width = GetBounds(composition, graphics).Fit(
                        composition.Scene.Width) - _spacings.Left - _spacings.Right;
                    break;
            }
            if (width < 0)
                width = 0;

            // Определить реальную высоту списка
            float height = 65535f;
            // Fixed uses its value, Relative a percentage of the residual height less vertical
            // spacings, Max and non-MasterFlush Auto the whole residual less spacings; Auto in
            // MasterFlush keeps 65535. Example: residual 400, spacings 10+10 and value 25 give
            // (400 - 20) * 25 / 100 = 95.
            switch (_height.Type)
            {
                case HeightType.Fixed:
                    height = ((FixedHeight)_height).Value;
                    break;
                case HeightType.Relative:
                    {
                        RelativeHeight rh = (RelativeHeight)_height;
                        height = composition.ResidualHeight-
                            _spacings.Top - _spacings.Bottom;
                        height *= rh.Value / 100f;
                        if (rh.Constraint != null)
                            height = rh.Constraint.Apply(height);
                    }
                    break;
                case HeightType.Max:
                    height = composition.ResidualHeight - _spacings.Top - _spacings.Bottom;
                    break;
                case HeightType.Auto:
                    {
                        if (mode != MeasureMode.MasterFlush)
                            height = composition.ResidualHeight - _spacings.Top - _spacings.Bottom;
                    }
                    break;
            }
            if (height < 0)
                height = 0;
            #endregion
            #region Automaton diagram
            for (;;)
            {
                switch (_state)
                {
                    // Конечное состояние машины
                    case MeasureState.End:
                        break;
                    // Начальное состояние машины
                    case MeasureState.Start:
                        _freshBreak = false;

                        // Нормальная компоновка
                        switch (mode)
                        {
                            case MeasureMode.Normal:
                                _state = MeasureState.CheckOffset;
                                continue;
                            // Вывод последней порции основного контейнера
                            case MeasureMode.Flush:
                                // In Flush mode the list is skipped entirely when no height
                                // remains, whereas MasterFlush always creates a composition.
                                if (composition.ResidualHeight > 0)
                                    _state = MeasureState.Create;
                                else
                                    _state = MeasureState.End;
                                continue;
                            // Вывод принудительный или контейнера условного форматирования
                            case MeasureMode.MasterFlush:
                                _state = MeasureState.Create;
                                continue;
                        }
                        break;
                    // Состояние чистого начала
                    case MeasureState.FreshBreak:
                        _freshBreak = true;

                        // Нормальная компоновка
                        switch (mode)
                        {
                            case MeasureMode.Normal:
                                _state = MeasureState.CheckOffset;
                                continue;
                            // Вывод последней порции основного контейнера
                            case MeasureMode.Flush:
                                if (composition.ResidualHeight > 0)
                                    _state = MeasureState.Create;
                                else
                                    _state = MeasureState.End;
                                continue;
                            // Вывод принудительный или контейнера условного форматирования
                            case MeasureMode.MasterFlush:
                                _state = MeasureState.Create;
                                continue;
                        }
                        break;
                    // Проверка наличия свободного места
                    case MeasureState.CheckOffset:
                        // The list needs room for its vertical spacings plus, for non-Auto
                        // heights, its whole height, because those heights are placed in one
                        // piece. Example: Fixed height 100 with spacings 5 and 5 needs 110, so a
                        // residual of 108 returns BreakBefore.
                        float hv = _spacings.Top + _spacings.Bottom;
                        if (_height.Type != HeightType.Auto)
                            hv += height;
                        if (composition.ResidualHeight < hv)
                        {
                            _state = MeasureState.FreshBreak;
                            return MeasureResult.BreakBefore;
                        }

                        _state = MeasureState.Create;
                        continue;
                    // Создание композиции
                    case MeasureState.Create:
                        lc = new Projection.Composition();
                        lc.Parent = composition;
                        lc.Left = composition.Scene.Left;
                        lc.Top = composition.Scene.Top;
                        lc.Width = width;
                        lc.Height = height;
                        lc.Borders = _borders;
                        lc.Spacings = _spacings;
                        lc.Paddings = _paddings;
                        lc.Background = _background;
                        // Outside a panel the composition follows the parent's flow below
                        // ActiveHeight, offset by spacings; inside a panel its position and
                        // rotation come from the panel's attached Left, Top and Angle values, each
                        // defaulting to 0, and spacings are not added.
                        if (_panel == null)
                        {
                            lc.Left += _spacings.Left;
                            lc.Top += composition.ActiveHeight + _spacings.Top;
                        }
                        else
                        {
                            PropertyCollection pc = _panel.AttachedProperties[this];
                            lc.Left += pc.GetValue("Left", 0f);
                            lc.Top += pc.GetValue("Top", 0f);
                            lc.RotationAngle = pc.GetValue("Angle", 0f);
                        }
                        lc.ResetScene();
                        // Only Auto height in Normal mode is laid out with breaks; every other
                        // combination places all remaining items in one composition.
                        if (mode == MeasureMode.Normal && _height.Type == HeightType.Auto)
                            _state = MeasureState.Layout;
                        else
                            _state = MeasureState.Flush;
                        continue;
                    // Компоновка
                    case MeasureState.Layout:
                        {
                            #region Compute measure values
                            bool breaked = false;
                            int index = _marker;
                            int count = _items.Count;
                            #endregion
                            #region Keep solid
                            // KeepSolid works as in Item, except that the interval is added after
                            // each placed item that has a successor.
                            if (_keepSolid)
                            {
                                while (!breaked && index < count)
                                {
                                    Item item = _items[index];
                                    // Each item learns its position in the list before it is
                                    // measured.
                                    item.Index = index;
                                    MeasureResult result = item.Measure(lc, graphics, MeasureMode.Normal);

                                    if (result == MeasureResult.BreakBefore || result == MeasureResult.ContentBreak)
                                    {
                                        if (!_freshBreak)
                                        {
                                            for (int n = _marker; n <= index; n++)
                                            {
                                                item = _items[n];
                                                item.Reset();
                                            }

                                            _state = MeasureState.FreshBreak;
                                            return MeasureResult.BreakBefore;
                                        }

                                        if (_marker == index && result == MeasureResult.BreakBefore)
                                        {
                                            _state = MeasureState.FreshBreak;
                                            return MeasureResult.BreakBefore;
                                        }

                                        breaked = true;
                                    }
                                    else if (result == MeasureResult.Ok)
                                    {
                                        index++;
                                        if (index < count)
                                            lc.ActiveHeight += _interval;
                                    }
                                }
                            }
                            #endregion
                            #region Simple break
                            else
                            {
                                // mark remembers the first item of a run that must stay with what
                                // follows, and lc.Mark snapshots the composition at that point so
                                // the run can be withdrawn; no run is started while the area is
                                // still fresh.
                                bool fresh = _freshBreak;
                                int mark = -1;
                                while (!breaked && index < count)
                                {
                                    Item item = _items[index];
                                    item.Index = index;

                                    if (!fresh && item.KeepWithNext && mark == -1)
                                    {
                                        mark = index;
                                        lc.Mark();
                                    }

                                    MeasureResult result = item.Measure(lc, graphics, MeasureMode.Normal);
                                    if (result != MeasureResult.Ok)
                                    {
                                        // The first item that does not fit at the top of a fresh
                                        // area is forced out with Flush; a pending run is dropped
                                        // and, if more items follow, the interval is added and the
                                        // portion ends.
                                        if (fresh && result == MeasureResult.BreakBefore)
                                        {
                                            item.Measure(lc, graphics, MeasureMode.Flush);
                                            mark = -1;
                                            index++;
                                            if (index < count)
                                            {
                                                lc.ActiveHeight += _interval;
                                                breaked = true;
                                            }
                                        }
                                        else
                                        {
                                            // As in Item, a first item that does not fit at all on
                                            // a non-fresh area moves the whole remaining list.
                                            if (_marker == index && result == MeasureResult.BreakBefore)
                                            {
                                                _state = MeasureState.FreshBreak;
                                                return MeasureResult.BreakBefore;
                                            }

                                            if (result == MeasureResult.BreakBefore || result == MeasureResult.ContentBreak)
                                            {
                                                // A break inside a KeepWithNext item, or an item
                                                // after a run failing to start, withdraws the run:
                                                // the composition rolls back to the snapshot, items
                                                // from mark on are reset and the next portion
                                                // restarts at mark. Example: items 2 and 3 keep with
                                                // next and item 4 returns BreakBefore, so items 2 to
                                                // 4 move together. A content break in the item
                                                // ending the run keeps the run, since part of that
                                                // item stays with it.
                                                if (mark >= 0 && (item.KeepWithNext || result == MeasureResult.BreakBefore))
                                                {
                                                    lc.Rollback();
                                                    for (int n = mark; n <= index; n++)
                                                    {
                                                        item = _items[n];
                                                        item.Reset();
                                                    }
                                                    index = mark;
                                                    mark = -1;
                                                }
                                            }
                                            else
                                                mark = -1;

                                            breaked = true;
                                        }
                                    }
                                    else
                                    {
                                        index++;
                                        if (index < count)
                                            lc.ActiveHeight += _interval;
                                        fresh = false;
                                    }
                                    // A run ends with the first item that does not keep with next;
                                    // that item is still covered while it is measured, because the
                                    // mark is cleared only afterwards.
                                    if (!item.KeepWithNext)
                                        mark = -1;
                                }
                            }
                            #endregion

                            // Only a portion with content is added; its height is trimmed to what
                            // was used and, outside a panel, the parent advances by that height
                            // plus the vertical spacings, while inside a panel the parent's flow
                            // does not move.
                            if (lc.Content.Count > 0)
                            {
                                composition.Content.Add(lc);
                                if (lc.ResidualHeight > 0)
                                    lc.Height -= lc.ResidualHeight;
                                if (_panel == null)
                                    composition.ActiveHeight += lc.Height + _spacings.Top + _spacings.Bottom;
                            }

                            // After a rollback this is the start of the withdrawn run, so the next
                            // portion begins there.
                            _marker = index;

                            if (breaked)
                            {
                                _state = MeasureState.FreshBreak;
                                return MeasureResult.ContentBreak;
                            }

                            _state = MeasureState.End;
                            continue;
                        }
                    // Компоновка с принудительным выводом
                    case MeasureState.Flush:
                        {
                            #region Compute measure values
                            // Places every remaining item in MasterFlush mode with intervals
                            // between them and always adds the composition; only Auto height is
                            // trimmed, so Fixed, Relative and Max heights keep their resolved
                            // size.
                            int index = _marker;
                            int count = _items.Count;
                            #endregion
                            #region Simple flush
                            while (index < count)
                            {
                                Item item = _items[index];
                                item.Index = index;
                                item.Measure(lc, graphics, MeasureMode.MasterFlush);
                                index++;
                                if (index < count)
                                    lc.ActiveHeight += _interval;
                            }
                            #endregion

                            composition.Content.Add(lc);
                            if (_height.Type == HeightType.Auto && lc.ResidualHeight > 0)
                                lc.Height -= lc.ResidualHeight;
                            if (_panel == null)
                                composition.ActiveHeight += lc.Height + _spacings.Top + _spacings.Bottom;

                            _marker = index;
                            _state = MeasureState.End;
                            continue;
                        }
                }
                break;
            }
            #endregion

            return MeasureResult.Ok;
        }

        /// <summary>
        /// Resets every item and restarts layout from the first item; the base class's reset runs
        /// last.
        /// </summary>
        public override void Reset()
        {
            foreach (Item item in _items)
            {
                item.Reset();
            }

            _marker = 0;
            base.Reset();
        }
        #endregion

        /// <summary>
        /// Visits the list, then each item together with its content, then calls Exit.
        /// </summary>
        public override void Process(Visitor visitor)
        {
            visitor.Process(this);

            foreach (Item item in _items)
            {
                item.Process(visitor);
            }

            visitor.Exit(this);
        }
    }
}
