namespace Obmevel.Report
{
	/// <summary>
	/// The panel an element stands on (Panel: section header, footer, stationery, …).
	/// </summary>
	internal interface IPanel
	{
		/// <summary>
		/// Declared in an internal interface, so this is reachable only inside this assembly.
		/// </summary>
		AttachedProperties AttachedProperties { get; }

	} // Interface IPanel

} // Namespace Obmevel.Report
