using System.Collections.Generic;

namespace Obmevel.PDF
{
	internal partial class UnicodeMap
	{
		// The character codes of the font reference and the characters they stand for
		private List<UnicodeItem> _content;

		private partial class UnicodeItem
		{
			/// <summary>
			/// Each item pairs a single UTF-16 char with one character code.
			/// </summary>
			private char _ch;
			private int _code;
		}
	}
}
