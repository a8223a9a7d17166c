using System.Collections.Generic;
using Obmevel.Utils;

namespace Obmevel.XPS
{
	// The fields of XPS.Graphics and of its nested state pieces that are not in the other parts.
	internal partial class Graphics
	{
		// SaveState/RestoreState stack; a dummy state stands for a Canvas opened by a clip or transform
		private Stack<State> _states;
		// Text waiting to be written
		private TextState _textState;

		/// <summary>
		/// Real states carry saved settings to restore; Dummy states only mark a Canvas that a clip
		/// or transform opened.
		/// </summary>
		private enum StateType
		{
			Real,
			Dummy
		}

		private abstract partial class State
		{
			public abstract StateType Type { get; }
		}

		private partial class RealState
		{
			private Obmevel.Graphics.Font _font;
			private Obmevel.Graphics.Brush _brush;
			private Obmevel.Graphics.Pen _pen;
			private Obmevel.Graphics.Matrix _matrix;
			private float _charSpacing;
			private bool _alternateFill;
		}

		private partial class TextState
		{
			private float _x;
			private float _y;
			private float _width;
			/// <summary>
			/// Set while FlushText runs so nested calls return early.
			/// </summary>
			private bool _flushing;
			private CharBuffer _cb;
		}
	}
}
