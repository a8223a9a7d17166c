/*
 * Fields of Canvas: its writer and a stack of saved states, each holding font, brush, pen, matrix,
 * char spacing and fill rule, plus the streams of Reader and Writer.
 */
using System.Collections.Generic;
using System.IO;
using Obmevel.Graphics;

namespace Obmevel.Report
{
	partial class Canvas
	{
		private Writer _writer;
		private Stack<State> _states;

		partial class State
		{
			private Font _font;
			private Brush _brush;
			private Pen _pen;
			private Matrix _matrix;
			private float _charSpacing;
			private bool _alternateFill;
		}

		public partial class Reader
		{
			private Stream _stream;
		}

		public partial class Writer
		{
			private Stream _stream;
		}
	}
}
