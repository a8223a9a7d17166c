/*
 * Three named quality levels: Low, Medium and High.
 */
namespace Obmevel.Graphics
{
	public enum Quality
	{
		Low,
		Medium,
		High
	}
}
