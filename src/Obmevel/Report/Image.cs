/*
 * Places a raster image in a report page layout. GetBounds estimates the box the image would
 * occupy. Measure works out its width and height from the width and height modes, then runs a
 * resumable state machine that either asks for a break before the image or adds an ImageArea to
 * the composition. Width and height are worked out again on every call, and the state left in
 * _state by the previous call decides whether the image is checked against the remaining height,
 * created, or already finished. Aspect ratio is kept by deriving the Auto side from the content
 * size of the other side.
 */
using System;

using Obmevel.Graphics;
using Obmevel.Report.Projection.Image;

namespace Obmevel.Report
{
    /// <summary>
    /// Image element whose transparency key, opacity and ratio flag are passed to the ImageArea
    /// that Measure creates; the image itself is fixed at construction and cannot be replaced.
    /// </summary>
    internal class Image : DecoratedBlock, IImage
    {
        // Fields
        private Obmevel.Graphics.Image _value;
        /// <summary>
        /// Colour handed to the area as the transparency key; set directly or through
        /// SetTransparentColor.
        /// </summary>
        private Color _transparentColor;
        /// <summary>
        /// Opacity from 0 to 1, a range enforced by the Alpha setter; starts at 1.
        /// </summary>
        private float _alpha;
        /// <summary>
        /// When true, an Auto side is derived from the other side through the image's
        /// width-to-height ratio; starts true.
        /// </summary>
        private bool _keepRatio;

        // Constructors
        public Image(Report report, Obmevel.Graphics.Image value)
            : base(report)
        {
            // Width starts as Auto, so unless it is changed, Measure uses the image's own pixel
            // width converted to points.
            _width = new AutoWidth();
            _value = value;
            _alpha = 1.0f;
            _keepRatio = true;
        }

        // Properties
        public override ElementType Type { get { return ElementType.Image; } }

        public Obmevel.Graphics.Image Value { get { return _value; } }

        public Color TransparentColor { get { return _transparentColor; } set { _transparentColor = value; } }

        public Single Alpha
        {
            get { return _alpha; }
            set
            {
                // The setter throws before assigning, so a value outside 0 to 1 leaves the
                // previous opacity in place.
                if (value < 0 || value > 1)
                {
                    throw new ArgumentOutOfRangeException(null, "[0.0, 1.0]");
                }
                _alpha = value;
            }
        }
        public Boolean KeepRatio { get { return _keepRatio; } set { _keepRatio = value; } }

        // Methods
        public void SetTransparentColor(String value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            // The comparison is exact and case-sensitive. Only "Auto" takes the top-left pixel of
            // the image as the transparency key; any other text goes to Color.Parse.
            if (value == "Auto")
            {
                _transparentColor = _value.GetPixel(0, 0);
            }
            else
            {
                _transparentColor = Color.Parse(value);
            }
        }

        /// <summary>
        /// In the Auto width case, size first holds the horizontal spacings. It is then reused as
        /// the content height while the ratio is applied, and restored before the shared padding
        /// and border step. The same size is added to both returned dimensions.
        /// </summary>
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
                case WidthType.Auto:
                    // With the ratio kept and a height that is not Auto, width follows height. For
                    // a 300 by 150 pixel image with a Fixed height of 50 and no paddings or
                    // borders, the content height is 50 and w = 300 / 150 * 50 = 100. An image
                    // height of 0 is excluded so the division cannot be by zero.
                    if (_keepRatio && _height.Type != HeightType.Auto && _value.Height != 0)
                    {
                        Single height = 0;

                        switch (_height.Type)
                        {
                            case HeightType.Fixed:
                                // A Fixed height is a content value, so paddings and half of each
                                // border pen width are added here to get the outer height; they
                                // are removed again below.
                                height = ((FixedHeight)_height).Value + _paddings.Top + _paddings.Bottom;
                                if (_borders.Top.Pen != null)
                                {
                                    height += _borders.Top.Pen.Width / 2.0f;
                                }
                                if (_borders.Bottom.Pen != null)
                                {
                                    height += _borders.Bottom.Pen.Width / 2.0f;
                                }
                                break;
                            case HeightType.Relative:
                                {
                                    RelativeHeight rh = (RelativeHeight)_height;
                                    // Relative and Max heights start from the composition's
                                    // remaining height less the vertical spacings, the same base
                                    // Measure uses.
                                    height = composition.ResidualHeight - _spacings.Top - _spacings.Bottom;
                                    height *= rh.Value / 100.0f;
                                    if (rh.Constraint != null)
                                    {
                                        height = rh.Constraint.Apply(height);
                                    }
                                    break;
                                }
                            case HeightType.Max:
                                height = composition.ResidualHeight - _spacings.Top - _spacings.Bottom;
                                break;
                        }
                        // Removes paddings and half border widths from the outer height to get the
                        // content height that the ratio is applied to.
                        size = height - _paddings.Top - _paddings.Bottom;
                        if (_borders.Top.Pen != null)
                        {
                            size -= _borders.Top.Pen.Width / 2.0f;
                        }
                        if (_borders.Bottom.Pen != null)
                        {
                            size -= _borders.Bottom.Pen.Width / 2.0f;
                        }
                        w = (Single)_value.Width / (Single)_value.Height * size;
                        // Puts size back to the horizontal spacings, because it was borrowed for
                        // the content height above.
                        size = _spacings.Left + _spacings.Right;
                    }
                    else
                    {
                        // Without the ratio, or with an Auto height, the width is the image's
                        // pixel width converted to points.
                        w = Obmevel.Utils.Converter.PixelsToPoints(_value.Width);
                    }
                    h = w;
                    break;
            }
            // Only Fixed and Auto widths are content values that still need paddings and half
            // border widths added; Relative and Max start from the scene width.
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
        /// Returns BreakBefore when the image does not fit the remaining height in Normal mode, and
        /// Ok once the area has been added. Sizes are recomputed on every call, so a call after
        /// BreakBefore uses the scene width and remaining height of whatever composition it is
        /// given then.
        /// </summary>
        public override MeasureResult Measure(Projection.Composition composition, Obmevel.Graphics.IGraphics graphics, MeasureMode mode)
        {
            Projection.Image.ImageArea area = null;

            Single w = 0;
            switch (_width.Type)
            {
                case WidthType.Fixed:
                    w = ((FixedWidth)_width).Value;
                    break;
                case WidthType.Relative:
                    {
                        RelativeWidth width = (RelativeWidth)_width;
                        // A Relative width is a percentage of the scene width less the horizontal
                        // spacings, then passed through the optional constraint. A scene width of
                        // 500, spacings of 10 and 10 and a value of 50 give (500 - 20) * 0.5 =
                        // 240.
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
                case WidthType.Auto:
                    w = Obmevel.Utils.Converter.PixelsToPoints(_value.Width);
                    break;
            }
            // For a Fixed width of 100 with paddings of 5 and 5 and a left border pen of width 2,
            // the outer width is 100 + 10 + 1 = 111.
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
            // Negative widths are clamped to 0, which covers cases such as spacings wider than the
            // scene.
            if (w < 0)
            {
                w = 0;
            }

            Single h = 0;
            switch (_height.Type)
            {
                case HeightType.Fixed:
                    h = ((FixedHeight)_height).Value;
                    break;
                case HeightType.Relative:
                    {
                        RelativeHeight height = (RelativeHeight)_height;
                        // A Relative height is a share of the composition's remaining height, not
                        // of the page, less the vertical spacings, and then goes through the
                        // optional constraint.
                        h = composition.ResidualHeight - _spacings.Top - _spacings.Bottom;
                        h *= height.Value / 100.0f;
                        if (height.Constraint != null)
                        {
                            h = height.Constraint.Apply(h);
                        }
                        break;
                    }
                case HeightType.Max:
                    h = composition.ResidualHeight - _spacings.Top - _spacings.Bottom;
                    break;
                case HeightType.Auto:
                    // Height follows width through the image ratio, using the content part of w. A
                    // 400 by 200 pixel image with w = 210 and paddings of 5 and 5 gives 200 / 400
                    // * 200 = 100 before the top and bottom paddings are added. An image width of
                    // 0 falls back to the pixel height.
                    if (_keepRatio && _value.Width != 0)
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
                        h = (Single)_value.Height / (Single)_value.Width * height;
                    }
                    else
                    {
                        h = Obmevel.Utils.Converter.PixelsToPoints(_value.Height);
                    }
                    break;
            }
            if (_height.Type == HeightType.Fixed || _height.Type == HeightType.Auto)
            {
                h += _paddings.Top + _paddings.Bottom;
                if (_borders.Top.Pen != null)
                {
                    h += _borders.Top.Pen.Width / 2.0f;
                }
                if (_borders.Bottom.Pen != null)
                {
                    h += _borders.Bottom.Pen.Width / 2.0f;
                }
            }
            if (h < 0)
            {
                h = 0;
            }

            // When width is Auto but height is not, the pixel-based width set above is replaced by
            // one derived from the final outer height, so the ratio holds against the chosen
            // height. Paddings and half border widths are taken off first and added back
            // afterwards.
            if (_keepRatio && _width.Type == WidthType.Auto && _height.Type != HeightType.Auto && _value.Height != 0)
            {
                Single width = h - _paddings.Top - _paddings.Bottom;
                if (_borders.Top.Pen != null)
                {
                    width -= _borders.Top.Pen.Width / 2.0f;
                }
                if (_borders.Bottom.Pen != null)
                {
                    width -= _borders.Bottom.Pen.Width / 2.0f;
                }
                w = (Single)_value.Width / (Single)_value.Height * width;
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

            // Each case either moves _state on and loops, or returns. _state is kept between
            // calls, and Normal mode runs Start, CheckOffset, Create, Layout, End.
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
                            // Flush places the image only if some height remains; with none left
                            // it finishes without placing it.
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
                            // MasterFlush places the image without any fit check.
                            case MeasureMode.MasterFlush:
                                _state = MeasureState.Create;
                                break;
                        }
                        break;
                    // Reached on the call after a BreakBefore. It sets _freshBreak and then
                    // follows the same mode rules as Start.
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
                            // The fit check uses the outer height plus the top and bottom
                            // spacings. For example, h = 100 with spacings of 5 and 5 needs a
                            // remaining height of at least 110.
                            Single height = h + _spacings.Top + _spacings.Bottom;
                            if (composition.ResidualHeight < height)
                            {
                                _state = MeasureState.FreshBreak;
                                // _state is left at FreshBreak, so the next call resumes there
                                // instead of at Start.
                                return MeasureResult.BreakBefore;
                            }
                            _state = MeasureState.Create;
                            break;
                        }
                    case MeasureState.Create:
                        area = new Projection.Image.ImageArea(_value, _transparentColor, _alpha, false);
                        area.Parent = composition;
                        // The area starts at the top-left corner of the scene and is then offset.
                        // In normal flow the offset is the left spacing, plus the height already
                        // used and the top spacing. Inside a panel it comes from the panel's
                        // attached Left, Top and Angle values, each defaulting to 0.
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
                        // ResetScene is called only after position, size and box settings have all
                        // been assigned.
                        area.ResetScene();
                        _state = MeasureState.Layout;
                        break;
                    case MeasureState.Layout:
                        // Only flow elements advance ActiveHeight, by the outer height plus the
                        // vertical spacings; an image inside a panel takes no vertical space in
                        // the composition.
                        composition.Content.Add(area);
                        if (_panel == null)
                        {
                            composition.ActiveHeight += h + _spacings.Top + _spacings.Bottom;
                        }
                        _state = MeasureState.End;
                        break;
                    // Once End is reached, further calls return Ok without adding another area
                    // until _state is changed elsewhere.
                    case MeasureState.End:
                        return MeasureResult.Ok;
                }
            }
        }

        /// <summary>
        /// The image has no children, so the visitor's Exit follows Process directly.
        /// </summary>
        public override void Process(Visitor visitor)
        {
            visitor.Process(this);
            visitor.Exit(this);
        }
    }
}
