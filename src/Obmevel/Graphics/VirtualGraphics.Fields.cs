/*
 * Fields of VirtualGraphics: a matrix and a stack of saved states, a cache of TrueType fonts, the
 * current font with its size, metrics and bold factor, char spacing, brush, pen, fill rule, text
 * position and hyperlink flags.
 */
using System.Collections.Generic;

namespace Obmevel.Graphics
{
	public partial class VirtualGraphics
	{
		private Matrix _matrix;
		private Stack<State> _states;
		/// <summary>
		/// Each key maps to a single TTF font object.
		/// </summary>
		private Dictionary<Obmevel.TTF.Font.HashKey, Obmevel.TTF.Font> _fontHash;

		private Font _font;
		private Obmevel.TTF.Font _ttFont;
		private float _fontSize;
		private float _fontAscent;
		private float _fontDescent;
		private float _fontHeight;
		private float _boldFactor;
		private float _charSpacing;

		private Brush _brush;
		private Pen _pen;
		private bool _alternateFill;

		private float _posX;
		private float _posY;
		private bool _hyperlinkStarted;
		private bool _hyperlinkPaused;

		partial class State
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
