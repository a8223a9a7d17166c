/*
 * State is a mutable holder for the current font, brush, pen, matrix, character spacing, opacities
 * and the AlternateFill flag. Only the opacities get a starting value other than the default: 1.0.
 * TextState collects characters in a CharBuffer together with a position, a width and a Flushing
 * flag. Its Reset zeroes those values and clears the buffer, so one instance can be reused instead
 * of rebuilt.
 */
using System;
using Obmevel.Graphics;
using Obmevel.Compression.Flate.Deflater;
using Obmevel.Utils;

namespace Obmevel.PDF
{
	internal partial class Graphics : IGraphics, Obmevel.Graphics.IGraphics
	{
		#region Internal Classes

		private partial class State
		{
			public State()
			{
				// Both opacities start at 1.0 rather than the float default of 0.
				_fillOpacity = 1.0f;
				_strokeOpacity = 1.0f;
			}

			public Obmevel.Graphics.Font Font
			{
				get { return _font; }
				set { _font = value; }
			}

			public Obmevel.Graphics.Brush Brush
			{
				get { return _brush; }
				set { _brush = value; }
			}

			public Obmevel.Graphics.Pen Pen
			{
				get { return _pen; }
				set { _pen = value; }
			}

			public Matrix Matrix
			{
				get { return _matrix; }
				set { _matrix = value; }
			}

			public float CharSpacing
			{
				get { return _charSpacing; }
				set { _charSpacing = value; }
			}

			public float FillOpacity
			{
				get { return _fillOpacity; }
				set { _fillOpacity = value; }
			}

			public float StrokeOpacity
			{
				get { return _strokeOpacity; }
				set { _strokeOpacity = value; }
			}

			public bool AlternateFill
			{
				get { return _alternateFill; }
				set { _alternateFill = value; }
			}
		}

		private partial class TextState
		{
			public TextState()
			{
				// The buffer is created once here; Reset only clears it, so the same buffer serves
				// every use.
				_cb = new CharBuffer(250);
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

			public float Width
			{
				get { return _width; }
				set { _width = value; }
			}

			public bool Flushing
			{
				get { return _flushing; }
				set { _flushing = value; }
			}

			public CharBuffer Buffer
			{
				get { return _cb; }
			}

			public void Reset()
			{
				_x = 0.0f;
				_y = 0.0f;
				_width = 0.0f;

				_flushing = false;
				_cb.Clear();
			}
		}
		#endregion
	}
}
