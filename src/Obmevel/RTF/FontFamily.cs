namespace Obmevel.RTF
{
	/// <summary>Font family of a font table entry (\fnil when none is given).</summary>
	public enum FontFamily
	{
		/// <summary>
		/// This is the only member. Its value is 0, so a default-initialised field holds it.
		/// </summary>
		Default
	}
}
