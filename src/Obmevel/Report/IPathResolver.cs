namespace Obmevel.Report
{
	/// <summary>
	/// Maps a path named in a report (images, metafiles, fonts) to a file path.
	/// </summary>
	public interface IPathResolver
	{
		/// <summary>
		/// Takes the path exactly as the report names it and returns a file path.
		/// </summary>
		string Resolve(string path);

	} // Interface IPathResolver

} // Namespace Obmevel.Report
