/*
 * Renders a report canvas inside a layout area by replaying its recorded drawing stream. Draw
 * clips to the area and paints its background, moves the graphics origin to the inner scene,
 * passes the canvas stream to Playback, and then draws the borders over the result. Playback reads
 * one instruction byte at a time, reads that instruction's operands in a fixed order, and forwards
 * them to the matching IGraphics call. Fonts, brushes, pens and images arrive as indices into the
 * owning report's collections. Attribute, clip and transform changes build up on the graphics
 * object as the stream is replayed.
 */
using System;
using Obmevel.Graphics;

namespace Obmevel.Report.Projection.Canvas
{
  internal class CanvasArea : Area
  {
    /// <summary>
    /// Holds the canvas whose Stream and Report are read again on every Draw.
    /// </summary>
    private Obmevel.Report.Canvas _canvas;

    public CanvasArea(Obmevel.Report.Canvas canvas)
    {
      _canvas = canvas;
    }

    public override void Draw(IGraphics graphics)
    {
      // A zero or negative width or height draws nothing, and no graphics state is saved.
      if (_width <= 0 || _height <= 0) return;

      // Manifest bounds
      graphics.SaveState();
      // The view position of the area's top-left corner; every later coordinate is offset from it.
      Point p = ClientToView(0, 0);
      float x = p.X;
      float y = p.Y;
      // Clipping is set before the background and the playback, so both are drawn under it.
      ClipBounds(graphics, x, y, _width, _height, _borders);
      DrawBackground(graphics, x, y, _width, _height, _background);

      // Draw scene
      float sx = x + _scene.Left;
      // The scene offsets are relative to the area, so they are added to the area's view position.
      float sy = y + _scene.Top;
      graphics.SaveState();
      // The recorded coordinates are measured from the scene origin. For example, an area at view
      // (100, 50) with scene left 5 and top 10 draws stream point (0, 0) at (105, 60).
      graphics.Translate(sx, sy);
      Playback(graphics, _canvas.Stream, _canvas.Report);
      // Removes the translation and any attributes the playback set before the borders are drawn.
      graphics.RestoreState();

      // Borders are drawn after the content so they paint over it, in untranslated area
      // coordinates.
      DrawBorders(graphics, x, y, _width, _height, _borders);
      // Pairs with the SaveState made before the clip, which drops the area clip.
      graphics.RestoreState();
    }

    /// <summary>
    /// Decodes the stream instruction by instruction. Each case must read exactly the operands the
    /// writer emitted, in the same order, or every later byte is misread.
    /// </summary>
    private static void Playback(IGraphics graphics, System.IO.Stream stream, Report report)
    {
      Obmevel.Report.Canvas.Reader reader = new Obmevel.Report.Canvas.Reader(stream);
      // Rewinds the stream so each call replays from the first instruction, wherever an earlier
      // read or write left the position.
      reader.Stream.Position = 0;
      while (true)
      {
        int instruction = reader.ReadByte();
        // ReadByte returns -1 at the end of the stream, which ends the playback. A byte that
        // matches no case below is skipped, and no operands are read for it.
        if (instruction == -1) break;

        switch (instruction)
        {
          /* Attributes
           */
          case (int)Obmevel.Report.Canvas.Instruction.SetFont:
            // The operand is an index into report.Fonts; brushes and pens use the same scheme, and
            // the Reset instructions set the attribute to null.
            graphics.Font = report.Fonts[reader.ReadInt()];
            break;
          case (int)Obmevel.Report.Canvas.Instruction.ResetFont:
            graphics.Font = null;
            break;

          case (int)Obmevel.Report.Canvas.Instruction.SetBrush:
            graphics.Brush = report.Brushes[reader.ReadInt()];
            break;
          case (int)Obmevel.Report.Canvas.Instruction.ResetBrush:
            graphics.Brush = null;
            break;

          case (int)Obmevel.Report.Canvas.Instruction.SetPen:
            graphics.Pen = report.Pens[reader.ReadInt()];
            break;
          case (int)Obmevel.Report.Canvas.Instruction.ResetPen:
            graphics.Pen = null;
            break;

          case (int)Obmevel.Report.Canvas.Instruction.SetTextPosition:
            float tx = reader.ReadFloat();
            float ty = reader.ReadFloat();
            graphics.TextPosition = new Point(tx, ty);
            break;

          case (int)Obmevel.Report.Canvas.Instruction.SetCharSpacing:
            graphics.CharSpacing = reader.ReadFloat();
            break;

          case (int)Obmevel.Report.Canvas.Instruction.SetAlternateFill:
            graphics.AlternateFill = reader.ReadBoolean();
            break;

          /* Clip and transform
           */
          case (int)Obmevel.Report.Canvas.Instruction.Clip:
            float cx = reader.ReadFloat();
            float cy = reader.ReadFloat();
            float cw = reader.ReadFloat();
            float ch = reader.ReadFloat();
            // SaveClip adds a clip rectangle and ResetClip later restores the previous clip, so
            // the two instructions are expected in pairs.
            graphics.SaveClip(cx, cy, cw, ch);
            break;
          case (int)Obmevel.Report.Canvas.Instruction.ResetClip:
            graphics.RestoreClip();
            break;

          case (int)Obmevel.Report.Canvas.Instruction.SaveState:
            graphics.SaveState();
            break;
          case (int)Obmevel.Report.Canvas.Instruction.RestoreState:
            graphics.RestoreState();
            break;

          case (int)Obmevel.Report.Canvas.Instruction.Transform:
            float m11 = reader.ReadFloat();
            float m21 = reader.ReadFloat();
            float m12 = reader.ReadFloat();
            float m22 = reader.ReadFloat();
            float dx = reader.ReadFloat();
            float dy = reader.ReadFloat();
            // The six floats are read as m11, m21, m12, m22, dx, dy, and that order must match the
            // writer.
            graphics.Transform(new Matrix(m11, m21, m12, m22, dx, dy));
            break;

          /* Basic graphics
           */
          case (int)Obmevel.Report.Canvas.Instruction.Anchor:
            string name = reader.ReadString();
            // A leading '#' marks an internal link to a page or a named target. Any other string
            // is passed through as an external hyperlink.
            if (name[0] == '#')
            {
              name = name.Substring(1);

              // Page-based anchor: #Page:<page index>[:<x>:<y>]
              // Page index is relative (one-based), X and Y can be dots or inches
              if (name.StartsWith("Page:"))
              {
                // The text after "Page:" is split into one to three fields: page, then either y
                // alone or x and y.
                string[] to = Utils.Converter.Split(name.Substring(5));
                // Defaults are page 1 at (0, 0). Any field count other than 1, 2 or 3 keeps them.
                int index = 1;
                float px = 0.0f;
                float py = 0.0f;
                switch (to.Length)
                {
                  case 1:
                    index = Utils.Converter.ToInt(to[0]);
                    break;
                  case 2:
                    index = Utils.Converter.ToInt(to[0]);
                    // With two fields, the second one is the vertical offset; x stays 0.
                    py = Utils.Converter.ToPoints(to[1]);
                    break;
                  case 3:
                    index = Utils.Converter.ToInt(to[0]);
                    px = Utils.Converter.ToPoints(to[1]);
                    py = Utils.Converter.ToPoints(to[2]);
                    break;
                }
                // The parsed index is one-based, so one is subtracted. For example, "#Page:3"
                // gives StartHyperlink(2, 0, 0).
                graphics.StartHyperlink(index - 1, px, py);
              }
              else
              {
                // Target-based anchor: #<name>
                Targets.Target target = report.GetTarget(name);
                // An unknown target name goes straight to the next instruction, and no hyperlink
                // is started.
                if (target == null) continue;
                graphics.StartHyperlink(target.Destination.Page.AbsoluteIndex, target.Destination.X, target.Destination.Y);
              }
            }
            else
            {
              // External anchor
              graphics.StartHyperlink(name);
            }
            break;
          case (int)Obmevel.Report.Canvas.Instruction.PageAnchor:
            // Unlike the "#Page:" form, this page number is passed on as read, with no one
            // subtracted.
            int page = reader.ReadInt();
            float x1 = reader.ReadFloat();
            float y1 = reader.ReadFloat();
            graphics.StartHyperlink(page, x1, y1);
            break;
          case (int)Obmevel.Report.Canvas.Instruction.PauseAnchor:
            graphics.PauseHyperlink();
            break;
          case (int)Obmevel.Report.Canvas.Instruction.ResumeAnchor:
            graphics.ResumeHyperlink();
            break;
          case (int)Obmevel.Report.Canvas.Instruction.EndAnchor:
            graphics.EndHyperlink();
            break;
          case (int)Obmevel.Report.Canvas.Instruction.HyperlinkArea:
            float hx = reader.ReadFloat();
            float hy = reader.ReadFloat();
            float hw = reader.ReadFloat();
            float hh = reader.ReadFloat();
            graphics.HyperlinkArea(hx, hy, hw, hh);
            break;

          case (int)Obmevel.Report.Canvas.Instruction.String:
            float ax = reader.ReadFloat();
            float ay = reader.ReadFloat();
            string text = reader.ReadString();
            graphics.DrawString(ax, ay, text);
            break;
          case (int)Obmevel.Report.Canvas.Instruction.Spacing:
            float spacing = reader.ReadFloat();
            graphics.DrawSpacing(spacing);
            break;
          case (int)Obmevel.Report.Canvas.Instruction.Rectangle:
            float rx = reader.ReadFloat();
            float ry = reader.ReadFloat();
            float rw = reader.ReadFloat();
            float rh = reader.ReadFloat();
            // The paint mode is stored as a single byte after the geometry; the other shape
            // instructions use the same layout.
            PaintMode rm = (PaintMode)reader.ReadByte();
            graphics.DrawRectangle(rx, ry, rw, rh, rm);
            break;
          case (int)Obmevel.Report.Canvas.Instruction.RoundRect:
            float rrx = reader.ReadFloat();
            float rry = reader.ReadFloat();
            float rrw = reader.ReadFloat();
            float rrh = reader.ReadFloat();
            float rext = reader.ReadFloat();
            float reyt = reader.ReadFloat();
            PaintMode rrm = (PaintMode)reader.ReadByte();
            graphics.DrawRoundRect(rrx, rry, rrw, rrh, rext, reyt, rrm);
            break;

          case (int)Obmevel.Report.Canvas.Instruction.Line:
            float lfx = reader.ReadFloat();
            float lfy = reader.ReadFloat();
            float ltx = reader.ReadFloat();
            float lty = reader.ReadFloat();
            graphics.DrawLine(lfx, lfy, ltx, lty);
            break;
          case (int)Obmevel.Report.Canvas.Instruction.Lines:
            // ReadPoints reads a whole point list in one call.
            graphics.DrawLines(reader.ReadPoints());
            break;
          case (int)Obmevel.Report.Canvas.Instruction.Polygon:
            Point[] points = reader.ReadPoints();
            PaintMode pm = (PaintMode)reader.ReadByte();
            graphics.DrawPolygon(points, pm);
            break;
          case (int)Obmevel.Report.Canvas.Instruction.Ellipse:
            float exc = reader.ReadFloat();
            float eyc = reader.ReadFloat();
            float erx = reader.ReadFloat();
            float ery = reader.ReadFloat();
            PaintMode em = (PaintMode)reader.ReadByte();
            graphics.DrawEllipse(exc, eyc, erx, ery, em);
            break;
          case (int)Obmevel.Report.Canvas.Instruction.Arc:
            float acx = reader.ReadFloat();
            float acy = reader.ReadFloat();
            float arx = reader.ReadFloat();
            float ary = reader.ReadFloat();
            float asa = reader.ReadFloat();
            float aa = reader.ReadFloat();
            PaintMode am = (PaintMode)reader.ReadByte();
            graphics.DrawArc(acx, acy, arx, ary, asa, aa, am);
            break;
          case (int)Obmevel.Report.Canvas.Instruction.Pie:
            float pcx = reader.ReadFloat();
            float pcy = reader.ReadFloat();
            float prx = reader.ReadFloat();
            float pry = reader.ReadFloat();
            float psa = reader.ReadFloat();
            float pa = reader.ReadFloat();
            PaintMode pm2 = (PaintMode)reader.ReadByte();
            graphics.DrawPie(pcx, pcy, prx, pry, psa, pa, pm2);
            break;
          case (int)Obmevel.Report.Canvas.Instruction.Chord:
            float ccx = reader.ReadFloat();
            float ccy = reader.ReadFloat();
            float crx = reader.ReadFloat();
            float cry = reader.ReadFloat();
            float csa = reader.ReadFloat();
            float ca = reader.ReadFloat();
            PaintMode cm = (PaintMode)reader.ReadByte();
            graphics.DrawChord(ccx, ccy, crx, cry, csa, ca, cm);
            break;
          case (int)Obmevel.Report.Canvas.Instruction.Curve:
            Point[] cpoints = reader.ReadPoints();
            float ctension = reader.ReadFloat();
            graphics.DrawCurve(cpoints, ctension);
            break;
          case (int)Obmevel.Report.Canvas.Instruction.ClosedCurve:
            Point[] cpoints2 = reader.ReadPoints();
            float cctension = reader.ReadFloat();
            PaintMode cctm = (PaintMode)reader.ReadByte();
            graphics.DrawClosedCurve(cpoints2, cctension, cctm);
            break;
          case (int)Obmevel.Report.Canvas.Instruction.Bezier:
            float bx1 = reader.ReadFloat();
            float by1 = reader.ReadFloat();
            float bx2 = reader.ReadFloat();
            float by2 = reader.ReadFloat();
            float bx3 = reader.ReadFloat();
            float by3 = reader.ReadFloat();
            float bx4 = reader.ReadFloat();
            float by4 = reader.ReadFloat();
            graphics.DrawBezier(bx1, by1, bx2, by2, bx3, by3, bx4, by4);
            break;
          case (int)Obmevel.Report.Canvas.Instruction.Beziers:
            Point[] points2 = reader.ReadPoints();
            PaintMode bm = (PaintMode)reader.ReadByte();
            graphics.DrawBeziers(points2, bm);
            break;

          case (int)Obmevel.Report.Canvas.Instruction.StartShape:
            // StartShape and EndShape bracket a path built from the MoveTo, LineTo, CurveTo and
            // ClosePath instructions in between.
            graphics.StartShape((PaintMode)reader.ReadByte());
            break;
          case (int)Obmevel.Report.Canvas.Instruction.MoveTo:
            float lx = reader.ReadFloat();
            float ly = reader.ReadFloat();
            graphics.MoveTo(lx, ly);
            break;
          case (int)Obmevel.Report.Canvas.Instruction.LineTo:
            float bx = reader.ReadFloat();
            float by = reader.ReadFloat();
            graphics.LineTo(bx, by);
            break;
          case (int)Obmevel.Report.Canvas.Instruction.CurveTo:
            float cx1 = reader.ReadFloat();
            float cy1 = reader.ReadFloat();
            float cx2 = reader.ReadFloat();
            float cy2 = reader.ReadFloat();
            float cx3 = reader.ReadFloat();
            float cy3 = reader.ReadFloat();
            graphics.CurveTo(cx1, cy1, cx2, cy2, cx3, cy3);
            break;
          case (int)Obmevel.Report.Canvas.Instruction.ClosePath:
            graphics.ClosePath();
            break;
          case (int)Obmevel.Report.Canvas.Instruction.EndShape:
            graphics.EndShape();
            break;

          case (int)Obmevel.Report.Canvas.Instruction.Image:
            Obmevel.Graphics.Image image = report.Images[reader.ReadInt()];
            float ix = reader.ReadFloat();
            float iy = reader.ReadFloat();
            float iwidth = reader.ReadFloat();
            float iheight = reader.ReadFloat();
            Color transparent = null;
            // A boolean flag tells whether a color follows. When it is false, no color is read and
            // transparent stays null.
            if (reader.ReadBoolean()) transparent = reader.ReadColor();
            // Alpha is read after the optional color in either case.
            float alpha = reader.ReadFloat();
            graphics.DrawImage(image, ix, iy, iwidth, iheight, transparent, alpha);
            break;
        }
      }
    }
  }
}
