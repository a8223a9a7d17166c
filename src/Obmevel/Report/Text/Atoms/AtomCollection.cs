using System.Collections.Generic;

namespace Obmevel.Report.Text.Atoms
{
	//=================================================================================
	internal class AtomCollection: List<Atom>
	{
	}
}
