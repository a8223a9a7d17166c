/*
 * Holds drawing state for the graphics context. TextState gathers a pending text run: a start
 * position, an accumulated width, a flushing flag and a character buffer. RealState carries the
 * font, brush, pen, matrix, character spacing and fill mode. DummyState carries nothing and
 * differs only by its Type.
 */
using System;
using Obmevel.Graphics;
using Obmevel.Utils;

#pragma warning disable 1591 // missing xml comment

namespace Obmevel.XPS
{
	internal partial class Graphics : IGraphics
	{
		private partial class TextState
		{
			public TextState()
			{
				// The buffer is created once here and only cleared by Reset, so callers holding
				// the Buffer reference keep seeing the same object.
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

			/// <summary>
			/// Returns the instance to its constructed values so it can be reused. Coordinates and
			/// width go to zero, the flag goes off, and the buffer is emptied in place.
			/// </summary>
			public void Reset()
			{
				_x			= 0;
				_y			= 0;
				_width		= 0;
				_flushing	= false;

				_cb.Clear();
			}
		}

		private abstract partial class State
		{
			protected State()
			{
				
			}
		}

		private partial class RealState : State
		{
			public RealState()
			{	
			}

			/// <summary>
			/// Each subclass reports a fixed StateType, so code holding a State can branch on Type
			/// instead of testing the runtime class.
			/// </summary>
			public override StateType Type
			{
				get { return StateType.Real; }
			}

			public Obmevel.Graphics.Font Font
			{
				get { return _font; }
				set { _font = value; }
			}

			public Brush Brush
			{
				get { return _brush; }
				set { _brush = value; }
			}

			public Pen Pen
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

			public bool AlternateFill
			{
				get { return _alternateFill; }
				set { _alternateFill = value; }
			}
		}

		private class DummyState : State
		{
			public DummyState()
			{
			}

			public override StateType Type
			{
				get { return StateType.Dummy; }
			}
		}
	}
}
