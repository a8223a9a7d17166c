using System.Collections.Generic;

namespace Obmevel.XPS
{
	/// <summary>
	/// The files attached to the package.
	/// </summary>
	internal class AttachmentCollection : List<Attachment>
	{
	}
}
