using Obmevel.Report.Projection;
using Obmevel.Graphics;

namespace Obmevel.Report.Projection.Rule {
  /// <summary>
  /// Area of the horizontal dividing line on the page
  /// </summary>
  internal class RuleArea: Area {
    private Obmevel.Report.Rule _rule;
    
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="rule">Rule</param>
    public RuleArea(Obmevel.Report.Rule rule): base() {
      _rule = rule;
    }
    public override void Draw(Obmevel.Graphics.IGraphics graphics) {
      if (_width <= 0 || _height <= 0) {
        return;
      }
      // Saved because the pen is replaced, and restored after the line is drawn.
      graphics.SaveState();
      // translate the client coordinates to the absolute coordinates of the view
      Obmevel.Graphics.Point p = this.ClientToView(0, 0);
      // scene offset + client offset
      float x1 = p.X + _scene.Left;
      float y1 = p.Y + _scene.Top + _rule.Pen.Width / 2;
      // The rule spans the full scene width.
      float x2 = x1 + _scene.Width;
      float y2 = y1;
      // drawing a dividing line
      graphics.Pen = _rule.Pen;
      graphics.DrawLine(x1, y1, x2, y2);
      graphics.RestoreState();
    }
  }
}
