/*
 * Typed list of Composition objects, adding nothing beyond List itself.
 */
using System.Collections.Generic;
using Obmevel.Report.Projection;

namespace Obmevel.Report.Projection
{
	internal class CompositionCollection : List<Composition>
	{
	}
}
