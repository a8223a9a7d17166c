using System.IO;

namespace Obmevel.Encoding.Base64
{
	/// <summary>
	/// Encodes a stream into text (read off its implementer, Encoder).
	/// </summary>
	public interface IEncoder
	{
		/// <summary>
		/// Returns a new stream holding the encoded input.
		/// </summary>
		MemoryStream Encode(Stream stream);
		/// <summary>
		/// Writes the encoded input to output.
		/// </summary>
		void Encode(Stream input, Stream output);
	}
}
