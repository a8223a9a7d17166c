/*
 * Describes an arc as a report element: a pen, a bounding box, start and end angles and a rotation
 * angle. When measured, it places one ArcArea for itself. Measure runs Start, Create and Layout in
 * a single call, gives the area the whole scene of the composition and only ever returns Ok, so
 * the arc never causes a page break. The area is given this shape, from which the values set here
 * can be read.
 */
using System;

using Obmevel.Graphics;
using Obmevel.Report.Projection;

using Obmevel.Report.Projection.Shapes;

namespace Obmevel.Report.Shapes
{
	internal class Arc : Element, IArc
	{
		private Pen _pen;
		private float _x;
		private float _y;
		private float _width;
		private float _height;
		private float _startAngle;
		private float _endAngle;
		private float _angle;

		public Arc(Obmevel.Report.Report report) : base(report)
		{

		}

		public override ElementType Type
		{
			get { return ElementType.ShapesArc; }
		}

		public Pen Pen
		{
			get { return this._pen; }
			set { this._pen = value; }
		}

		public float X
		{
			get { return this._x; }
			set { this._x = value; }
		}

		public float Y
		{
			get { return this._y; }
			set { this._y = value; }
		}

		/// <summary>
		/// Zero is allowed. A negative value throws ArgumentOutOfRangeException and keeps the old
		/// width; Height follows the same rule.
		/// </summary>
		public float Width
		{
			get { return this._width; }
			set
			{
				if (value < 0.0f)
				{
					throw new ArgumentOutOfRangeException(null, "[0.0, ...]");
				}
				this._width = value;
			}
		}

		public float Height
		{
			get { return this._height; }
			set
			{
				if (value < 0.0f)
				{
					throw new ArgumentOutOfRangeException(null, "[0.0, ...]");
				}
				this._height = value;
			}
		}

		public float StartAngle
		{
			get { return this._startAngle; }
			set { this._startAngle = value; }
		}

		public float EndAngle
		{
			get { return this._endAngle; }
			set { this._endAngle = value; }
		}

		public float Angle
		{
			get { return this._angle; }
			set { this._angle = value; }
		}

		/// <summary>
		/// Middle of the bounding box: X 10, Width 40, Y 0 and Height 20 give (30, 10).
		/// </summary>
		public Point GetCenter()
		{
			float x = this._x + (this._width / 2.0f);
			float y = this._y + (this._height / 2.0f);
			return new Point(x, y);
		}

		/// <summary>
		/// The mode argument is not read. After End is reached, later calls return Ok at once
		/// without adding a second area.
		/// </summary>
		public override MeasureResult Measure(Composition composition, IGraphics graphics, MeasureMode mode)
		{
			ArcArea area = null;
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
					area = new ArcArea(this);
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
