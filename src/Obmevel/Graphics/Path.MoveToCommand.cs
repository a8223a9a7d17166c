/*
 * Holds one mutable point for a MoveTo command; Clone copies both coordinates, so the two commands
 * can then be edited independently.
 */
using System;

namespace Obmevel.Graphics
{
	public partial class Path
	{
		public partial class MoveToCommand
		{
			public MoveToCommand(float x, float y)
			{
				_x = x;
				_y = y;
			}

			public CommandType Type
			{
				get { return CommandType.MoveTo; }
			}

			public float X
			{
				get { return _x; }
				set { _x = value; }
			}

			public float Y
			{
				get { return _y; }
				set { _y = value; }
			}

			public ICommand Clone()
			{
				return new MoveToCommand(_x, _y);
			}
		}
    }
}
