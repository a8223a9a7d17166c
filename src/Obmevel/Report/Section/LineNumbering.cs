/*
 * LineNumbering holds line-number settings: a style, a starting number, a continue flag and x and
 * y offsets. By default it uses the text default style, starts at 1 and continues.
 */
using System;
using Obmevel.Report.Text;

namespace Obmevel.Report.Section
{
	public class LineNumbering
	{
		private Style _style;
		private int _first;
		private bool _continue;
		private float _offsetX;
		private float _offsetY;

		public LineNumbering()
		{
			_style = Text.Text.DefaultStyle;
			_first = 1;
			_continue = true;
		}

		public Style Style
		{
			get { return _style; }
			set
			{
				// Null is rejected, so Style is never null, given the default style it starts
				// with.
				if (value == null)
					throw new ArgumentNullException();
				_style = value;
			}
		}

		public int First
		{
			get { return _first; }
			set { _first = value; }
		}

		public bool Continue
		{
			get { return _continue; }
			set { _continue = value; }
		}

		public float OffsetX
		{
			get { return _offsetX; }
			set { _offsetX = value; }
		}

		public float OffsetY
		{
			get { return _offsetY; }
			set { _offsetY = value; }
		}
	}
}
