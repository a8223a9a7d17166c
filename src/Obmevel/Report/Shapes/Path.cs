/*
 * Describes a free-form outline as a report element, with a pen and a brush. MoveTo, LineTo,
 * CurveTo and ClosePath pass each step to a graphics path that the constructor creates. Data
 * returns that same path object, so a step added through either route is part of the shape.
 * Measuring adds one PathArea over the whole scene of the composition and only ever returns Ok.
 */
using Obmevel.Graphics;
using Obmevel.Report.Projection;

using Obmevel.Report.Projection.Shapes;

namespace Obmevel.Report.Shapes
{
	internal class Path : Element, IPath
	{
		private Pen _pen;
		private Brush _brush;
		private Obmevel.Graphics.Path _data;

		public Path(Obmevel.Report.Report report) : base(report)
		{
			// Created here so Data and the drawing methods always have a path to work with.
			this._data = new Obmevel.Graphics.Path();
		}

		public override ElementType Type
		{
			get { return ElementType.ShapesPath; }
		}

		public Pen Pen
		{
			get { return this._pen; }
			set { this._pen = value; }
		}

		public Brush Brush
		{
			get { return this._brush; }
			set { this._brush = value; }
		}

		public Obmevel.Graphics.Path Data
		{
			get { return this._data; }
		}

		/// <summary>
		/// Each drawing call appends to _data, in the order the calls are made.
		/// </summary>
		public void MoveTo(float x, float y)
		{
			this._data.MoveTo(x, y);
		}

		public void LineTo(float x, float y)
		{
			this._data.LineTo(x, y);
		}

		public void CurveTo(float x1, float y1, float x2, float y2, float x3, float y3)
		{
			this._data.CurveTo(x1, y1, x2, y2, x3, y3);
		}

		public void ClosePath()
		{
			this._data.ClosePath();
		}

		/// <summary>
		/// The mode argument is not read. After End, later calls return Ok without adding another
		/// area.
		/// </summary>
		public override MeasureResult Measure(Composition composition, IGraphics graphics, MeasureMode mode)
		{
			PathArea area = null;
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
					area = new PathArea(this);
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
