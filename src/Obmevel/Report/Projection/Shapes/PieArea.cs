using Obmevel.Report.Shapes;
using Obmevel.Report.Projection;
using Obmevel.Graphics;
using Obmevel;

namespace Obmevel.Report.Projection.Shapes {
  /// <summary>
  /// Pie area on the page
  /// </summary>
  internal class PieArea: Area {
    private Pie _pie;
    
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="pie">Pie</param>
    public PieArea(Pie pie): base() {
      _pie = pie;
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
      graphics.Pen = _pie.Pen;
      graphics.Brush = _pie.Brush;
      // simplified output for pies without reversal
      if (_pie.Angle == 0) {
        // With no rotation the pie is drawn straight away, without saving and restoring the
        // graphics state.
        graphics.DrawPie(x + _pie.X, y + _pie.Y, _pie.Width, _pie.Height, _pie.StartAngle, _pie.EndAngle, PaintMode.FillStroke);
      } else {
        // calculate the center of rotation
        Obmevel.Graphics.Point c = _pie.GetCenter();
        // The rotation changes the graphics state, so it is saved here and restored after drawing;
        // without this, later areas would also be rotated.
        graphics.SaveState();
        graphics.Rotate(x + c.X, y + c.Y, _pie.Angle);
        graphics.DrawPie(x + _pie.X, y + _pie.Y, _pie.Width, _pie.Height, _pie.StartAngle, _pie.EndAngle, PaintMode.FillStroke);
        graphics.RestoreState();
      }
    }
  }
}
