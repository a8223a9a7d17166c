using System.Collections.Generic;
using Obmevel.Graphics;
using Obmevel.Report.Text;
using Obmevel.Report.QuickText;
using Obmevel.Report.QuickList;
using Obmevel.Report.QuickTable;
using Obmevel.Report.Shapes;

namespace Obmevel.Report.Collectors
{
	/// <summary>
	/// This simple class returns a collection of fonts used
	/// within a particular report.
	/// </summary>
	internal class FontCollector : Visitor
	{
		#region Private Fields...

		private Dictionary<Font, int>	_fonts;

		#endregion

		#region Constructor

		public FontCollector()
		{
			// 25 is only an initial capacity; the dictionary grows past it as fonts are added.
			_fonts = new Dictionary<Font, int>(25);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Get the collection of fonts.
		/// </summary>
		public Dictionary<Obmevel.Graphics.Font, int> Fonts
		{
			get { return _fonts; }
		}

		#endregion

		#region Processing

		public override void Process(Report report)
		{
			// First add all the fonts defined in the report.

			foreach (Font font in report.Fonts)
				AddFont(font);
		}

		public override void Process(QuickText.QuickText text)
		{
			AddFont(text.Font);
		}

		public override void Process(QuickList.QuickList list)
		{
			AddFont(list.Font);
		}

		public override void Process(QuickTable.TextCell cell)
		{
			AddFont(cell.Font);
		}

		public override void Process(Label label)
		{
			AddFont(label.Font);
		}

		#endregion

		#region Helpers

		private void AddFont(Font font)
		{
			if ((font != null) && !_fonts.ContainsKey(font))
			{
				// Values are 1-based numbers in first-seen order: the first new font gets 1, the
				// next 2. A font already present keeps its number and null is skipped, so the
				// numbers stay dense with no gaps.
				_fonts.Add(font, _fonts.Count + 1);
			}
		}

		#endregion
	}
}
