/*
 * Fields of a radial shading: centre, radius, focus point and gradient function.
 */
namespace Obmevel.PDF
{
	partial class RadialShading
	{
		private Obmevel.Graphics.Point _center;
		private float _radius;
		private Obmevel.Graphics.Point _focus;
		private GradientFunction _function;
	}
}
