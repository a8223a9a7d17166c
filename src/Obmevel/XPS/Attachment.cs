using System.IO;

namespace Obmevel.XPS
{
	/// <summary>
	/// A file attached to the package as a part of its own.
	/// </summary>
	internal class Attachment
	{
		private string _name;
		private string _mimeType;
		private Stream _content;

		/// <summary>
		/// The stream is kept as given, not copied. Generate adds it to the package as a part of
		/// its own.
		/// </summary>
		public Attachment(string name, string mimeType, Stream content)
		{
			_name = name;
			_mimeType = mimeType;
			_content = content;
		}

		public string Name
		{
			get { return _name; }
		}

		public string MimeType
		{
			get { return _mimeType; }
		}

		public Stream Content
		{
			get { return _content; }
		}
	}
}
