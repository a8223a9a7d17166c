namespace Obmevel.PDF
{
	/// <summary>
	/// The encryption algorithm: Default is RC4 128-bit (R3), AES is AESV2 128-bit (R4).
	/// </summary>
	public enum CipherType
	{
		Default,
		/// <summary>
		/// Choosing AES makes Generate raise the header version to 1.6.
		/// </summary>
		AES
	}
}
