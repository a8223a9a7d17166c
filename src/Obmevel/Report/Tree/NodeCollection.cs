using System.Collections.Generic;

namespace Obmevel.Report.Tree {
	/// <summary>
	/// Представляет коллекцию узлов.
	/// </summary>
	internal class NodeCollection : List<Node> { }
}
