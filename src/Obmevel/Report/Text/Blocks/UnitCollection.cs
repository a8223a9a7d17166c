using System.Collections.Generic;

namespace Obmevel.Report.Text.Blocks
{
	//=================================================================================
	internal class UnitCollection: List<Unit>
	{
	}
}
