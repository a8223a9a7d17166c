/*
 * Stores a vector path as an ordered list of move, line, cubic curve and close commands plus a
 * fill mode. A path is built through MoveTo, LineTo, CurveTo and ClosePath, or imported from a
 * GDI+ GraphicsPath. It can then be replayed onto an IGraphics target, converted back to a
 * GraphicsPath, measured or deep-copied. Playback and ToNative walk the commands with the same
 * state: the current figure's first point, the last point reached and whether a figure is open.
 * Both outputs therefore treat implicit starts and closes alike.
 */
using System;
using System.Collections;
using System.Drawing.Drawing2D;

namespace Obmevel.Graphics
{
	public class Path
	{
		public enum FillMode
		{
			Alternate		= 0,
			Winding			= 1
		};
		
		public enum CommandType
		{
			MoveTo			= 0,
			LineTo			= 1,
			CurveTo			= 2,
			ClosePath		= 3
		}
		
		/// <summary>
		/// Each command reports its kind through Type, so consumers switch on it and then cast to
		/// the concrete class.
		/// </summary>
		public interface ICommand
		{
			CommandType Type
			{
				get;
			}
			
			ICommand Clone();
		}
		
		public class MoveToCommand : ICommand
		{
			private float _x;
			private float _y;
			
			public MoveToCommand(float x, float y)
			{
				_x = x;
				_y = y;
			}
			
			public CommandType Type
			{
				get
				{
					return CommandType.MoveTo;
				}
			}
			
			public float X
			{
				get
				{
					return _x;
				}
				set
				{
					_x = value;
				}
			}
			
			public float Y
			{
				get
				{
					return _y;
				}
				set
				{
					_y = value;
				}
			}
			
			public ICommand Clone()
			{
				return new MoveToCommand(_x, _y);
			}
		}
		
		public class LineToCommand : ICommand
		{
			private float _x;
			private float _y;
			
			public LineToCommand(float x, float y)
			{
				_x = x;
				_y = y;
			}
			
			public CommandType Type
			{
				get
				{
					return CommandType.LineTo;
				}
			}
			
			public float X
			{
				get
				{
					return _x;
				}
				set
				{
					_x = value;
				}
			}
			
			public float Y
			{
				get
				{
					return _y;
				}
				set
				{
					_y = value;
				}
			}
			
			public ICommand Clone()
			{
				return new LineToCommand(_x, _y);
			}
		}
		
		/// <summary>
		/// Holds the two control points and the end point of a cubic Bézier; the start is the
		/// previous command's end point.
		/// </summary>
		public class CurveToCommand : ICommand
		{
			private float _x1;
			private float _y1;
			private float _x2;
			private float _y2;
			private float _x3;
			private float _y3;
			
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
				get
				{
					return CommandType.CurveTo;
				}
			}
			
			public float X1
			{
				get
				{
					return _x1;
				}
				set
				{
					_x1 = value;
				}
			}

			public float Y1
			{
				get
				{
					return _y1;
				}
				set
				{
					_y1 = value;
				}
			}

			public float X2
			{
				get
				{
					return _x2;
				}
				set
				{
					_x2 = value;
				}
			}

			public float Y2
			{
				get
				{
					return _y2;
				}
				set
				{
					_y2 = value;
				}
			}

			public float X3
			{
				get
				{
					return _x3;
				}
				set
				{
					_x3 = value;
				}
			}
			
			public float Y3
			{
				get
				{
					return _y3;
				}
				set
				{
					_y3 = value;
				}
			}
			
			public ICommand Clone()
			{
				return new CurveToCommand(_x1, _y1, _x2, _y2, _x3, _y3);
			}
		}
		
		public class ClosePathCommand : ICommand
		{
			public CommandType Type
			{
				get
				{
					return CommandType.ClosePath;
				}
			}
			
			public ICommand Clone()
			{
				return new ClosePathCommand();
			}
		}
		
		/// <summary>
		/// An untyped list whose elements are cast to ICommand whenever they are read, so only
		/// command objects may be added.
		/// </summary>
		public class CommandCollection : ArrayList
		{}
		
		private FillMode _mode;
		private CommandCollection _commands;
		
		public Path()
		{
			_mode = FillMode.Alternate;
			_commands = new CommandCollection();
		}
		
		/// <summary>
		/// Reads each point's type byte: the low three bits give start, line or Bézier, and bit
		/// 0x80 ends a closed subpath. A Bézier consumes three points and re-reads the type of its
		/// last one, so the close flag comes from the curve's end. Example: types 0, 1, 0x81 become
		/// MoveTo, LineTo, LineTo, ClosePath.
		/// </summary>
		public Path(System.Drawing.Drawing2D.GraphicsPath path) : this()
		{
			int i;
			int count;
			
			if(path == null) {
				throw new ArgumentNullException("path");
			}

			// Any GDI+ mode other than Alternate maps to Winding.
			if(path.FillMode == System.Drawing.Drawing2D.FillMode.Alternate) {
				_mode = FillMode.Alternate;
			}
			else {
				_mode = FillMode.Winding;
			}
			
			i = 0;
			
			count = path.PointCount;
			
			while(i < count)
			{
				byte pt;
				
				pt = path.PathTypes[i];
				
				switch(pt & 0x07)
				{
				case (byte) System.Drawing.Drawing2D.PathPointType.Start:
					{
						System.Drawing.PointF p;
						
						p = path.PathPoints[i++];
						MoveTo(p.X, p.Y);
					}
					break;
				case (byte) System.Drawing.Drawing2D.PathPointType.Line:
					{
						System.Drawing.PointF p;
						
						p = path.PathPoints[i++];
						LineTo(p.X, p.Y);
					}
					break;
				case (byte) System.Drawing.Drawing2D.PathPointType.Bezier:
					{
						System.Drawing.PointF p0, p1, p2;
						
						p0 = path.PathPoints[i++];
						p1 = path.PathPoints[i++];
						p2 = path.PathPoints[i++];
						pt = path.PathTypes[i - 1];
						CurveTo(p0.X, p0.Y, p1.X, p1.Y, p2.X, p2.Y);
					}
					break;
				}
				
				if((pt & 0x80) == 0x80) {
					ClosePath();
				}
			}
		}
		
		public FillMode Mode
		{
			get
			{
				return _mode;
			}
			set
			{
				_mode = value;
			}
		}
		
		public CommandCollection Commands
		{
			get
			{
				return _commands;
			}
		}
		
		public void MoveTo(float x, float y)
		{
			_commands.Add(new MoveToCommand(x, y));
		}
		
		public void LineTo(float x, float y)
		{
			_commands.Add(new LineToCommand(x, y));
		}
		
		public void CurveTo(float x1, float y1, float x2, float y2, float x3, float y3)
		{
			_commands.Add(new CurveToCommand(x1, y1, x2, y2, x3, y3));
		}
		
		public void ClosePath()
		{
			_commands.Add(new ClosePathCommand());
		}
		
		/// <summary>
		/// A line or curve that arrives with no open figure, such as right after a close, first
		/// moves to the last point. Before any MoveTo that point is the origin.
		/// </summary>
		public void Playback(IGraphics graphics)
		{
			bool started;
			float firstX;
			float firstY;
			float lastX;
			float lastY;
			IEnumerator e;
			
			started = false;
			firstX = 0;
			firstY = 0;
			lastX = 0;
			lastY = 0;

			e = _commands.GetEnumerator();
			
			while(e.MoveNext())
			{
				ICommand command;
				
				command = (ICommand) e.Current;
				
				switch(command.Type)
				{
				case CommandType.MoveTo:
					{
						MoveToCommand mt;
						
						mt = (MoveToCommand) command;
						firstX = mt.X;
						firstY = mt.Y;
						graphics.MoveTo(firstX, firstY);
						started = true;
						
						lastX = mt.X;
						lastY = mt.Y;
					}
					break;
				case CommandType.LineTo:
					{
						LineToCommand lt;
						
						lt = (LineToCommand) command;
						if(started == false) {
							graphics.MoveTo(lastX, lastY);
							started = true;
						}
						graphics.LineTo(lt.X, lt.Y);
						
						lastX = lt.X;
						lastY = lt.Y;
					}
					break;
				case CommandType.CurveTo:
					{
						CurveToCommand ct;
						
						ct = (CurveToCommand) command;
						if(started == false) {
							graphics.MoveTo(lastX, lastY);
							started = true;
						}
						
						graphics.CurveTo(ct.X1, ct.Y1, ct.X2, ct.Y2, ct.X3, ct.Y3);
						
						lastX = ct.X3;
						lastY = ct.Y3;
					}
					break;
				case CommandType.ClosePath:
					{
						// An explicit line back to the first point is drawn before ClosePath. The
						// pen then returns to the figure's start, and a second close in a row
						// draws nothing.
						if(started == true) {
							graphics.LineTo(firstX, firstY);
							graphics.ClosePath();
							
							started = false;
						}
						
						lastX = firstX;
						lastY = firstY;
					}
					break;
				}
			}
		}
		
		/// <summary>
		/// Takes the minimum and maximum over command points and ignores ClosePath. Curve control
		/// points are included, so the box can be larger than the drawn curve. An empty path gives
		/// a zero rectangle at the origin.
		/// </summary>
		public Rectangle GetBounds()
		{
			IEnumerator e;
			float x0;
			float y0;
			float x1;
			float y1;
			bool first;

			x0 = 0.0f;
			y0 = 0.0f;
			x1 = 0.0f;
			y1 = 0.0f;
			first = true;
			
			e = _commands.GetEnumerator();
			
			while(e.MoveNext())
			{
				ICommand command;
				
				command = (ICommand) e.Current;
				
				switch(command.Type)
				{
				case CommandType.MoveTo:
					{
						MoveToCommand mt;
						
						mt = (MoveToCommand) command;
						
						// The first point seeds both corners, so min and max start from real
						// coordinates instead of the origin.
						if(first == true) {
							x0 = mt.X;
							y0 = mt.Y;
							x1 = x0;
							y1 = y0;
							first = false;
						}
						else {
							x0 = Math.Min(x0, mt.X);
							y0 = Math.Min(y0, mt.Y);
							x1 = Math.Max(x1, mt.X);
							y1 = Math.Max(y1, mt.Y);
						}
					}
					break;
				case CommandType.LineTo:
					{
						LineToCommand lt;
						
						lt = (LineToCommand) command;
						
						if(first == true) {
							x0 = lt.X;
							y0 = lt.Y;
							x1 = x0;
							y1 = y0;
							first = false;
						}
						else {
							x0 = Math.Min(x0, lt.X);
							y0 = Math.Min(y0, lt.Y);
							x1 = Math.Max(x1, lt.X);
							y1 = Math.Max(y1, lt.Y);
						}
					}
					break;
				case CommandType.CurveTo:
					{
						CurveToCommand ct;
						
						ct = (CurveToCommand) command;
						
						if(first == true) {
							x0 = ct.X1;
							y0 = ct.Y1;
							x1 = x0;
							y1 = y0;
							first = false;
						}
						else {
							x0 = Math.Min(x0, ct.X1);
							y0 = Math.Min(y0, ct.Y1);
							x1 = Math.Max(x1, ct.X1);
							y1 = Math.Max(y1, ct.Y1);

							x0 = Math.Min(x0, ct.X2);
							y0 = Math.Min(y0, ct.Y2);
							x1 = Math.Max(x1, ct.X2);
							y1 = Math.Max(y1, ct.Y2);

							x0 = Math.Min(x0, ct.X3);
							y0 = Math.Min(y0, ct.Y3);
							x1 = Math.Max(x1, ct.X3);
							y1 = Math.Max(y1, ct.Y3);
						}
						
					}
					break;
				}
			}
			
			// Built from the top-left corner plus width and height: points (1,2) and (4,6) give
			// (1, 2, 3, 4).
			return new Rectangle(x0, y0, x1 - x0, y1 - y0);
		}
		
		/// <summary>
		/// Mirrors Playback, but each line and curve is added as a full segment starting at the
		/// last point, since AddLine and AddBezier take both ends.
		/// </summary>
		public System.Drawing.Drawing2D.GraphicsPath ToNative()
		{
			System.Drawing.Drawing2D.GraphicsPath path;
			bool started;
			float firstX;
			float firstY;
			float lastX;
			float lastY;
			IEnumerator e;
			
			path = new System.Drawing.Drawing2D.GraphicsPath();
			started = false;
			firstX = 0;
			firstY = 0;
			lastX = 0;
			lastY = 0;

			e = _commands.GetEnumerator();
			
			while(e.MoveNext())
			{
				ICommand command;
				
				command = (ICommand) e.Current;
				
				switch(command.Type)
				{
				case CommandType.MoveTo:
					{
						MoveToCommand mt;
						
						mt = (MoveToCommand) command;
						firstX = mt.X;
						firstY = mt.Y;
						path.StartFigure();
						started = true;
						
						lastX = mt.X;
						lastY = mt.Y;
					}
					break;
				case CommandType.LineTo:
					{
						LineToCommand lt;
						
						lt = (LineToCommand) command;
						if(started == false) {
							path.StartFigure();
							started = true;
						}
						path.AddLine(lastX, lastY, lt.X, lt.Y);
						
						lastX = lt.X;
						lastY = lt.Y;
					}
					break;
				case CommandType.CurveTo:
					{
						CurveToCommand ct;
						
						ct = (CurveToCommand) command;
						if(started == false) {
							path.StartFigure();
							started = true;
						}
						
						path.AddBezier(lastX, lastY, ct.X1, ct.Y1, ct.X2, ct.Y2, ct.X3, ct.Y3);
						
						lastX = ct.X3;
						lastY = ct.Y3;
					}
					break;
				case CommandType.ClosePath:
					{
						if(started == true) {
							// Adds the closing segment explicitly before CloseFigure, matching
							// Playback.
							path.AddLine(lastX, lastY, firstX, firstY);
							path.CloseFigure();
							
							started = false;
						}
						
						lastX = firstX;
						lastY = firstY;
					}
					break;
				}
			}

			// The fill mode is applied once, after all figures are added.
			if(_mode == FillMode.Alternate) {
				path.FillMode = System.Drawing.Drawing2D.FillMode.Alternate;
			}
			else {
				path.FillMode = System.Drawing.Drawing2D.FillMode.Winding;
			}
			return path;
		}
		
		/// <summary>
		/// Commands are cloned one by one, so editing the copy leaves this path unchanged. The copy
		/// keeps the Alternate mode set by the constructor, not this path's Mode.
		/// </summary>
		public Path Clone()
		{
			Path path;
			
			path = new Path();
			foreach(ICommand command in _commands)
			{
				path.Commands.Add(command.Clone());
			}
			
			return path;
		}
	}
}
