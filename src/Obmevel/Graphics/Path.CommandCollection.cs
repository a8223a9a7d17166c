/*
 * List of path commands that adds only a parameterless constructor to List<ICommand>.
 */
using System.Collections.Generic;

namespace Obmevel.Graphics
{
    public partial class Path
    {
		public class CommandCollection : List<ICommand>
		{
			public CommandCollection()
			{ }
        }
    }
}
