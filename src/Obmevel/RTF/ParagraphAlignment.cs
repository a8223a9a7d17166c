namespace Obmevel.RTF
{
	/// <summary>Paragraph alignment (\ql by default).</summary>
	public enum ParagraphAlignment
	{
		/// <summary>
		/// This is the only member. Its value is 0, so a default-initialised field holds it.
		/// </summary>
		LeftAligned
	}
}
