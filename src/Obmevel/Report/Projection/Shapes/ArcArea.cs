using System.Drawing;
using Obmevel.Report.Shapes;
using Obmevel.Report.Projection;
using Obmevel.Graphics;

namespace Obmevel.Report.Projection.Shapes {
  /// <summary>
  /// The area on the page that outputs an arc
  /// </summary>
  internal class ArcArea: Area {
    private Arc _arc;
    
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="arc">An arc</param>
    public ArcArea(Arc arc): base() {
      _arc = arc;
    }
    /// <summary>
    /// Arc coordinates are relative to the scene origin.
    /// </summary>
    public override void Draw(Obmevel.Graphics.IGraphics graphics) {
      if (_width <= 0 || _height <= 0) {
        return;
      }
      // translate the client coordinates to the absolute coordinates of the view
      Obmevel.Graphics.Point p = this.ClientToView(0, 0);
      // scene offset + client offset
      float x = p.X + _scene.Left;
      float y = p.Y + _scene.Top;
      graphics.Pen = _arc.Pen;
      // simplified output for arcs without reversal
      if (_arc.Angle == 0) {
        graphics.DrawArc(x + _arc.X, y + _arc.Y, _arc.Width, _arc.Height, _arc.StartAngle, _arc.EndAngle, PaintMode.Stroke);
      } else {
        // calculate the center of rotation
        Obmevel.Graphics.Point c = _arc.GetCenter();
        graphics.SaveState();
        graphics.Rotate(x + c.X, y + c.Y, _arc.Angle);
        // arcs without fill
        graphics.DrawArc(x + _arc.X, y + _arc.Y, _arc.Width, _arc.Height, _arc.StartAngle, _arc.EndAngle, PaintMode.Stroke);
        graphics.RestoreState();
      }
    }
  }
  
}
