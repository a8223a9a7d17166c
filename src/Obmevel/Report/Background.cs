/*
 * Describes a fill as a brush plus an optional drawing, either set directly or parsed from a brush
 * string.
 */
using System;

using Obmevel.Graphics;

namespace Obmevel.Report
{
	public class Background
	{
		private Obmevel.Graphics.Brush _brush;
		private IDrawing _drawing;

		public Background()
		{}

		public Background(Obmevel.Graphics.Color color)
		{
			if (color == null)
				throw new ArgumentNullException("color");

			// A color is wrapped in a solid brush, while the brush-taking constructors store
			// whatever brush they get, including null.
			_brush = new Obmevel.Graphics.SolidColorBrush(color);
		}

		public Background(Obmevel.Graphics.Brush brush)
		{
			_brush = brush;
		}

		public Background(Obmevel.Graphics.Brush brush, IDrawing drawing)
		{
			_brush = brush;
			_drawing = drawing;
		}

		public Obmevel.Graphics.Brush Brush
		{
			get { return _brush; }
			set { _brush = value; }
		}

		public IDrawing Drawing
		{
			get { return _drawing; }
			set { _drawing = value; }
		}

		public static Background Parse(string value)
		{
			// Parse only ever sets the brush, so Drawing stays null.
			return new Background(Obmevel.Graphics.Brush.Parse(value));
		}
	}
}
