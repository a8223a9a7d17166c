using Obmevel.Graphics;
using Obmevel.Report.Projection;

namespace Obmevel.Report
{
    /// <summary>
    /// Заглушка.
    /// </summary>
    internal class Dummy : Element
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Dummy"/> class.
        /// </summary>
        /// <param name="report">Отчет.</param>
        public Dummy(Report report)
            : base(report)
        {
        }

        /// <summary>
        /// Gets the type of the <see cref="Dummy"/> element.
        /// </summary>
        /// <value>Тип элемента <see cref="Dummy"/>.</value>
        public override ElementType Type
        {
            get
            {
                return ElementType.Dummy;
            }
        }

        /// <summary>
        /// Calculates the measurement of an element.
        /// Creates a composition and displays content.
        /// </summary>
        /// <param name="composition">Композиция внутри которой происходит расчет.</param>
        /// <param name="graphics">Графика для расчетов размеров.</param>
        /// <param name="mode">Режим обработки элемента.</param>
        /// <returns>Результат расчета при текущем состоянии элемента.</returns>
        public override MeasureResult Measure(Composition composition, IGraphics graphics, MeasureMode mode)
        {
            // Measure is a state machine that resumes from _state across calls. Once _state is
            // End, the loop is skipped and Ok is returned with nothing added.
            Area local = null;

            while (_state != MeasureState.End)
            {
                switch (_state)
                {
                    case MeasureState.Start:
                        _freshBreak = false;

                        switch (mode)
                        {
                            case MeasureMode.Normal:
                                _state = MeasureState.Create;
                                continue;

                            // In Flush mode the element produces nothing when no height is left in
                            // the composition.
                            case MeasureMode.Flush:
                                if (composition.ResidualHeight > 0.0f)
                                {
                                    _state = MeasureState.Create;
                                }
                                else
                                {
                                    _state = MeasureState.End;
                                }

                                continue;

                            case MeasureMode.MasterFlush:
                                _state = MeasureState.Create;
                                continue;
                        }

                        break;

                    case MeasureState.Create:
                        local = new Area();
                        local.Parent = composition;
                        // The area is marked fake and gets no width or height. Unlike Gap,
                        // ActiveHeight is not advanced, so it takes up no vertical space.
                        local.Fake = true;
                        local.Left = composition.Scene.Left;
                        // The area is placed at the current bottom of the filled content: the
                        // scene top plus the height already used.
                        local.Top = composition.Scene.Top + composition.ActiveHeight;
                        local.ResetScene();
                        _state = MeasureState.Layout;
                        break;

                    case MeasureState.Layout:
                        // The area is added in a separate state after creation, so creation and
                        // layout stay distinct steps of the state machine.
                        composition.Content.Add(local);
                        _state = MeasureState.End;
                        break;
                }
            }

            return MeasureResult.Ok;
        }

        /// <summary>
        /// Processes the specified visitor.
        /// </summary>
        /// <param name="visitor">A object of class.</param>
        public override void Process(Visitor visitor)
        {
            // The visitor gets Process and then Exit with nothing in between, because this element
            // has no children.
            visitor.Process(this);
            visitor.Exit(this);
        }
    }
}
