using System.Collections.Generic;

namespace Obmevel.Report.TOC {
	/// <summary>
	/// Представляет коллекцию элементов.
	/// </summary>
	internal class ItemCollection : List<Item> { }
}
