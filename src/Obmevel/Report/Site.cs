/*
 * Lays out a panel as one box with its own width, height, borders, spacings, paddings and
 * background, and measures its children into that box. GetBounds reports the horizontal range.
 * Measure resolves width and height, returns BreakBefore in Normal mode if the box does not fit,
 * and otherwise creates a composition for the box and measures every child into it in MasterFlush
 * mode. When _panel is set, the box is placed by that panel's attached Left, Top and Angle values
 * and does not advance the parent's active height.
 */
using System;
using Obmevel.Graphics;
using Obmevel.Report.Projection;

namespace Obmevel.Report {
    internal class Site: Panel, IBlock, ISite {
        private Width           _width;
        private Height          _height;
        private Borders         _borders;
        private Spacings        _spacings;
        private Paddings        _paddings;
        private Background      _background;

        public Site(Report report): base(report) {
            // By default the box takes the full available width and the residual height of the
            // parent.
            _width = new MaxWidth();
            _height = new MaxHeight();
            _borders = new Borders();
            _spacings = new Spacings();
            _paddings = new Paddings();
            _background = new Background();
        }
        public override ElementType Type {
            get { return ElementType.Site; }
        }
        /// <summary>
        /// Each property setter below refuses null, so Measure can read every field without a null
        /// check.
        /// </summary>
        public Width Width {
            get { return _width; }
            set {
                if (value == null) {
                    throw new ArgumentNullException();
                }
                _width = value;
            }
        }
        public Height Height {
            get { return _height; }
            set {
                if (value == null) {
                    throw new ArgumentNullException();
                }
                _height = value;
            }
        }
        public Borders Borders {
            get { return _borders; }
            set {
                if (value == null) {
                    throw new ArgumentNullException();
                }
                _borders = value;
            }
        }
        public Spacings Spacings {
            get { return _spacings; }
            set {
                if (value == null) {
                    throw new ArgumentNullException();
                }
                _spacings = value;
            }
        }
        public Paddings Paddings {
            get { return _paddings; }
            set {
                if (value == null) {
                    throw new ArgumentNullException();
                }
                _paddings = value;
            }
        }
        public Background Background {
            get { return _background; }
            set {
                if (value == null) {
                    throw new ArgumentNullException();
                }
                _background = value;
            }
        }
        /// <summary>
        /// Each Set method replaces the whole value with what the matching Parse returns for the
        /// string.
        /// </summary>
        public void SetWidth(string value) {
            _width = Obmevel.Report.Width.Parse(value);
        }
        public void SetHeight(string value) {
            _height = Obmevel.Report.Height.Parse(value);
        }
        public void SetBorders(string value) {
            _borders = Obmevel.Report.Borders.Parse(value);
        }
        public void SetSpacings(string value) {
            _spacings = Obmevel.Report.Spacings.Parse(value);
        }
        public void SetPaddings(string value) {
            _paddings = Obmevel.Report.Paddings.Parse(value);
        }
        public void SetBackground(string value) {
            _background = Obmevel.Report.Background.Parse(value);
        }
        /// <summary>
        /// Same computation as Rotator.GetBounds: spacings are removed before the percentage and
        /// added back to both ends. Example: scene 400, spacings 0, relative 25% gives 0..100.
        /// </summary>
        public override Bounds GetBounds(Composition composition, IGraphics graphics) {
            float min = 0;
            float max = 0;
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
        public override MeasureResult Measure(
            Composition composition, IGraphics graphics, MeasureMode mode) {
            
            Composition local = null;
            float maximum = 0;
            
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
            // The height starts at 65535. Only Auto height in MasterFlush mode keeps that value,
            // so a Site measured that way is not limited to the parent's residual height.
            float height = 65535;
            switch (_height.Type) {
                case HeightType.Fixed: {
                    FixedHeight spread = (FixedHeight)_height;
                    height = spread.Value;
                    break;
                }
                case HeightType.Relative: {
                    RelativeHeight spread = (RelativeHeight)_height;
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
                // In Normal and Flush modes, Auto behaves exactly like Max and takes the rest of
                // the parent's residual height.
                case HeightType.Auto: {
                    if (mode != MeasureMode.MasterFlush) {
                        height = composition.ResidualHeight - _spacings.Top - _spacings.Bottom;
                    }
                    break;
                }
            }
            // A residual smaller than the spacings makes the height negative; it is clamped to 0.
            if (height < 0) {
                height = 0;
            }
            // _state survives between calls. A BreakBefore leaves it at FreshBreak, so the retry
            // on the next page skips straight to the routing by mode.
            while (true) {
                switch (_state) {
                    case MeasureState.Start: {
                        _freshBreak = false;
                        switch (mode) {
                            case MeasureMode.Normal: {
                                _state = MeasureState.CheckOffset;
                                continue;
                            }
                            // In Flush and MasterFlush the fit check is skipped; the box is
                            // created whenever the parent has any residual height, otherwise
                            // nothing is added.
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
                    // Example: Max height with residual 500 and spacings 10 and 10 gives height
                    // 480 and an offset of 500, which fits exactly. Fixed 600 in the same space
                    // returns BreakBefore.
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
                    // Unlike Rotator, local starts at the scene's top-left corner. The flow offset
                    // or the panel's attached offsets are added afterwards, depending on _panel.
                    case MeasureState.Create: {
                        local = new Composition();
                        local.Parent = composition;
                        local.Left = composition.Scene.Left;
                        local.Top = composition.Scene.Top;
                        local.Width = maximum;
                        local.Height = height;
                        local.Borders = _borders;
                        local.Spacings = _spacings;
                        local.Paddings = _paddings;
                        local.Background = _background;
                        if (_panel == null) {
                            local.Left += _spacings.Left;
                            local.Top += composition.ActiveHeight + _spacings.Top;
                        } else {
                            PropertyCollection properties = _panel.AttachedProperties[this];
                            local.Left += properties.GetValue<float>("Left", 0f);
                            local.Top += properties.GetValue<float>("Top", 0f);
                            local.RotationAngle = properties.GetValue<float>("Angle", 0f);
                        }
                        // ResetScene runs after position, size and decorations are final, because
                        // children are measured into local's scene next.
                        local.ResetScene();
                        _state = MeasureState.Layout;
                        continue;
                    }
                    // Children go into local in MasterFlush mode, and their results are not looked
                    // at.
                    case MeasureState.Layout: {
                        foreach (Element element in _content) {
                            element.Measure(local, graphics, MeasureMode.MasterFlush);
                        }
                        composition.Content.Add(local);
                        // The parent's active height grows by the box plus its spacings only in
                        // flow layout; panel-placed sites leave it as it was.
                        if (_panel == null) {
                            composition.ActiveHeight += height + _spacings.Top + _spacings.Bottom;
                        }
                        _state = MeasureState.End;
                        break;
                    }
                    case MeasureState.End: {
                        return MeasureResult.Ok;
                    }
                }
            }
        }
        /// <summary>
        /// Process comes before the children and Exit after them, matching Rotator.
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
