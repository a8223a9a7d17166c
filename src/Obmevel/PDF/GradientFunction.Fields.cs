/*
 * Holds the colour blend of a gradient function.
 */
namespace Obmevel.PDF
{
	partial class GradientFunction
	{
		private Obmevel.Graphics.ColorBlend _blend;
	}
}
