using Obmevel.Report.Shapes;
using Obmevel.Report.Projection;
using Obmevel.Graphics;

namespace Obmevel.Report.Projection.Shapes {
  /// <summary>
  /// The area on the page displays a polygon
  /// </summary>
  internal class PolygonArea: Area {
    private Polygon _polygon;
    
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="polygon">polygon</param>
    public PolygonArea(Polygon polygon): base() {
      _polygon = polygon;
    }
    public override void Draw(Obmevel.Graphics.IGraphics graphics) {
      // An area with zero or negative width or height draws nothing.
      if (_width <= 0 || _height <= 0) {
        return;
      }
      // translate the client coordinates to the absolute coordinates of the view
      Obmevel.Graphics.Point p = this.ClientToView(0, 0);
      // scene offset + client offset
      float x = p.X + _scene.Left;
      float y = p.Y + _scene.Top;
      // Points are relative to the scene, so they are copied into a new array offset by the view
      // position; the polygon's own points stay unchanged.
      int count = _polygon.Points.Length;
      Obmevel.Graphics.Point[] points = new Obmevel.Graphics.Point[count];
      // translate points to absolute
      for (int i=0; i<count; i++) {
        Obmevel.Graphics.Point vp = _polygon.Points[i];
        points[i] = new Obmevel.Graphics.Point(x + vp.X, y + vp.Y);
      }
      // The brush is needed because FillStroke fills the shape as well as outlining it.
      graphics.Pen = _polygon.Pen;
      graphics.Brush = _polygon.Brush;
      // the rendering of the polygon does not support intersections
      graphics.DrawPolygon(points, PaintMode.FillStroke);
    }
  }
}
