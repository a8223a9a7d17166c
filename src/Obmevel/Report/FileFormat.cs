namespace Obmevel.Report
{
	/// <summary>
	/// Output formats of Report.Publish.
	/// </summary>
	public enum FileFormat : int
	{
		/// <summary>
		/// The values are implicit ints starting at 0, so reordering them changes any stored or
		/// cast value.
		/// </summary>
		PDF,
		XPS,
		PlainText,
		CS,
		VB

	} // Enum FileFormat

} // Namespace Obmevel.Report
