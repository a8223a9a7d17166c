/*
 * Fields of a tree pattern: one node pattern, holding indent, interval, lines and a caption
 * pattern with layout, alignment and box settings.
 */
namespace Obmevel.Report.Tree
{
	public partial class Pattern
	{
		private NodePattern _node;

		public partial class CaptionPattern
		{
			private Layout _layout;
			private ContentAlignment _alignment;
			private Borders _borders;
			private Spacings _spacings;
			private Paddings _paddings;
			private Background _background;
		}

		public partial class NodePattern
		{
			private CaptionPattern _caption;
			private float _indent;
			private float _interval;
			private Lines _lines;
		}
	}
}
