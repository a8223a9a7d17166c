using Obmevel.Report.Shapes;
using Obmevel.Report.Projection;
using Obmevel.Graphics;
using Obmevel;

namespace Obmevel.Report.Projection.Shapes {
  /// <summary>
  /// The area on the page is output from the polyline
  /// </summary>
  internal class PolylineArea: Area {
    private Polyline _polyline;
    
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="polyline">The polyline</param>
    public PolylineArea(Polyline polyline): base() {
      _polyline = polyline;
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
      // Points are copied into a new array offset by the view position; the polyline's own points
      // stay unchanged.
      int count = _polyline.Points.Length;
      Obmevel.Graphics.Point[] points = new Obmevel.Graphics.Point[count];
      // translate points to absolute
      for (int i=0; i<count; i++) {
        Obmevel.Graphics.Point vp = _polyline.Points[i];
        points[i] = new Obmevel.Graphics.Point(x + vp.X, y + vp.Y);
      }
      // Only the pen is set, because a polyline is stroked and never filled.
      graphics.Pen = _polyline.Pen;
      graphics.DrawLines(points);
    }
  }
}
