namespace Obmevel.Report
{
	/// <summary>
	/// A decorated metafile block (Metafile).
	/// </summary>
	public interface IMetafile
	{
		/// <summary>
		/// The C# writer skips a Width of Auto here, where other blocks skip a Width of Max.
		/// </summary>
		Width Width { get; set; }
		void SetWidth(string value);

		Height Height { get; set; }
		void SetHeight(string value);

		Borders Borders { get; set; }
		void SetBorders(string value);

		Spacings Spacings { get; set; }
		void SetSpacings(string value);

		Paddings Paddings { get; set; }
		void SetPaddings(string value);

		Background Background { get; set; }
		void SetBackground(string value);

	} // Interface IMetafile

} // Namespace Obmevel.Report
