/*
 * Keeps a Border for each of the four sides plus a Corners value, with constructors and setters
 * that share one pen or one Border across several sides. Every constructor fills all five fields,
 * and every setter rejects null, so Left, Right, Top, Bottom and Corners never return null. Parse
 * extends Border's string format with a fourth part for the corner radius.
 */
using System;

namespace Obmevel.Report
{
	public class Borders
	{
		private Border _left;
		private Border _right;
		private Border _top;
		private Border _bottom;
		private Corners _corners;

		public Borders()
		{
			_left = new Border();
			_right = new Border();
			_top = new Border();
			_bottom = new Border();
			_corners = new Corners();
		}

		public Borders(Obmevel.Graphics.Pen pen)
		{
			// One pen is shared by four separate Border objects, and the corners keep their
			// defaults.
			_left = new Border(pen);
			_right = new Border(pen);
			_top = new Border(pen);
			_bottom = new Border(pen);
			_corners = new Corners();
		}

		public Borders(Obmevel.Graphics.Pen pen, float radius)
		{
			_left = new Border(pen);
			_right = new Border(pen);
			_top = new Border(pen);
			_bottom = new Border(pen);
			// Only this constructor passes the pen and radius on to Corners.
			_corners = new Corners(pen, radius);
		}

		public Borders(Obmevel.Graphics.Pen h, Obmevel.Graphics.Pen v)
		{
			// h feeds Left and Right, and v feeds Top and Bottom. A null pen leaves those sides as
			// Borders without a pen.
			if (h != null)
			{
				_left = new Border(h);
				_right = new Border(h);
			}
			else
			{
				_left = new Border();
				_right = new Border();
			}
			if (v != null)
			{
				_top = new Border(v);
				_bottom = new Border(v);
			}
			else
			{
				_top = new Border();
				_bottom = new Border();
			}
			_corners = new Corners();
		}

		public Borders(Obmevel.Graphics.Pen left, Obmevel.Graphics.Pen right, Obmevel.Graphics.Pen top, Obmevel.Graphics.Pen bottom)
		{
			// Unlike the two-pen form, this passes nulls straight through, giving Borders whose
			// Pen is null.
			_left = new Border(left);
			_right = new Border(right);
			_top = new Border(top);
			_bottom = new Border(bottom);
			_corners = new Corners();
		}

		/// <summary>
		/// Write-only. It assigns the same Border instance to all four sides, so a later change to
		/// that instance's Pen shows on every side.
		/// </summary>
		public Border All
		{
			set
			{
				if (value == null) throw new ArgumentNullException();
				_left = value;
				_right = value;
				_top = value;
				_bottom = value;
			}
		}

		/// <summary>
		/// Write-only. It sets Left and Right, the same sides that h covers in the two-pen
		/// constructor.
		/// </summary>
		public Border Horizontal
		{
			set
			{
				if (value == null) throw new ArgumentNullException();
				_left = value;
				_right = value;
			}
		}

		/// <summary>
		/// Write-only. It sets Top and Bottom together.
		/// </summary>
		public Border Vertical
		{
			set
			{
				if (value == null) throw new ArgumentNullException();
				_top = value;
				_bottom = value;
			}
		}

		public Border Left
		{
			get { return _left; }
			set
			{
				if (value == null) throw new ArgumentNullException();
				_left = value;
			}
		}

		public Border Right
		{
			get { return _right; }
			set
			{
				if (value == null) throw new ArgumentNullException();
				_right = value;
			}
		}

		public Border Top
		{
			get { return _top; }
			set
			{
				if (value == null) throw new ArgumentNullException();
				_top = value;
			}
		}

		public Border Bottom
		{
			get { return _bottom; }
			set
			{
				if (value == null) throw new ArgumentNullException();
				_bottom = value;
			}
		}

		public Corners Corners
		{
			get { return _corners; }
			set
			{
				if (value == null) throw new ArgumentNullException();
				_corners = value;
			}
		}

		public static Borders Parse(string value)
		{
			if (value == null) throw new ArgumentNullException("value");

			// The part order follows Border.Parse, and each extra part picks a richer constructor.
			// A three-part string gives four sides with one pen and default corners.
			string[] args = Obmevel.Utils.Converter.Split(value);
			int count = args.Length;
			if (count == 0)
				return new Obmevel.Report.Borders();
				
			Obmevel.Graphics.Color color = Obmevel.Graphics.Color.Parse(args[0]);
			if (count == 1)
				return new Obmevel.Report.Borders(new Obmevel.Graphics.Pen (color));

			float width = Obmevel.Utils.Converter.ToPoints(args[1]);
			if (count == 2)
				return new Obmevel.Report.Borders(new Obmevel.Graphics.Pen(color, width));

			Obmevel.Graphics.DashStyle dash = (Obmevel.Graphics.DashStyle) Enum.Parse(typeof(Obmevel.Graphics.DashStyle), args[2]);
			if (count == 3)
				return new Obmevel.Report.Borders(new Obmevel.Graphics.Pen(color, width, dash));

			// A fourth part is the radius from Converter.ToPoints and selects the radius
			// constructor, so the corners get the same pen. Parts after the fourth are not read.
			float radius = Obmevel.Utils.Converter.ToPoints(args[3]);
			return new Obmevel.Report.Borders(new Obmevel.Graphics.Pen(color, width, dash), radius);
		}
	}
}
