/*
 * Draws a metafile inside an area. The area is clipped and its background painted, the metafile is
 * played back at the scene origin using its active scale and the report's font mapper, and the
 * borders are drawn over it.
 */
using Obmevel.Graphics;

namespace Obmevel.Report.Projection.Metafile
{
  internal class MetafileArea : Area
  {
    private Obmevel.Report.Metafile _metafile;

    public MetafileArea(Obmevel.Report.Metafile metafile)
    {
      _metafile = metafile;
    }

    public override void Draw(IGraphics graphics)
    {
      if (_width <= 0 || _height <= 0) return;

      // Manifest bounds
      graphics.SaveState();
      Point p = ClientToView(0, 0);
      float x = p.X;
      float y = p.Y;
      ClipBounds(graphics, x, y, _width, _height, _borders);
      DrawBackground(graphics, x, y, _width, _height, _background);

      // Draw scene
      float sx = x + _scene.Left;
      float sy = y + _scene.Top;
      // The scene position is passed directly rather than through a translation, so no extra
      // graphics state is saved.
      _metafile.Value.Playback(graphics, sx, sy, _metafile.ActiveScale, _metafile.Report.FontMapper);

      DrawBorders(graphics, x, y, _width, _height, _borders);
      graphics.RestoreState();
    }
  }
}
