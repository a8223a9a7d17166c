/*
 * Fills the parent's remaining height with an empty Fake area and leaves Clearance units unfilled
 * below it, so the siblings that follow are placed after that filler. In Normal mode Measure
 * returns BreakBefore when the residual height is smaller than the clearance. Otherwise it adds
 * the area and advances the parent's active height by the area's height.
 */
using System;
using Obmevel.Graphics;
using Obmevel.Report.Projection;

namespace Obmevel.Report {
    internal class Stretcher: Element, IStretcher {
        /// <summary>
        /// Height left unfilled under the filler. It defaults to 0, so by default the filler takes
        /// all the residual height. The setter refuses negatives.
        /// </summary>
        private float _clearance;
        public Stretcher(Report report): base(report) {}
        public override ElementType Type {
            get { return ElementType.Stretcher; }
        }
        public float Clearance {
            get { return _clearance; }
            set {
                if (value < 0) {
                    throw new ArgumentOutOfRangeException(null, "[0.0, ...]");
                }
                _clearance = value;
            }
        }
        public override MeasureResult Measure(
            Composition composition, IGraphics graphics, MeasureMode mode) {

            Area area = null;

            while (true) {
                switch (_state) {
                    case MeasureState.Start: {
                        _freshBreak = false;
                        switch (mode) {
                            case MeasureMode.Normal: {
                                _state = MeasureState.CheckOffset;
                                continue;
                            }
                            // Flush adds the filler only while residual height remains;
                            // MasterFlush adds it unconditionally.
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
                    // Only the clearance must fit; the filler itself may end up 0 high.
                    case MeasureState.CheckOffset: {
                        if (composition.ResidualHeight < _clearance) {
                            _state = MeasureState.FreshBreak;
                            return MeasureResult.BreakBefore;
                        } else {
                            _state = MeasureState.Create;
                            continue;
                        }
                    }
                    case MeasureState.Create: {
                        area = new Area();
                        area.Parent = composition;
                        area.Fake = true;
                        area.Left = composition.Scene.Left;
                        area.Top = composition.Scene.Top + composition.ActiveHeight;
                        area.Width = composition.Scene.Width;
                        // Example: residual 300 and clearance 50 give a 250-high area. A residual
                        // below the clearance, which Flush and MasterFlush can reach, gives 0
                        // instead of a negative height.
                        area.Height = Math.Max(0f, composition.ResidualHeight - _clearance);
                        area.ResetScene();
                        _state = MeasureState.Layout;
                        continue;
                    }
                    case MeasureState.Layout: {
                        composition.Content.Add(area);
                        // The active height grows by the filler's height, so any following sibling
                        // starts after it.
                        composition.ActiveHeight += area.Height;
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
