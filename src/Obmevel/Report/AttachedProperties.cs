using System.Collections.Generic;

namespace Obmevel.Report {
	/// <summary>
	/// Представляет совокупность свойств, присоединенных к элементам отчета.
	/// </summary>
	internal class AttachedProperties : Dictionary<Element, PropertyCollection> { }
}
