/*
 * Holds the three mutable points of a CurveTo command as six floats that can each be changed
 * through a setter. Clone copies all six values into a new command, so editing one command
 * afterwards leaves the other unchanged.
 */
using System;

namespace Obmevel.Graphics
{
	public partial class Path
	{
		public partial class CurveToCommand
		{
			/// <summary>
			/// Points are taken in order: (x1, y1), then (x2, y2), then (x3, y3).
			/// </summary>
			public CurveToCommand(float x1, float y1, float x2, float y2, float x3, float y3)
			{
				_x1 = x1;
				_y1 = y1;

				_x2 = x2;
				_y2 = y2;

				_x3 = x3;
				_y3 = y3;
			}

			public CommandType Type
			{
				get { return CommandType.CurveTo; }
			}

			public float X1
			{
				get { return _x1; }
				set { _x1 = value; }
			}

			public float Y1
			{
				get { return _y1; }
				set { _y1 = value; }
			}

			public float X2
			{
				get { return _x2; }
				set { _x2 = value; }
			}

			public float Y2
			{
				get { return _y2; }
				set { _y2 = value; }
			}

			public float X3
			{
				get { return _x3; }
				set { _x3 = value; }
			}

			public float Y3
			{
				get { return _y3; }
				set { _y3 = value; }
			}

			public ICommand Clone()
			{
				return new CurveToCommand(_x1, _y1, _x2, _y2, _x3, _y3);
			}
		}
	}
}
