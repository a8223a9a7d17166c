namespace Obmevel.Report
{
	/// <summary>
	/// Horizontal (Left, Center, Right, Justify) or vertical (Top, Middle, Bottom, Justify)
	/// alignment of content.
	/// </summary>
	public enum Alignment : int
	{
		/// <summary>
		/// Values run from 0 in declaration order, Left = 0 to Bottom = 6. Justify serves both
		/// axes.
		/// </summary>
		Left,
		Center,
		Right,
		Justify,
		Top,
		Middle,
		Bottom

	} // Enum Alignment

} // Namespace Obmevel.Report
