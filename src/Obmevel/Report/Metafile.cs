/*
 * Places a metafile in a report layout much as the image element does, except that height does not
 * follow a height mode. Measure works out the width, derives a percentage scale from the content
 * width over the metafile's own width, and applies that scale to the metafile's height. The scale
 * is kept in _activeScale, exposed through ActiveScale and set back to 100 by Reset. The same
 * resumable state machine as the image element then checks the remaining height, creates a
 * MetafileArea and advances the composition.
 */
using System;
using Obmevel.Graphics;
using Obmevel.Report.Projection.Metafile;

namespace Obmevel.Report
{
    internal class Metafile : DecoratedBlock, IMetafile
    {
        // Fields
        private Obmevel.Graphics.Metafile _value;
        /// <summary>
        /// Percentage scale where 100 means natural size; Measure recomputes it whenever the
        /// metafile width is not zero.
        /// </summary>
        private Single _activeScale;

        // Constructors
        public Metafile(Report report, Obmevel.Graphics.Metafile value)
            : base(report)
        {
            if (value == null)
            {
                throw new ArgumentNullException("metafile");
            }
            // Width starts as Auto, which Measure turns into the metafile's own width.
            _width = new AutoWidth();
            _value = value;
            _activeScale = 100;
        }

        // Properties
        public override ElementType Type { get { return ElementType.Metafile; } }

        public Obmevel.Graphics.Metafile Value { get { return _value; } }

        public Single ActiveScale { get { return _activeScale; } set { _activeScale = value; } }

        // Methods
        public override Bounds GetBounds(Projection.Composition composition, Obmevel.Graphics.IGraphics graphics)
        {
            Single w = 0;
            Single h = 0;
            Single size = _spacings.Left + _spacings.Right;

            switch (_width.Type)
            {
                case WidthType.Fixed:
                    w = ((FixedWidth)_width).Value;
                    h = w;
                    break;
                case WidthType.Relative:
                    {
                        RelativeWidth width = (RelativeWidth)_width;
                        h = (composition.Scene.Width - size) * (width.Value / 100.0f);
                        if (width.Constraint != null)
                        {
                            w = width.Constraint.Apply(w);
                            h = width.Constraint.Apply(h);
                        }
                        break;
                    }
                case WidthType.Max:
                    h = composition.Scene.Width - size;
                    break;
                // An Auto width takes the metafile's width and uses it for both dimensions before
                // the shared padding and border amount is added.
                case WidthType.Auto:
                    w = _value.GetSize().Width;
                    h = w;
                    break;
            }
            if (_width.Type == WidthType.Fixed || _width.Type == WidthType.Auto)
            {
                size += _paddings.Left + _paddings.Right;
                if (_borders.Left.Pen != null)
                {
                    size += _borders.Left.Pen.Width / 2.0f;
                }
                if (_borders.Right.Pen != null)
                {
                    size += _borders.Right.Pen.Width / 2.0f;
                }
            }
            return new Bounds(w + size, h + size);
        }

        /// <summary>
        /// Returns BreakBefore or Ok as the image element does; size and scale are recomputed on
        /// each call.
        /// </summary>
        public override MeasureResult Measure(Projection.Composition composition, Obmevel.Graphics.IGraphics graphics, MeasureMode mode)
        {
            Projection.Metafile.MetafileArea area = null;
            Obmevel.Graphics.Size size = _value.GetSize();
            // Starts from the metafile's width, which the Auto case keeps because it has no case
            // in the switch.
            Single w = size.Width;
            switch (_width.Type)
            {
                case WidthType.Fixed:
                    w = ((FixedWidth)_width).Value;
                    break;
                case WidthType.Relative:
                    {
                        RelativeWidth width = (RelativeWidth)_width;
                        w = composition.Scene.Width - _spacings.Left - _spacings.Right;
                        w *= width.Value / 100.0f;
                        if (width.Constraint != null)
                        {
                            w = width.Constraint.Apply(w);
                        }
                        break;
                    }
                case WidthType.Max:
                    w = composition.Scene.Width - _spacings.Left - _spacings.Right;
                    break;
            }
            if (_width.Type == WidthType.Fixed || _width.Type == WidthType.Auto)
            {
                w += _paddings.Left + _paddings.Right;
                if (_borders.Left.Pen != null)
                {
                    w += _borders.Left.Pen.Width / 2.0f;
                }
                if (_borders.Right.Pen != null)
                {
                    w += _borders.Right.Pen.Width / 2.0f;
                }
            }
            if (w < 0)
            {
                w = 0;
            }

            Single h = size.Height;
            // The scale is the content width over the metafile width, as a percentage. A 200 by
            // 100 metafile given a Fixed width of 100 with no paddings or borders gets 100 / 200 *
            // 100 = 50, so its height becomes 100 * 50 / 100 = 50. A metafile of width 0 keeps the
            // previous scale.
            if (size.Width != 0)
            {
                Single height = w - _paddings.Left - _paddings.Right;
                if (_borders.Left.Pen != null)
                {
                    height -= _borders.Left.Pen.Width / 2.0f;
                }
                if (_borders.Right.Pen != null)
                {
                    height -= _borders.Right.Pen.Width / 2.0f;
                }
                _activeScale = height / size.Width * 100;
            }
            // _height is not read; the height comes only from the scale, plus paddings and half
            // border widths.
            h *= _activeScale / 100.0f;
            h += _paddings.Top + _paddings.Bottom;
            if (_borders.Top.Pen != null)
            {
                h += _borders.Top.Pen.Width / 2.0f;
            }
            if (_borders.Bottom.Pen != null)
            {
                h += _borders.Bottom.Pen.Width / 2.0f;
            }
            if (h < 0)
            {
                h = 0;
            }

            // Start or FreshBreak choose the next step by mode. CheckOffset compares the outer
            // height plus vertical spacings with the remaining height and returns BreakBefore if
            // it does not fit. Create builds and positions the area, Layout adds it and advances
            // ActiveHeight only outside a panel, and End returns Ok.
            while (true)
            {
                switch (_state)
                {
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
                    case MeasureState.CheckOffset:
                        {
                            Single height = h + _spacings.Top + _spacings.Bottom;
                            if (composition.ResidualHeight < height)
                            {
                                _state = MeasureState.FreshBreak;
                                return MeasureResult.BreakBefore;
                            }
                            _state = MeasureState.Create;
                            break;
                        }
                    case MeasureState.Create:
                        // The area is given the element itself rather than separate settings.
                        area = new Projection.Metafile.MetafileArea(this);
                        area.Parent = composition;
                        area.Left = composition.Scene.Left;
                        area.Top = composition.Scene.Top;
                        area.Width = w;
                        area.Height = h;
                        area.Borders = _borders;
                        area.Spacings = _spacings;
                        area.Paddings = _paddings;
                        area.Background = _background;
                        if (_panel == null)
                        {
                            area.Left += _spacings.Left;
                            area.Top += composition.ActiveHeight + _spacings.Top;
                        }
                        else
                        {
                            PropertyCollection properties = _panel.AttachedProperties[this];
                            area.Left += properties.GetValue("Left", 0f);
                            area.Top += properties.GetValue("Top", 0f);
                            area.RotationAngle = properties.GetValue("Angle", 0f);
                        }
                        area.ResetScene();
                        _state = MeasureState.Layout;
                        break;
                    case MeasureState.Layout:
                        composition.Content.Add(area);
                        if (_panel == null)
                        {
                            composition.ActiveHeight += h + _spacings.Top + _spacings.Bottom;
                        }
                        _state = MeasureState.End;
                        break;
                    case MeasureState.End:
                        return MeasureResult.Ok;
                }
            }
        }

        /// <summary>
        /// Restores the natural scale before the base reset, so a scale from an earlier Measure
        /// does not carry over.
        /// </summary>
        public override void Reset()
        {
            _activeScale = 100.0f;
            base.Reset();
        }

        /// <summary>
        /// Leaf element, so the visitor's Process and Exit run back to back.
        /// </summary>
        public override void Process(Visitor visitor)
        {
            visitor.Process(this);
            visitor.Exit(this);
        }
    }
}
