namespace Obmevel.PDF
{
	/// <summary>
	/// The procedure sets a page uses (its /ProcSet).
	/// </summary>
	internal class Procset
	{
		/// <summary>
		/// Page sets these flags as it uses fonts and images. Each true flag adds one name to the
		/// page's /ProcSet array.
		/// </summary>
		private bool _text;
		private bool _imageB;
		private bool _imageC;

		public bool Text { get { return _text; } set { _text = value; } }
		public bool ImageB { get { return _imageB; } set { _imageB = value; } }
		public bool ImageC { get { return _imageC; } set { _imageC = value; } }
	}
}
