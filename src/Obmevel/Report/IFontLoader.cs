namespace Obmevel.Report
{
	/// <summary>
	/// Gives the report XML reader the font named by a "Loader:" source.
	/// </summary>
	public interface IFontLoader
	{
		/// <summary>
		/// name is the part a report XML font source gives after "Loader:".
		/// </summary>
		Obmevel.Graphics.Font Load(string name);

	} // Interface IFontLoader

} // Namespace Obmevel.Report
