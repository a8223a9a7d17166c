/*
 * Wraps the pen for one side and builds it from a split string whose parts are a color, then a
 * width and a dash style.
 */
using System;
using Obmevel.Utils;
using Obmevel.Graphics;

namespace Obmevel.Report
{
	public class Border
	{
		private Obmevel.Graphics.Pen _pen;

		public Border()
		{}

		public Border(Obmevel.Graphics.Pen pen)
		{
			_pen = pen;
		}

		public Obmevel.Graphics.Pen Pen
		{
			get { return _pen; }
			set { _pen = value; }
		}

		public static Border Parse(string value)
		{
			if (value == null) throw new ArgumentNullException("value");

			string[] args = Converter.Split(value);
			int count = args.Length;
			// An empty split gives a Border with no pen.
			if (count == 0)
				return new Obmevel.Report.Border();

			Obmevel.Graphics.Color color = Obmevel.Graphics.Color.Parse(args[0]);
			if (count == 1)
				return new Obmevel.Report.Border(new Obmevel.Graphics.Pen(color));

			// Each further part picks a richer Pen constructor: one part sets only the color, a
			// second adds the width from Converter.ToPoints, and a third adds the dash.
			float width = Converter.ToPoints(args[1]);
			if (count == 2)
				return new Obmevel.Report.Border(new Obmevel.Graphics.Pen(color, width));

			// Enum.Parse matches DashStyle names case-sensitively and throws ArgumentException
			// when nothing matches. Parts after the third are not read.
			DashStyle dash = (DashStyle) Enum.Parse(typeof(DashStyle), args[2]);
			return new Obmevel.Report.Border(new Obmevel.Graphics.Pen(color, width, dash));
		}
	}
}
