using System.Collections.Generic;

namespace Obmevel.Report.Tree {
	/// <summary>
	/// Представляет коллекцию образцов.
	/// </summary>
	internal class PatternCollection : List<Pattern> { }
}
