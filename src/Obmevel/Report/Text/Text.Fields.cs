/*
 * Fields of a text's marker: a unit index and a line index.
 */
namespace Obmevel.Report.Text
{
	internal partial class Text
	{
		private Marker _marker;

		partial class Marker
		{
			private int _unitIndex;
			private int _lineIndex;
		}
	}
}
