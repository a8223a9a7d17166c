/*
 * Adapts a device-independent drawing interface onto a System.Drawing surface measured in points.
 * The current font, brush, pen, text position, character spacing and fill rule are kept as fields
 * that the draw calls read. Shapes are built in the shared _path field: a draw method that finds
 * no open path creates one, paints it through a switch on the paint mode (fill, stroke, fill and
 * stroke, or clip) and clears it, while a call made between StartShape and EndShape only appends
 * its outline. Text output advances a text position, and underline and strikeout are pending spans
 * that are drawn as lines whenever a font, brush, position change or Flush ends them. SaveState
 * and SaveClip push a managed snapshot and a native GraphicsState together, and the Restore calls
 * pop each stack that is not empty.
 */
namespace Obmevel.Graphics
{
	public partial class Graphics : IGraphics
	{
		private partial class State
		{
			/// <summary>
			/// State is a plain snapshot that PushState fills and PopState reads back; its
			/// properties wrap backing fields with no checks.
			/// </summary>
			public Font Font
			{
				get
				{
					return _font;
				}
				set
				{
					_font = value;
				}
			}

			public Brush Brush
			{
				get
				{
					return _brush;
				}
				set
				{
					_brush = value;
				}
			}

			public Pen Pen
			{
				get
				{
					return _pen;
				}
				set
				{
					_pen = value;
				}
			}

			public Matrix Matrix
			{
				get
				{
					return _matrix;
				}
				set
				{
					_matrix = value;
				}
			}

			public float CharSpacing
			{
				get
				{
					return _charSpacing;
				}
				set
				{
					_charSpacing = value;
				}
			}

			public bool AlternateFill
			{
				get
				{
					return _alternateFill;
				}
				set
				{
					_alternateFill = value;
				}
			}
		}

		/// <summary>
		/// Uses the high-quality settings of the second constructor.
		/// </summary>
		public Graphics(System.Drawing.Graphics graphics)
			: this(graphics, Quality.High)
		{
		}

		/// <summary>
		/// Reconfigures the caller's native surface in place: the page unit, the quality hints and
		/// a white clear all change it before any drawing through this object.
		/// </summary>
		public Graphics(System.Drawing.Graphics graphics, Quality quality)
		{
			if (graphics == null)
				throw new System.ArgumentNullException("graphics");

			_nativeGraphics = graphics;
			// With the page unit in points, every coordinate, size and pen width given to the
			// drawing methods is read as points.
			_nativeGraphics.PageUnit = System.Drawing.GraphicsUnit.Point;

			// Each level sets the compositing, smoothing and text hints together; a quality value
			// outside the three cases leaves the surface's own settings in place.
			switch (quality)
			{
				case Quality.High:
					_nativeGraphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
					_nativeGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
					_nativeGraphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
					break;

				case Quality.Medium:
					_nativeGraphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.AssumeLinear;
					_nativeGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
					_nativeGraphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
					break;

				case Quality.Low:
					_nativeGraphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed;
					_nativeGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
					_nativeGraphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault;
					break;
			}

			// Clearing to white gives the page an opaque background and overwrites anything
			// already painted on the surface.
			_nativeGraphics.Clear(System.Drawing.Color.White);

			// The two stacks grow and shrink together through the Save and Restore methods; _fcw
			// maps each font seen to its own cache of measured character widths.
			_states = new System.Collections.Generic.Stack<State>();
			_nativeStates = new System.Collections.Generic.Stack<System.Drawing.Drawing2D.GraphicsState>();
			_fcw = new System.Collections.Generic.Dictionary<Font, System.Collections.Generic.Dictionary<char, float>>();
			// Even-odd filling is the default until AlternateFill is set to false.
			_alternateFill = true;

			// The flags turn off wrapping and clipping, so text drawn or measured at a point is
			// laid out on one line with no layout box. MeasureTrailingSpaces makes a lone space
			// report its width instead of zero, which CharWidth needs because it measures
			// characters one at a time.
			_sf = System.Drawing.StringFormat.GenericTypographic;
			_sf.FormatFlags |= System.Drawing.StringFormatFlags.NoWrap;
			_sf.FormatFlags |= System.Drawing.StringFormatFlags.NoClip;
			_sf.FormatFlags |= System.Drawing.StringFormatFlags.MeasureTrailingSpaces;
		}

		public System.Drawing.Graphics NativeGraphics
		{
			get
			{
				return _nativeGraphics;
			}
		}

		public Font Font
		{
			get
			{
				return _font;
			}
			set
			{
				if (_font != value)
				{
					// A new font first closes any pending underline or strikeout, because
					// EndUnderline and EndStrikeout read _font and _fontSize to size and place
					// their lines and must see the font the text was drawn with.
					if (_underlineStarted)
						EndUnderline();
					if (_strikeoutStarted)
						EndStrikeout();
					_font = value;
					if (_font != null)
					{
						// In world units (points here): Mono's libgdiplus draws a font sized in points too big on a printer
						_nativeFont = _font.ToNative();
						_nativeFont = new System.Drawing.Font(_nativeFont.FontFamily, _nativeFont.SizeInPoints, _nativeFont.Style, System.Drawing.GraphicsUnit.World);
						// This size in points is the scale for all metrics below and for the
						// underline and strikeout geometry.
						_fontSize = _nativeFont.Size;

						// Family metrics come in design units; dividing by the em height converts
						// them to points, and since _fontSize is a float the division keeps its
						// fraction. Example: a 12 point font with cell ascent 1854, descent 434
						// and em height 2048 gives _fontAscent 12*1854/2048 ≈ 10.86, _fontDescent
						// ≈ 2.54 and _fontHeight ≈ 13.41.
						int fontAscent = _nativeFont.FontFamily.GetCellAscent(_nativeFont.Style);
						int fontDescent = _nativeFont.FontFamily.GetCellDescent(_nativeFont.Style);
						int fontHeight = fontAscent + fontDescent;
						int emHeight = _nativeFont.FontFamily.GetEmHeight(_nativeFont.Style);
						_fontAscent = _fontSize * fontAscent / emHeight;
						_fontDescent = _fontSize * fontDescent / emHeight;
						_fontHeight = _fontSize * fontHeight / emHeight;

						// Single and double variants start the same pending span, beginning at the
						// current text position; EndUnderline and EndStrikeout check the double
						// flag only when they draw.
						if ((_font.Style & FontStyle.Underline) == FontStyle.Underline ||
							(_font.Style & FontStyle.DoubleUnderline) == FontStyle.DoubleUnderline)
						{
							StartUnderline();
						}

						if ((_font.Style & FontStyle.Strikeout) == FontStyle.Strikeout ||
							(_font.Style & FontStyle.DoubleStrikeout) == FontStyle.DoubleStrikeout)
						{
							StartStrikeout();
						}

						// Widths are cached per font object, so switching back to an earlier font
						// reuses the widths already measured for it; 256 is only the initial
						// capacity.
						if (_fcw.ContainsKey(_font))
						{
							_cw = _fcw[_font];
						}
						else
						{
							_cw = new System.Collections.Generic.Dictionary<char, float>(256);
							_fcw.Add(_font, _cw);
						}
					}
					else
					{
						// With no font, CharWidth returns 0 and DrawString moves the position but
						// draws nothing; the old font's cached widths stay in _fcw.
						_nativeFont = null;
						_cw = null;
					}
				}
			}
		}

		public Brush Brush
		{
			get
			{
				return _brush;
			}
			set
			{
				if (_brush != value)
				{
					// Pending spans are drawn up to the current position and restarted there
					// before _brush changes, because their line color is taken from _brush at the
					// moment they end. Text drawn with the next brush then gets its own span in
					// the new color.
					if (_underlineStarted)
					{
						EndUnderline();
						StartUnderline();
					}

					if (_strikeoutStarted)
					{
						EndStrikeout();
						StartStrikeout();
					}

					// A non-null brush sets only one of the two fields. An indirect brush gets its
					// native brush later, from BoundIndirectBrush, once the painted area is known;
					// until the first bounding, _nativeBrush stays null and fills and text skip
					// painting.
					_nativeBrush = null;
					_indirectBrush = null;

					_brush = value;
					if (_brush != null)
					{
						if (_brush is IndirectBrush)
							_indirectBrush = (IndirectBrush)_brush;
						else
							_nativeBrush = _brush.ToNative();
					}
				}
			}
		}

		/// <summary>
		/// Turns the indirect brush into a native brush fitted to the given area, replacing
		/// _nativeBrush for later fills until the next bounding or brush change. An empty or
		/// negative-size area returns before anything changes, keeping any previously bound native
		/// brush. Pending decorations are split at the current position first, as the Brush setter
		/// does.
		/// </summary>
		private void BoundIndirectBrush(Rectangle rectangle)
		{
			if (rectangle.Width <= 0 || rectangle.Height <= 0)
				return;

			if (_underlineStarted)
			{
				EndUnderline();
				StartUnderline();
			}

			if (_strikeoutStarted)
			{
				EndStrikeout();
				StartStrikeout();
			}

			// Callers reach this only when _indirectBrush is set.
			_nativeBrush = _indirectBrush.Bound(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height).ToNative();
		}

		/// <summary>
		/// The native pen is built once when the pen changes rather than at each draw; a null pen
		/// makes stroked outlines skip drawing.
		/// </summary>
		public Pen Pen
		{
			get
			{
				return _pen;
			}
			set
			{
				if (_pen != value)
				{
					_pen = value;
					if (_pen != null)
						_nativePen = _pen.ToNative();
					else
						_nativePen = null;
				}
			}
		}

		/// <summary>
		/// Built from the values the Font setter computed; before the first font is set all three
		/// are zero.
		/// </summary>
		public FontMetrics FontMetrics
		{
			get
			{
				return new FontMetrics(_fontAscent, _fontDescent, _fontHeight);
			}
		}

		/// <summary>
		/// Read from the native transform on each call, so it reflects every Transform, Translate
		/// or Restore call made so far.
		/// </summary>
		public Matrix Transformation
		{
			get
			{
				return new Matrix(_nativeGraphics.Transform);
			}
		}

		/// <summary>
		/// Set by StartHyperlink and cleared by EndHyperlink; DrawString reports a text area only
		/// while a link is started and not paused.
		/// </summary>
		public bool HyperlinkStarted
		{
			get
			{
				return _hyperlinkStarted;
			}
		}

		public bool HyperlinkPaused
		{
			get
			{
				return _hyperlinkPaused;
			}
		}

		/// <summary>
		/// The getter builds a new Point each time; the setter goes through SetTextPosition, so a
		/// move within its tolerance is ignored.
		/// </summary>
		public Point TextPosition
		{
			get
			{
				return new Point(_posX, _posY);
			}
			set
			{
				if (value == null)
					throw new System.ArgumentNullException();

				SetTextPosition(value.X, value.Y);
			}
		}

		/// <summary>
		/// Moves the text position only when x or y differs by more than one hundredth of a point
		/// after truncation to hundredths. Example: at _posX 10.004, a request for 10.012 compares
		/// 1000 with 1001, a difference of 1, so nothing moves and any underline keeps running; a
		/// request for 10.5 compares 1000 with 1050 and moves. A real move draws pending spans up
		/// to the old position and restarts them at the new one, so no decoration spans a jump.
		/// </summary>
		private void SetTextPosition(float x, float y)
		{
			int xn = (int)(_posX * 100);
			int xv = (int)(x * 100);
			int yn = (int)(_posY * 100);
			int yv = (int)(y * 100);
			if (System.Math.Abs(xn - xv) > 1 || System.Math.Abs(yn - yv) > 1)
			{
				bool underline = false;
				bool strikeout = false;
				if (_underlineStarted)
				{
					underline = true;
					EndUnderline();
				}

				if (_strikeoutStarted)
				{
					strikeout = true;
					EndStrikeout();
				}

				_posX = x;
				_posY = y;

				if (underline)
					StartUnderline();

				if (strikeout)
					StartStrikeout();
			}
		}

		/// <summary>
		/// Extra width added after every character by CharWidth and saved with the state; it is not
		/// part of the cached widths, so changing it needs no cache reset.
		/// </summary>
		public float CharSpacing
		{
			get
			{
				return _charSpacing;
			}
			set
			{
				_charSpacing = value;
			}
		}

		/// <summary>
		/// True selects even-odd filling and false nonzero winding; a shape reads this value only
		/// at the moment it is painted.
		/// </summary>
		public bool AlternateFill
		{
			get
			{
				return _alternateFill;
			}
			set
			{
				_alternateFill = value;
			}
		}

		/// <summary>
		/// Saves exactly as SaveState does, then intersects the current clip with the rectangle,
		/// given in current transformed coordinates. The narrowed clip lasts until the matching
		/// RestoreClip or RestoreState brings back the saved native state.
		/// </summary>
		public void SaveClip(float x, float y, float width, float height)
		{
			PushState();

			_nativeStates.Push(_nativeGraphics.Save());
			_nativeGraphics.SetClip(new System.Drawing.RectangleF(x, y, width, height),
				System.Drawing.Drawing2D.CombineMode.Intersect);
		}

		/// <summary>
		/// Same as RestoreState, so either restore undoes either kind of save; each stack is popped
		/// only when it is not empty, so an extra restore does nothing.
		/// </summary>
		public void RestoreClip()
		{
			if (_states.Count > 0)
				PopState();

			if (_nativeStates.Count > 0)
				_nativeGraphics.Restore(_nativeStates.Pop());
		}

		/// <summary>
		/// Pushes onto both stacks in one call so they stay the same depth: the native Save keeps
		/// clip and transform among the surface settings, and the managed snapshot keeps font,
		/// brush, pen, spacing and fill rule.
		/// </summary>
		public void SaveState()
		{
			PushState();
			_nativeStates.Push(_nativeGraphics.Save());
		}

		/// <summary>
		/// The managed state is restored first through the Font, Brush and Pen setters, which may
		/// draw pending decorations with the outgoing settings and current transform; the native
		/// Restore afterwards resets clip and transform to the saved ones.
		/// </summary>
		public void RestoreState()
		{
			if (_states.Count > 0)
				PopState();

			if (_nativeStates.Count > 0)
				_nativeGraphics.Restore(_nativeStates.Pop());
		}

		/// <summary>
		/// The transform is read from the native surface, whose Transform getter returns a copy, so
		/// later transform changes do not alter the saved matrix.
		/// </summary>
		private void PushState()
		{
			State innerState = new State();

			innerState.Font = _font;
			innerState.Brush = _brush;
			innerState.Pen = _pen;
			innerState.Matrix = new Matrix(_nativeGraphics.Transform);
			innerState.CharSpacing = _charSpacing;
			innerState.AlternateFill = _alternateFill;
			_states.Push(innerState);
		}

		/// <summary>
		/// Font, brush and pen go through their setters rather than the fields, so native objects,
		/// width caches and pending decorations follow the restored values; spacing and fill rule
		/// are plain fields and are set directly.
		/// </summary>
		private void PopState()
		{
			State lastState = _states.Pop();
			this.Font = lastState.Font;
			this.Brush = lastState.Brush;
			this.Pen = lastState.Pen;
			_nativeGraphics.Transform = lastState.Matrix.ToNative();
			_charSpacing = lastState.CharSpacing;
			_alternateFill = lastState.AlternateFill;
		}

		/// <summary>
		/// Prepend order applies the given matrix before the current transform, so it acts in the
		/// current local coordinates. Example: after Translate(100, 0), a Scale(2, 2) maps the
		/// point (1, 0) to (102, 0): it is scaled first, then moved.
		/// </summary>
		public void Transform(Matrix matrix)
		{
			if (matrix == null)
				throw new System.ArgumentNullException("matrix");

			// The native Transform getter returns a copy, so the product must be assigned back to
			// take effect.
			System.Drawing.Drawing2D.Matrix netMatrix = _nativeGraphics.Transform;
			netMatrix.Multiply(matrix.ToNative(), System.Drawing.Drawing2D.MatrixOrder.Prepend);
			_nativeGraphics.Transform = netMatrix;
		}

		/// <summary>
		/// Translate, Rotate, Scale, Shear and Skew each build a fresh matrix with one operation
		/// and hand it to Transform, so they compose with the current transform in the same prepend
		/// order.
		/// </summary>
		public void Translate(float offsetX, float offsetY)
		{
			Matrix matrix = new Matrix();
			matrix.Translate(offsetX, offsetY, MatrixOrder.Prepend);
			Transform(matrix);
		}

		public void Rotate(float centerX, float centerY, float angle)
		{
			Matrix matrix = new Matrix();
			// Rotates about (centerX, centerY) in current coordinates rather than about the
			// origin.
			matrix.RotateAt(angle, new Point(centerX, centerY), MatrixOrder.Prepend);
			Transform(matrix);
		}

		public void Scale(float scaleX, float scaleY)
		{
			Matrix matrix = new Matrix();
			matrix.Scale(scaleX, scaleY, MatrixOrder.Prepend);
			Transform(matrix);
		}

		public void Shear(float shearX, float shearY)
		{
			Matrix matrix = new Matrix();
			matrix.Shear(shearX, shearY, MatrixOrder.Prepend);
			Transform(matrix);
		}

		public void Skew(float skewX, float skewY)
		{
			Matrix matrix = new Matrix();
			matrix.Skew(skewX, skewY, MatrixOrder.Prepend);
			Transform(matrix);
		}

		/// <summary>
		/// Only the started flag is kept; a null reference leaves the flag as it was.
		/// </summary>
		public void StartHyperlink(string reference)
		{
			if (reference != null)
				_hyperlinkStarted = true;
		}

		/// <summary>
		/// The target arguments are not stored; the call only marks a link as started.
		/// </summary>
		public void StartHyperlink(int pageIndex, float x, float y)
		{
			_hyperlinkStarted = true;
		}

		/// <summary>
		/// A paused link stays started, but DrawString reports no areas for text drawn until
		/// ResumeHyperlink.
		/// </summary>
		public void PauseHyperlink()
		{
			_hyperlinkPaused = true;
		}

		public void ResumeHyperlink()
		{
			_hyperlinkPaused = false;
		}

		/// <summary>
		/// Clears only the started flag; a pause stays in effect until ResumeHyperlink, including
		/// for a link started later.
		/// </summary>
		public void EndHyperlink()
		{
			_hyperlinkStarted = false;
		}

		// можно не описывать
		public void HyperlinkArea(float x, float y, float width, float height)
		{
		}

		/// <summary>
		/// Records where the span starts. Text is drawn with its top at _posY, so _posY +
		/// _fontAscent is the baseline, and the line sits a sixth of the font size below it.
		/// Example: at size 12 with ascent 10.86 and _posY 100, the line is at 100 + 10.86 + 2 =
		/// 112.86. A second call while a span is running keeps the first start.
		/// </summary>
		private void StartUnderline()
		{
			if (_underlineStarted == false)
			{
				_underlineStarted = true;
				_underlineX = _posX;
				_underlineY = _posY + _fontAscent + _fontSize / 6f;
			}
		}

		/// <summary>
		/// Draws the pending span from its start x to the current _posX minus one character
		/// spacing, so the spacing after the last character is not underlined; spans of one
		/// hundredth of a point or less draw nothing. The pen is a tenth of the font size, in the
		/// brush's solid color or black for other brush types, and the caller's pen is set back
		/// afterwards through the Pen setter.
		/// </summary>
		private void EndUnderline()
		{
			if (_underlineStarted == true)
			{
				_underlineStarted = false;
				int xs = (int)(_underlineX * 100);
				int xe = (int)(_posX * 100);
				if (System.Math.Abs(xs - xe) > 1)
				{
					Pen oldPen = _pen;
					float penSize = _fontSize / 10f;
					Color penColor = Colors.Black;
					if (_brush != null && _brush.Type == BrushType.SolidColor)
						penColor = ((SolidColorBrush)_brush).Color;

					// Double underline halves the pen and draws two lines around the single-line
					// position. Example at size 12: the pen of 1.2 becomes 0.6, and the lines go
					// 1.2 above and 0.3 below the single-line y.
					if ((_font.Style & FontStyle.DoubleUnderline) == FontStyle.DoubleUnderline)
					{
						penSize /= 2;
						this.Pen = new Pen(penColor, penSize);
						DrawLine(_underlineX, _underlineY - penSize * 2, _posX - _charSpacing, _underlineY - penSize * 2);
						DrawLine(_underlineX, _underlineY + penSize / 2, _posX - _charSpacing, _underlineY + penSize / 2);
					}
					else
					{
						this.Pen = new Pen(penColor, penSize);
						DrawLine(_underlineX, _underlineY, _posX - _charSpacing, _underlineY);
					}
					this.Pen = oldPen;
				}
				// Zeroing the start coordinates is bookkeeping only; _underlineStarted is what
				// marks a running span.
				_underlineX = 0;
				_underlineY = 0;
			}
		}

		/// <summary>
		/// The strikeout sits a third of the font size above the baseline. Example: size 12, ascent
		/// 10.86 and _posY 100 give 100 + 10.86 - 4 = 106.86.
		/// </summary>
		private void StartStrikeout()
		{
			if (_strikeoutStarted == false)
			{
				_strikeoutStarted = true;
				_strikeoutX = _posX;
				_strikeoutY = _posY + _fontAscent - _fontSize / 3f;
			}
		}

		/// <summary>
		/// Works like EndUnderline, with the same length test, pen size, color rule and
		/// trailing-spacing trim.
		/// </summary>
		private void EndStrikeout()
		{
			if (_strikeoutStarted == true)
			{
				_strikeoutStarted = false;

				int sx = (int)(_strikeoutX * 100);
				int ex = (int)(_posX * 100);
				if (System.Math.Abs(sx - ex) > 1)
				{
					Pen oldPen = _pen;
					float penSize = _fontSize / 10f;
					Color penColor = Colors.Black;
					if (_brush != null && _brush.Type == BrushType.SolidColor)
						penColor = ((SolidColorBrush)_brush).Color;

					// Double strikeout halves the pen and draws one line a half-pen above and one
					// 1.5 half-pens below the single position, for example 0.6 above and 0.9 below
					// at size 12.
					if ((_font.Style & FontStyle.DoubleStrikeout) == FontStyle.DoubleStrikeout)
					{
						penSize /= 2;
						this.Pen = new Pen(penColor, penSize);
						DrawLine(_strikeoutX, _strikeoutY - penSize, _posX - _charSpacing, _strikeoutY - penSize);
						DrawLine(_strikeoutX, _strikeoutY + penSize * 1.5f, _posX - _charSpacing, _strikeoutY + penSize * 1.5f);
					}
					else
					{
						this.Pen = new Pen(penColor, penSize);
						DrawLine(_strikeoutX, _strikeoutY, _posX - _charSpacing, _strikeoutY);
					}
					this.Pen = oldPen;
				}
				_strikeoutX = 0;
				_strikeoutY = 0;
			}
		}

		/// <summary>
		/// Returns the measured advance of one character plus CharSpacing, or 0 when no font is
		/// set. The first request for a character measures it alone with the typographic format and
		/// caches the width, without spacing, in the current font's dictionary; later requests
		/// reuse it. Example: a cached width of 6 with spacing 0.5 returns 6.5.
		/// </summary>
		public float CharWidth(char ch)
		{
			if (_nativeFont == null)
				return 0;

			if (_cw.ContainsKey(ch))
				return _cw[ch] + _charSpacing;

			System.Drawing.SizeF size = _nativeGraphics.MeasureString(ch.ToString(), _nativeFont, 0, _sf);
			float width = size.Width;
			_cw.Add(ch, width);
			return width + _charSpacing;
		}

		/// <summary>
		/// Sums CharWidth over the characters, so spacing is counted once per character including
		/// the last one, and pair kerning is not counted because each character is measured alone.
		/// Control characters are measured as spaces, matching what DrawString draws. Example: "ab"
		/// with widths 5 and 6 and spacing 1 gives 13.
		/// </summary>
		public float StringWidth(string text)
		{
			float totalWidth = 0;
			int len = text.Length;
			for (int i = 0; i < len; i++)
			{
				char ch = text[i];
				if(ch < ' ')
					ch = ' ';
				totalWidth += CharWidth(ch);
			}
			return totalWidth;
		}

		/// <summary>
		/// Continues at the current text position, so consecutive calls place strings one after
		/// another.
		/// </summary>
		public void DrawString(string text)
		{
			DrawString(_posX, _posY, text);
		}

		/// <summary>
		/// Moves the text position to (x, y) first, which ends pending decorations if the move is
		/// real, then sets the position to the end of the string so the next string and any running
		/// underline continue from there.
		/// </summary>
		public void DrawString(float x, float y, string text)
		{
			if (text == null)
				throw new System.ArgumentNullException("text");

			SetTextPosition(x, y);

			// With no font the position is moved but not advanced, and nothing is drawn.
			if (_nativeFont == null)
				return;

			float width = StringWidth(text);
			// _posY is set directly because SetTextPosition may have ignored a small move.
			_posX = x + width;
			_posY = y;

			// заключаем текст в область гиперссылки
			if (_hyperlinkStarted && !_hyperlinkPaused)
			{
				// StringWidth counts one spacing after the last character; with negative spacing
				// that amount is added back so the link area reaches the last glyph. Example:
				// spacing -0.5 over three characters shortens the width by 1.5, and this restores
				// 0.5 of it.
				if (_charSpacing < 0f)
					width -= _charSpacing;

				HyperlinkArea(x, y, width, _fontHeight);
			}

			// устанавливаем область отрисовки для косвенной кисти
			if (_indirectBrush != null)
			{
				// Italic glyphs lean past their advance, so the brush area is widened by 15% of
				// the font height; a height of 13.41 adds about 2.01.
				if (_nativeFont.Italic)
					BoundIndirectBrush(new Rectangle(x, y, width + _fontHeight * 0.15f, _fontHeight));
				else
					BoundIndirectBrush(new Rectangle(x, y, width, _fontHeight));
			}

			// Without a native brush the text still advances the position but is not painted.
			if (_nativeBrush == null)
				return;

			// Zero spacing draws the whole string in one call; control characters are turned into
			// spaces on a copy of the characters, so the drawn text matches what StringWidth
			// measured.
			if (_charSpacing == 0)
			{
				char[] chars = text.ToCharArray();
				int len = chars.Length;
				for(int i = 0; i < len; i++)
				{
					if(chars[i] < 32)
						chars[i] = ' ';
				}
				_nativeGraphics.DrawString(new string(chars), _nativeFont, _nativeBrush, x, y, _sf);
			}
			else
			{
				// Nonzero spacing draws the characters one by one, stepping x by CharWidth so each
				// step includes the spacing. Example: widths 5 and 6 with spacing 1 draw "a" at x
				// and "b" at x + 6.
				int len = text.Length;
				for(int i = 0; i < len; i++)
				{
					char ch = text[i];
					if(ch < ' ')
						ch = ' ';
					_nativeGraphics.DrawString(ch.ToString(), _nativeFont, _nativeBrush, x, y, _sf);
					x += CharWidth(ch);
				}
			}
		}

		/// <summary>
		/// Moves the text position right without drawing and without the tolerance check, so a
		/// running underline or strikeout also covers the gap.
		/// </summary>
		public void DrawSpacing(float width)
		{
			_posX += width;
		}

		/// <summary>
		/// The stroke, fill and clip entry points pass the matching mode to the five-argument form.
		/// </summary>
		public void DrawRectangle(float x, float y, float width, float height)
		{
			DrawRectangle(x, y, width, height, PaintMode.Stroke);
		}

		public void FillRectangle(float x, float y, float width, float height)
		{
			DrawRectangle(x, y, width, height, PaintMode.Fill);
		}

		public void ClipRectangle(float x, float y, float width, float height)
		{
			DrawRectangle(x, y, width, height, PaintMode.Clip);
		}

		/// <summary>
		/// Empty or negative sizes are ignored. When no shape is open, the call creates _path,
		/// takes mode as the paint mode, adds the rectangle and paints it at once. Between
		/// StartShape and EndShape it only appends a closed rectangle subpath, and the mode
		/// argument is unused because StartShape already set _paintMode.
		/// </summary>
		public void DrawRectangle(float x, float y, float width, float height, PaintMode mode)
		{
			if (width <= 0f || height <= 0f)
				return;

			bool drawPath = false;
			if (_path == null)
			{
				_path = new Path();
				_paintMode = mode;
				drawPath = true;
			}

			// Corners run top-left, top-right, bottom-right, bottom-left, the same direction for
			// every rectangle, so under winding fill overlapping rectangles in one shape do not
			// cancel each other.
			float dx = x;
			float dy = y;
			float du = dx + width;
			float dv = dy + height;

			_path.MoveTo(dx, dy);
			_path.LineTo(du, dy);
			_path.LineTo(du, dv);
			_path.LineTo(dx, dv);
			_path.ClosePath();

			// Only the call that opened the path paints it. Fill modes bound an indirect brush to
			// the path's box first so its pattern covers this shape; clip mode intersects with the
			// existing clip, so clips only narrow until a restore.
			if (drawPath == true)
			{
				if (_alternateFill)
					_path.Mode = Path.FillMode.Alternate;
				else
					_path.Mode = Path.FillMode.Winding;

				System.Drawing.Drawing2D.GraphicsPath path = _path.ToNative();

				switch (_paintMode)
				{
					case PaintMode.Fill:
						if (_indirectBrush != null)
							BoundIndirectBrush(_path.GetBounds());
						if (_nativeBrush != null)
							_nativeGraphics.FillPath(_nativeBrush, path);
						break;

					case PaintMode.Stroke:
						if (_nativePen != null)
							_nativeGraphics.DrawPath(_nativePen, path);
						break;

					case PaintMode.FillStroke:
						if (_indirectBrush != null)
							BoundIndirectBrush(_path.GetBounds());
						if (_nativeBrush != null)
							_nativeGraphics.FillPath(_nativeBrush, path);
						if (_nativePen != null)
							_nativeGraphics.DrawPath(_nativePen, path);
						break;

					case PaintMode.Clip:
						_nativeGraphics.SetClip(path, System.Drawing.Drawing2D.CombineMode.Intersect);
						break;
				}
				// Clearing _path lets the next draw call start a fresh shape.
				_path = null;
			}
		}

		public void DrawRoundRect(float x, float y, float width, float height, float ew, float eh)
		{
			DrawRoundRect(x, y, width, height, ew, eh, PaintMode.Stroke);
		}

		public void FillRoundRect(float x, float y, float width, float height, float ew, float eh)
		{
			DrawRoundRect(x, y, width, height, ew, eh, PaintMode.Fill);
		}

		public void ClipRoundRect(float x, float y, float width, float height, float ew, float eh)
		{
			DrawRoundRect(x, y, width, height, ew, eh, PaintMode.Clip);
		}

		/// <summary>
		/// ew and eh are the full width and height of the corner ellipse, so each corner has radii
		/// ew/2 and eh/2; negative corner sizes or an empty rectangle draw nothing. The outline
		/// starts after the top-left corner and runs clockwise through the top edge, top-right arc,
		/// right edge, bottom-right arc, bottom edge, bottom-left arc, left edge and top-left arc,
		/// then paints or appends as DrawRectangle does.
		/// </summary>
		public void DrawRoundRect(float x, float y, float width, float height, float ew, float eh, PaintMode mode)
		{
			if (width <= 0f || height <= 0f || ew < 0f || eh < 0f)
				return;

			bool drawPath = false;
			if (_path == null)
			{
				_path = new Path();
				_paintMode = mode;
				drawPath = true;
			}

			float rw = ew / 2f;
			float rh = eh / 2f;

			// ox0..ox7 are where the straight edges meet the corner arcs, two per corner. Example:
			// x=0, y=0, width=100, height=50 and ew=eh=20 give (10,0), (90,0), (100,10), (100,40),
			// (90,50), (10,50), (0,40), (0,10).
			float ox0 = x + rw;
			float oy0 = y;

			float ox1 = x + width - rw;
			float oy1 = y;
			float ox2 = x + width;
			float oy2 = y + rh;

			float ox3 = x + width;
			float oy3 = y + height - rh;
			float ox4 = x + width - rw;
			float oy4 = y + height;

			float ox5 = x + rw;
			float oy5 = y + height;
			float ox6 = x;
			float oy6 = y + height - rh;

			float ox7 = x;
			float oy7 = y + rh;

			// Each corner is one cubic Bezier curve approximating a quarter ellipse, with t and u
			// its start and end angles in radians, a quarter turn apart. alpha is
			// 4/3·(1−cos(θ/2))/sin(θ/2) for the arc angle θ; for a quarter turn it is about
			// 0.5523, the control-point distance as a fraction of the radius.
			float t = 0;
			float u = 1.5707964f;
			float sinT = (float)System.Math.Sin(t);
			float cosT = (float)System.Math.Cos(t);
			float sinU = (float)System.Math.Sin(u);
			float cosU = (float)System.Math.Cos(u);
			float alpha = 4f * (float)(1.0 - System.Math.Cos((u - t) / 2f)) / (float)System.Math.Sin((u - t) / 2f) / 3f;

			// For the top-right corner the first control lies on the top edge alpha·rw past ox1
			// and the second on the right edge alpha·rh above oy2, so the curve meets both
			// straight edges tangentially. In the example above they are (95.52, 0) and (100,
			// 4.48).
			float odx1 = rw * (cosU + alpha * sinU);
			float ody1 = -rh * (sinU - alpha * cosU);
			float odx2 = rw * (cosT - alpha * sinT);
			float ody2 = -rh * (sinT + alpha * cosT);

			odx1 += ox1;
			ody1 += oy2;
			odx2 += ox1;
			ody2 += oy2;

			// The same formulas with the next angle pair place the controls for the bottom-right
			// corner, offset from that corner's ellipse center (ox4, oy3); the blocks after it do
			// the bottom-left and top-left corners.
			t = 4.712389f;
			u = 6.2831855f;
			sinT = (float)System.Math.Sin(t);
			cosT = (float)System.Math.Cos(t);
			sinU = (float)System.Math.Sin(u);
			cosU = (float)System.Math.Cos(u);
			alpha = 4f * (float)(1.0 - System.Math.Cos((u - t) / 2f)) / (float)System.Math.Sin((u - t) / 2f) / 3f;

			float odx3 = rw * (cosU + alpha * sinU);
			float ody3 = -rh * (sinU - alpha * cosU);
			float odx4 = rw * (cosT - alpha * sinT);
			float ody4 = -rh * (sinT + alpha * cosT);

			odx3 += ox4;
			ody3 += oy3;
			odx4 += ox4;
			ody4 += oy3;

			t = 3.1415927f;
			u = 4.712389f;
			sinT = (float)System.Math.Sin(t);
			cosT = (float)System.Math.Cos(t);
			sinU = (float)System.Math.Sin(u);
			cosU = (float)System.Math.Cos(u);
			alpha = 4f * (float)(1.0 - System.Math.Cos((u - t) / 2f)) / (float)System.Math.Sin((u - t) / 2f) / 3f;

			float odx5 = rw * (cosU + alpha * sinU);
			float ody5 = -rh * (sinU - alpha * cosU);
			float odx6 = rw * (cosT - alpha * sinT);
			float ody6 = -rh * (sinT + alpha * cosT);

			odx5 += ox5;
			ody5 += oy6;
			odx6 += ox5;
			ody6 += oy6;

			t = 1.5707964f;
			u = 3.1415927f;
			sinT = (float)System.Math.Sin(t);
			cosT = (float)System.Math.Cos(t);
			sinU = (float)System.Math.Sin(u);
			cosU = (float)System.Math.Cos(u);
			alpha = 4f * (float)(1.0 - System.Math.Cos((u - t) / 2f)) / (float)System.Math.Sin((u - t) / 2f) / 3f;

			float odx7 = rw * (cosU + alpha * sinU);
			float ody7 = -rh * (sinU - alpha * cosU);
			float odx8 = rw * (cosT - alpha * sinT);
			float ody8 = -rh * (sinT + alpha * cosT);

			odx7 += ox0;
			ody7 += oy7;
			odx8 += ox0;
			ody8 += oy7;

			// The result is a single closed figure of four lines and four curves in the order
			// given above.
			_path.MoveTo(ox0, oy0);
			_path.LineTo(ox1, oy1);
			_path.CurveTo(odx1, ody1, odx2, ody2, ox2, oy2);
			_path.LineTo(ox3, oy3);
			_path.CurveTo(odx3, ody3, odx4, ody4, ox4, oy4);
			_path.LineTo(ox5, oy5);
			_path.CurveTo(odx5, ody5, odx6, ody6, ox6, oy6);
			_path.LineTo(ox7, oy7);
			_path.CurveTo(odx7, ody7, odx8, ody8, ox0, oy0);
			_path.ClosePath();

			if (drawPath == true)
			{
				if (_alternateFill)
					_path.Mode = Path.FillMode.Alternate;
				else
					_path.Mode = Path.FillMode.Winding;

				System.Drawing.Drawing2D.GraphicsPath path = _path.ToNative();

				switch (_paintMode)
				{
					case PaintMode.Fill:
						if (_indirectBrush != null)
							BoundIndirectBrush(_path.GetBounds());
						if (_nativeBrush != null)
							_nativeGraphics.FillPath(_nativeBrush, path);
						break;

					case PaintMode.Stroke:
						if (_nativePen != null)
							_nativeGraphics.DrawPath(_nativePen, path);
						break;

					case PaintMode.FillStroke:
						if (_indirectBrush != null)
							BoundIndirectBrush(_path.GetBounds());
						if (_nativeBrush != null)
							_nativeGraphics.FillPath(_nativeBrush, path);
						if (_nativePen != null)
							_nativeGraphics.DrawPath(_nativePen, path);
						break;

					case PaintMode.Clip:
						_nativeGraphics.SetClip(path, System.Drawing.Drawing2D.CombineMode.Intersect);
						break;
				}
				_path = null;
			}
		}

		/// <summary>
		/// When it opens its own path the line is stroked with the current pen; inside an open
		/// shape it appends a separate two-point subpath that EndShape paints with the shape's
		/// mode.
		/// </summary>
		public void DrawLine(float x1, float y1, float x2, float y2)
		{
			bool drawPath = false;
			if (_path == null)
			{
				_path = new Path();
				_paintMode = PaintMode.Stroke;
				drawPath = true;
			}

			_path.MoveTo(x1, y1);
			_path.LineTo(x2, y2);

			if (drawPath == true)
			{
				if (_nativePen != null)
					_nativeGraphics.DrawPath(_nativePen, _path.ToNative());

				_path = null;
			}
		}

		/// <summary>
		/// Fewer than two points throws. The points form one open polyline with no closing segment,
		/// stroked when the call opens its own path.
		/// </summary>
		public void DrawLines(Point[] points)
		{
			if (points == null)
				throw new System.ArgumentNullException("points");

			if (points.Length < 2)
				throw new System.ArgumentOutOfRangeException("points", "[2, ...]");

			bool drawPath = false;
			if (_path == null)
			{
				_path = new Path();
				_paintMode = PaintMode.Stroke;
				drawPath = true;
			}

			_path.MoveTo(points[0].X, points[0].Y);
			int len = points.Length;
			for (int i = 1; i < len; i++)
				_path.LineTo(points[i].X, points[i].Y);

			if (drawPath == true)
			{
				if (_nativePen != null)
					_nativeGraphics.DrawPath(_nativePen, _path.ToNative());

				_path = null;
			}
		}

		public void DrawPolygon(Point[] points)
		{
			DrawPolygon(points, PaintMode.Stroke);
		}

		public void FillPolygon(Point[] points)
		{
			DrawPolygon(points, PaintMode.Fill);
		}

		public void ClipPolygon(Point[] points)
		{
			DrawPolygon(points, PaintMode.Clip);
		}

		/// <summary>
		/// Needs at least three points; the polyline is closed back to the first point and then
		/// painted or appended as DrawRectangle does.
		/// </summary>
		public void DrawPolygon(Point[] points, PaintMode mode)
		{
			if (points == null)
				throw new System.ArgumentNullException("points");

			if (points.Length < 3)
				throw new System.ArgumentOutOfRangeException("points", "[3, ...]");

			bool drawPath = false;
			if (_path == null)
			{
				_path = new Path();
				_paintMode = mode;
				drawPath = true;
			}

			_path.MoveTo(points[0].X, points[0].Y);
			int len = points.Length;
			for (int i = 1; i < len; i++)
				_path.LineTo(points[i].X, points[i].Y);
			_path.ClosePath();

			if (drawPath == true)
			{
				if (_alternateFill)
					_path.Mode = Path.FillMode.Alternate;
				else
					_path.Mode = Path.FillMode.Winding;

				System.Drawing.Drawing2D.GraphicsPath path = _path.ToNative();

				switch (_paintMode)
				{
					case PaintMode.Fill:
						if (_indirectBrush != null)
							BoundIndirectBrush(_path.GetBounds());
						if (_nativeBrush != null)
							_nativeGraphics.FillPath(_nativeBrush, path);
						break;

					case PaintMode.Stroke:
						if (_nativePen != null)
							_nativeGraphics.DrawPath(_nativePen, path);
						break;

					case PaintMode.FillStroke:
						if (_indirectBrush != null)
							BoundIndirectBrush(_path.GetBounds());
						if (_nativeBrush != null)
							_nativeGraphics.FillPath(_nativeBrush, path);
						if (_nativePen != null)
							_nativeGraphics.DrawPath(_nativePen, path);
						break;

					case PaintMode.Clip:
						_nativeGraphics.SetClip(path, System.Drawing.Drawing2D.CombineMode.Intersect);
						break;
				}
				_path = null;
			}
		}

		public void DrawEllipse(float x, float y, float width, float height)
		{
			DrawEllipse(x, y, width, height, PaintMode.Stroke);
		}

		public void FillEllipse(float x, float y, float width, float height)
		{
			DrawEllipse(x, y, width, height, PaintMode.Fill);
		}

		public void ClipEllipse(float x, float y, float width, float height)
		{
			DrawEllipse(x, y, width, height, PaintMode.Clip);
		}

		/// <summary>
		/// Builds the ellipse from quarter-turn Bezier curves around the center (cx, cy), starting
		/// at the rightmost point, angle 0, and going by increasing angle, which on a y-down page
		/// runs clockwise through the bottom. With a fixed span of 0 to 360 the 90-degree stepping
		/// loop, shared with the arc methods, always takes four full steps.
		/// </summary>
		public void DrawEllipse(float x, float y, float width, float height, PaintMode mode)
		{
			if (width <= 0f || height <= 0f)
				return;

			bool drawPath = false;
			if (_path == null)
			{
				_path = new Path();
				_paintMode = mode;
				drawPath = true;
			}

			float rw = width / 2f;
			float rh = height / 2f;
			float cx = x + rw;
			float cy = y + rh;
			float startAngle = 0f;
			float endAngle = 360f;

			bool firstPoint = true;
			for (; startAngle < endAngle; startAngle += 90)
			{
				float angleStart;
				float angleEnd;
				if (endAngle - startAngle < 90f)
				{
					angleStart = startAngle;
					angleEnd = endAngle;
				}
				else
				{
					angleStart = startAngle;
					angleEnd = angleStart + 90f;
				}
				// The loop steps in degrees; the conversion to radians happens only here for the
				// trigonometry.
				angleStart = (float)(angleStart * 0.017453292519943295);
				angleEnd = (float)(angleEnd * 0.017453292519943295);

				float arcSinStart = (float)System.Math.Sin(angleStart);
				float arcCosStart = (float)System.Math.Cos(angleStart);
				float arcSinEnd = (float)System.Math.Sin(angleEnd);
				float arcCosEnd = (float)System.Math.Cos(angleEnd);
				// For a 90-degree step arcAlpha is about 0.5523, the control-point distance in
				// radii for approximating a quarter ellipse by one cubic curve.
				float arcAlpha = 4f *
					(float)(1.0 - System.Math.Cos((angleEnd - angleStart) / 2f)) /
					(float)System.Math.Sin((angleEnd - angleStart) / 2f) / 3f;

				// (tx1, ty1) and (tdu2, tdv2) are the step's end points on the ellipse, and the
				// controls lie on the tangents at those ends, arcAlpha radii away. Example: 0 to
				// 90 degrees with rw=rh=10 around (0,0) gives start (10,0), controls (10,5.52) and
				// (5.52,10), and end (0,10).
				float tx1 = rw * arcCosStart + cx;
				float ty1 = rh * arcSinStart + cy;
				float tdx1 = rw * (arcCosStart - arcAlpha * arcSinStart) + cx;
				float tdy1 = rh * (arcSinStart + arcAlpha * arcCosStart) + cy;
				float tu2 = rw * (arcCosEnd + arcAlpha * arcSinEnd) + cx;
				float tv2 = rh * (arcSinEnd - arcAlpha * arcCosEnd) + cy;
				float tdu2 = rw * arcCosEnd + cx;
				float tdv2 = rh * arcSinEnd + cy;

				// Only the first step moves to its start; each later step begins where the
				// previous curve ended.
				if (firstPoint)
				{
					firstPoint = false;
					_path.MoveTo(tx1, ty1);
				}

				_path.CurveTo(tdx1, tdy1, tu2, tv2, tdu2, tdv2);
			}

			_path.ClosePath();

			if (drawPath == true)
			{
				if (_alternateFill)
					_path.Mode = Path.FillMode.Alternate;
				else
					_path.Mode = Path.FillMode.Winding;

				System.Drawing.Drawing2D.GraphicsPath path = _path.ToNative();

				switch (_paintMode)
				{
					case PaintMode.Fill:
						if (_indirectBrush != null)
							BoundIndirectBrush(_path.GetBounds());
						if (_nativeBrush != null)
							_nativeGraphics.FillPath(_nativeBrush, path);
						break;

					case PaintMode.Stroke:
						if (_nativePen != null)
							_nativeGraphics.DrawPath(_nativePen, path);
						break;

					case PaintMode.FillStroke:
						if (_indirectBrush != null)
							BoundIndirectBrush(_path.GetBounds());
						if (_nativeBrush != null)
							_nativeGraphics.FillPath(_nativeBrush, path);
						if (_nativePen != null)
							_nativeGraphics.DrawPath(_nativePen, path);
						break;

					case PaintMode.Clip:
						_nativeGraphics.SetClip(path, System.Drawing.Drawing2D.CombineMode.Intersect);
						break;
				}
				_path = null;
			}
		}

		public void DrawArc(float x, float y, float width, float height, float startAngle, float endAngle)
		{
			DrawArc(x, y, width, height, startAngle, endAngle, PaintMode.Stroke);
		}

		public void FillArc(float x, float y, float width, float height, float startAngle, float endAngle)
		{
			DrawArc(x, y, width, height, startAngle, endAngle, PaintMode.Fill);
		}

		public void ClipArc(float x, float y, float width, float height, float startAngle, float endAngle)
		{
			DrawArc(x, y, width, height, startAngle, endAngle, PaintMode.Clip);
		}

		/// <summary>
		/// Angles are in degrees from the positive x axis, increasing clockwise on the page. An end
		/// below the start gets 360 added until it is not, so the arc always runs forward: start
		/// 300 with end 30 becomes 300 to 390, a single 90-degree step. Equal angles after that
		/// draw nothing, while 0 to 360 gives the whole ellipse.
		/// </summary>
		public void DrawArc(float x, float y, float width, float height, float startAngle, float endAngle, PaintMode mode)
		{
			if (width <= 0f || height <= 0f)
				return;

			// Для поддержки перекрёстных углов
			// Чтобы гарантировать обход углов по часовой стрелке
			while (endAngle < startAngle)
				endAngle += 360f;
			if (startAngle == endAngle)
				return;

			bool drawPath = false;
			if (_path == null)
			{
				_path = new Path();
				_paintMode = mode;
				drawPath = true;
			}

			float rw = width / 2f;
			float rh = height / 2f;
			float cx = x + rw;
			float cy = y + rh;

			// Non-stroke arcs begin at the center and line out to the arc's start, so fills and
			// clips cover the sector; a stroked arc is just the curve.
			if (mode != PaintMode.Stroke)
				_path.MoveTo(cx, cy);

			bool firstPoint = true;
			// Steps are 90 degrees with a shorter last one. Example: 0 to 200 gives steps 0 to 90,
			// 90 to 180 and 180 to 200.
			for (; startAngle < endAngle; startAngle += 90)
			{
				float angleStart;
				float angleEnd;
				if (endAngle - startAngle < 90f)
				{
					angleStart = startAngle;
					angleEnd = endAngle;
				}
				else
				{
					angleStart = startAngle;
					angleEnd = angleStart + 90f;
				}
				angleStart = (float)(angleStart * 0.017453292519943295);
				angleEnd = (float)(angleEnd * 0.017453292519943295);

				float arcSinStart = (float)System.Math.Sin(angleStart);
				float arcCosStart = (float)System.Math.Cos(angleStart);
				float arcSinEnd = (float)System.Math.Sin(angleEnd);
				float arcCosEnd = (float)System.Math.Cos(angleEnd);
				float arcAlpha = 4f *
					(float)(1.0 - System.Math.Cos((angleEnd - angleStart) / 2f)) /
					(float)System.Math.Sin((angleEnd - angleStart) / 2f) / 3f;

				float tx1 = rw * arcCosStart + cx;
				float ty1 = rh * arcSinStart + cy;
				float tdx1 = rw * (arcCosStart - arcAlpha * arcSinStart) + cx;
				float tdy1 = rh * (arcSinStart + arcAlpha * arcCosStart) + cy;
				float tu2 = rw * (arcCosEnd + arcAlpha * arcSinEnd) + cx;
				float tv2 = rh * (arcSinEnd - arcAlpha * arcCosEnd) + cy;
				float tdu2 = rw * arcCosEnd + cx;
				float tdv2 = rh * arcSinEnd + cy;

				if (firstPoint)
				{
					firstPoint = false;
					if (mode == PaintMode.Stroke) _path.MoveTo(tx1, ty1);
					else _path.LineTo(tx1, ty1);
				}

				_path.CurveTo(tdx1, tdy1, tu2, tv2, tdu2, tdv2);
			}

			if (drawPath == true)
			{
				// Closing joins the arc's end back to the center for filled and clipped arcs; a
				// stroke stays open.
				if (_paintMode != PaintMode.Stroke)
					_path.ClosePath();

				if (_alternateFill)
					_path.Mode = Path.FillMode.Alternate;
				else
					_path.Mode = Path.FillMode.Winding;

				System.Drawing.Drawing2D.GraphicsPath path = _path.ToNative();

				switch (_paintMode)
				{
					case PaintMode.Fill:
						if (_indirectBrush != null)
							BoundIndirectBrush(_path.GetBounds());
						if (_nativeBrush != null)
							_nativeGraphics.FillPath(_nativeBrush, path);
						break;

					case PaintMode.Stroke:
						if (_nativePen != null)
							_nativeGraphics.DrawPath(_nativePen, path);
						break;

					case PaintMode.FillStroke:
						if (_indirectBrush != null)
							BoundIndirectBrush(_path.GetBounds());
						if (_nativeBrush != null)
							_nativeGraphics.FillPath(_nativeBrush, path);
						if (_nativePen != null)
							_nativeGraphics.DrawPath(_nativePen, path);
						break;

					case PaintMode.Clip:
						_nativeGraphics.SetClip(path, System.Drawing.Drawing2D.CombineMode.Intersect);
						break;
				}
				_path = null;
			}
		}

		public void DrawPie(float x, float y, float width, float height, float startAngle, float endAngle)
		{
			DrawPie(x, y, width, height, startAngle, endAngle, PaintMode.Stroke);
		}

		public void FillPie(float x, float y, float width, float height, float startAngle, float endAngle)
		{
			DrawPie(x, y, width, height, startAngle, endAngle, PaintMode.Fill);
		}

		public void ClipPie(float x, float y, float width, float height, float startAngle, float endAngle)
		{
			DrawPie(x, y, width, height, startAngle, endAngle, PaintMode.Clip);
		}

		/// <summary>
		/// Always starts at the center, lines out to the arc and closes back to the center, so even
		/// the stroked pie shows both radii.
		/// </summary>
		public void DrawPie(float x, float y, float width, float height, float startAngle, float endAngle, PaintMode mode)
		{
			if (width <= 0f || height <= 0f)
				return;

			// Для поддержки перекрёстных углов
			// Чтобы гарантировать обход углов по часовой стрелке
			while (endAngle < startAngle)
				endAngle += 360f;
			if (startAngle == endAngle)
				return;

			bool drawPath = false;
			if (_path == null)
			{
				_path = new Path();
				_paintMode = mode;
				drawPath = true;
			}

			float rw = width / 2f;
			float rh = height / 2f;
			float cx = x + rw;
			float cy = y + rh;

			_path.MoveTo(cx, cy);

			bool firstPoint = true;
			for (; startAngle < endAngle; startAngle += 90)
			{
				float angleStart;
				float angleEnd;
				if (endAngle - startAngle < 90f)
				{
					angleStart = startAngle;
					angleEnd = endAngle;
				}
				else
				{
					angleStart = startAngle;
					angleEnd = angleStart + 90f;
				}
				angleStart = (float)(angleStart * 0.017453292519943295);
				angleEnd = (float)(angleEnd * 0.017453292519943295);

				float arcSinStart = (float)System.Math.Sin(angleStart);
				float arcCosStart = (float)System.Math.Cos(angleStart);
				float arcSinEnd = (float)System.Math.Sin(angleEnd);
				float arcCosEnd = (float)System.Math.Cos(angleEnd);
				float arcAlpha = 4f *
					(float)(1.0 - System.Math.Cos((angleEnd - angleStart) / 2f)) /
					(float)System.Math.Sin((angleEnd - angleStart) / 2f) / 3f;

				float tx1 = rw * arcCosStart + cx;
				float ty1 = rh * arcSinStart + cy;
				float tdx1 = rw * (arcCosStart - arcAlpha * arcSinStart) + cx;
				float tdy1 = rh * (arcSinStart + arcAlpha * arcCosStart) + cy;
				float tu2 = rw * (arcCosEnd + arcAlpha * arcSinEnd) + cx;
				float tv2 = rh * (arcSinEnd - arcAlpha * arcCosEnd) + cy;
				float tdu2 = rw * arcCosEnd + cx;
				float tdv2 = rh * arcSinEnd + cy;

				if (firstPoint)
				{
					firstPoint = false;
					_path.LineTo(tx1, ty1);
				}

				_path.CurveTo(tdx1, tdy1, tu2, tv2, tdu2, tdv2);
			}

			_path.ClosePath();

			if (drawPath == true)
			{
				if (_alternateFill)
					_path.Mode = Path.FillMode.Alternate;
				else
					_path.Mode = Path.FillMode.Winding;

				System.Drawing.Drawing2D.GraphicsPath path = _path.ToNative();

				switch (_paintMode)
				{
					case PaintMode.Fill:
						if (_indirectBrush != null)
							BoundIndirectBrush(_path.GetBounds());
						if (_nativeBrush != null)
							_nativeGraphics.FillPath(_nativeBrush, path);
						break;

					case PaintMode.Stroke:
						if (_nativePen != null)
							_nativeGraphics.DrawPath(_nativePen, path);
						break;

					case PaintMode.FillStroke:
						if (_indirectBrush != null)
							BoundIndirectBrush(_path.GetBounds());
						if (_nativeBrush != null)
							_nativeGraphics.FillPath(_nativeBrush, path);
						if (_nativePen != null)
							_nativeGraphics.DrawPath(_nativePen, path);
						break;

					case PaintMode.Clip:
						_nativeGraphics.SetClip(path, System.Drawing.Drawing2D.CombineMode.Intersect);
						break;
				}
				_path = null;
			}
		}

		public void DrawChord(float x, float y, float width, float height, float startAngle, float endAngle)
		{
			DrawChord(x, y, width, height, startAngle, endAngle, PaintMode.Stroke);
		}

		public void FillChord(float x, float y, float width, float height, float startAngle, float endAngle)
		{
			DrawChord(x, y, width, height, startAngle, endAngle, PaintMode.Fill);
		}

		public void ClipChord(float x, float y, float width, float height, float startAngle, float endAngle)
		{
			DrawChord(x, y, width, height, startAngle, endAngle, PaintMode.Clip);
		}

		/// <summary>
		/// Starts on the arc itself, and ClosePath joins the arc's end to its start with a straight
		/// chord.
		/// </summary>
		public void DrawChord(float x, float y, float width, float height, float startAngle, float endAngle, PaintMode mode)
		{
			if (width <= 0f || height <= 0f)
				return;

			// Для поддержки перекрёстных углов
			// Чтобы гарантировать обход углов по часовой стрелке
			while (endAngle < startAngle)
				endAngle += 360f;
			if (startAngle == endAngle)
				return;

			bool drawPath = false;
			if (_path == null)
			{
				_path = new Path();
				_paintMode = mode;
				drawPath = true;
			}

			float rw = width / 2f;
			float rh = height / 2f;
			float cx = x + rw;
			float cy = y + rh;

			bool firstPoint = true;
			for (; startAngle < endAngle; startAngle += 90)
			{
				float angleStart;
				float angleEnd;
				if (endAngle - startAngle < 90f)
				{
					angleStart = startAngle;
					angleEnd = endAngle;
				}
				else
				{
					angleStart = startAngle;
					angleEnd = angleStart + 90f;
				}
				angleStart = (float)(angleStart * 0.017453292519943295);
				angleEnd = (float)(angleEnd * 0.017453292519943295);

				float arcSinStart = (float)System.Math.Sin(angleStart);
				float arcCosStart = (float)System.Math.Cos(angleStart);
				float arcSinEnd = (float)System.Math.Sin(angleEnd);
				float arcCosEnd = (float)System.Math.Cos(angleEnd);
				float arcAlpha = 4f *
					(float)(1.0 - System.Math.Cos((angleEnd - angleStart) / 2f)) /
					(float)System.Math.Sin((angleEnd - angleStart) / 2f) / 3f;

				float tx1 = rw * arcCosStart + cx;
				float ty1 = rh * arcSinStart + cy;
				float tdx1 = rw * (arcCosStart - arcAlpha * arcSinStart) + cx;
				float tdy1 = rh * (arcSinStart + arcAlpha * arcCosStart) + cy;
				float tu2 = rw * (arcCosEnd + arcAlpha * arcSinEnd) + cx;
				float tv2 = rh * (arcSinEnd - arcAlpha * arcCosEnd) + cy;
				float tdu2 = rw * arcCosEnd + cx;
				float tdv2 = rh * arcSinEnd + cy;

				if (firstPoint)
				{
					firstPoint = false;
					_path.MoveTo(tx1, ty1);
				}

				_path.CurveTo(tdx1, tdy1, tu2, tv2, tdu2, tdv2);
			}

			_path.ClosePath();

			if (drawPath == true)
			{
				if (_alternateFill)
					_path.Mode = Path.FillMode.Alternate;
				else
					_path.Mode = Path.FillMode.Winding;

				System.Drawing.Drawing2D.GraphicsPath path = _path.ToNative();

				switch (_paintMode)
				{
					case PaintMode.Fill:
						if (_indirectBrush != null)
							BoundIndirectBrush(_path.GetBounds());
						if (_nativeBrush != null)
							_nativeGraphics.FillPath(_nativeBrush, path);
						break;

					case PaintMode.Stroke:
						if (_nativePen != null)
							_nativeGraphics.DrawPath(_nativePen, path);
						break;

					case PaintMode.FillStroke:
						if (_indirectBrush != null)
							BoundIndirectBrush(_path.GetBounds());
						if (_nativeBrush != null)
							_nativeGraphics.FillPath(_nativeBrush, path);
						if (_nativePen != null)
							_nativeGraphics.DrawPath(_nativePen, path);
						break;

					case PaintMode.Clip:
						_nativeGraphics.SetClip(path, System.Drawing.Drawing2D.CombineMode.Intersect);
						break;
				}
				_path = null;
			}
		}

		/// <summary>
		/// Draws an open cardinal spline through the points as cubic Bezier segments, one per
		/// neighbouring pair, so n points give n−1 segments. The segment from Pi to Pi+1 has
		/// controls Pi + tension·(Pi+1 − Pi−1)/2 and Pi+1 − tension·(Pi+2 − Pi)/2; tension 0 puts
		/// the controls on the points and gives straight lines.
		/// </summary>
		public void DrawCurve(Point[] points, float tension)
		{
			if (points == null)
				throw new System.ArgumentNullException("points");

			if (points.Length < 4)
				throw new System.ArgumentOutOfRangeException("points", "[4, ...]");

			bool drawPath = false;
			if (_path == null)
			{
				_path = new Path();
				_paintMode = PaintMode.Stroke;
				drawPath = true;
			}

			float ox = points[0].X;
			float oy = points[0].Y;
			float ou = points[1].X;
			float ov = points[1].Y;
			float od = points[2].X;
			float oe = points[2].Y;

			// The first segment has no point before P0, so P0 takes that place and the first
			// control is tension·(P1 − P0)/2 past P0.
			float ox1 = ox + tension * ((ou - ox) / 2f);
			float oy1 = oy + tension * ((ov - oy) / 2f);
			float ox2 = ou - tension * ((od - ox) / 2f);
			float oy2 = ov - tension * ((oe - oy) / 2f);

			_path.MoveTo(ox, oy);
			_path.CurveTo(ox1, oy1, ox2, oy2, ou, ov);
			// The loop covers the inner segments; with four points it runs once, for P1 to P2.
			int pointsLen = points.Length - 2;
			int i;
			for (i = 1; i < pointsLen; i++)
			{
				ox = points[i - 1].X;
				oy = points[i - 1].Y;
				ou = points[i].X;
				ov = points[i].Y;
				od = points[i + 1].X;
				oe = points[i + 1].Y;
				float og = points[i + 2].X;
				float oh = points[i + 2].Y;

				ox1 = ou + tension * ((od - ox) / 2f);
				oy1 = ov + tension * ((oe - oy) / 2f);
				ox2 = od - tension * ((og - ou) / 2f);
				oy2 = oe - tension * ((oh - ov) / 2f);

				_path.CurveTo(ox1, oy1, ox2, oy2, od, oe);
			}
			// With the full count restored, the last segment runs from Pn−2 to Pn−1; having no
			// point after the end, Pn−1 stands in as its own successor for the second control.
			pointsLen += 2;
			ou = points[pointsLen - 3].X;
			ov = points[pointsLen - 3].Y;
			od = points[pointsLen - 2].X;
			oe = points[pointsLen - 2].Y;
			float dog = points[pointsLen - 1].X;
			float doh = points[pointsLen - 1].Y;

			ox1 = od + tension * ((dog - ou) / 2f);
			oy1 = oe + tension * ((doh - ov) / 2f);
			ox2 = dog - tension * ((dog - od) / 2f);
			oy2 = doh - tension * ((doh - oe) / 2f);
			_path.CurveTo(ox1, oy1, ox2, oy2, dog, doh);

			if (drawPath == true)
			{
				if (_nativePen != null)
					_nativeGraphics.DrawPath(_nativePen, _path.ToNative());

				_path = null;
			}
		}

		public void DrawClosedCurve(Point[] points, float tension)
		{
			DrawClosedCurve(points, tension, PaintMode.Stroke);
		}

		public void FillClosedCurve(Point[] points, float tension)
		{
			DrawClosedCurve(points, tension, PaintMode.Fill);
		}

		public void ClipClosedCurve(Point[] points, float tension)
		{
			DrawClosedCurve(points, tension, PaintMode.Clip);
		}

		/// <summary>
		/// Draws a closed cardinal spline: indices wrap, so the point before P0 is the last point
		/// and the segment from the last point ends at P0. n points give n segments with the
		/// DrawCurve control formula, and no ClosePath is added because the last segment already
		/// returns to the start.
		/// </summary>
		public void DrawClosedCurve(Point[] points, float tension, PaintMode mode)
		{
			if (points == null)
				throw new System.ArgumentNullException("points");

			if (points.Length < 4)
				throw new System.ArgumentOutOfRangeException("points", "[4, ...]");

			bool drawPath = false;
			if (_path == null)
			{
				_path = new Path();
				_paintMode = mode;
				drawPath = true;
			}

			int len = points.Length;
			for (int i = 0; i < len; i++)
			{
				float ox, oy;
				if (i == 0)
				{
					ox = points[len - 1].X;
					oy = points[len - 1].Y;
				}
				else
				{
					ox = points[i - 1].X;
					oy = points[i - 1].Y;
				}
				float ou = points[i].X;
				float ov = points[i].Y;
				// Example with four points: i=2 uses P1, P2, P3, P0, and i=3 uses P2, P3, P0, P1.
				int iu = i + 1;
				int id = i + 2;
				if (id >= len) id = 0;
				if (iu >= len)
				{
					iu = 0; id = 1;
				}
				float od = points[iu].X;
				float oe = points[iu].Y;
				float og = points[id].X;
				float oh = points[id].Y;

				float ox1 = ou + tension * ((od - ox) / 2f);
				float oy1 = ov + tension * ((oe - oy) / 2f);
				float ox2 = od - tension * ((og - ou) / 2f);
				float oy2 = oe - tension * ((oh - ov) / 2f);

				if (i == 0)
					_path.MoveTo(ou, ov);
				_path.CurveTo(ox1, oy1, ox2, oy2, od, oe);
			}

			if (drawPath == true)
			{
				if (_alternateFill)
					_path.Mode = Path.FillMode.Alternate;
				else
					_path.Mode = Path.FillMode.Winding;

				System.Drawing.Drawing2D.GraphicsPath path = _path.ToNative();

				switch (_paintMode)
				{
					case PaintMode.Fill:
						if (_indirectBrush != null)
							BoundIndirectBrush(_path.GetBounds());
						if (_nativeBrush != null)
							_nativeGraphics.FillPath(_nativeBrush, path);
						break;

					case PaintMode.Stroke:
						if (_nativePen != null)
							_nativeGraphics.DrawPath(_nativePen, path);
						break;

					case PaintMode.FillStroke:
						if (_indirectBrush != null)
							BoundIndirectBrush(_path.GetBounds());
						if (_nativeBrush != null)
							_nativeGraphics.FillPath(_nativeBrush, path);
						if (_nativePen != null)
							_nativeGraphics.DrawPath(_nativePen, path);
						break;

					case PaintMode.Clip:
						_nativeGraphics.SetClip(path, System.Drawing.Drawing2D.CombineMode.Intersect);
						break;
				}
				_path = null;
			}
		}

		/// <summary>
		/// One cubic curve from (x1,y1) to (x4,y4) with the middle points as controls, stroked when
		/// the call opens its own path.
		/// </summary>
		public void DrawBezier(float x1, float y1, float x2, float y2, float x3, float y3, float x4, float y4)
		{
			bool drawPath = false;
			if (_path == null)
			{
				_path = new Path();
				_paintMode = PaintMode.Stroke;
				drawPath = true;
			}

			_path.MoveTo(x1, y1);
			_path.CurveTo(x2, y2, x3, y3, x4, y4);

			if (drawPath == true)
			{
				if (_nativePen != null)
					_nativeGraphics.DrawPath(_nativePen, _path.ToNative());

				_path = null;
			}
		}

		public void DrawBeziers(Point[] points)
		{
			DrawBeziers(points, PaintMode.Stroke);
		}

		public void FillBeziers(Point[] points)
		{
			DrawBeziers(points, PaintMode.Fill);
		}

		public void ClipBeziers(Point[] points)
		{
			DrawBeziers(points, PaintMode.Clip);
		}

		/// <summary>
		/// The point count must be 1 + 3k with k at least 1: the first point starts the path and
		/// each following triple is two controls and an end point, which also starts the next
		/// curve. Example: 7 points give two curves, P0 to P3 and P3 to P6.
		/// </summary>
		public void DrawBeziers(Point[] points, PaintMode mode)
		{
			if (points == null)
				throw new System.ArgumentNullException("points");

			int pointsLen = points.Length;
			if (pointsLen < 4 || (pointsLen - 1) % 3 != 0)
				throw new System.ArgumentOutOfRangeException("points", "[4, ...] AND MOD 3");

			bool drawPath = false;
			if (_path == null)
			{
				_path = new Path();
				_paintMode = mode;
				drawPath = true;
			}

			float ox = points[0].X;
			float oy = points[0].Y;
			_path.MoveTo(ox, oy);

			// Stopping below n−2 keeps i+2 inside the array; with 7 points i takes 1 and 4.
			pointsLen -= 2;
			for (int i = 1; i < pointsLen; i += 3)
			{
				float ou = points[i].X;
				float ov = points[i].Y;
				float od = points[i + 1].X;
				float oe = points[i + 1].Y;
				float og = points[i + 2].X;
				float oh = points[i + 2].Y;

				_path.CurveTo(ou, ov, od, oe, og, oh);
			}

			if (drawPath == true)
			{
				if (_alternateFill)
					_path.Mode = Path.FillMode.Alternate;
				else
					_path.Mode = Path.FillMode.Winding;

				System.Drawing.Drawing2D.GraphicsPath path = _path.ToNative();

				switch (_paintMode)
				{
					case PaintMode.Fill:
						if (_indirectBrush != null)
							BoundIndirectBrush(_path.GetBounds());
						if (_nativeBrush != null)
							_nativeGraphics.FillPath(_nativeBrush, path);
						break;

					case PaintMode.Stroke:
						if (_nativePen != null)
							_nativeGraphics.DrawPath(_nativePen, path);
						break;

					case PaintMode.FillStroke:
						if (_indirectBrush != null)
							BoundIndirectBrush(_path.GetBounds());
						if (_nativeBrush != null)
							_nativeGraphics.FillPath(_nativeBrush, path);
						if (_nativePen != null)
							_nativeGraphics.DrawPath(_nativePen, path);
						break;

					case PaintMode.Clip:
						_nativeGraphics.SetClip(path, System.Drawing.Drawing2D.CombineMode.Intersect);
						break;
				}
				_path = null;
			}
		}

		/// <summary>
		/// Opens a shared path that later draw calls and the MoveTo, LineTo, CurveTo and ClosePath
		/// methods append to, until EndShape paints it with this mode. If a shape is already open
		/// nothing changes, including the mode.
		/// </summary>
		public void StartShape(PaintMode mode)
		{
			if (_path == null)
			{
				_path = new Path();
				_paintMode = mode;
			}
		}

		/// <summary>
		/// The path-building calls do nothing when no shape is open.
		/// </summary>
		public void MoveTo(float x, float y)
		{
			if(_path != null)
				_path.MoveTo(x, y);
		}

		public void LineTo(float x, float y)
		{
			if(_path != null)
				_path.LineTo(x, y);
		}

		public void CurveTo(float x1, float y1, float x2, float y2, float x3, float y3)
		{
			if (_path != null)
				_path.CurveTo(x1, y1, x2, y2, x3, y3);
		}

		public void ClosePath()
		{
			if(_path != null)
				_path.ClosePath();
		}

		/// <summary>
		/// Paints the collected path once, with the mode from StartShape and the fill rule current
		/// at this moment, then clears it; without an open shape it does nothing. Fill modes bound
		/// an indirect brush to the whole path's box first.
		/// </summary>
		public void EndShape()
		{
			if (_path != null)
			{
				if (_alternateFill)
					_path.Mode = Path.FillMode.Alternate;
				else
					_path.Mode = Path.FillMode.Winding;

				System.Drawing.Drawing2D.GraphicsPath path = _path.ToNative();

				switch (_paintMode)
				{
					case PaintMode.Fill:
						if (_indirectBrush != null)
							BoundIndirectBrush(_path.GetBounds());
						if (_nativeBrush != null)
							_nativeGraphics.FillPath(_nativeBrush, path);
						break;

					case PaintMode.Stroke:
						if (_nativePen != null)
							_nativeGraphics.DrawPath(_nativePen, path);
						break;

					case PaintMode.FillStroke:
						if (_indirectBrush != null)
							BoundIndirectBrush(_path.GetBounds());
						if (_nativeBrush != null)
							_nativeGraphics.FillPath(_nativeBrush, path);
						if (_nativePen != null)
							_nativeGraphics.DrawPath(_nativePen, path);
						break;

					case PaintMode.Clip:
						_nativeGraphics.SetClip(path, System.Drawing.Drawing2D.CombineMode.Intersect);
						break;
				}
				_path = null;
			}
		}

		/// <summary>
		/// A null transparent color and an alpha of 1 mean no color keying and full opacity.
		/// </summary>
		public void DrawImage(Image image, float x, float y, float width, float height)
		{
			DrawImage(image, x, y, width, height, null, 1f);
		}

		public void DrawImage(Image image, float x, float y, float width, float height, Color transparentColor)
		{
			DrawImage(image, x, y, width, height, transparentColor, 1f);
		}

		public void DrawImage(Image image, float x, float y, float width, float height, float alpha)
		{
			DrawImage(image, x, y, width, height, null, alpha);
		}

		/// <summary>
		/// Alpha outside 0 to 1 throws, and 0 returns without drawing. The native image is used
		/// directly when it is a Bitmap; otherwise a Bitmap copy is made and disposed at the end.
		/// </summary>
		public void DrawImage(Image image, float x, float y, float width, float height, Color transparentColor, float alpha)
		{
			if (image == null)
				throw new System.ArgumentNullException("image");

			if (alpha < 0f || alpha > 1f)
				throw new System.ArgumentOutOfRangeException("alpha", "[0.0, 1.0]");

			if (alpha == 0f)
				return;

			System.Drawing.Image nativeImage = image.ToNative();
			bool dispose = false;
			System.Drawing.Bitmap bitmap;
			try
			{
				// A failed cast throws, and the catch turns that into the copy path.
				bitmap = (System.Drawing.Bitmap)nativeImage;
			}
			catch
			{
				bitmap = new System.Drawing.Bitmap(nativeImage);
				dispose = true;
			}

			// for zero-dimension fix
			if (width < 0.5f)
				width = 0.5f;
			if (height < 0.5f)
				height = 0.5f;

			// MakeTransparent edits the bitmap in place, turning every pixel of that color fully
			// transparent before drawing.
			if (transparentColor != null)
				bitmap.MakeTransparent(transparentColor.ToNative());

			if (alpha < 1f)
			{
				// The matrix keeps red, green and blue as they are and multiplies each pixel's
				// alpha by the given value; with alpha 0.4 an opaque pixel is drawn at 40%
				// opacity.
				System.Drawing.Imaging.ColorMatrix colorMatrix = new System.Drawing.Imaging.ColorMatrix();
				colorMatrix.Matrix00 = 1.0f;
				colorMatrix.Matrix11 = 1.0f;
				colorMatrix.Matrix22 = 1.0f;
				colorMatrix.Matrix33 = alpha;
				colorMatrix.Matrix44 = 1.0f;
				System.Drawing.Imaging.ImageAttributes imageAttributes = new System.Drawing.Imaging.ImageAttributes();
				imageAttributes.SetColorMatrix(colorMatrix,
					System.Drawing.Imaging.ColorMatrixFlag.Default,
					System.Drawing.Imaging.ColorAdjustType.Bitmap);

				// The three destination points are the upper-left, upper-right and lower-left
				// corners, so the whole bitmap, taken as a source rectangle in pixels, is
				// stretched to width by height.
				System.Drawing.PointF point1 = new System.Drawing.PointF(x, y);
				System.Drawing.PointF point2 = new System.Drawing.PointF(x + width, y);
				System.Drawing.PointF point3 = new System.Drawing.PointF(x, y + height);
				System.Drawing.PointF[] destPoints = new System.Drawing.PointF[] { point1, point2, point3 };

				System.Drawing.RectangleF srcRect = new System.Drawing.RectangleF(
					0.0f, 0.0f, bitmap.Width, bitmap.Height);

				_nativeGraphics.DrawImage(bitmap,
					destPoints,
					srcRect,
					System.Drawing.GraphicsUnit.Pixel,
					imageAttributes);
			}
			else
			{
				// At full opacity the simpler overload stretches the bitmap to the rectangle
				// without image attributes.
				_nativeGraphics.DrawImage(bitmap, x, y, width, height);
			}

			if (dispose == true)
				bitmap.Dispose();
		}

		/// <summary>
		/// Draws any pending underline or strikeout, then drops pen, brush and font through their
		/// setters and empties the width caches, so a font must be set again before text is
		/// measured or drawn. Last, it flushes the native surface.
		/// </summary>
		public void Flush()
		{
			if (_underlineStarted)
				EndUnderline();

			if (_strikeoutStarted)
				EndStrikeout();

			this.Pen = null;
			this.Brush = null;
			this.Font = null;
			_fcw.Clear();
			_nativeGraphics.Flush();
		}
	}
}
