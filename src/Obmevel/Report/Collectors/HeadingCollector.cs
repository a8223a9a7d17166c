using Obmevel.Report.Headings;
using Obmevel.Report.Text;

namespace Obmevel.Report.Collectors
{
	/// <summary>
	/// This class returns a collection of heading markers used
	/// within a particular report. Used to generate the TOC.
	/// </summary>
	internal class HeadingCollector : Visitor
	{
		#region Private Fields...

		private HeadingCollection _headings;

		#endregion

		#region Constructor

		public HeadingCollector()
		{
			_headings = new HeadingCollection();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Get the collection of headings.
		/// </summary>
		public Headings.HeadingCollection Headings
		{
			get { return _headings; }
		}

		#endregion

		#region Processing

		public override void Process(Obmevel.Report.Text.Text text)
		{
			// The level passed to Heading equals the digit in H1 to H9, so H3 gives level 3. Any
			// other TextHeading value matches no case and adds nothing. Headings are appended in
			// the order Process is called.
			switch (text.Heading)
			{
				case TextHeading.H1 : _headings.Add(new Heading(1, text)); break;
				case TextHeading.H2 : _headings.Add(new Heading(2, text)); break;
				case TextHeading.H3 : _headings.Add(new Heading(3, text)); break;
				case TextHeading.H4 : _headings.Add(new Heading(4, text)); break;
				case TextHeading.H5 : _headings.Add(new Heading(5, text)); break;
				case TextHeading.H6 : _headings.Add(new Heading(6, text)); break;
				case TextHeading.H7 : _headings.Add(new Heading(7, text)); break;
				case TextHeading.H8 : _headings.Add(new Heading(8, text)); break;
				case TextHeading.H9 : _headings.Add(new Heading(9, text)); break;
			}
		}

		#endregion
	}
}
