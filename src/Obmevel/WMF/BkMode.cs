namespace Obmevel.WMF
{
	/// <summary>Background modes (SetBkMode).</summary>
	internal enum BkMode
	{
		/// <summary>
		/// Opaque makes DrawText fill the text box with the back colour.
		/// </summary>
		Transparent = 1,
		Opaque = 2
	}
}
