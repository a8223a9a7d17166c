/*
 * Prepend or Append, the two orders in which a matrix is combined.
 */
namespace Obmevel.Graphics
{
	public enum MatrixOrder
	{
		Prepend,
		Append
	}
}
