using Obmevel.Graphics;
using Obmevel.Report.Projection;

namespace Obmevel.Report
{
    /// <summary>
    /// Разрыв.
    /// </summary>
    internal class Gap : Element, IGap
    {
        private Height _height;

        /// <summary>
        /// Initializes a new instance of the <see cref="Gap"/> class.
        /// </summary>
        /// <param name="report">Отчет.</param>
        public Gap(Report report)
            : base(report)
        {
            // By default a gap takes all the height that remains in the composition.
            _height = new MaxHeight();
        }

        /// <summary>
        /// Gets the type of the <see cref="Gap"/> element.
        /// </summary>
        /// <value>Тип элемента <see cref="Gap"/>.</value>
        public override ElementType Type
        {
            get
            {
                return ElementType.Gap;
            }
        }

        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        /// <value>Высота.</value>
        public Height Height
        {
            get
            {
                return _height;
            }

            set
            {
                // Measure switches on _height.Type without a null check, so null must never be
                // stored.
                if (value == null)
                {
                    throw new System.ArgumentNullException();
                }

                _height = value;
            }
        }

        /// <summary>
        /// Makes setting the height ruler in the form of a string.
        /// </summary>
        /// <param name="value">Строковое представление высоты.</param>
        public void SetHeight(string value)
        {
            _height = Obmevel.Report.Height.Parse(value);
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
            Area local = null;
            // This value survives only for Auto height during MasterFlush, which makes the gap
            // that tall.
            var height = 65535.0f;

            switch (_height.Type)
            {
                case HeightType.Fixed:
                    height = ((FixedHeight)_height).Value;
                    break;

                case HeightType.Relative:
                    {
                        var h = (RelativeHeight)_height;
                        // Relative height is a percentage of the remaining height. For example,
                        // 400 points remaining and Value 25 give 100 points before the constraint
                        // is applied.
                        height = composition.ResidualHeight * h.Value / 100.0f;

                        if (h.Constraint != null)
                        {
                            height = h.Constraint.Apply(height);
                        }
                    }

                    break;

                case HeightType.Max:
                    height = composition.ResidualHeight;
                    break;

                case HeightType.Auto:
                    if (mode != MeasureMode.MasterFlush)
                    {
                        height = composition.ResidualHeight;
                    }

                    break;
            }

            // The remaining height can be negative when the composition is overfilled, which would
            // make Max, Auto or Relative heights negative.
            if (height < 0.0f)
            {
                height = 0.0f;
            }

            // The height is computed on every call, even when _state is already End and nothing
            // will be laid out.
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
                        local.Fake = true;
                        local.Left = composition.Scene.Left;
                        local.Top = composition.Scene.Top + composition.ActiveHeight;
                        // The gap spans the full scene width.
                        local.Width = composition.Scene.Width;
                        local.Height = height;
                        local.ResetScene();

                        _state = MeasureState.Layout;
                        break;

                    case MeasureState.Layout:
                        composition.Content.Add(local);
                        // Unlike Dummy, this advances ActiveHeight, so following content starts
                        // below the gap. A Max gap uses up all remaining space.
                        composition.ActiveHeight += height;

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
            visitor.Process(this);
            visitor.Exit(this);
        }
    }
}
