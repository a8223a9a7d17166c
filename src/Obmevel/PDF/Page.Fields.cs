namespace Obmevel.PDF
{
	internal partial class Page
	{
		// The procedure sets the page's content uses
		private Procset _procset;
	}
}
