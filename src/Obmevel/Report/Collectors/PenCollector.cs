// Collects pens from report and assigns ids

using System.Collections.Generic;
using Obmevel.Report.Shapes;

namespace Obmevel.Report.Collectors
{
	/// <summary>
	/// Visitor that gives each distinct pen a 1-based id. It gathers the pens listed on the report
	/// itself and the pen of every line, polyline, polygon, rectangle, ellipse, arc, pie and path
	/// shape.
	/// </summary>
	internal class PenCollector : Visitor
	{
		#region Fields (1) 

		private Dictionary<Obmevel.Graphics.Pen, int> _pens;

		#endregion Fields 

		#region Constructors (1) 

		public PenCollector()
		{
			_pens = new Dictionary<Graphics.Pen, int>(25);
		}

		#endregion Constructors 

		#region Properties (1) 

		public Dictionary<Graphics.Pen, int> Pens
		{
			get { return _pens; }
		}

		#endregion Properties 

		#region Methods (9) 

		// Public Methods (9) 

		public override void Process(Report report)
		{
			// Pens registered on the report are numbered in their list order.
			foreach (Graphics.Pen pen in report.Pens)
			{
				AddPen(pen);
			}
		} 

		public override void Process(Line line)
		{
			AddPen(line.Pen);
		} 

		public override void Process(Polyline polyline)
		{
			AddPen(polyline.Pen);
		} 

		public override void Process(Polygon polygon)
		{
			AddPen(polygon.Pen);
		} 

		public override void Process(Rectangle rectangle)
		{
			AddPen(rectangle.Pen);
		} 

		public override void Process(Ellipse ellipse)
		{
			AddPen(ellipse.Pen);
		} 

		public override void Process(Arc arc)
		{
			AddPen(arc.Pen);
		} 

		public override void Process(Pie pie)
		{
			AddPen(pie.Pen);
		} 

		public override void Process(Path path)
		{
			AddPen(path.Pen);
		} 


		#endregion Methods 

		#region Utility (1) 

		void AddPen(Graphics.Pen pen)
		{
			if (pen != null)
			{
				if (!_pens.ContainsKey(pen))
				{
					// The id is the count before adding plus one, so the first pen gets 1. Null
					// pens and repeats are skipped, and a pen already present keeps its first id.
					_pens.Add(pen, _pens.Count + 1);
				}
			}
		}

		#endregion Utility 
	}
}
