namespace Obmevel.Report
{
	/// <summary>
	/// Gives the report XML reader the image named by a "Loader:" source.
	/// </summary>
	public interface IImageLoader
	{
		/// <summary>
		/// name is the part a report XML image source gives after "Loader:".
		/// </summary>
		Obmevel.Graphics.Image Load(string name);

	} // Interface IImageLoader

} // Namespace Obmevel.Report
