using Obmevel.Report.Shapes;
using Obmevel.Report.Projection;
using Obmevel.Graphics;

namespace Obmevel.Report.Projection.Shapes {
  /// <summary>
  /// The area contains data from a rectangle on a page
  /// </summary>
  internal class RectangleArea: Area {
    private Obmevel.Report.Shapes.Rectangle _rectangle;
    
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="rectangle">Rectangle</param>
    public RectangleArea(Obmevel.Report.Shapes.Rectangle rectangle): base() {
      _rectangle = rectangle;
    }
    public override void Draw(Obmevel.Graphics.IGraphics graphics) {
      if (_width <= 0 || _height <= 0) {
        return;
      }
      // translate the client coordinates to the absolute coordinates of the view
      Obmevel.Graphics.Point p = this.ClientToView(0, 0);
      // scene offset + client offset
      float x = p.X + _scene.Left;
      float y = p.Y + _scene.Top;
      graphics.Pen = _rectangle.Pen;
      graphics.Brush = _rectangle.Brush;
      float rh;
      // simplified output for rectangles without rotation
      if (_rectangle.Angle == 0) {
        // The corner size given to DrawRoundRect is twice Radius, so a Radius of 5 passes 10 for
        // both corner values; a Radius of 0 draws square corners.
        rh = (_rectangle.Radius * 2);
        if (rh == 0) {
          graphics.DrawRectangle(x + _rectangle.X, y + _rectangle.Y, _rectangle.Width, _rectangle.Height, PaintMode.FillStroke);
        } else {
          // drawing a rounded rectangle
          graphics.DrawRoundRect(x + _rectangle.X, y + _rectangle.Y, _rectangle.Width, _rectangle.Height, rh, rh, PaintMode.FillStroke);
        }
      } else {
        // calculate the center of rotation
        Obmevel.Graphics.Point c = _rectangle.GetCenter();
        // The rotation changes the graphics state, so it is saved here and restored after drawing;
        // without this, later areas would also be rotated.
        graphics.SaveState();
        // turn to the center
        graphics.Rotate(x + c.X, y + c.Y, _rectangle.Angle);
        // The corner size is twice Radius, as in the unrotated branch.
        rh = (_rectangle.Radius * 2);
        if (rh == 0) {
          graphics.DrawRectangle(x + _rectangle.X, y + _rectangle.Y, _rectangle.Width, _rectangle.Height, PaintMode.FillStroke);
        } else {
          // rotated rounded rectangle
          graphics.DrawRoundRect(x + _rectangle.X, y + _rectangle.Y, _rectangle.Width, _rectangle.Height, rh, rh, PaintMode.FillStroke);
        }
        graphics.RestoreState();
      }
    }
  }
}
