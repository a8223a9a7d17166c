using System.IO;

namespace Obmevel.Report
{
	/// <summary>
	/// Stores an attachment for the code writers and returns the name the written code loads it by.
	/// </summary>
	public interface IAttachmentSaver
	{
		/// <summary>
		/// A null return makes the C# writer fall back to a fixed placeholder path for the
		/// attachment.
		/// </summary>
		string Save(Stream content, string name, string mimeType, string description);

	} // Interface IAttachmentSaver

} // Namespace Obmevel.Report
