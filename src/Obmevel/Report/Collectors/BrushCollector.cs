/*
 * Gathers the distinct brushes of a report into a dictionary that numbers them 1, 2, 3 in the
 * order first met. Process(Report) adds the brushes the report declares, and the element overloads
 * add the Brush of quick text, quick lists, quick-table text cells, labels and filled shapes.
 * Every path goes through AddBrush, so the Brushes table grows each time the visitor is applied to
 * a node.
 */
using System.Collections.Generic;
using Obmevel.Graphics;
using Obmevel.Report.Text;
using Obmevel.Report.QuickText;
using Obmevel.Report.QuickList;
using Obmevel.Report.QuickTable;
using Obmevel.Report.Shapes;
using Obmevel.Report.Flow;

namespace Obmevel.Report.Collectors
{
	/// <summary>
	/// This simple class returns a collection of brushes used
	/// within a particular report.
	/// </summary>
	internal class BrushCollector : Visitor
	{
		#region Private Fields...

		/// <summary>
		/// Maps each brush to its 1-based number; 25 is only the starting capacity.
		/// </summary>
		private Dictionary<Brush, int>	_brushes;

		#endregion

		#region Constructor

		public BrushCollector()
		{
			_brushes = new Dictionary<Brush, int>(25);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Get the collection of brushes.
		/// </summary>
		public Dictionary<Brush, int> Brushes
		{
			get { return _brushes; }
		}

		#endregion

		#region Processing

		public override void Process(Obmevel.Report.Report report)
		{
			// First add all the brushes defined in the report.

			foreach (Brush brush in report.Brushes)
				AddBrush(brush);
		}

		public override void Process(QuickText.QuickText text)
		{
			AddBrush(text.Brush);
		}

		public override void Process(QuickList.QuickList list)
		{
			AddBrush(list.Brush);
		}

		public override void Process(QuickTable.TextCell cell)
		{
			AddBrush(cell.Brush);
		}

		public override void Process(Label label)
		{
			AddBrush(label.Brush);
		}

		public override void Process(Polygon polygon)
		{
			AddBrush(polygon.Brush);
		}

		public override void Process(Shapes.Rectangle rectangle)
		{
			AddBrush(rectangle.Brush);
		}

		public override void Process(Ellipse ellipse)
		{
			AddBrush(ellipse.Brush);
		}

		public override void Process(Pie pie)
		{
			AddBrush(pie.Brush);
		}

		public override void Process(Shapes.Path path)
		{
			AddBrush(path.Brush);
		}

		#endregion

		#region Helpers

		private void AddBrush(Brush brush)
		{
			if ((brush != null) && !_brushes.ContainsKey(brush))
			{
				// Count + 1 gives the next number because this class never removes entries:
				// brushes A, B, A yield A=1, B=2, and the second A is skipped.
				_brushes.Add(brush, _brushes.Count + 1);
			}
		}

		#endregion
	}
}
