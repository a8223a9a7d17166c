using System.Collections.Generic;

namespace Obmevel.Report.TOC {
	/// <summary>
	/// Представляет коллекцию уровней.
	/// </summary>
	internal class LevelCollection : List<Level> { }
}
