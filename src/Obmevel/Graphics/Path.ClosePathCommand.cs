/*
 * A command that holds no data apart from its ClosePath type, so Clone just returns a new
 * instance.
 */
using System;

namespace Obmevel.Graphics
{
	public partial class Path
	{
		public partial class ClosePathCommand
        {
            public CommandType Type
            {
                get { return CommandType.ClosePath; }
			}

            public ICommand Clone()
            {
                return new ClosePathCommand();
			}
		}
	}
}
