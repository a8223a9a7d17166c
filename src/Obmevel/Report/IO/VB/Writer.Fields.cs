using System.Collections.Generic;

namespace Obmevel.Report.IO.VB
{
	// The fields of IO.VB.Writer and of its symbols that are not in the other parts.
	partial class Writer
	{
		// The variables of the containers being written, innermost on top
		private Stack<Symbol> _symbols;

		partial class Symbol
		{
			/// <summary>
			/// Base of the generated variable name; FullName appends the counter to it.
			/// </summary>
			private string _name;
			/// <summary>
			/// A value of -1 means FullName gives the name alone, with no number.
			/// </summary>
			private int _id;
		}

		partial class ContentSymbol
		{
			/// <summary>
			/// Per-kind child counters, looked up by their position in this array.
			/// </summary>
			private Symbol[] _content;
		}
	}
}
