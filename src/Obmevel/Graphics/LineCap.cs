/*
 * Named line end styles: Flat, Round and Square.
 */
namespace Obmevel.Graphics
{
	public enum LineCap
	{
		Flat,
		Round,
		Square
	}
}
