/*
 * Draws a tree node's connector lines around its children. It draws each child area in order. For
 * each child that is itself a NodeComposition with DrawLineB set, it adds a horizontal branch from
 * this node's trunk at PointA to the child's PointB. It then draws the vertical trunk from PointA
 * down to the last branch, or with DrawLineC to the bottom edge inside the paddings. PointA and
 * PointB are offsets from each composition's own view position.
 */
using Obmevel;
using Obmevel.Graphics;
using Obmevel.Report.Tree;

namespace Obmevel.Report.Projection.Tree
{
	#region - Node composition -

	internal class NodeComposition : Composition
	{
		#region fields

		private Node _node;

		private Point _pointA;
		private Point _pointB;
		private bool _drawLineA;
		private bool _drawLineB;
		private bool _drawLineC;

		#endregion

		#region constructors

		public NodeComposition(Node node)
		{
			_node = node;
			_pointA = new Point();
			_pointB = new Point();
			_drawLineA = true;
			_drawLineB = true;
			_drawLineC = true;
		}

		#endregion

		#region properties

		public Point PointA
		{
			get { return _pointA; }
			set { _pointA = value; }
		}

		public Point PointB
		{
			get { return _pointB; }
			set { _pointB = value; }
		}

		public bool DrawLineA
		{
			get { return _drawLineA; }
			set { _drawLineA = value; }
		}

		public bool DrawLineB
		{
			get { return _drawLineB; }
			set { _drawLineB = value; }
		}

		public bool DrawLineC
		{
			get { return _drawLineC; }
			set { _drawLineC = value; }
		}

		#endregion

		#region methods

		public override void Draw(IGraphics graphics)
		{
			// check dimensions
			if (_width <= 0F || _height <= 0F)
				return;
			
			Point pt = ClientToView(0F, 0F);
			float x = pt.X;
			float y = pt.Y;

			float childOriginX = x + PointA.X;
			float childOriginY = y + PointA.Y;

			float childPointX = childOriginX;
			float childPointY = childOriginY;

			// The trunk starts with zero length, so without branches or DrawLineC it covers no
			// distance.
			float lastLinePointY = childOriginY;

			foreach (Area area in _content)
			{
				area.Draw(graphics);

				if (area is NodeComposition)
				{
					NodeComposition comp = (NodeComposition) area;

					// Child Left and Top are added to this composition's view position, so they
					// are relative to it.
					childPointX = x + comp.Left + comp.PointB.X;

					childPointY = y + comp.Top + comp.PointB.Y;
					if (comp.DrawLineB)
					{
						if (_node.Lines.Pen != null)
						{
							graphics.Pen = _node.Lines.Pen;
							// Starts half a pen width left of the trunk, so the branch covers the
							// full trunk width at the joint.
							graphics.DrawLine(childOriginX - (_node.Lines.Pen.Width / 2F), childPointY, childPointX, childPointY);
						}
						lastLinePointY = childPointY;
					}
				}
			}
			
			if (_drawLineC)
			{
				// DrawLineC takes the trunk to the bottom, overriding the last branch position.
				lastLinePointY = y + _height;
				if (_paddings != null)
					lastLinePointY -= _paddings.Bottom;
			}
			
			if (_drawLineA && _node.Lines.Pen != null)
			{
				graphics.Pen = _node.Lines.Pen;
				graphics.DrawLine(childOriginX, childOriginY, childOriginX, lastLinePointY);
			}
		}

		#endregion
	}

	#endregion
}
