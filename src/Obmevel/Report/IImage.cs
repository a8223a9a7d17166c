/*
 * Declares an image block's decoration properties, each with a string setter. It also declares a
 * transparent color, which likewise has a string setter, and the Alpha and KeepRatio settings.
 */
namespace Obmevel.Report
{
	/// <summary>
	/// A decorated image block (Image).
	/// </summary>
	public interface IImage
	{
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

		Obmevel.Graphics.Color TransparentColor { get; set; }
		void SetTransparentColor(string value);

		float Alpha { get; set; }
		bool KeepRatio { get; set; }

	} // Interface IImage

} // Namespace Obmevel.Report
