/*
 * Draws index entries. ItemArea writes an item caption followed by a hyperlinked page number for
 * each of its targets, and MarkerArea draws a single alphabet letter aligned within the scene.
 * Both set the font, brush and character spacing from a style before drawing.
 */
using System;
using Obmevel.Graphics;

namespace Obmevel.Report.Projection.Index
{
  internal class ItemArea : Area
  {
    private Obmevel.Report.Index.Item _item;

    public ItemArea(Obmevel.Report.Index.Item item)
    {
      _item = item;
    }

    public override void Draw(IGraphics graphics)
    {
      if (_width <= 0 || _height <= 0) return;

      Obmevel.Report.Text.Style style = _item.Level.Style;
      graphics.Font = style.Font;
      graphics.Brush = style.Brush;
      graphics.CharSpacing = style.CharSpacing;

      Point p = ClientToView(0, 0);
      float x = p.X + _scene.Left;
      float y = p.Y + _scene.Top;

      // The caption is placed at the scene origin; the calls without coordinates that follow
      // continue from where the text ended.
      graphics.DrawString(x, y, _item.Caption);
      graphics.DrawString(" ");

      // One fewer separator than targets. With 3 targets, ", " follows only the first two page
      // numbers.
      int separators = _item.Targets.Count - 1;
      foreach (Obmevel.Report.Targets.Target target in _item.Targets)
      {
        Destination destination = target.Destination;
        // Each page number is wrapped in its own hyperlink to the target's page and position.
        graphics.StartHyperlink(destination.Page.AbsoluteIndex, destination.X, destination.Y);
        graphics.DrawString(destination.Page.FormattedNumber());
        graphics.EndHyperlink();
        if (separators > 0)
        {
          graphics.DrawString(", ");
          separators--;
        }
      }
    }
  }

  internal class MarkerArea : Area
  {
    private Obmevel.Report.Index.Marker _marker;

    public MarkerArea(Obmevel.Report.Index.Marker marker)
    {
      _marker = marker;
    }

    public override void Draw(IGraphics graphics)
    {
      if (_width <= 0 || _height <= 0) return;

      Obmevel.Report.Text.Style style = _marker.Index.Alphabet.Style;
      graphics.Font = style.Font;
      graphics.Brush = style.Brush;
      graphics.CharSpacing = style.CharSpacing;

      Point p = ClientToView(0, 0);
      float x = p.X + _scene.Left;
      float y = p.Y + _scene.Top;
      // Left alignment, or any value not listed, keeps x at the scene's left edge.
      switch (_marker.Index.Alphabet.Alignment)
      {
        case AlphabetAlignment.Center:
          // For example, with a scene 20 wide and a letter 8 wide, x moves right by 6.
          x += (_scene.Width - graphics.CharWidth(_marker.Letter)) / 2.0F;
          break;
        case AlphabetAlignment.Right:
          x += (_scene.Width - graphics.CharWidth(_marker.Letter));
          break;
      }

      graphics.DrawString(x, y, _marker.Letter.ToString());
    }
  }
}
