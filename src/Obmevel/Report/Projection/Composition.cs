using System;
using System.Collections.Generic;
using Obmevel.Graphics;

namespace Obmevel.Report.Projection
{
  /// <summary>
  /// Complex area that contains other areas
  /// </summary>
  internal partial class Composition : Area
  {
    /// <summary>
    /// Height already used inside the scene; ResidualHeight is whatever remains below it.
    /// </summary>
    protected float _activeHeight;
    /// <summary>
    /// SaveScene pushes onto this stack and RestoreScene pops from it.
    /// </summary>
    protected Stack<Scene> _scenes;
    protected AreaCollection _content;

    public Composition()
    {
      _scenes = new Stack<Scene>();
      _content = new AreaCollection();
      _markers = new Stack<Composition.Marker>();
    }

    /// <summary>
    /// Get the content areas
    /// </summary>
    public AreaCollection Content
    {
      get { return _content; }
    }

    /// <summary>
    /// Get or set the normal scene height
    /// </summary>
    public float ActiveHeight
    {
      get { return _activeHeight; }
      set { _activeHeight = value; }
    }

    /// <summary>
    /// Get the free space at the bottom of the scene
    /// </summary>
    public float ResidualHeight
    {
      // Example: a scene 100 high with 30 used leaves 70 free.
      get { return _scene.Height - _activeHeight; }
    }

    /// <summary>
    /// Get or set the 'empty' flag
    /// </summary>
    public override bool Empty
    {
      get
      {
        // The explicit flag wins. Otherwise the composition is empty only when every child is
        // empty, so having no children also counts as empty.
        if (_empty) return true;
        foreach (Obmevel.Report.Projection.Area area in _content)
        {
          if (!area.Empty) return false;
        }
        return true;
      }
      set { _empty = value;}
    }

    /// <summary>
    /// Save current scene and create a new one sized to the previous
    /// </summary>
    public void SaveScene()
    {
      // The current scene is kept on the stack and replaced by a new Scene with the same bounds,
      // so later changes do not touch the saved one.
      _scenes.Push(_scene);
      _scene = new Scene(_scene.Left, _scene.Top, _scene.Width, _scene.Height);
    }

    /// <summary>
    /// Restore the previous scene from the stack
    /// </summary>
    public void RestoreScene()
    {
      // A restore without a matching save is ignored and keeps the current scene.
      if (_scenes.Count > 0) _scene = _scenes.Pop();
    }

    /// <summary>
    /// Mark the current composition layout to enable save-restore operations
    /// </summary>
    public void Mark()
    {
      // Records the content count and used height so Rollback can discard what is added after this
      // point.
      _markers.Push(new Marker(_content.Count, _activeHeight));
    }

    /// <summary>
    /// Restore marked layout
    /// </summary>
    public void Rollback()
    {
      // A rollback without a mark does nothing.
      if (_markers.Count == 0) return;
      Marker marker = _markers.Pop();
      // Drops every area appended since the mark. Example: marked at 3 areas, now 5, so the 2
      // areas from index 3 are removed. Areas before the mark must still be in place.
      _content.RemoveRange(marker.Index, (_content.Count - marker.Index));
      _activeHeight = marker.ActiveHeight;
    }

    /// <summary>
    /// Renders the composition content
    /// </summary>
    public override void Draw(IGraphics graphics)
    {
      // A zero or negative size draws nothing.
      if (_width <= 0 || _height <= 0) return;

      Point p = ClientToView(0, 0);
      float x = p.X;
      float y = p.Y;

      // Manifest bounds
      if (!_fake)
      {
        // Paired with the RestoreState at the end. A fake composition skips clipping, background
        // and borders and draws only its children.
        graphics.SaveState();
        ClipBounds(graphics, x, y, _width, _height, _borders);
        DrawBackground(graphics, x, y, _width, _height, _background);
      }

      // Draw content
      foreach (Obmevel.Report.Projection.Area area in _content)
      {
        // A rotated child gets its own saved state so the rotation does not carry over to later
        // siblings. It pivots on the child's top-left corner in view coordinates.
        if (area.RotationAngle == 0)
        {
          area.Draw(graphics);
        }
        else
        {
          graphics.SaveState();
          graphics.Rotate(x + area.Left, y + area.Top, area.RotationAngle);
          area.Draw(graphics);
          graphics.RestoreState();
        }
      }

      if (!_fake)
      {
        // Render borders
        DrawBorders(graphics, x, y, _width, _height, _borders);

        // Restore default graphic configuration
        graphics.RestoreState();
      }
    }

    /// <summary>
    /// In a horizontal layout the areas are placed in a row and the leftover width is shared by
    /// alignment. In a vertical layout each area is aligned on its own within the scene width.
    /// </summary>
    public static void AlignHorizontal(Composition composition, ContentAlignment alignment, Layout layout)
    {
      int total = composition.Content.Count;
      if (total == 0) return;

      // Total space is divided between (total - 1) internal spaces
      if (layout == Layout.Vertical)
      {
        // Align all areas to their left inner boundaries
        float left = composition.Scene.Left;
        foreach (Obmevel.Report.Projection.Area area in composition.Content)
        {
          area.Left = left + area.Spacings.Left;
        }

        // Position in the center if required (division margins are the same)
        foreach (Obmevel.Report.Projection.Area area in composition.Content)
        {
          // Width available inside this area's spacings. Example: scene 200, spacings 10 and 10,
          // area 80 gives a center shift of (180 - 80) / 2 = 50.
          float width = composition.Scene.Width - area.Spacings.Left - area.Spacings.Right;
          switch (alignment.Horizontal)
          {
            case Alignment.Left:
              break;
            case Alignment.Center:
              area.Left += (width - area.Width) / 2.0f;
              break;
            case Alignment.Right:
              area.Left += (width - area.Width);
              break;
            case Alignment.Justify:
              break;
          }
        }
      }
      else
      {
        // Ends as the width left after all areas and their spacings. It is negative when the row
        // overflows, which moves Center and Right to the left.
        float total_eraser = composition.Scene.Width;
        float left = composition.Scene.Left;
        foreach (Obmevel.Report.Projection.Area area in composition.Content)
        {
          left += area.Spacings.Left;
          area.Left = left;
          left += (area.Width + area.Spacings.Right);
          total_eraser -= (area.Width + area.Spacings.Left + area.Spacings.Right);
        }
        // Justify splits the leftover across the gaps. Example: width 300 and three areas of 80
        // with no spacing leave 60, a gap of 30, and shifts of 0, 30 and 60. A single area is left
        // undivided and unmoved.
        if (alignment.Horizontal == Alignment.Justify && total > 1)
          total_eraser = (total_eraser / (total - 1));
        int index = 0;
        foreach (Obmevel.Report.Projection.Area area in composition.Content)
        {
          switch (alignment.Horizontal)
          {
            case Alignment.Left:
              // Left invariant
              break;
            case Alignment.Center:
              area.Left += (total_eraser / 2.0f);
              break;
            case Alignment.Right:
              area.Left += total_eraser;
              break;
            case Alignment.Justify:
              area.Left += (total_eraser * index); // "index" starts at 0, so 1st area is always unmoved
              break;
          }
          index++;
        }
      }
    }

    /// <summary>
    /// Same as AlignHorizontal with the axes swapped: a vertical layout stacks the areas and shares
    /// the leftover height.
    /// </summary>
    public static void AlignVertical(Composition composition, ContentAlignment alignment, Layout layout)
    {
      int total = composition.Content.Count;
      if (total == 0) return;

      // Total space is divided between (total - 1) internal spaces
      if (layout == Layout.Vertical)
      {
        float total_eraser = composition.Scene.Height;
        float top = composition.Scene.Top;
        foreach (Obmevel.Report.Projection.Area area in composition.Content)
        {
          top += area.Spacings.Top;
          area.Top = top;
          top += (area.Height + area.Spacings.Bottom);
          total_eraser -= (area.Height + area.Spacings.Top + area.Spacings.Bottom);
        }
        // Example: height 100 and two areas of 30 leave 40, so the second area moves down 40.
        if (alignment.Vertical == Alignment.Justify && total > 1)
          total_eraser = (total_eraser / (total - 1));
        int index = 0;
        foreach (Obmevel.Report.Projection.Area area in composition.Content)
        {
          switch (alignment.Vertical)
          {
            case Alignment.Top:
              break;
            case Alignment.Middle:
              area.Top += (total_eraser / 2.0f);
              break;
            case Alignment.Bottom:
              area.Top += total_eraser;
              break;
            case Alignment.Justify:
              area.Top += (total_eraser * index); // "index" starts at 0, so 1st area is always unmoved
              break;
          }
          index++;
        }
      }
      else
      {
        // Align all areas to inner top boundaries
        float top = composition.Scene.Top;
        foreach (Obmevel.Report.Projection.Area area in composition.Content)
        {
          area.Top = top + area.Spacings.Top;
        }

        // Position in the center or bottom if required (division margins are the same)
        foreach (Obmevel.Report.Projection.Area area in composition.Content)
        {
          // Height available inside this area's spacings, used the same way as the width in
          // AlignHorizontal.
          float height = composition.Scene.Height - area.Spacings.Top - area.Spacings.Bottom;
          switch (alignment.Vertical)
          {
            case Alignment.Top:
              break;
            case Alignment.Middle:
              area.Top += (height - area.Height) / 2.0f;
              break;
            case Alignment.Bottom:
              area.Top += (height - area.Height);
              break;
            case Alignment.Justify:
              break;
          }
        }
      }
    }
  }
}
