/*
 * Draws a horizontal line as tall as its pen, spanning the full scene width of its parent, with
 * spacing above and below. Measure runs a resumable state machine: check the fit, create a
 * RuleArea, add it to the parent and finish. When _panel is set, position and angle come from that
 * panel's attached properties and the parent's active height is left unchanged.
 */
using System;
using Obmevel.Graphics;
using Obmevel.Report.Projection;

namespace Obmevel.Report {
    internal class Rule: Element, IRule {
        /// <summary>
        /// Starts as a black pen; the setter refuses null. The pen width is used as the line's
        /// height.
        /// </summary>
        private Pen             _pen;
        /// <summary>
        /// Only top and bottom spacings; there are no side margins because the line always spans
        /// the whole width.
        /// </summary>
        private VerticalSpacings _spacings;

        public Rule(Report report): base(report) {
            _pen = Pens.Black;
            _spacings = new VerticalSpacings();
        }
        public override ElementType Type {
            get { return ElementType.Rule; }
        }
        public Pen Pen {
            get { return _pen; }
            set {
                if (value == null) {
                    throw new ArgumentNullException();
                }
                _pen = value;
            }
        }
        public VerticalSpacings Spacings {
            get { return _spacings; }
            set {
                if (value == null) {
                    throw new ArgumentNullException();
                }
                _spacings = value;
            }
        }
        public override MeasureResult Measure(
            Composition composition, IGraphics graphics, MeasureMode mode) {
            Obmevel.Report.Projection.Rule.RuleArea rule = null;

            while (true) {
                switch (_state) {
                    case MeasureState.Start: {
                        _freshBreak = false;
                        switch (mode) {
                            case MeasureMode.Normal: {
                                _state = MeasureState.CheckOffset;
                                continue;
                            }
                            // Flush places the line only while residual height remains.
                            // MasterFlush places it unconditionally, even with no room left, which
                            // differs from Rotator and Site.
                            case MeasureMode.Flush: {
                                if (composition.ResidualHeight > 0) {
                                    _state = MeasureState.Create;
                                    continue;
                                } else {
                                    _state = MeasureState.End;
                                    continue;
                                }
                            }
                            case MeasureMode.MasterFlush: {
                                _state = MeasureState.Create;
                                continue;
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
                            case MeasureMode.Flush: {
                                if (composition.ResidualHeight > 0) {
                                    _state = MeasureState.Create;
                                    continue;
                                } else {
                                    _state = MeasureState.End;
                                    continue;
                                }
                            }
                            case MeasureMode.MasterFlush: {
                                _state = MeasureState.Create;
                                continue;
                            }
                            default: {
                                continue;
                            }
                        }
                    }
                    case MeasureState.CheckOffset: {
                        // Example: pen width 1 and spacings 6 and 6 need 13 units of residual
                        // height. Less returns BreakBefore, and the next call starts from
                        // FreshBreak.
                        float offset = _pen.Width + _spacings.Top + _spacings.Bottom;
                        if (composition.ResidualHeight < offset) {
                            _state = MeasureState.FreshBreak;
                            return MeasureResult.BreakBefore;
                        } else {
                            _state = MeasureState.Create;
                            continue;
                        }
                    }
                    case MeasureState.Create: {
                        rule = new Obmevel.Report.Projection.Rule.RuleArea(this);
                        rule.Parent = composition;
                        rule.Left = composition.Scene.Left;
                        rule.Top = composition.Scene.Top;
                        rule.Width = composition.Scene.Width;
                        rule.Height = _pen.Width;
                        // Passed as a full Spacings with zero left and right, keeping the vertical
                        // values.
                        rule.Spacings = new Spacings(0, 0, _spacings.Top, _spacings.Bottom);
                        // In flow layout the line is stacked below the content already placed.
                        // Inside a panel, the panel's attached Left, Top and Angle values offset
                        // and turn it, each read with 0f as the fallback.
                        if (_panel == null) {
                            rule.Top += composition.ActiveHeight + _spacings.Top;
                        } else {
                            PropertyCollection properties = _panel.AttachedProperties[this];
                            rule.Left += properties.GetValue<float>("Left", 0f);
                            rule.Top += properties.GetValue<float>("Top", 0f);
                            rule.RotationAngle = properties.GetValue<float>("Angle", 0f);
                        }
                        rule.ResetScene();
                        _state = MeasureState.Layout;
                        continue;
                    }
                    case MeasureState.Layout: {
                        composition.Content.Add(rule);
                        // Panel children are placed by their attached offsets, so the parent's
                        // flow position does not advance.
                        if (_panel == null) {
                            composition.ActiveHeight += _pen.Width + _spacings.Top + _spacings.Bottom;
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
        /// There are no children, so Exit comes straight after Process.
        /// </summary>
        public override void Process(Visitor visitor) {
            visitor.Process(this);
            visitor.Exit(this);
        }
    }
}
