namespace Obmevel.PDF
{
	partial class AxialShading
	{
		// The axis: from (X, Y) to (X + Width, Y + Height)
		private Obmevel.Graphics.Rectangle _rectangle;
		/// <summary>
		/// Colors along the axis. Document passes the brush's completed blend here.
		/// </summary>
		private GradientFunction _function;
	}
}
