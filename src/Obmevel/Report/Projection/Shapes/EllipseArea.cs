using Obmevel.Report.Shapes;
using Obmevel.Report.Projection;
using Obmevel.Graphics;

namespace Obmevel.Report.Projection.Shapes {
  /// <summary>
  /// The area of the ellipse on the page
  /// </summary>
  internal class EllipseArea: Area {
    private Ellipse _ellipse;
    
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="ellipse">Ellipse</param>
    public EllipseArea(Ellipse ellipse): base() {
      _ellipse = ellipse;
    }
    /// <summary>
    /// Ellipse coordinates are relative to the scene origin.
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
      graphics.Pen = _ellipse.Pen;
      // Both pen and brush are needed because the ellipse is filled and stroked.
      graphics.Brush = _ellipse.Brush;
      // simplified output for ellipses without reversal
      if (_ellipse.Angle == 0) {
        graphics.DrawEllipse(x + _ellipse.X, y + _ellipse.Y, _ellipse.Width, _ellipse.Height, PaintMode.FillStroke);
      } else {
        // calculate the center of rotation
        Obmevel.Graphics.Point c = _ellipse.GetCenter();
        graphics.SaveState();
        graphics.Rotate(x + c.X, y + c.Y, _ellipse.Angle);
        graphics.DrawEllipse(x + _ellipse.X, y + _ellipse.Y, _ellipse.Width, _ellipse.Height, PaintMode.FillStroke);
        graphics.RestoreState();
      }
    }
  }
}
