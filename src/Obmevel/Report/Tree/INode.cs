/*
 * Declares a tree node with a get-only Caption, float Indent and Interval, Lines, a KeepSolid
 * flag, and AddNode, which returns a child INode so nodes can nest.
 */
namespace Obmevel.Report.Tree
{
	public interface INode
	{
		ICaption Caption { get; }

		float Indent { get; set; }
		float Interval { get; set; }

		Lines Lines { get; set; }

		bool KeepSolid { get; set; }

		INode AddNode();
	}
}
