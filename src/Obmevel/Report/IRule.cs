namespace Obmevel.Report
{
	/// <summary>
	/// A horizontal line across the composition (Rule).
	/// </summary>
	public interface IRule
	{
		Obmevel.Graphics.Pen Pen { get; set; }
		/// <summary>
		/// The spacings are vertical only, since a rule runs horizontally across the composition.
		/// </summary>
		VerticalSpacings Spacings { get; set; }

	} // Interface IRule

} // Namespace Obmevel.Report
