namespace Obmevel.Report
{
	/// <summary>
	/// A decorated block the caller draws on through IGraphics (Canvas); the drawing is
	/// recorded and replayed when the page is drawn.
	/// </summary>
	public interface ICanvas : Obmevel.Graphics.IGraphics
	{
		/// <summary>
		/// Each typed property is paired with a Set method that takes the same value as a string.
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

		/// <summary>A System.Drawing.Graphics whose drawing (in points) goes onto the canvas.</summary>
		System.Drawing.Graphics CreateGraphics();

	} // Interface ICanvas

} // Namespace Obmevel.Report
