/*
 * Named dash patterns a pen can use, from Solid to DashDotDot.
 */
namespace Obmevel.Graphics
{
	public enum DashStyle
	{
		Solid,
		Dash,
		Dot,
		DashDot,
		DashDotDot
	}
}
