namespace Obmevel.Report
{
	/// <summary>
	/// Stores a image for the code writers and returns the name the written code loads it by.
	/// </summary>
	public interface IImageSaver
	{
		/// <summary>
		/// A null return makes the C# writer fall back to a fixed placeholder image path.
		/// </summary>
		string Save(Obmevel.Graphics.Image image);

	} // Interface IImageSaver

} // Namespace Obmevel.Report
