namespace Obmevel.XPS
{
	// The fields of XPS.Page that are not in the other parts.
	internal partial class Page
	{
		// Where the page's markup waits in the document's file buffer, once attached
		private Obmevel.Utils.FileBuffer.IMarker _marker;
	}
}
