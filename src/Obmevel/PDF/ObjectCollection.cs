/*
 * A plain list of PDF objects with no added behavior.
 */
namespace Obmevel.PDF {
	using System.Collections.Generic;

	internal class ObjectCollection: List<IObject> {
	}
}
