/*
 * Named line join styles: Miter, Round and Bevel.
 */
namespace Obmevel.Graphics
{
	public enum LineJoin
	{
		Miter,
		Round,
		Bevel
	}
}
