namespace Obmevel.Report
{
	/// <summary>
	/// A plain image block (QuickImage).
	/// </summary>
	public interface IQuickImage
	{
		Spacings Spacings { get; set; }
		/// <summary>
		/// Each typed property also has a Set method that takes the value as a string.
		/// </summary>
		void SetSpacings(string value);

		Obmevel.Graphics.Color TransparentColor { get; set; }
		void SetTransparentColor(string value);

		float Alpha { get; set; }
		bool Stretch { get; set; }

	} // Interface IQuickImage

} // Namespace Obmevel.Report
