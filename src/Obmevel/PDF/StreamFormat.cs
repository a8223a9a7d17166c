namespace Obmevel.PDF
{
	/// <summary>
	/// How Writer writes bytes: as they are, escaped for a literal string, or as hex digits.
	/// </summary>
	internal enum StreamFormat
	{
		Default,
		Escape,
		/// <summary>
		/// Two hex digits per byte, so the output is twice the input length.
		/// </summary>
		Hex
	}
}
