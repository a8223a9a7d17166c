using System;
using Obmevel.Report.Shapes;
using Obmevel.Report.Projection;
using Obmevel.Graphics;
using Obmevel;

namespace Obmevel.Report.Projection.Shapes {
  /// <summary>
  /// The area on the page is output from the path
  /// </summary>
  internal class PathArea: Area {
    private Obmevel.Report.Shapes.Path _path;
    
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="path">The path, represents the frozen contour.</param>
    public PathArea(Obmevel.Report.Shapes.Path path): base() {
      _path = path;
    }
    /// <summary>
    /// Every command point is shifted by the scene origin, so the path is stored relative to the
    /// scene.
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
      graphics.Pen = _path.Pen;
      graphics.Brush = _path.Brush;
      // begin forming
      graphics.StartShape(PaintMode.FillStroke);
      // drawing
      foreach (Obmevel.Graphics.Path.ICommand command in _path.Data.Commands) {
        // Each cast relies on the command's Type matching its class. Command types not listed here
        // are skipped.
        switch (command.Type) {
        case Obmevel.Graphics.Path.CommandType.MoveTo:
          Obmevel.Graphics.Path.MoveToCommand mt = ((Obmevel.Graphics.Path.MoveToCommand) command);
          graphics.MoveTo(x + mt.X, y + mt.Y);
        break;
        case Obmevel.Graphics.Path.CommandType.LineTo:
          Obmevel.Graphics.Path.LineToCommand lt = ((Obmevel.Graphics.Path.LineToCommand) command);
          graphics.LineTo(x + lt.X, y + lt.Y);
        break;
        case Obmevel.Graphics.Path.CommandType.CurveTo:
          Obmevel.Graphics.Path.CurveToCommand ct = ((Obmevel.Graphics.Path.CurveToCommand) command);
          graphics.CurveTo(x + ct.X1, y + ct.Y1, x + ct.X2, y + ct.Y2, x + ct.X3, y + ct.Y3);
        break;
        case Obmevel.Graphics.Path.CommandType.ClosePath:
          graphics.ClosePath();
        break;
        }
      }
      // end of formation
      graphics.EndShape();
    }
  }
}
