namespace Obmevel.WMF
{
  using Obmevel.Graphics;

  /// <summary>
  /// Device context state of a metafile playback that the object records read.
  /// </summary>
  internal class State
  {
    private ushort _backMode = (ushort)BkMode.Opaque;
    private Color _backColor = Colors.White;
    private float _scaleY = 1.0f;
    private float _extentY = 1.0f;

    public ushort BackMode
    {
      get { return _backMode; }
      set { _backMode = value; }
    }

    public Color BackColor
    {
      get { return _backColor; }
      set { _backColor = value; }
    }

    public float ScaleY
    {
      get { return _scaleY; }
      set { _scaleY = value; }
    }

    public float ExtentY
    {
      get { return _extentY; }
      set { _extentY = value; }
    }
  }
}
