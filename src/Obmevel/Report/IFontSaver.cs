namespace Obmevel.Report
{
	/// <summary>
	/// Stores a font for the code writers and returns the name the written code loads it by.
	/// </summary>
	public interface IFontSaver
	{
		/// <summary>
		/// A null return makes the C# writer emit the font by name, size and style only.
		/// </summary>
		string Save(Obmevel.Graphics.Font font);

	} // Interface IFontSaver

} // Namespace Obmevel.Report
