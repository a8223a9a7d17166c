namespace Obmevel.Report
{
	/// <summary>
	/// Gives the report XML reader the metafile named by a "Loader:" source.
	/// </summary>
	public interface IMetafileLoader
	{
		/// <summary>
		/// name is the part a report XML metafile source gives after "Loader:".
		/// </summary>
		Obmevel.Graphics.Metafile Load(string name);

	} // Interface IMetafileLoader

} // Namespace Obmevel.Report
