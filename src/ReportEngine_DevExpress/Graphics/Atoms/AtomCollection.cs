using System.Collections.Generic;
using Obmevel.Report.Serialization;

namespace Obmevel.Report.Text.Atoms
{
	//=================================================================================
	internal class AtomCollection: List<Atom>
	{
	}
}
