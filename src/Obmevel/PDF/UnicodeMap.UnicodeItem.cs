/*
 * Holds an immutable pair of a char and an integer code, set once by the constructor and read
 * through Char and Code.
 */
using System;
using Obmevel.Utils;

namespace Obmevel.PDF
{
	internal partial class UnicodeMap : Object
	{
		#region UnicodeItem class

		private partial class UnicodeItem
		{
			public UnicodeItem(char ch, int code)
			{
				_ch = ch;
				_code = code;
			}

			public char Char
			{
				get { return _ch; }
			}

			public int Code
			{
				get { return _code; }
			}
		}
        #endregion
	}
}
