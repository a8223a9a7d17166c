/*
 * Fields of the System.Drawing-backed Graphics: the native surface and StringFormat, the current
 * font with its size, ascent, descent and height, brush, pen, path, paint mode, text position,
 * underline and strikeout start points, and hyperlink flags.
 */
using System.Collections.Generic;

namespace Obmevel.Graphics
{
	public partial class Graphics
	{
		private System.Drawing.Graphics _nativeGraphics;
		/// <summary>
		/// Saved states sit on two stacks, one of this class's own State and one of native
		/// GraphicsState values.
		/// </summary>
		private Stack<State> _states;
		private Stack<System.Drawing.Drawing2D.GraphicsState> _nativeStates;
		private System.Drawing.StringFormat _sf;

		private Font _font;
		private System.Drawing.Font _nativeFont;
		private float _fontSize;
		private float _fontAscent;
		private float _fontDescent;
		private float _fontHeight;
		/// <summary>
		/// Keyed by font; each inner dictionary maps a character to a float, the same type as _cw.
		/// </summary>
		private Dictionary<Font, Dictionary<char, float>> _fcw;
		private Dictionary<char, float> _cw;
		private float _charSpacing;

		private Brush _brush;
		private IndirectBrush _indirectBrush;
		private System.Drawing.Brush _nativeBrush;
		private Pen _pen;
		private System.Drawing.Pen _nativePen;
		private bool _alternateFill;

		private Path _path;
		private PaintMode _paintMode;

		private float _posX;
		private float _posY;
		private bool _underlineStarted;
		private float _underlineX;
		private float _underlineY;
		private bool _strikeoutStarted;
		private float _strikeoutX;
		private float _strikeoutY;

		private bool _hyperlinkStarted;
		private bool _hyperlinkPaused;

		private partial class State
		{
			private Font _font;
			private Brush _brush;
			private Pen _pen;
			private Matrix _matrix;
			private float _charSpacing;
			private bool _alternateFill;
		}
	}
}
