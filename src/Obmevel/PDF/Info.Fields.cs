using Obmevel.PDF.Atoms;

namespace Obmevel.PDF
{
	internal partial class Info
	{
		// Custom properties added with AddProperty
		private Dictionary _dictionary;
	}
}
