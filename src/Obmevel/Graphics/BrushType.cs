/*
 * Names the eight kinds of brush, one for each brush class.
 */
namespace Obmevel.Graphics
{
	public enum BrushType
	{
		SolidColor,
		Hatch,
		LinearGradient,
		LinearGradientDirect,
		RadialGradient,
		RadialGradientDirect,
		Texture,
		TextureDirect
	}
}
