namespace Obmevel.Report
{
	/// <summary>
	/// Where the letters of an index alphabet stand.
	/// </summary>
	public enum AlphabetAlignment : int
	{
		/// <summary>
		/// Values run from 0 in declaration order: Left = 0, Center = 1, Right = 2.
		/// </summary>
		Left,
		Center,
		Right

	} // Enum AlphabetAlignment

} // Namespace Obmevel.Report
