namespace Obmevel.Report
{
	/// <summary>
	/// Vertical empty space (Gap).
	/// </summary>
	public interface IGap
	{
		/// <summary>
		/// The C# writer emits Height only when it is not Auto.
		/// </summary>
		Height Height { get; set; }
		void SetHeight(string value);

	} // Interface IGap

} // Namespace Obmevel.Report
