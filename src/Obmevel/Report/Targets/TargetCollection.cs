/*
 * A plain list of targets with no added behaviour.
 */
using System.Collections.Generic;

namespace Obmevel.Report.Targets
{
	internal class TargetCollection : List<Target>
	{
	}
}
