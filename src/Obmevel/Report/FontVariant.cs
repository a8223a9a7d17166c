namespace Obmevel.Report
{
	/// <summary>
	/// Variant of a text style's font: capitals, small capitals, subscript or superscript.
	/// </summary>
	public enum FontVariant : int
	{
		/// <summary>
		/// Normal is 0, so a default-initialized FontVariant means no variant.
		/// </summary>
		Normal,
		AllCaps,
		SmallCaps,
		Subscript,
		Superscript

	} // Enum FontVariant

} // Namespace Obmevel.Report
