using Obmevel.Report.Shapes;
using Obmevel.Report.Projection;
using Obmevel.Graphics;
using Obmevel;

namespace Obmevel.Report.Projection.Shapes {
  /// <summary>
  /// The area on the page outputs from the line segment
  /// </summary>
  internal class LineArea: Area {
    private Line _line;
    
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="line">Straight</param>
    public LineArea(Line line): base() {
      _line = line;
    }
    /// <summary>
    /// Both endpoints are relative to the scene origin.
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
      graphics.Pen = _line.Pen;
      // drawing the line segment
      graphics.DrawLine(x + _line.X1, y + _line.Y1, x + _line.X2, y + _line.Y2);
    }
  }
}
