/*
 * Describes text drawn at a point as a report element, with a font, a brush, a position, the text
 * itself and a rotation angle. It has no size of its own: measuring gives its LabelArea the whole
 * scene of the composition. That area goes into the composition in one Measure call, which only
 * ever returns Ok.
 */
using Obmevel.Graphics;
using Obmevel.Report.Projection;

using Obmevel.Report.Projection.Shapes;

namespace Obmevel.Report.Shapes
{
	internal class Label : Element, ILabel
	{
		private Font _font;
		private Brush _brush;
		private float _x;
		private float _y;
		private string _text;
		private float _angle;

		public Label(Obmevel.Report.Report report) : base(report)
		{

		}

		public override ElementType Type
		{
			get { return ElementType.ShapesLabel; }
		}

		public Font Font
		{
			get { return this._font; }
			set { this._font = value; }
		}

		public Brush Brush
		{
			get { return this._brush; }
			set { this._brush = value; }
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

		public string Text
		{
			get { return this._text; }
			set { this._text = value; }
		}

		public float Angle
		{
			get { return this._angle; }
			set { this._angle = value; }
		}

		/// <summary>
		/// The mode argument is not read. Once End is reached, later calls return Ok without adding
		/// a second area.
		/// </summary>
		public override MeasureResult Measure(Composition composition, IGraphics graphics, MeasureMode mode)
		{
			LabelArea area = null;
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
					area = new LabelArea(this);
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
