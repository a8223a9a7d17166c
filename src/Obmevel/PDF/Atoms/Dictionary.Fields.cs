namespace Obmevel.PDF.Atoms
{
	partial class Dictionary
	{
		// Entries per line: 1 writes one entry a line, 0 writes all on one line
		private int _wrapBound;

		internal partial class Entry
		{
			/// <summary>
			/// Key and value of one entry. The key is always a PDF name, and any atom can be the
			/// value.
			/// </summary>
			private Name _key;
			private IAtom _value;
		}
	}
}
