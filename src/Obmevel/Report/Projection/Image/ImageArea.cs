/*
 * Draws an image scaled into an area's scene, inside the area's clip, background and borders,
 * which are skipped for fake areas. With keepRatio, the height comes from the image's aspect ratio
 * and the scene width. OffsetY shifts the image vertically.
 */
using Obmevel.Graphics;

namespace Obmevel.Report.Projection.Image
{
  internal class ImageArea : Area
  {
    private Obmevel.Graphics.Image _image;
    private Color _transparentColor;
    private float _alpha;
    private float _offsetY;
    private bool _keepRatio;

    public ImageArea(Obmevel.Graphics.Image image, Color transparentColor, float alpha, bool keepRatio)
    {
      _image = image;
      _transparentColor = transparentColor;
      _alpha = alpha;
      _keepRatio = keepRatio;
    }

    public float OffsetY
    {
      get { return _offsetY; }
      set { _offsetY = value; }
    }

    public override void Draw(IGraphics graphics)
    {
      if (_width <= 0 || _height <= 0) return;

      Point p = ClientToView(0, 0);
      float x = p.X;
      float y = p.Y;

      // Manifest bounds
      if (!_fake)
      {
        graphics.SaveState();
        ClipBounds(graphics, x, y, _width, _height, _borders);
        DrawBackground(graphics, x, y, _width, _height, _background);
      }

      // Draw image
      if (_image.Width > 0 && _image.Height > 0)
      {
        float dx = x + _scene.Left;
        float dy = y + _scene.Top;
        float w = _scene.Width;
        float h = _scene.Height;

        // For example, a 200x100 image in a scene 150 wide gets h = (100 / 200) * 150 = 75; the
        // scene height is ignored.
        if (_keepRatio) h = ((float)_image.Height / (float)_image.Width) * w;

        // Alpha is passed only when it lies strictly between 0 and 1. Otherwise the overload
        // without alpha is used.
        if (_alpha > 0 && _alpha < 1)
          graphics.DrawImage(_image, dx, dy + _offsetY, w, h, _transparentColor, _alpha);
        else
          graphics.DrawImage(_image, dx, dy + _offsetY, w, h, _transparentColor);
      }

      if (!_fake)
      {
        DrawBorders(graphics, x, y, _width, _height, _borders);
        graphics.RestoreState();
      }
    }
  }
}
