namespace Obmevel.Graphics
{
	/// <summary>
	/// Maps a font name found in a metafile to the name of a font to draw with.
	/// </summary>
	public interface IFontMapper
	{
		/// <summary>
		/// The name is passed as stored in the metafile; the result picks the drawing font.
		/// </summary>
		string MapFont(string name);
	}
}
