namespace Obmevel.Report
{
	/// <summary>
	/// Stores a metafile for the code writers and returns the name the written code loads it by.
	/// </summary>
	public interface IMetafileSaver
	{
		/// <summary>
		/// A null return makes the C# writer fall back to a fixed placeholder metafile path.
		/// </summary>
		string Save(Obmevel.Graphics.Metafile metafile);

	} // Interface IMetafileSaver

} // Namespace Obmevel.Report
