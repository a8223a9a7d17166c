/*
 * Forces a page break while measuring in Normal mode, either always or depending on the parity of
 * the current page's relative index, and returns Ok in every other case.
 */
using System;

using Obmevel.Graphics;
using Obmevel.Utils;
using Obmevel.Report.Projection;

namespace Obmevel.Report
{
    internal class PageBreak : Element
    {
        // Fields
        private MasterRange _range;

        // Constructors
        public PageBreak(Report report)
            : base(report)
        {
            // Defaults to breaking on every page.
            _range = MasterRange.All;
        }

        // Properties
        public override ElementType Type { get { return ElementType.PageBreak; } }

        public MasterRange Range { get { return _range; } set { _range = value; } }

        // Methods
        public override MeasureResult Measure(Projection.Composition composition, Obmevel.Graphics.IGraphics graphics, MeasureMode mode)
        {
            // _state is set to End before any return, so each Measure call finishes in one step.
            _state = MeasureState.End;
            if (mode == MeasureMode.Normal)
            {
                // Even breaks when RelativeIndex is odd, and Odd breaks when it is even;
                // RelativeIndex 3 breaks under Even but not under Odd. Flush and MasterFlush never
                // break.
                switch (_range)
                {
                    case MasterRange.All:
                        return MeasureResult.PageBreak;
                    case MasterRange.Even:
                        if (composition.Page.RelativeIndex % 2 != 0)
                        {
                            return MeasureResult.PageBreak;
                        }
                        break;
                    case MasterRange.Odd:
                        if (composition.Page.RelativeIndex % 2 == 0)
                        {
                            return MeasureResult.PageBreak;
                        }
                        break;
                }
            }

            return MeasureResult.Ok;
        }

        public override void Process(Visitor visitor)
        {
            visitor.Process(this);
            visitor.Exit(this);
        }
    }
}
