/*
 * Describes a straight line as a report element, drawn with a pen between two end points. The
 * points have no range checks. Measuring adds one LineArea that spans the whole scene of the
 * composition and only ever returns Ok, so the line never breaks a page.
 */
using Obmevel.Graphics;
using Obmevel.Report.Projection;

using Obmevel.Report.Projection.Shapes;

namespace Obmevel.Report.Shapes
{
	internal class Line : Element, ILine
	{
		private Pen _pen;
		private float _x1;
		private float _y1;
		private float _x2;
		private float _y2;

		public Line(Obmevel.Report.Report report) : base(report)
		{

		}

		public override ElementType Type
		{
			get { return ElementType.ShapesLine; }
		}

		public Pen Pen
		{
			get { return this._pen; }
			set { this._pen = value; }
		}

		public float X1
		{
			get { return this._x1; }
			set { this._x1 = value; }
		}

		public float Y1
		{
			get { return this._y1; }
			set { this._y1 = value; }
		}

		public float X2
		{
			get { return this._x2; }
			set { this._x2 = value; }
		}

		public float Y2
		{
			get { return this._y2; }
			set { this._y2 = value; }
		}

		/// <summary>
		/// The mode argument is not read. After End, repeated calls return Ok at once and add
		/// nothing.
		/// </summary>
		public override MeasureResult Measure(Composition composition, IGraphics graphics, MeasureMode mode)
		{
			LineArea area = null;
			while (true)
			{
				switch (_state)
				{
				case MeasureState.Start:
					_state = MeasureState.Create;
					break;
				case MeasureState.FreshBreak:
					break;
				case MeasureState.CheckOffset:
					break;
				case MeasureState.Create:
					area = new LineArea(this);
					area.Parent = composition;
					area.Left = composition.Scene.Left;
					area.Top = composition.Scene.Top;
					area.Width = composition.Scene.Width;
					area.Height = composition.Scene.Height;
					area.ResetScene();
					_state = MeasureState.Layout;
					break;
				case MeasureState.Layout:
					composition.Content.Add(area);
					_state = MeasureState.End;
					break;
				case MeasureState.Flush:
					break;
				case MeasureState.End:
					return MeasureResult.Ok;
				}
			}
		}

		public override void Process(Visitor visitor)
		{
			visitor.Process(this);
			visitor.Exit(this);
		}
	}
}
