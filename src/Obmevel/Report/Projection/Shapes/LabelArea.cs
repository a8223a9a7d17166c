using System;
using Obmevel.Report.Shapes;
using Obmevel.Report.Projection;
using Obmevel.Graphics;
using Obmevel;

namespace Obmevel.Report.Projection.Shapes {
  /// <summary>
  /// Area text on the page
  /// </summary>
  internal class LabelArea: Area {
    private Label _label;
    
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="label">Text</param>
    public LabelArea(Label label): base() {
      _label = label;
    }
    public override void Draw(Obmevel.Graphics.IGraphics graphics) {
      // A null or empty text draws nothing.
      if (_width <= 0 || _height <= 0 || String.IsNullOrEmpty(_label.Text)) {
        return;
      }
      // translate the client coordinates to the absolute coordinates of the view
      Obmevel.Graphics.Point p = this.ClientToView(0, 0);
      // scene offset + client offset
      float x = p.X + _scene.Left;
      float y = p.Y + _scene.Top;
      graphics.Font = _label.Font;
      graphics.Brush = _label.Brush;
      // simplified output for text without turning
      if (_label.Angle == 0) {
        graphics.DrawString(x + _label.X, y + _label.Y, _label.Text);
      } else {
        // draw rotated text
        graphics.SaveState();
        // The pivot is the text's anchor point, not its center, so the text turns around its
        // start.
        graphics.Rotate(x + _label.X, y + _label.Y, _label.Angle);
        graphics.DrawString(x + _label.X, y + _label.Y, _label.Text);
        graphics.RestoreState();
      }
    }
  }
}
