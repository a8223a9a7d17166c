using System.Collections.Generic;
using Obmevel.Utils;

namespace Obmevel.PDF
{
	// The fields of PDF.Graphics and of its nested state pieces that are not in the other parts.
	internal partial class Graphics
	{
		// SaveState/RestoreState stack
		private Stack<State> _states;
		// Text waiting to be written
		private TextState _textState;

		// What a fill colour or pattern is set for
		private enum Target
		{
			Text,
			Path
		}

		private partial class State
		{
			/// <summary>
			/// Snapshot taken by PushState and put back by PopState.
			/// </summary>
			private Obmevel.Graphics.Font _font;
			private Obmevel.Graphics.Brush _brush;
			private Obmevel.Graphics.Pen _pen;
			private Obmevel.Graphics.Matrix _matrix;
			private float _charSpacing;
			private float _fillOpacity;
			private float _strokeOpacity;
			private bool _alternateFill;
		}

		private partial class TextState
		{
			/// <summary>
			/// Top-left start and advance width of the buffered text. _flushing stops FlushText
			/// from re-entering itself.
			/// </summary>
			private float _x;
			private float _y;
			private float _width;
			private bool _flushing;
			private CharBuffer _cb;
		}
	}
}
