/*
 * Lays out and draws one list item as a composition with an optional bullet. ResetScene narrows
 * the scene by the list's bullet indent, which leaves room at the left. Draw puts the bullet at
 * the area's left edge, level with the first content area, before drawing that area and the rest.
 * It draws no clip, background or borders itself.
 */
using System;
using System.Collections.Generic;

using Obmevel.Graphics;
using Obmevel.Report.List;

namespace Obmevel.Report.Projection.List
{
  internal class ItemComposition : Composition
  {
    private Item _item;
    private bool _showBullet;

    public ItemComposition(Item item)
    {
      _item = item;
    }

    public bool ShowBullet
    {
      get { return _showBullet; }
      set { _showBullet = value; }
    }

    public override void ResetScene()
    {
      base.ResetScene();
      // Shifting the left edge right and reducing the width by the same indent keeps the right
      // edge where the base scene put it.
      _scene.Left += _item.List.Bullets.Indent;
      _scene.Width -= _item.List.Bullets.Indent;
    }

    public override void Draw(IGraphics graphics)
    {
      if (_width <= 0 || _height <= 0) return;

      Point p = ClientToView(0, 0);
      float x = p.X;
      float y = p.Y;

      bool first = true;
      foreach (Obmevel.Report.Projection.Area area in _content)
      {
        if (first && _showBullet)
        {
          // The bullet uses the area's left edge rather than the scene's, so it sits inside the
          // indent.
          float ix = x;
          float iy = y + area.Top;
          // For example, Index 0 with StartNumber 1 gives 1.
          int number = _item.Index + _item.List.StartNumber;
          DrawBullet(graphics, _item.List.Bullets, ix, iy, number);
          first = false;
        }
        area.Draw(graphics);
      }
    }

    /// <summary>
    /// Symbol bullets draw one fixed character and return. Numbered bullets format the number
    /// through the template.
    /// </summary>
    private static void DrawBullet(IGraphics graphics, Bullets bullets, float x, float y, int number)
    {
      graphics.Font = bullets.Style.Font;
      graphics.Brush = bullets.Style.Brush;

      x += bullets.OffsetX;
      y += bullets.OffsetY;
      int symbol = 0;
      switch (bullets.Type)
      {
        case BulletType.BlackCircle:
          symbol = 9679;
          break;
        case BulletType.WhiteCircle:
          symbol = 9675;
          break;
        case BulletType.BlackSquare:
          symbol = 9632;
          break;
        case BulletType.WhiteSquare:
          symbol = 9633;
          break;
        case BulletType.Asterisk:
          symbol = 42;
          break;
        case BulletType.Custom:
          // A Custom glyph of 0 or less draws no symbol, matches no label case, and ends up
          // drawing an empty string.
          symbol = bullets.Glyph;
          break;
      }
      if (symbol > 0)
      {
        graphics.DrawString(x, y, ((char)symbol).ToString());
        return;
      }

      string label = "";
      switch (bullets.Type)
      {
        case BulletType.Decimal:
          // bullets.Template receives the number's text as its first format argument.
          label = String.Format(bullets.Template, number.ToString());
          break;
        case BulletType.SmallLetters:
          label = String.Format(bullets.Template, Utils.Converter.ToLetterNumber(number));
          break;
        case BulletType.BigLetters:
          label = String.Format(bullets.Template, Utils.Converter.ToLetterNumber(number).ToUpper());
          break;
        case BulletType.SmallRoman:
          label = String.Format(bullets.Template, Utils.Converter.ToRomanNumber(number));
          break;
        case BulletType.BigRoman:
          label = String.Format(bullets.Template, Utils.Converter.ToRomanNumber(number).ToUpper());
          break;
      }
      graphics.DrawString(x, y, label);
    }
  }
}
