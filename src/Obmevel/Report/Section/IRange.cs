/*
 * Declares a pair of read-write integers, Start and End, as returned by IDecoration.AddRange.
 */
namespace Obmevel.Report.Section
{
	public interface IRange
	{
		int Start { get; set; }
		int End { get; set; }
	}
}
