using System;

namespace Obmevel.Graphics
{
  /// <summary>
  /// Bridge from System.Drawing.Graphics calls to an IGraphics (used by Report.Canvas.CreateGraphics).
  /// GDI+ offers no hook to route a Graphics' drawing elsewhere short of recording an EMF and
  /// playing its records back, which Mono's libgdiplus does not do; so this build refuses the call.
  /// </summary>
  internal static class GraphicsProxy
  {
    public static System.Drawing.Graphics CreateGraphics(IGraphics graphics)
    {
      if (graphics == null)
        throw new ArgumentNullException("graphics");

      throw new NotSupportedException("Canvas.CreateGraphics (a GDI+ bridge to the canvas) is not in this build");
    }
  }
}
