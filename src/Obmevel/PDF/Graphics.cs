/*
 * Renders the IGraphics drawing model onto one PDF page by writing operators into the page's
 * content stream through four operator objects (text, path, image and state). Each group of writes
 * is bracketed by _semaphore.Select of the operator in use and, in most cases, Select(null). Text
 * from DrawString is buffered and written only by FlushText, which the methods that build a shape
 * or place an image, the transforms and save and restore call first. The Brush, Pen and Font
 * setters only record the wanted attributes. UpdateFill, UpdateStroke and UpdateOpacity compare
 * those with the last values written and emit just the differences, unless an _apply flag forces
 * them. SaveState, SaveClip and their restores push and pop a State snapshot in step with PDF save
 * and restore, and Flush runs last to emit pending text and decorations and attach the stream to
 * the document's file buffer.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Obmevel.Graphics;

using Obmevel.PDF.Atoms;
using Obmevel.PDF.Operators;

namespace Obmevel.PDF
{
	// Graphics
	internal partial class Graphics : IGraphics
	{
		/// <summary>
		/// Target page: its Stream receives every operator, and it supplies the fonts, patterns,
		/// images, opacity states and annotations used below.
		/// </summary>
		private Page _page;
		/// <summary>
		/// Accumulated user transformation: identity, then the constructor's Y-flip, then each
		/// Transform prepended. PushState stores a clone and PopState puts it back; HyperlinkArea
		/// reads its scale and offset terms to place annotations.
		/// </summary>
		private Obmevel.Graphics.Matrix _matrix;

		/// <summary>
		/// Built on the same page stream the operators write to.
		/// </summary>
		private Semaphore _semaphore;
		private TextOperator _textOperator;
		private PathOperator _pathOperator;
		private ImageOperator _imageOperator;
		private StateOperator _stateOperator;

		// Current Obmevel.Graphics
		private Obmevel.Graphics.Font _font;
		/// <summary>
		/// Brush as set by the caller; painting reads the fields derived from it (_brushColor,
		/// _brushPattern, _brushOpacity or _indirectBrush), not this reference.
		/// </summary>
		private Obmevel.Graphics.Brush _brush;
		/// <summary>
		/// Set only when the brush is an IndirectBrush; until BoundIndirectBrush resolves it for a
		/// painted area, _brushColor and _brushPattern stay null.
		/// </summary>
		private Obmevel.Graphics.IndirectBrush _indirectBrush;
		private Obmevel.Graphics.Pen _pen;

		// Current PDF Graphics
		private Obmevel.PDF.Font _pdfFont;
		/// <summary>
		/// Action attached to each annotation made by HyperlinkArea; set by StartHyperlink and
		/// cleared by EndHyperlink.
		/// </summary>
		private Obmevel.PDF.Action _pdfAction;
		/// <summary>
		/// Font size and the font's ascent, descent and height multiplied by it; these keep their
		/// last values when Font is set to null.
		/// </summary>
		private float _fontSize;
		private float _fontAscent;
		private float _fontDescent;
		private float _fontHeight;

		// Current Color and Pattern
		private Obmevel.Graphics.Color _brushColor;
		/// <summary>
		/// Wanted fill pattern from the brush; _fillPattern holds the one last written, and
		/// UpdateFill writes only when they differ or _applyFillPattern is set.
		/// </summary>
		private Obmevel.PDF.Pattern _brushPattern;
		/// <summary>
		/// Wanted fill opacity, the brush alpha over 255; UpdateOpacity compares it with
		/// _fillOpacity, the value last written.
		/// </summary>
		private float _brushOpacity;

		// Current Fill
		private Obmevel.Graphics.Color _fillColor;
		private Obmevel.PDF.Pattern _fillPattern;
		private float _fillOpacity;
		/// <summary>
		/// Forcing flags: when true, the next UpdateFill writes the color or pattern even if it
		/// equals the cached one. SaveClip and PopState raise them, and each brush change raises
		/// the flag of the kind it does not use.
		/// </summary>
		private bool _applyFillColor;
		private bool _applyFillPattern;

		// Current Pen and Pen Properties
		private Obmevel.Graphics.Color _penColor;
		/// <summary>
		/// Wanted stroke attributes derived from the pen, already in PDF form: cap and join as 0, 1
		/// or 2, and a dash pattern array.
		/// </summary>
		private float _penOpacity;
		private float _penWidth;
		private int _penCap;
		private float _penMiterLimit;
		private int _penJoin;
		private float[] _penPattern;

		// Current Stroke
		private Obmevel.Graphics.Color _strokeColor;
		/// <summary>
		/// Stroke attributes last written by UpdateStroke; each pairs with a _pen field and, except
		/// opacity, with an _apply flag.
		/// </summary>
		private float _strokeOpacity;
		private float _strokeWidth;
		private int _strokeCap;
		private float _strokeMiterLimit;
		private int _strokeJoin;
		private float[] _strokePattern;
		private bool _applyStrokeColor;
		private bool _applyStrokeWidth;
		private bool _applyStrokeCap;
		private bool _applyStrokeMiterLimit;
		private bool _applyStrokeJoin;
		private bool _applyStrokePattern;

		// Hyperlink
		private bool _hyperlinkStarted;
		private bool _hyperlinkPaused;

		// Underline and Strikeout
		private bool _underlineStarted;
		private bool _strikeoutStarted;
		/// <summary>
		/// Start point of the open underline or strikeout in user space; reset to zero when the
		/// line ends.
		/// </summary>
		private float _underlineX;
		private float _underlineY;
		private float _strikeoutX;
		private float _strikeoutY;

		// Text Set
		private float _posX;
		private float _posY;
		private float _charSpacing;
		/// <summary>
		/// Set when CharSpacing changes; FlushText writes the spacing once before the next text and
		/// clears it.
		/// </summary>
		private bool _applyCharSpacing;
		/// <summary>
		/// Even-odd fill rule when true; copied to the path operator by UpdateFill and SaveClip.
		/// </summary>
		private bool _alternateFill;

		// Shape
		private bool _shapeStarted;
		private Obmevel.Graphics.PaintMode _shapePaintMode;

		// Construct
		public Graphics(Page page)
		{
			// A null page throws ArgumentNullException before any state is built.
			if (page == null)
				throw new ArgumentNullException("page");

			_page = page;

			_matrix = new Obmevel.Graphics.Matrix();
			_states = new Stack<State>();

			_semaphore = new Semaphore(_page.Stream);
			_textOperator = new TextOperator();
			_pathOperator = new PathOperator();
			_imageOperator = new ImageOperator();
			_stateOperator = new StateOperator();

			// Makes the first text output state its font and matrix explicitly.
			_textOperator.ForceApplyFont();
			_textOperator.ForseApplyMatrix();

			_textState = new TextState();
			// Opacities start at 1, miter limits at 10 and dashes at solid. The _apply flags start
			// true so the first fill and stroke write every attribute.
			_brushOpacity = 1.0f;
			_fillOpacity = 1.0f;
			_applyFillColor = true;
			_applyFillPattern = true;
			_penOpacity = 1.0f;
			_penMiterLimit = 10.0f;
			_penPattern = DashStylePattern.Solid;
			_strokeOpacity = 1.0f;
			_strokeMiterLimit = 10.0f;
			_strokePattern = DashStylePattern.Solid;
			_applyStrokeColor = true;
			_applyStrokeWidth = true;
			_applyStrokeCap = true;
			_applyStrokeMiterLimit = true;
			_applyStrokeJoin = true;
			_applyStrokePattern = true;
			_alternateFill = true;
			_shapePaintMode = PaintMode.Stroke;

			// Flips the page so user y grows downward from the top edge: the matrix maps (x, y) to
			// (x, Height - y), e.g. on an 842-high page y = 100 lands at 742. Like any Transform,
			// it is written to the stream and kept in _matrix.
			Transform(new Obmevel.Graphics.Matrix(1.0f, 0.0f, 0.0f, -1.0f, 0.0f, _page.Height));
		}

		// Page
		public IPage Page
		{
			get
			{
				return _page;
			}
		}

		// Font
		public Obmevel.Graphics.Font Font
		{
			get
			{
				return _font;
			}
			set
			{
				// Setting the same font object again does nothing and emits nothing.
				if (_font != value)
				{
					// Buffered text and open decorations are finished first so they still use the
					// old font's size and metrics.
					FlushText();
					if (_underlineStarted)
						EndUnderline();
					if (_strikeoutStarted)
						EndStrikeout();

					_font = value;
					if (_font != null)
					{
						// Resolves the page's PDF font with the font's embed and subset
						// preferences, then scales its metric fractions by the size; e.g. size 12
						// and Ascent 0.8 give _fontAscent 9.6.
						_pdfFont = _page.GetFont(_font, _font.Preferences.Embed, _font.Preferences.Subset);
						_fontSize = _font.Size;
						_fontAscent = _fontSize * _pdfFont.Ascent;
						_fontDescent = _fontSize * _pdfFont.Descent;
						_fontHeight = _fontSize * _pdfFont.Height;
						// Copies name, size and style onto the PDF font; FlushText later reads
						// Style from _pdfFont to widen italic runs.
						_pdfFont.Name = _font.Name;
						_pdfFont.Size = _fontSize;
						_pdfFont.Style = _font.Style;
						_semaphore.Select(_textOperator);
						_textOperator.SetFont(_pdfFont);

						// Underline and DoubleUnderline both open an underline at the pen, and
						// EndUnderline tells them apart by Style; strikeout styles are handled the
						// same way.
						if ((_font.Style & FontStyle.Underline) == FontStyle.Underline ||
							(_font.Style & FontStyle.DoubleUnderline) == FontStyle.DoubleUnderline)
							StartUnderline();
						if ((_font.Style & FontStyle.Strikeout) == FontStyle.Strikeout ||
							(_font.Style & FontStyle.DoubleStrikeout) == FontStyle.DoubleStrikeout)
							StartStrikeout();
					}
					else
					{
						// With no PDF font, DrawString returns early and CharWidth gives 0, so
						// text is dropped until a font is set.
						_pdfFont = null;
					}
				}
			}
		}

		// Brush
		public Obmevel.Graphics.Brush Brush
		{
			get
			{
				return _brush;
			}
			set
			{
				if (_brush != value)
				{
					// Text buffered under the old brush is written with it before anything
					// changes.
					FlushText();
					// Open decorations are ended, which draws the segment so far in the old brush
					// color, and then restarted at the pen so the rest uses the new one.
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

					// Derived brush state is cleared; a null brush leaves color and pattern null,
					// which makes FlushText discard text and the fill paths skip Fill.
					_brushColor = null;
					_brushPattern = null;
					_brushOpacity = 1.0f;

					_indirectBrush = null;

					_brush = value;
					if (_brush != null)
					{
						// An indirect brush gets no color or pattern here; each painted area
						// resolves it through BoundIndirectBrush.
						if (_brush is IndirectBrush)
						{
							_indirectBrush = (IndirectBrush)_brush;
						}
						else
						{
							if (_brush.Type == BrushType.SolidColor)
							{
								// Solid color: opacity is alpha over 255, e.g. A = 128 gives about
								// 0.502. The pattern flag is raised because the fill now holds a
								// color, so a later pattern must be written even if it equals
								// _fillPattern.
								_brushColor = ((SolidColorBrush)_brush).Color;
								_brushOpacity = _brushColor.A / 255.0f;
								_applyFillPattern = true;
							}
							else
							{
								// Any other brush type becomes a page pattern; _applyFillColor is
								// raised for the same reason in reverse.
								_brushPattern = _page.GetPattern(_brush);
								_applyFillColor = true;
							}
						}
					}
				}
			}
		}

		// Bound indirect brush
		private void BoundIndirectBrush(Obmevel.Graphics.Rectangle rectangle)
		{
			// Resolves the indirect brush for one area; an empty or negative area leaves the
			// previous color and pattern in place.
			if (rectangle.Width <= 0 || rectangle.Height <= 0)
				return;

			// Decorations are ended and restarted so the part drawn so far keeps the color it had.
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
			_brushColor = null;
			_brushPattern = null;
			_brushOpacity = 1.0f;

			// Bound receives the area's position and size and returns a concrete brush, which is
			// converted exactly as in the Brush setter.
			Obmevel.Graphics.Brush brush = _indirectBrush.Bound(
				rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
			if (brush.Type == BrushType.SolidColor)
			{
				_brushColor = ((SolidColorBrush)brush).Color;
				_brushOpacity = _brushColor.A / 255.0f;
				_applyFillPattern = true;
			}
			else
			{
				_brushPattern = _page.GetPattern(brush);
				_applyFillColor = true;
			}
		}

		// Pen
		public Obmevel.Graphics.Pen Pen
		{
			get
			{
				return _pen;
			}
			set
			{
				if (_pen != value)
				{
					// Pending text is written before the stroke values change.
					FlushText();

					// Defaults used for a null pen: no color, width 0, flat cap, miter join, limit
					// 10, solid dash. A null color makes UpdateStroke clear the stroke color, so
					// nothing is stroked.
					_penColor = null;
					_penOpacity = 1.0f;
					_penWidth = 0;
					_penCap = 0;
					_penMiterLimit = 10.0f;
					_penJoin = 0;
					_penPattern = DashStylePattern.Solid;

					_pen = value;
					if (_pen != null)
					{
						_penColor = _pen.Color;
						_penOpacity = _penColor.A / 255.0f;
						_penWidth = _pen.Width;
						// Maps LineCap to PDF cap codes 0 flat, 1 round, 2 square; any other value
						// keeps 0.
						switch (_pen.Cap)
						{
							case Obmevel.Graphics.LineCap.Flat:
								_penCap = 0;
								break;
							case Obmevel.Graphics.LineCap.Round:
								_penCap = 1;
								break;
							case Obmevel.Graphics.LineCap.Square:
								_penCap = 2;
								break;
						}
						_penMiterLimit = _pen.MiterLimit;
						// Maps LineJoin to PDF join codes 0 miter, 1 round, 2 bevel; any other
						// value keeps 0.
						switch (_pen.Join)
						{
							case Obmevel.Graphics.LineJoin.Miter:
								_penJoin = 0;
								break;
							case Obmevel.Graphics.LineJoin.Round:
								_penJoin = 1;
								break;
							case Obmevel.Graphics.LineJoin.Bevel:
								_penJoin = 2;
								break;
						}
						_penPattern = _pen.GetStylePattern();
					}
				}
			}
		}

		// Font metrics
		public Obmevel.Graphics.FontMetrics FontMetrics
		{
			get
			{
				// Built from the scaled metrics; all are zero before the first font is set.
				return new Obmevel.Graphics.FontMetrics(_fontAscent, _fontDescent, _fontHeight);
			}
		}

		// Transformation
		public Obmevel.Graphics.Matrix Transformation
		{
			get
			{
				// Returns a copy so callers cannot change the internal matrix.
				return _matrix.Clone();
			}
		}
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

		// Text position
		public Obmevel.Graphics.Point TextPosition
		{
			get
			{
				return new Point(_posX, _posY);
			}
			set
			{
				// Null throws; otherwise the move goes through SetTextPosition.
				if (value == null)
					throw new ArgumentNullException();
				SetTextPosition(value.X, value.Y);
			}
		}
		private void SetTextPosition(float x, float y)
		{
			// Positions are compared in truncated hundredths, and a move of at most one hundredth
			// on both axes is ignored: 10.004 to 10.012 gives 1000 and 1001, so nothing changes.
			int x2 = (int)(_posX * 100);
			int x1 = (int)(x * 100);
			int y2 = (int)(_posY * 100);
			int y1 = (int)(y * 100);

			if (Math.Abs(x1 - x2) > 1 || Math.Abs(y1 - y2) > 1)
			{
				// A real move ends open decorations at the old pen position, which draws them, and
				// reopens them at the new one.
				bool underlineStarted = false;
				bool strikeoutStarted = false;
				if (_underlineStarted)
				{
					underlineStarted = true;
					EndUnderline();
				}
				if (_strikeoutStarted)
				{
					strikeoutStarted = true;
					EndStrikeout();
				}

				_posX = x;
				_posY = y;

				if (underlineStarted)
					StartUnderline();
				if (strikeoutStarted)
					StartStrikeout();
			}
		}

		// Char spacing
		public float CharSpacing
		{
			get
			{
				return _charSpacing;
			}
			set
			{
				// A change flushes text under the old spacing and marks the new value pending for
				// FlushText; _charSpacing is also added to every CharWidth.
				if (_charSpacing != value)
				{
					FlushText();
					_charSpacing = value;
					_applyCharSpacing = true;
				}
			}
		}

		// Alternate fill
		public bool AlternateFill
		{
			get
			{
				return _alternateFill;
			}
			set
			{
				// Takes effect at the next UpdateFill or SaveClip; nothing is flushed.
				_alternateFill = value;
			}
		}

		// Save clip
		public void SaveClip(float x, float y, float width, float height)
		{
			// Text is flushed and a State pushed before the PDF save so that RestoreClip can pop
			// both together.
			FlushText();
			PushState();

			_semaphore.Select(_stateOperator);
			_stateOperator.Save();

			// Create rectangle
			float x1, y1, x2, y2;
			// The clip rectangle runs from (x, y) to (x + width, y + height); width and height are
			// not checked here.
			x1 = x;
			y1 = y;
			x2 = x1 + width;
			y2 = y1 + height;

			_semaphore.Select(_pathOperator);
			_pathOperator.MoveTo(x1, y1);
			_pathOperator.LineTo(x2, y1);
			_pathOperator.LineTo(x2, y2);
			_pathOperator.LineTo(x1, y2);
			_pathOperator.ClosePath();
			// The path is marked as clip only, with the even-odd rule when _alternateFill is set.
			_pathOperator.Clip = true;
			_pathOperator.Alternate = _alternateFill;
			_pathOperator.OutPath();

			_semaphore.Select(null);

			// Forces every fill, stroke, font and matrix attribute to be written again at next use
			// instead of trusting the cached values.
			_applyFillColor = true;
			_applyFillPattern = true;
			_applyStrokeColor = true;
			_applyStrokeWidth = true;
			_applyStrokeCap = true;
			_applyStrokeMiterLimit = true;
			_applyStrokeJoin = true;
			_applyStrokePattern = true;
			_textOperator.ForceApplyFont();
			_textOperator.ForseApplyMatrix();
		}

		// Restore clip
		public void RestoreClip()
		{
			// With an empty _states stack the call does nothing, so an unmatched restore emits no
			// PDF restore.
			if (_states.Count > 0)
			{
				FlushText();
				// Decorations are drawn before the restore so they stay inside the clip and state
				// they were started in.
				if (_underlineStarted)
					EndUnderline();
				if (_strikeoutStarted)
					EndStrikeout();

				_semaphore.Select(_stateOperator);
				_stateOperator.Restore();
				_semaphore.Select(null);

				// PopState then brings the cached attributes back to the saved ones.
				PopState();
			}
		}

		// Save state
		public void SaveState()
		{
			// Same sequence as SaveClip without the clip path: text flush, State push, PDF save.
			FlushText();
			PushState();

			_semaphore.Select(_stateOperator);
			_stateOperator.Save();
			_semaphore.Select(null);

			_textOperator.ForceApplyFont();
			_textOperator.ForseApplyMatrix();
		}

		// Restore state
		public void RestoreState()
		{
			// Mirrors RestoreClip; an empty _states stack makes it a no-op.
			if (_states.Count > 0)
			{
				FlushText();
				if (_underlineStarted)
					EndUnderline();
				if (_strikeoutStarted)
					EndStrikeout();

				_semaphore.Select(_stateOperator);
				_stateOperator.Restore();
				_semaphore.Select(null);

				PopState();
			}
		}

		// Push state to "Stack<State> States"
		private void PushState()
		{
			// Snapshots font, brush, pen, a clone of the matrix, char spacing, the written fill
			// and stroke opacities and the fill rule; hyperlink, decoration and pen position are
			// not saved.
			State state = new State();
			state.Font = _font;
			state.Brush = _brush;
			state.Pen = _pen;
			state.Matrix = _matrix.Clone();
			state.CharSpacing = _charSpacing;
			state.FillOpacity = _fillOpacity;
			state.StrokeOpacity = _strokeOpacity;
			state.AlternateFill = _alternateFill;
			_states.Push(state);
		}

		// Pop state from "Stack<State> States"
		private void PopState()
		{
			State state = _states.Pop();
			// Font, Brush, Pen and CharSpacing go through their setters, which act only on changed
			// values and recompute derived fields such as _pdfFont and _brushColor.
			this.Font = state.Font;
			Brush = state.Brush;
			Pen = state.Pen;
			CharSpacing = state.CharSpacing;
			// The matrix and opacities are assigned directly because the PDF restore already
			// reverted them in the stream, so nothing needs writing.
			_matrix = state.Matrix;
			_fillOpacity = state.FillOpacity;
			_strokeOpacity = state.StrokeOpacity;
			_alternateFill = state.AlternateFill;

			// Colors, widths and the other stroke and fill values were reverted in the stream too,
			// so every _apply flag is raised to make the next use write them.
			_applyFillColor = true;
			_applyFillPattern = true;
			_applyStrokeColor = true;
			_applyStrokeWidth = true;
			_applyStrokeCap = true;
			_applyStrokeMiterLimit = true;
			_applyStrokeJoin = true;
			_applyStrokePattern = true;
			_textOperator.ForceApplyFont();
			_textOperator.ForseApplyMatrix();

		}

		// Transform
		public void Transform(Obmevel.Graphics.Matrix matrix)
		{
			// Null throws before anything is written.
			if (matrix == null)
				throw new ArgumentNullException("matrix");

			// Flushes text so buffered runs keep the old transformation.
			FlushText();
			// Prepending makes the new matrix act before the existing one, as the stream's own
			// concatenation does, so _matrix stays equal to what the stream applies.
			_matrix.Multiply(matrix, Obmevel.Graphics.MatrixOrder.Prepend);
			_semaphore.Select(_stateOperator);
			_stateOperator.Transform(matrix);
			_semaphore.Select(null);
		}

		// Translate
		public void Translate(float offsetX, float offsetY)
		{
			// Each of these helpers builds a fresh matrix holding only its one operation and hands
			// it to Transform.
			Obmevel.Graphics.Matrix matrix = new Obmevel.Graphics.Matrix();
			matrix.Translate(offsetX, offsetY, Obmevel.Graphics.MatrixOrder.Prepend);
			Transform(matrix);
		}

		// Rotate
		public void Rotate(float centerX, float centerY, float angle)
		{
			Obmevel.Graphics.Matrix matrix = new Obmevel.Graphics.Matrix();
			matrix.RotateAt(angle, new Obmevel.Graphics.Point(centerX, centerY), Obmevel.Graphics.MatrixOrder.Prepend);
			Transform(matrix);
		}

		// Scale
		public void Scale(float scaleX, float scaleY)
		{
			Obmevel.Graphics.Matrix matrix = new Obmevel.Graphics.Matrix();
			matrix.Scale(scaleX, scaleY, Obmevel.Graphics.MatrixOrder.Prepend);
			Transform(matrix);
		}

		// Shear
		public void Shear(float shearX, float shearY)
		{
			Obmevel.Graphics.Matrix matrix = new Obmevel.Graphics.Matrix();
			matrix.Shear(shearX, shearY, Obmevel.Graphics.MatrixOrder.Prepend);
			Transform(matrix);
		}

		// Skew
		public void Skew(float skewX, float skewY)
		{
			Obmevel.Graphics.Matrix matrix = new Obmevel.Graphics.Matrix();
			matrix.Skew(skewX, skewY, Obmevel.Graphics.MatrixOrder.Prepend);
			Transform(matrix);
		}

		// Start hyperlink
		public void StartHyperlink(string reference)
		{
			// A null reference is ignored and no hyperlink starts.
			if (reference != null)
			{
				FlushText();
				_hyperlinkStarted = true;
				_pdfAction = _page.Document.GetURI(reference);
			}
		}
		public void StartHyperlink(int pageIndex, float x, float y)
		{
			// Pages[pageIndex] selects the target page; the destination y is flipped with that
			// page's height, e.g. height 842 and y = 100 give 742, matching the constructor's
			// flip.
			FlushText();
			Obmevel.PDF.Page page = _page.Document.Pages[pageIndex];

			_hyperlinkStarted = true;
			_pdfAction = new GotoAction(new Obmevel.PDF.Atoms.Destination(page, x, page.Height - y));
			// The go-to action is added to the document as its own object.
			_page.Document.Add(_pdfAction);
		}

		// Pause hyperlink
		public void PauseHyperlink()
		{
			// Text buffered before the pause is flushed so it still gets an annotation; later runs
			// get none until ResumeHyperlink.
			FlushText();
			_hyperlinkPaused = true;
		}
		
		// Resume hyperlink
		public void ResumeHyperlink()
		{
			// Flushing first leaves runs buffered during the pause without an annotation.
			FlushText();
			_hyperlinkPaused = false;
		}
		
		// End hyperlink
		public void EndHyperlink()
		{
			// Flushing first gives the last run its annotation before the action is cleared.
			FlushText();
			_hyperlinkStarted = false;
			_pdfAction = null;
		}

		// Hyperlink area
		public void HyperlinkArea(float x, float y, float width, float height)
		{
			// FlushText calls this method while its Flushing flag is set, so this inner flush
			// returns at once.
			FlushText();
			// Maps the rectangle through the scale and offset terms of _matrix only. With the
			// initial flip (M11 = 1, M22 = -1, OffsetY = 842), y = 100 and height 20 give y1 = 742
			// and height1 = -20.
			float factorX = _matrix.M11;
			float factorY = _matrix.M22;
			float x1 = x * factorX + _matrix.OffsetX;
			float y1 = y * factorY + _matrix.OffsetY;
			float width1 = width * factorX;
			float height1 = height * factorY;
			_page.AddAnnot(new Obmevel.Graphics.Rectangle(x1, y1, width1, height1), _pdfAction);
		}

		// Start underline
		private void StartUnderline()
		{
			// Only the first call opens a segment. _posY plus the ascent is the baseline, and the
			// line sits a sixth of the text-scaled size below it: size 12, scale 1 and ascent 9
			// give _posY + 11.
			if (!_underlineStarted)
			{
				_underlineStarted = true;
				_underlineX = _posX;
				_underlineY = _posY + _fontAscent + _fontSize * _textOperator.Matrix.M11 / 6.0f;
			}
		}

		// End underline
		private void EndUnderline()
		{
			if (_underlineStarted)
			{
				// The flag is cleared first so the Pen and DrawLine calls below run with no
				// underline open.
				_underlineStarted = false;
				// Segments no longer than one hundredth are dropped without drawing.
				int x2 = (int)(_underlineX * 100);
				int x1 = (int)(_posX * 100);
				if (Math.Abs(x1 - x2) > 1)
				{
					// The current pen is swapped for a temporary one and restored through the
					// setter afterwards.
					Obmevel.Graphics.Pen savePen = _pen;

					// Line width is a tenth of the scaled size, e.g. 1.2 for size 12; the color is
					// _brushColor, or black when it is null, as with pattern or unresolved
					// indirect brushes.
					float width = _fontSize * _textOperator.Matrix.M11 / 10.0f;
					Obmevel.Graphics.Color color = Obmevel.Graphics.Colors.Black;
					if (_brushColor != null)
						color = _brushColor;

					// Double underline halves the width, 0.6 in that example, and draws lines at
					// _underlineY - 1.2 and _underlineY + 0.3. Lines end at _posX minus
					// _charSpacing because the pen position includes the spacing after the last
					// character.
					if ((_font.Style & FontStyle.DoubleUnderline) == FontStyle.DoubleUnderline)
					{
						width /= 2;

						Pen = new Pen(color, width);
						DrawLine(_underlineX, _underlineY - width * 2, _posX - _charSpacing, _underlineY - width * 2);
						DrawLine(_underlineX, _underlineY + width / 2, _posX - _charSpacing, _underlineY + width / 2);
					}
					else
					{
						Pen = new Pen(color, width);
						DrawLine(_underlineX, _underlineY, _posX - _charSpacing, _underlineY);
					}
					Pen = savePen;
				}

				_underlineX = 0;
				_underlineY = 0;
			}
		}

		// Start strikeout
		private void StartStrikeout()
		{
			if (!_strikeoutStarted)
			{
				_strikeoutStarted = true;
				_strikeoutX = _posX;
				// The strikeout sits a third of the scaled size above the baseline, e.g. size 12
				// and ascent 9 give _posY + 5.
				_strikeoutY = _posY + _fontAscent - _fontSize * _textOperator.Matrix.M11 / 3.0f;
			}
		}

		// End strikeout
		private void EndStrikeout()
		{
			if (_strikeoutStarted)
			{
				// Works like EndUnderline; the double form halves the width, e.g. 0.6 for size 12,
				// and draws lines at _strikeoutY - 0.6 and _strikeoutY + 0.9.
				_strikeoutStarted = false;
				int x2 = (int)(_strikeoutX * 100);
				int x1 = (int)(_posX * 100);
				if (Math.Abs(x1 - x2) > 1)
				{
					Obmevel.Graphics.Pen savePen = _pen;

					float width = _fontSize * _textOperator.Matrix.M11 / 10.0f;
					Obmevel.Graphics.Color color = Obmevel.Graphics.Colors.Black;
					if (_brushColor != null)
						color = _brushColor;

					if ((_font.Style & FontStyle.DoubleStrikeout) == FontStyle.DoubleStrikeout)
					{
						width /= 2;

						Pen = new Pen(color, width);
						DrawLine(_strikeoutX, _strikeoutY - width, _posX - _charSpacing, _strikeoutY - width);
						DrawLine(_strikeoutX, _strikeoutY + width * 1.5f, _posX - _charSpacing, _strikeoutY + width * 1.5f);
					}
					else
					{
						Pen = new Pen(color, width);
						DrawLine(_strikeoutX, _strikeoutY, _posX - _charSpacing, _strikeoutY);
					}
					Pen = savePen;
				}

				_strikeoutX = 0;
				_strikeoutY = 0;
			}
		}

		// Char width
		public float CharWidth(char ch)
		{
			// Glyph widths are in thousandths of the size: size 12, text scale 1 and glyph width
			// 500 give 6, plus _charSpacing. Without a PDF font the width is 0.
			if (_pdfFont != null)
			{
				return _fontSize * _textOperator.Matrix.M11 * _pdfFont.GlyphWidth(ch) / 1000.0f + _charSpacing;
			}
			return 0;
		}

		// String width
		public float StringWidth(string text)
		{
			float w = 0.0f;
			int length = text.Length;
			for (int i = 0; i < length; i++)
			{
				char ch = text[i];
				// Control characters below code 32 are measured as spaces.
				if (ch < 32)
					ch = ' ';

				w += CharWidth(ch);
			}
			return w;
		}

		// Draw String
		public void DrawString(string text)
		{
			// Draws at the current pen position.
			DrawString(_posX, _posY, text);
		}
		public void DrawString(float x, float y, string text)
		{
			// Null text throws; with no font the call returns without buffering anything or moving
			// the pen.
			if (text == null)
				throw new ArgumentNullException("text");
			if (_pdfFont == null)
				return;

			// With a run already buffered, text that starts where a space after the run would end
			// (within a hundredth) gets a space appended and joins the run as one write. E.g. a
			// run at x 10, 30 wide, with a 3-wide space: text at 43 joins, while text at 40 or on
			// another y flushes the run and starts a new one.
			if (_textState.Buffer.Count > 0)
			{
				int x2 = (int)(x * 100);
				int x1 = (int)((_textState.X + _textState.Width + CharWidth(' ')) * 100);
				int y2 = (int)(y * 100);
				int y1 = (int)(_textState.Y * 100);

				if (Math.Abs(x1 - x2) <= 1 && Math.Abs(y1 - y2) <= 1)
				{
					_textState.Buffer.Add(' ');
				}
				else
				{
					FlushText();
					_textState.X = x;
					_textState.Y = y;
				}
			}
			else
			{
				// An empty buffer simply starts a new run at (x, y).
				_textState.X = x;
				_textState.Y = y;
			}

			// Moves the pen, closing and reopening decorations on a real jump, then advances it
			// past the text.
			SetTextPosition(x, y);
			_posX = x + StringWidth(text);
			_posY = y;
			_textState.Buffer.Add(text);
			// The run width spans from the run start to the new pen x, joining spaces included.
			_textState.Width = _posX - _textState.X;
		}

		// Draw spacing
		public void DrawSpacing(float width)
		{
			// Only moves the pen; nothing is flushed, so the next DrawString decides whether to
			// join the buffered run or flush it.
			_posX += width;
		}

		// Flush text
		private void FlushText()
		{
			// Re-entry guard: HyperlinkArea, and through decorations the Pen setter and DrawLine,
			// call FlushText again while a flush is running.
			if (_textState.Flushing)
				return;
			
			if (_textState.Buffer.Count > 0)
			{
				// The flag is set before any call below that can come back here.
				_textState.Flushing = true;

				float x = _textState.X;
				float y = _textState.Y;
				float width = _textState.Width;

				// An active, unpaused hyperlink gets an annotation over the run, as tall as the
				// font height. Negative spacing widens it by its size, e.g. -0.5 adds 0.5.
				if (_hyperlinkStarted && !_hyperlinkPaused)
				{
					if (_charSpacing < 0)
						width -= _charSpacing;
					HyperlinkArea(x, y, width, _fontHeight);
				}

				// An indirect brush is resolved for the run's box; italic runs widen the box by
				// 15% of the font height to cover the slant.
				if (_indirectBrush != null)
				{
					if ((_pdfFont.Style & FontStyle.Italic) == FontStyle.Italic)
						BoundIndirectBrush(new Obmevel.Graphics.Rectangle(x, y, width + _fontHeight * 0.15f, _fontHeight));
					else
						BoundIndirectBrush(new Obmevel.Graphics.Rectangle(x, y, width, _fontHeight));
				}

				// With no color or pattern the text is discarded, after any annotation was already
				// added.
				if (_brushColor == null && _brushPattern == null)
				{
					_textState.Reset();
					return;
				}

				UpdateOpacity();

				_semaphore.Select(_textOperator);
				// The run's y is the top of the line, so the text operator gets the baseline, y
				// plus the ascent.
				_textOperator.SetPosition(x, y + _fontAscent);
				UpdateFill(Target.Text);
				// Pending char spacing is written once and then cleared.
				if (_applyCharSpacing)
				{
					_textOperator.SetCharSpacing(_charSpacing);
					_applyCharSpacing = false;
				}
				_textOperator.OutText(_textState.Buffer.ToString());

				_textState.Reset();
			}
		}

		// Update opacity
		private void UpdateOpacity()
		{
			// Writes a graphics state only when a written opacity differs from the wanted pen or
			// brush one. The cached values are updated first, even when the page returns no state,
			// so the same pair is not requested again.
			if (_strokeOpacity != _penOpacity || _fillOpacity != _brushOpacity)
			{
				_strokeOpacity = _penOpacity;
				_fillOpacity = _brushOpacity;
				ExtGState extGState = _page.GetExtGState(_strokeOpacity, _fillOpacity);

				if (extGState != null)
				{
					_semaphore.Select(_stateOperator);
					_stateOperator.Apply(extGState);
					_semaphore.Select(null);

					// After the state is applied, the text operator re-emits its font and matrix
					// at next use.
					_textOperator.ForceApplyFont();
					_textOperator.ForseApplyMatrix();
				}
			}
		}
		private void UpdateFill(Target target)
		{
			// A pattern takes precedence over a color. Either one is written to the operator for
			// the target, cached, and its forcing flag cleared.
			if (_brushPattern != null)
			{
				if (_applyFillPattern || _fillPattern != _brushPattern)
				{
					switch (target)
					{
						case Target.Text:
							_textOperator.SetFillPattern(_brushPattern);
							break;
						case Target.Path:
							_pathOperator.SetFillPattern(_brushPattern);
							break;
					}
					_fillPattern = _brushPattern;
					_applyFillPattern = false;
				}
			}
			else if (_brushColor != null)
			{
				if (_applyFillColor || _fillColor != _brushColor)
				{
					// Channels scale from 0–255 to 0–1, e.g. (255, 128, 0) gives (1, 0.502, 0).
					float r = _brushColor.R / 255.0f;
					float g = _brushColor.G / 255.0f;
					float b = _brushColor.B / 255.0f;
					switch (target)
					{
						case Target.Text:
							_textOperator.SetFillColor(r, g, b);
							break;
						case Target.Path:
							_pathOperator.SetFillColor(r, g, b);
							break;
					}
					_fillColor = _brushColor;
					_applyFillColor = false;
				}
			}
			else
			{
				// With no brush color or pattern, the cached color is cleared and the fill rule is
				// left untouched.
				_fillColor = null;
				_applyFillColor = false;
				return;
			}

			// The fill rule goes to the path operator for both targets.
			if (_alternateFill == true)
			{
				_pathOperator.Alternate = true;
			}
			else
			{
				_pathOperator.Alternate = false;
			}  
		}
		private void UpdateStroke()
		{
			// Each attribute is written only when forced or changed. The dash arrays compare by
			// reference, so a new array with equal values is written again.
			if (_penColor != null)
			{
				if (_applyStrokeColor || _strokeColor != _penColor)
				{
					float r = _penColor.R / 255.0f;
					float g = _penColor.G / 255.0f;
					float b = _penColor.B / 255.0f;
					_pathOperator.SetStrokeColor(r, g, b);
					_strokeColor = _penColor;
					_applyStrokeColor = false;
				}
				if (_applyStrokeWidth || _strokeWidth != _penWidth)
				{
					_pathOperator.SetLineWidth(_penWidth);
					_strokeWidth = _penWidth;
					_applyStrokeWidth = false;
				}
				if (_applyStrokeCap || _strokeCap != _penCap)
				{
					_pathOperator.SetLineCap(_penCap);
					_strokeCap = _penCap;
					_applyStrokeCap = false;
				}
				if (_applyStrokeMiterLimit || _strokeMiterLimit != _penMiterLimit)
				{
					_pathOperator.SetLineMiterLimit(_penMiterLimit);
					_strokeMiterLimit = _penMiterLimit;
					_applyStrokeMiterLimit = false;
				}
				if (_applyStrokeJoin || _strokeJoin != _penJoin)
				{
					_pathOperator.SetLineJoin(_penJoin);
					_strokeJoin = _penJoin;
					_applyStrokeJoin = false;
				}
				if (_applyStrokePattern || _strokePattern != _penPattern)
				{
					_pathOperator.SetLinePattern(_penPattern);
					_strokePattern = _penPattern;
					_applyStrokePattern = false;
				}
			}
			else
			{
				// With a null pen color the cached stroke color is cleared, so callers leave
				// Stroke off; the other cached attributes stay.
				_strokeColor = null;
				_applyStrokeColor = false;
			}
		}

		// Draw rectangle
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
		public void DrawRectangle(float x, float y, float width, float height, PaintMode mode)
		{
			// Skip if empty rectangle or negative width/height -> pdf structure error
			if (width <= 0 || height <= 0)
				return;

			// Flushes text before the path so text and path keep their order in the stream.
			FlushText();

			float x1, y1, x2, y2;
			// Corners go (x, y), (x + w, y), (x + w, y + h), (x, y + h) and the path is closed;
			// the segments collect in _pathOperator's Path until OutPath.
			x1 = x;
			y1 = y;
			x2 = x1 + width;
			y2 = y1 + height;
			_pathOperator.MoveTo(x1, y1);
			_pathOperator.LineTo(x2, y1);
			_pathOperator.LineTo(x2, y2);
			_pathOperator.LineTo(x1, y2);
			_pathOperator.ClosePath();
			// Inside a shape the segments stay in the path for EndShape and mode is ignored;
			// otherwise the path is painted now.
			if (!_shapeStarted)
			{
				switch (mode)
				{
					case PaintMode.Fill:
						// Fill resolves an indirect brush against the path bounds before the fill
						// is written, then sets Fill only if UpdateFill left a color or pattern
						// cached.
						if (_indirectBrush != null)
							BoundIndirectBrush(_pathOperator.Path.GetBounds());
						UpdateOpacity();
						_semaphore.Select(_pathOperator);
						UpdateFill(Target.Path);
						if (_fillColor != null || _fillPattern != null)
							_pathOperator.Fill = true;
						break;
					case PaintMode.Stroke:
						// Stroke sets the Stroke flag only when the pen has a color.
						UpdateOpacity();
						_semaphore.Select(_pathOperator);
						UpdateStroke();
						if (_strokeColor != null)
							_pathOperator.Stroke = true;
						break;
					case PaintMode.FillStroke:
						if (_indirectBrush != null)
							BoundIndirectBrush(_pathOperator.Path.GetBounds());
						UpdateOpacity();
						_semaphore.Select(_pathOperator);
						UpdateFill(Target.Path);
						UpdateStroke();
						if (_fillColor != null || _fillPattern != null)
							_pathOperator.Fill = true;
						if (_strokeColor != null)
							_pathOperator.Stroke = true;
						break;
					case PaintMode.Clip:
						// Clip writes no opacity, color or stroke attributes.
						_semaphore.Select(_pathOperator);
						_pathOperator.Clip = true;
						break;
				}
				_pathOperator.OutPath();
				_semaphore.Select(null);
				// After each painted path the text operator is told to re-emit its matrix.
				_textOperator.ForseApplyMatrix();
			}
		}

		// Draw round rect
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
		/// ew and eh are the full width and height of the corner ellipse; negative values or an
		/// empty rectangle draw nothing.
		/// </summary>
		public void DrawRoundRect(float x, float y, float width, float height, float ew, float eh, PaintMode mode)
		{
			// Skip if empty rectangle or negative width/height -> pdf structure error
			if (width <= 0 || height <= 0)
				return;

			// Skip if negative ellipse
			if (ew < 0 || eh < 0)
				return;

			FlushText();

			float ew2, eh2;
			float x1, y1, x2, y2, x3, y3, x4, y4;
			float x5, y5, x6, y6, x7, y7, x8, y8;
			float dFAngle, dTAngle, dSin, dCos, dSin1, dCos1, k;
			float kx1, ky1, kx2, ky2, kx3, ky3, kx4, ky4;

			// Eight points where the straight edges meet the corners, from the top edge's left end
			// clockwise to the left edge's top end in y-down space.
			ew2 = ew / 2;
			eh2 = eh / 2;
			x1 = x + ew2;
			y1 = y;
			x2 = x + width - ew2;
			y2 = y;
			x3 = x + width;
			y3 = y + eh2;
			x4 = x + width;
			y4 = y + height - eh2;
			x5 = x + width - ew2;
			y5 = y + height;
			x6 = x + ew2;
			y6 = y + height;
			x7 = x;
			y7 = y + height - eh2;
			x8 = x;
			y8 = y + eh2;

			// Each block builds one quarter-ellipse Bezier from dFAngle to dTAngle, with k = 4(1 -
			// cos 45°)/sin 45°/3 ≈ 0.5523 for a 90° sweep. For the top-right corner with ew = eh =
			// 20 the controls are (x2 + 5.52, y) and (x + width, y + 10 - 5.52), ending at (x3,
			// y3).
			dFAngle = 0;
			dTAngle = (float)(Math.PI / 2);
			dSin = (float)Math.Sin(dFAngle);
			dCos = (float)Math.Cos(dFAngle);
			dSin1 = (float)Math.Sin(dTAngle);
			dCos1 = (float)Math.Cos(dTAngle);
			k = 4 * (float)(1 - Math.Cos((dTAngle - dFAngle) / 2)) / (float)Math.Sin((dTAngle - dFAngle) / 2) / 3;
			kx1 = ew2 * (dCos1 + k * dSin1);
			ky1 = -eh2 * (dSin1 - k * dCos1);
			kx2 = ew2 * (dCos - k * dSin);
			ky2 = -eh2 * (dSin + k * dCos);
			kx1 += x2;
			ky1 += y3;
			kx2 += x2;
			ky2 += y3;

			// Bottom-right corner, from (x4, y4) to (x5, y5).
			dFAngle = (float)(Math.PI * 3 / 2);
			dTAngle = (float)(Math.PI * 2);
			dSin = (float)Math.Sin(dFAngle);
			dCos = (float)Math.Cos(dFAngle);
			dSin1 = (float)Math.Sin(dTAngle);
			dCos1 = (float)Math.Cos(dTAngle);
			k = 4 * (float)(1 - Math.Cos((dTAngle - dFAngle) / 2)) / (float)Math.Sin((dTAngle - dFAngle) / 2) / 3;
			kx3 = ew2 * (dCos1 + k * dSin1);
			ky3 = -eh2 * (dSin1 - k * dCos1);
			kx4 = ew2 * (dCos - k * dSin);
			ky4 = -eh2 * (dSin + k * dCos);
			kx3 += x5;
			ky3 += y4;
			kx4 += x5;
			ky4 += y4;

			// Bottom-left corner, from (x6, y6) to (x7, y7).
			dFAngle = (float)(Math.PI);
			dTAngle = (float)(Math.PI * 3 / 2);
			dSin = (float)Math.Sin(dFAngle);
			dCos = (float)Math.Cos(dFAngle);
			dSin1 = (float)Math.Sin(dTAngle);
			dCos1 = (float)Math.Cos(dTAngle);
			k = 4 * (float)(1 - Math.Cos((dTAngle - dFAngle) / 2)) / (float)Math.Sin((dTAngle - dFAngle) / 2) / 3;
			float kx5 = ew2 * (dCos1 + k * dSin1);
			float ky5 = -eh2 * (dSin1 - k * dCos1);
			float kx6 = ew2 * (dCos - k * dSin);
			float ky6 = -eh2 * (dSin + k * dCos);
			kx5 += x6;
			ky5 += y7;
			kx6 += x6;
			ky6 += y7;

			// Top-left corner, from (x8, y8) back to (x1, y1).
			dFAngle = (float)(Math.PI / 2);
			dTAngle = (float)(Math.PI);
			dSin = (float)Math.Sin(dFAngle);
			dCos = (float)Math.Cos(dFAngle);
			dSin1 = (float)Math.Sin(dTAngle);
			dCos1 = (float)Math.Cos(dTAngle);
			k = 4 * (float)(1 - Math.Cos((dTAngle - dFAngle) / 2)) / (float)Math.Sin((dTAngle - dFAngle) / 2) / 3;
			float kx7 = ew2 * (dCos1 + k * dSin1);
			float ky7 = -eh2 * (dSin1 - k * dCos1);
			float kx8 = ew2 * (dCos - k * dSin);
			float ky8 = -eh2 * (dSin + k * dCos);
			kx7 += x1;
			ky7 += y8;
			kx8 += x1;
			ky8 += y8;

			// Edges and corner curves alternate clockwise in y-down space, and the path is closed.
			_pathOperator.MoveTo(x1, y1);
			_pathOperator.LineTo(x2, y2);
			_pathOperator.CurveTo(kx1, ky1, kx2, ky2, x3, y3);
			_pathOperator.LineTo(x4, y4);
			_pathOperator.CurveTo(kx3, ky3, kx4, ky4, x5, y5);
			_pathOperator.LineTo(x6, y6);
			_pathOperator.CurveTo(kx5, ky5, kx6, ky6, x7, y7);
			_pathOperator.LineTo(x8, y8);
			_pathOperator.CurveTo(kx7, ky7, kx8, ky8, x1, y1);
			_pathOperator.ClosePath();
			if (!_shapeStarted)
			{
				switch (mode)
				{
					case PaintMode.Fill:
						if (_indirectBrush != null)
							BoundIndirectBrush(_pathOperator.Path.GetBounds());
						UpdateOpacity();
						_semaphore.Select(_pathOperator);
						UpdateFill(Target.Path);
						if (_fillColor != null || _fillPattern != null)
							_pathOperator.Fill = true;
						break;
					case PaintMode.Stroke:
						UpdateOpacity();
						_semaphore.Select(_pathOperator);
						UpdateStroke();
						if (_strokeColor != null)
							_pathOperator.Stroke = true;
						break;
					case PaintMode.FillStroke:
						if (_indirectBrush != null)
							BoundIndirectBrush(_pathOperator.Path.GetBounds());
						UpdateOpacity();
						_semaphore.Select(_pathOperator);
						UpdateFill(Target.Path);
						UpdateStroke();
						if (_fillColor != null || _fillPattern != null)
							_pathOperator.Fill = true;
						if (_strokeColor != null)
							_pathOperator.Stroke = true;
						break;
					case PaintMode.Clip:
						_semaphore.Select(_pathOperator);
						_pathOperator.Clip = true;
						break;
				}
				_pathOperator.OutPath();
				_semaphore.Select(null);
				_textOperator.ForseApplyMatrix();
			}
		}

		// Draw line
		public void DrawLine(float x1, float y1, float x2, float y2)
		{
			// Always stroked; outside a shape the pen's attributes are written and the segment
			// painted at once.
			FlushText();

			_pathOperator.MoveTo(x1, y1);
			_pathOperator.LineTo(x2, y2);
			if (!_shapeStarted)
			{
				UpdateOpacity();
				_semaphore.Select(_pathOperator);
				UpdateStroke();
				if (_strokeColor != null)
					_pathOperator.Stroke = true;
				_pathOperator.OutPath();
				_semaphore.Select(null);
				_textOperator.ForseApplyMatrix();
			}
		}

		// Draw lines
		public void DrawLines(Obmevel.Graphics.Point[] points)
		{
			// Needs at least two points; the polyline is left open.
			if (points == null)
				throw new ArgumentNullException("points");
			else if (points.Length < 2)
				throw new ArgumentOutOfRangeException("points", "[2, ...]");

			FlushText();

			_pathOperator.MoveTo(points[0].X, points[0].Y);
			int pointCount = points.Length;
			for (int i = 1; i < pointCount; i++)
			{
				_pathOperator.LineTo(points[i].X, points[i].Y);
			}
			if (!_shapeStarted)
			{
				UpdateOpacity();
				_semaphore.Select(_pathOperator);
				UpdateStroke();
				if (_strokeColor != null)
					_pathOperator.Stroke = true;
				_pathOperator.OutPath();
				_semaphore.Select(null);
				_textOperator.ForseApplyMatrix();
			}
		}

		// Draw polygon
		public void DrawPolygon(Obmevel.Graphics.Point[] points)
		{
			DrawPolygon(points, PaintMode.Stroke);
		}
		public void FillPolygon(Obmevel.Graphics.Point[] points)
		{
			DrawPolygon(points, PaintMode.Fill);
		}
		public void ClipPolygon(Obmevel.Graphics.Point[] points)
		{
			DrawPolygon(points, PaintMode.Clip);
		}
		public void DrawPolygon(Obmevel.Graphics.Point[] points, PaintMode mode)
		{
			// Needs at least three points; the path is closed after the last one.
			if (points == null)
				throw new ArgumentNullException("points");
			else if (points.Length < 3)
				throw new ArgumentOutOfRangeException("points", "[3, ...]");

			FlushText();

			_pathOperator.MoveTo(points[0].X, points[0].Y);
			int pointCount = points.Length;
			for (int i = 1; i < pointCount; i++)
			{
				_pathOperator.LineTo(points[i].X, points[i].Y);
			}
			_pathOperator.ClosePath();
			if (!_shapeStarted)
			{
				switch (mode)
				{
					case PaintMode.Fill:
						if (_indirectBrush != null)
							BoundIndirectBrush(_pathOperator.Path.GetBounds());
						UpdateOpacity();
						_semaphore.Select(_pathOperator);
						UpdateFill(Target.Path);
						if (_fillColor != null || _fillPattern != null)
							_pathOperator.Fill = true;
						break;
					case PaintMode.Stroke:
						UpdateOpacity();
						_semaphore.Select(_pathOperator);
						UpdateStroke();
						if (_strokeColor != null)
							_pathOperator.Stroke = true;
						break;
					case PaintMode.FillStroke:
						if (_indirectBrush != null)
							BoundIndirectBrush(_pathOperator.Path.GetBounds());
						UpdateOpacity();
						_semaphore.Select(_pathOperator);
						UpdateFill(Target.Path);
						UpdateStroke();
						if (_fillColor != null || _fillPattern != null)
							_pathOperator.Fill = true;
						if (_strokeColor != null)
							_pathOperator.Stroke = true;
						break;
					case PaintMode.Clip:
						_semaphore.Select(_pathOperator);
						_pathOperator.Clip = true;
						break;
				}
				_pathOperator.OutPath();
				_semaphore.Select(null);
				_textOperator.ForseApplyMatrix();
			}
		}

		// Draw ellipse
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
		public void DrawEllipse(float x, float y, float width, float height, PaintMode mode)
		{
			// Skip if empty rectangle(width/height) -> pdf structure error
			if (width <= 0 || height <= 0)
				return;

			FlushText();
			
			float rx, ry, ex, ey;
			float sAngle, eAngle, fAngle, tAngle;
			float sSin, sCos, tSin, tCos, k;
			float kx1, ky1, kx2, ky2, kx3, ky3, kx4, ky4;
			bool beginFigure;

			// Center (ex, ey) and radii rx, ry. The loop emits four 90° Bezier pieces starting at
			// angle 0, the right-most point, toward positive sine, which is downward in y-down
			// space.
			rx = width / 2;
			ry = height / 2;
			ex = x + rx;
			ey = y + ry;
			sAngle = 0;
			eAngle = 360;
			beginFigure = true;
			for (; sAngle < eAngle; sAngle += 90)
			{
				if (eAngle - sAngle < 90)
				{
					fAngle = sAngle;
					tAngle = eAngle;
				}
				else
				{
					fAngle = sAngle;
					tAngle = fAngle + 90;
				}

				fAngle = (float)(fAngle * Math.PI / 180);
				tAngle = (float)(tAngle * Math.PI / 180);
				sSin = (float)Math.Sin(fAngle);
				sCos = (float)Math.Cos(fAngle);
				tSin = (float)Math.Sin(tAngle);
				tCos = (float)Math.Cos(tAngle);
				// k ≈ 0.5523 for each 90° piece; kx2/ky2 step along the tangent at the start angle
				// and kx3/ky3 step back along the tangent at the end angle.
				k = 4 * (float)(1 - Math.Cos((tAngle - fAngle) / 2)) / (float)Math.Sin((tAngle - fAngle) / 2) / 3;
				kx1 = rx * sCos + ex;
				ky1 = ry * sSin + ey;
				kx2 = rx * (sCos - k * sSin) + ex;
				ky2 = ry * (sSin + k * sCos) + ey;
				kx3 = rx * (tCos + k * tSin) + ex;
				ky3 = ry * (tSin - k * tCos) + ey;
				kx4 = rx * tCos + ex;
				ky4 = ry * tSin + ey;

				// Only the first piece starts with MoveTo; the rest continue from the previous end
				// point.
				if (beginFigure)
				{
					beginFigure = false;
					_pathOperator.MoveTo(kx1, ky1);
				}
				_pathOperator.CurveTo(kx2, ky2, kx3, ky3, kx4, ky4);
			}
			_pathOperator.ClosePath();
			if (!_shapeStarted)
			{
				switch (mode)
				{
					case PaintMode.Fill:
						if (_indirectBrush != null)
							BoundIndirectBrush(_pathOperator.Path.GetBounds());
						UpdateOpacity();
						_semaphore.Select(_pathOperator);
						UpdateFill(Target.Path);
						if (_fillColor != null || _fillPattern != null)
							_pathOperator.Fill = true;
						break;
					case PaintMode.Stroke:
						UpdateOpacity();
						_semaphore.Select(_pathOperator);
						UpdateStroke();
						if (_strokeColor != null)
							_pathOperator.Stroke = true;
						break;
					case PaintMode.FillStroke:
						if (_indirectBrush != null)
							BoundIndirectBrush(_pathOperator.Path.GetBounds());
						UpdateOpacity();
						_semaphore.Select(_pathOperator);
						UpdateFill(Target.Path);
						UpdateStroke();
						if (_fillColor != null || _fillPattern != null)
							_pathOperator.Fill = true;
						if (_strokeColor != null)
							_pathOperator.Stroke = true;
						break;
					case PaintMode.Clip:
						_semaphore.Select(_pathOperator);
						_pathOperator.Clip = true;
						break;
				}
				_pathOperator.OutPath();
				_semaphore.Select(null);
				_textOperator.ForseApplyMatrix();
			}
		}

		// Draw arc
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
		public void DrawArc(float x, float y, float width, float height, float startAngle, float endAngle, PaintMode mode)
		{
			// Skip if empty rectangle(width/height) -> pdf structure error
			if (width <= 0 || height <= 0)
				return;

			FlushText();
			// The end angle is raised in steps of 360 until it is not below the start, e.g. 300 to
			// 30 becomes 300 to 390, a 90° sweep; equal angles draw nothing.
			while (endAngle < startAngle)
			{
				endAngle += 360;
			}

			if (startAngle == endAngle)
				return;
			float rx = width / 2;
			float ry = height / 2;
			float ex = x + rx;
			float ey = y + ry;
			// Modes other than Stroke start the path at the center and reach the first arc point
			// with LineTo, so filling or clipping gives a wedge; Stroke starts with MoveTo on the
			// arc.
			if (mode != PaintMode.Stroke)
				_pathOperator.MoveTo(ex, ey);
			bool beginFigure = true;
			for (; startAngle < endAngle; startAngle += 90)
			{
				float fAngle, tAngle;
				// Sweeps are cut into 90° pieces with a shorter last one, e.g. 0 to 135 gives 0–90
				// and 90–135; for the 45° piece k is about 0.2652.
				if (endAngle - startAngle < 90)
				{
					fAngle = startAngle;
					tAngle = endAngle;
				}
				else
				{
					fAngle = startAngle;
					tAngle = fAngle + 90;
				}

				fAngle = (float)(fAngle * Math.PI / 180);
				tAngle = (float)(tAngle * Math.PI / 180);
				float sSin = (float)Math.Sin(fAngle);
				float sCos = (float)Math.Cos(fAngle);
				float tSin = (float)Math.Sin(tAngle);
				float tCos = (float)Math.Cos(tAngle);
				float k = 4 * (float)(1 - Math.Cos((tAngle - fAngle) / 2)) / (float)Math.Sin((tAngle - fAngle) / 2) / 3;
				float kx1 = rx * sCos + ex;
				float ky1 = ry * sSin + ey;
				float kx2 = rx * (sCos - k * sSin) + ex;
				float ky2 = ry * (sSin + k * sCos) + ey;
				float kx3 = rx * (tCos + k * tSin) + ex;
				float ky3 = ry * (tSin - k * tCos) + ey;
				float kx4 = rx * tCos + ex;
				float ky4 = ry * tSin + ey;

				if (beginFigure)
				{
					beginFigure = false;
					if (mode == PaintMode.Stroke)
						_pathOperator.MoveTo(kx1, ky1);
					else
						_pathOperator.LineTo(kx1, ky1);
				}
				_pathOperator.CurveTo(kx2, ky2, kx3, ky3, kx4, ky4);
			}
			if (!_shapeStarted)
			{
				switch (mode)
				{
					case PaintMode.Fill:
						if (_indirectBrush != null)
							BoundIndirectBrush(_pathOperator.Path.GetBounds());
						UpdateOpacity();
						_semaphore.Select(_pathOperator);
						UpdateFill(Target.Path);
						// The path is closed only in Fill, FillStroke and Clip, and only when
						// painted here.
						_pathOperator.ClosePath();
						if (_fillColor != null || _fillPattern != null)
							_pathOperator.Fill = true;
						break;
					case PaintMode.Stroke:
						UpdateOpacity();
						_semaphore.Select(_pathOperator);
						UpdateStroke();
						if (_strokeColor != null)
							_pathOperator.Stroke = true;
						break;
					case PaintMode.FillStroke:
						if (_indirectBrush != null)
							BoundIndirectBrush(_pathOperator.Path.GetBounds());
						UpdateOpacity();
						_semaphore.Select(_pathOperator);
						UpdateFill(Target.Path);
						UpdateStroke();
						_pathOperator.ClosePath();
						if (_fillColor != null || _fillPattern != null)
							_pathOperator.Fill = true;
						if (_strokeColor != null)
							_pathOperator.Stroke = true;
						break;
					case PaintMode.Clip:
						_semaphore.Select(_pathOperator);
						_pathOperator.ClosePath();
						_pathOperator.Clip = true;
						break;
				}
				_pathOperator.OutPath();
				_semaphore.Select(null);
				_textOperator.ForseApplyMatrix();
			}
		}

		// Draw pie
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
		public void DrawPie(float x, float y, float width, float height, float startAngle, float endAngle, PaintMode mode)
		{
			// Skip if empty rectangle(width/height) -> pdf structure error
			if (width <= 0 || height <= 0)
				return;

			FlushText();
			while (endAngle < startAngle)
			{
				endAngle += 360;
			}

			if (startAngle == endAngle)
				return;
			float rx = width / 2;
			float ry = height / 2;
			float ex = x + rx;
			float ey = y + ry;
			// Always starts at the center and closes back to it, so even Stroke draws both radii.
			_pathOperator.MoveTo(ex, ey);
			bool beginFigure = true;
			for (; startAngle < endAngle; startAngle += 90)
			{
				float fAngle, tAngle;
				if (endAngle - startAngle < 90)
				{
					fAngle = startAngle;
					tAngle = endAngle;
				}
				else
				{
					fAngle = startAngle;
					tAngle = fAngle + 90;
				}

				fAngle = (float)(fAngle * Math.PI / 180);
				tAngle = (float)(tAngle * Math.PI / 180);
				float sSin = (float)Math.Sin(fAngle);
				float sCos = (float)Math.Cos(fAngle);
				float tSin = (float)Math.Sin(tAngle);
				float tCos = (float)Math.Cos(tAngle);
				float k = 4 * (float)(1 - Math.Cos((tAngle - fAngle) / 2)) / (float)Math.Sin((tAngle - fAngle) / 2) / 3;
				float kx1 = rx * sCos + ex;
				float ky1 = ry * sSin + ey;
				float kx2 = rx * (sCos - k * sSin) + ex;
				float ky2 = ry * (sSin + k * sCos) + ey;
				float kx3 = rx * (tCos + k * tSin) + ex;
				float ky3 = ry * (tSin - k * tCos) + ey;
				float kx4 = rx * tCos + ex;
				float ky4 = ry * tSin + ey;

				if (beginFigure)
				{
					beginFigure = false;
					_pathOperator.LineTo(kx1, ky1);
				}
				_pathOperator.CurveTo(kx2, ky2, kx3, ky3, kx4, ky4);
			}
			_pathOperator.ClosePath();
			if (!_shapeStarted)
			{
				switch (mode)
				{
					case PaintMode.Fill:
						if (_indirectBrush != null)
							BoundIndirectBrush(_pathOperator.Path.GetBounds());
						UpdateOpacity();
						_semaphore.Select(_pathOperator);
						UpdateFill(Target.Path);
						if (_fillColor != null || _fillPattern != null)
							_pathOperator.Fill = true;
						break;
					case PaintMode.Stroke:
						UpdateOpacity();
						_semaphore.Select(_pathOperator);
						UpdateStroke();
						if (_strokeColor != null)
							_pathOperator.Stroke = true;
						break;
					case PaintMode.FillStroke:
						if (_indirectBrush != null)
							BoundIndirectBrush(_pathOperator.Path.GetBounds());
						UpdateOpacity();
						_semaphore.Select(_pathOperator);
						UpdateFill(Target.Path);
						UpdateStroke();
						if (_fillColor != null || _fillPattern != null)
							_pathOperator.Fill = true;
						if (_strokeColor != null)
							_pathOperator.Stroke = true;
						break;
					case PaintMode.Clip:
						_semaphore.Select(_pathOperator);
						_pathOperator.Clip = true;
						break;
				}
				_pathOperator.OutPath();
				_semaphore.Select(null);
				_textOperator.ForseApplyMatrix();
			}
		}

		// Draw chord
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
		public void DrawChord(float x, float y, float width, float height, float startAngle, float endAngle, PaintMode mode)
		{
			// Skip if empty rectangle(width/height) -> pdf structure error
			if (width <= 0 || height <= 0)
				return;

			FlushText();
			while (endAngle < startAngle)
			{
				endAngle += 360;
			}

			if (startAngle == endAngle)
				return;
			float rx = width / 2;
			float ry = height / 2;
			float ex = x + rx;
			float ey = y + ry;
			// No center point: ClosePath joins the arc's end straight back to its start.
			bool beginFigure = true;
			for (; startAngle < endAngle; startAngle += 90)
			{
				float fAngle, tAngle;
				if (endAngle - startAngle < 90)
				{
					fAngle = startAngle;
					tAngle = endAngle;
				}
				else
				{
					fAngle = startAngle;
					tAngle = fAngle + 90;
				}

				fAngle = (float)(fAngle * Math.PI / 180);
				tAngle = (float)(tAngle * Math.PI / 180);
				float sSin = (float)Math.Sin(fAngle);
				float sCos = (float)Math.Cos(fAngle);
				float tSin = (float)Math.Sin(tAngle);
				float tCos = (float)Math.Cos(tAngle);
				float k = 4 * (float)(1 - Math.Cos((tAngle - fAngle) / 2)) / (float)Math.Sin((tAngle - fAngle) / 2) / 3;
				float kx1 = rx * sCos + ex;
				float ky1 = ry * sSin + ey;
				float kx2 = rx * (sCos - k * sSin) + ex;
				float ky2 = ry * (sSin + k * sCos) + ey;
				float kx3 = rx * (tCos + k * tSin) + ex;
				float ky3 = ry * (tSin - k * tCos) + ey;
				float kx4 = rx * tCos + ex;
				float ky4 = ry * tSin + ey;

				if (beginFigure)
				{
					beginFigure = false;
					_pathOperator.MoveTo(kx1, ky1);
				}
				_pathOperator.CurveTo(kx2, ky2, kx3, ky3, kx4, ky4);
			}
			_pathOperator.ClosePath();
			if (!_shapeStarted)
			{
				switch (mode)
				{
					case PaintMode.Fill:
						if (_indirectBrush != null)
							BoundIndirectBrush(_pathOperator.Path.GetBounds());
						UpdateOpacity();
						_semaphore.Select(_pathOperator);
						UpdateFill(Target.Path);
						if (_fillColor != null || _fillPattern != null)
							_pathOperator.Fill = true;
						break;
					case PaintMode.Stroke:
						UpdateOpacity();
						_semaphore.Select(_pathOperator);
						UpdateStroke();
						if (_strokeColor != null)
							_pathOperator.Stroke = true;
						break;
					case PaintMode.FillStroke:
						if (_indirectBrush != null)
							BoundIndirectBrush(_pathOperator.Path.GetBounds());
						UpdateOpacity();
						_semaphore.Select(_pathOperator);
						UpdateFill(Target.Path);
						UpdateStroke();
						if (_fillColor != null || _fillPattern != null)
							_pathOperator.Fill = true;
						if (_strokeColor != null)
							_pathOperator.Stroke = true;
						break;
					case PaintMode.Clip:
						_semaphore.Select(_pathOperator);
						_pathOperator.Clip = true;
						break;
				}
				_pathOperator.OutPath();
				_semaphore.Select(null);
				_textOperator.ForseApplyMatrix();
			}
		}

		// Draw curve
		public void DrawCurve(Obmevel.Graphics.Point[] points, float tension)
		{
			// Cardinal spline through every point, always stroked; at least four points are
			// required.
			if (points == null)
				throw new ArgumentNullException("points");
			else if (points.Length < 4)
				throw new ArgumentOutOfRangeException("points", "[4, ...]");

			FlushText();

			float x, y, x1, y1, x2, y2, x3, y3;
			float xs, ys, xe, ye;
			x = points[0].X;
			y = points[0].Y;
			x2 = points[1].X;
			y2 = points[1].Y;
			x3 = points[2].X;
			y3 = points[2].Y;
			// First segment p0→p1: p0 serves as its own predecessor, so the start control is p0 +
			// tension·(p1 - p0)/2 and the end control p1 - tension·(p2 - p0)/2. Tension 0 puts the
			// controls on the end points, giving straight lines.
			xs = x + tension * ((x2 - x) / 2);
			ys = y + tension * ((y2 - y) / 2);
			xe = x2 - tension * ((x3 - x) / 2);
			ye = y2 - tension * ((y3 - y) / 2);
			_pathOperator.MoveTo(x, y);
			_pathOperator.CurveTo(xs, ys, xe, ye, x2, y2);
			// Middle segments p[i]→p[i+1], for i from 1 to Length - 3, use the tangents (p[i+1] -
			// p[i-1])/2 and (p[i+2] - p[i])/2. With four points this loop runs once, for p1→p2.
			int pointCount = points.Length - 2;
			for (int i = 1; i < pointCount; i++)
			{
				x = points[i - 1].X;
				y = points[i - 1].Y;
				x1 = points[i].X;
				y1 = points[i].Y;
				x2 = points[i + 1].X;
				y2 = points[i + 1].Y;
				x3 = points[i + 2].X;
				y3 = points[i + 2].Y;
				xs = x1 + tension * ((x2 - x) / 2);
				ys = y1 + tension * ((y2 - y) / 2);
				xe = x2 - tension * ((x3 - x1) / 2);
				ye = y2 - tension * ((y3 - y1) / 2);
				_pathOperator.CurveTo(xs, ys, xe, ye, x2, y2);
			}
			// The last segment p[n-2]→p[n-1] uses p[n-1] as its own successor; four points give
			// three segments in total.
			pointCount += 2;
			x1 = points[pointCount - 3].X;
			y1 = points[pointCount - 3].Y;
			x2 = points[pointCount - 2].X;
			y2 = points[pointCount - 2].Y;
			x3 = points[pointCount - 1].X;
			y3 = points[pointCount - 1].Y;
			xs = x2 + tension * ((x3 - x1) / 2);
			ys = y2 + tension * ((y3 - y1) / 2);
			xe = x3 - tension * ((x3 - x2) / 2);
			ye = y3 - tension * ((y3 - y2) / 2);
			_pathOperator.CurveTo(xs, ys, xe, ye, x3, y3);
			if (!_shapeStarted)
			{
				UpdateOpacity();
				_semaphore.Select(_pathOperator);
				UpdateStroke();
				if (_strokeColor != null)
					_pathOperator.Stroke = true;
				_pathOperator.OutPath();
				_semaphore.Select(null);
				_textOperator.ForseApplyMatrix();
			}
		}

		// Draw closed curve
		public void DrawClosedCurve(Obmevel.Graphics.Point[] points, float tension)
		{
			DrawClosedCurve(points, tension, PaintMode.Stroke);
		}
		public void FillClosedCurve(Obmevel.Graphics.Point[] points, float tension)
		{
			DrawClosedCurve(points, tension, PaintMode.Fill);
		}
		public void ClipClosedCurve(Obmevel.Graphics.Point[] points, float tension)
		{
			DrawClosedCurve(points, tension, PaintMode.Clip);
		}
		public void DrawClosedCurve(Obmevel.Graphics.Point[] points, float tension, PaintMode mode)
		{
			if (points == null)
				throw new ArgumentNullException("points");
			else if (points.Length < 4)
				throw new ArgumentOutOfRangeException("points", "[4, ...]");

			FlushText();

			float x, y, x1, y1, x2, y2, x3, y3;
			float xs, ys, xe, ye;
			int pointCount = points.Length;
			// Emits one segment p[i]→p[i+1] per point with wrapped indices, and p0's predecessor
			// is the last point. For four points the segments are 0→1, 1→2, 2→3 and 3→0, so the
			// curve returns to p0 without ClosePath.
			for (int i = 0; i < pointCount; i++)
			{
				if (i == 0)
				{
					x = points[pointCount - 1].X;
					y = points[pointCount - 1].Y;
				}
				else
				{
					x = points[i - 1].X;
					y = points[i - 1].Y;
				}
				x1 = points[i].X;
				y1 = points[i].Y;
				int i2 = i + 1;
				int i3 = i + 2;
				// i3 wraps to 0 for the next-to-last point; for the last point i2 wraps to 0 and
				// i3 to 1.
				if (i3 >= pointCount)
					i3 = 0;
				if (i2 >= pointCount)
				{
					i2 = 0;
					i3 = 1;
				}
				x2 = points[i2].X;
				y2 = points[i2].Y;
				x3 = points[i3].X;
				y3 = points[i3].Y;
				xs = x1 + tension * ((x2 - x) / 2);
				ys = y1 + tension * ((y2 - y) / 2);
				xe = x2 - tension * ((x3 - x1) / 2);
				ye = y2 - tension * ((y3 - y1) / 2);
				if (i == 0)
					_pathOperator.MoveTo(x1, y1);
				_pathOperator.CurveTo(xs, ys, xe, ye, x2, y2);
			}
			if (!_shapeStarted)
			{
				switch (mode)
				{
					case PaintMode.Fill:
						if (_indirectBrush != null)
							BoundIndirectBrush(_pathOperator.Path.GetBounds());
						UpdateOpacity();
						_semaphore.Select(_pathOperator);
						UpdateFill(Target.Path);
						if (_fillColor != null || _fillPattern != null)
							_pathOperator.Fill = true;
						break;
					case PaintMode.Stroke:
						UpdateOpacity();
						_semaphore.Select(_pathOperator);
						UpdateStroke();
						if (_strokeColor != null)
							_pathOperator.Stroke = true;
						break;
					case PaintMode.FillStroke:
						if (_indirectBrush != null)
							BoundIndirectBrush(_pathOperator.Path.GetBounds());
						UpdateOpacity();
						_semaphore.Select(_pathOperator);
						UpdateFill(Target.Path);
						UpdateStroke();
						if (_fillColor != null || _fillPattern != null)
							_pathOperator.Fill = true;
						if (_strokeColor != null)
							_pathOperator.Stroke = true;
						break;
					case PaintMode.Clip:
						_semaphore.Select(_pathOperator);
						_pathOperator.Clip = true;
						break;
				}
				_pathOperator.OutPath();
				_semaphore.Select(null);
				_textOperator.ForseApplyMatrix();
			}
		}
		
		// Draw bezier
		public void DrawBezier(float x1, float y1, float x2, float y2, float x3, float y3, float x4, float y4)
		{
			FlushText();

			// One cubic from (x1, y1) through controls (x2, y2) and (x3, y3) to (x4, y4), always
			// stroked.
			_pathOperator.MoveTo(x1, y1);
			_pathOperator.CurveTo(x2, y2, x3, y3, x4, y4);
			if (!_shapeStarted)
			{
				UpdateOpacity();
				_semaphore.Select(_pathOperator);
				UpdateStroke();
				if (_strokeColor != null)
					_pathOperator.Stroke = true;
				_pathOperator.OutPath();
				_semaphore.Select(null);
				_textOperator.ForseApplyMatrix();
			}
		}

		// Draw beziers
		public void DrawBeziers(Obmevel.Graphics.Point[] points)
		{
			DrawBeziers(points, PaintMode.Stroke);
		}
		public void FillBeziers(Obmevel.Graphics.Point[] points)
		{
			DrawBeziers(points, PaintMode.Fill);
		}
		public void ClipBeziers(Obmevel.Graphics.Point[] points)
		{
			DrawBeziers(points, PaintMode.Clip);
		}
		public void DrawBeziers(Obmevel.Graphics.Point[] points, PaintMode mode)
		{
			if (points == null)
				throw new ArgumentNullException("points");

			// Text is flushed before the count check, so a rejected array still flushes.
			FlushText();
			float x, y;
			float x1, y1, x2, y2, x3, y3;
			int pointCount = points.Length;
			// Valid counts are 1 + 3n with n ≥ 1: seven points give two curves, p0→p3 and p3→p6,
			// and five points throw.
			if (pointCount < 4 || (pointCount - 1) % 3 != 0)
				throw new ArgumentOutOfRangeException("points", "[4, ...] AND MOD 3");
			x = points[0].X;
			y = points[0].Y;
			_pathOperator.MoveTo(x, y);
			// The bound becomes Length - 2, so i runs 1, 4, … and each pass reads points i to i +
			// 2.
			pointCount -= 2;
			for (int i = 1; i < pointCount; i += 3)
			{
				x1 = points[i].X;
				y1 = points[i].Y;
				x2 = points[i + 1].X;
				y2 = points[i + 1].Y;
				x3 = points[i + 2].X;
				y3 = points[i + 2].Y;
				_pathOperator.CurveTo(x1, y1, x2, y2, x3, y3);
			}
			if (!_shapeStarted)
			{
				switch (mode)
				{
					case PaintMode.Fill:
						if (_indirectBrush != null)
							BoundIndirectBrush(_pathOperator.Path.GetBounds());
						UpdateOpacity();
						_semaphore.Select(_pathOperator);
						UpdateFill(Target.Path);
						if (_fillColor != null || _fillPattern != null)
							_pathOperator.Fill = true;
						break;
					case PaintMode.Stroke:
						UpdateOpacity();
						_semaphore.Select(_pathOperator);
						UpdateStroke();
						if (_strokeColor != null)
							_pathOperator.Stroke = true;
						break;
					case PaintMode.FillStroke:
						if (_indirectBrush != null)
							BoundIndirectBrush(_pathOperator.Path.GetBounds());
						UpdateOpacity();
						_semaphore.Select(_pathOperator);
						UpdateFill(Target.Path);
						UpdateStroke();
						if (_fillColor != null || _fillPattern != null)
							_pathOperator.Fill = true;
						if (_strokeColor != null)
							_pathOperator.Stroke = true;
						break;
					case PaintMode.Clip:
						_semaphore.Select(_pathOperator);
						_pathOperator.Clip = true;
						break;
				}
				_pathOperator.OutPath();
				_semaphore.Select(null);
				_textOperator.ForseApplyMatrix();
			}
		}

		// Start shape
		public void StartShape(PaintMode mode)
		{
			// A second StartShape before EndShape is ignored and keeps the first mode.
			if (!_shapeStarted)
			{
				FlushText();
				_shapeStarted = true;
				_shapePaintMode = mode;
			}
		}

		// Move to
		public void MoveTo(float x, float y)
		{
			// MoveTo, LineTo, CurveTo and ClosePath add to the path only inside a shape and are
			// ignored outside one.
			if (_shapeStarted)
				_pathOperator.MoveTo(x, y);
		}

		// Line to
		public void LineTo(float x, float y)
		{
			if (_shapeStarted)
				_pathOperator.LineTo(x, y);
		}

		// Curve to
		public void CurveTo(float x1, float y1, float x2, float y2, float x3, float y3)
		{
			if (_shapeStarted)
				_pathOperator.CurveTo(x1, y1, x2, y2, x3, y3);
		}

		// Close path
		public void ClosePath()
		{
			if (_shapeStarted)
				_pathOperator.ClosePath();
		}

		// End shape
		public void EndShape()
		{
			if (_shapeStarted)
			{
				// Paints everything collected since StartShape in the recorded mode, segments
				// added by the Draw methods included; no text is flushed here.
				switch (_shapePaintMode)
				{
					case PaintMode.Fill:
						if (_indirectBrush != null)
							BoundIndirectBrush(_pathOperator.Path.GetBounds());
						UpdateOpacity();
						_semaphore.Select(_pathOperator);
						UpdateFill(Target.Path);
						if (_fillColor != null || _fillPattern != null)
							_pathOperator.Fill = true;
						break;
					case PaintMode.Stroke:
						UpdateOpacity();
						_semaphore.Select(_pathOperator);
						UpdateStroke();
						if (_strokeColor != null)
							_pathOperator.Stroke = true;
						break;
					case PaintMode.FillStroke:
						if (_indirectBrush != null)
							BoundIndirectBrush(_pathOperator.Path.GetBounds());
						UpdateOpacity();
						_semaphore.Select(_pathOperator);
						UpdateFill(Target.Path);
						UpdateStroke();
						if (_fillColor != null || _fillPattern != null)
							_pathOperator.Fill = true;
						if (_strokeColor != null)
							_pathOperator.Stroke = true;
						break;
					case PaintMode.Clip:
						_semaphore.Select(_pathOperator);
						_pathOperator.Clip = true;
						break;
				}
				_pathOperator.OutPath();
				_semaphore.Select(null);
				_textOperator.ForseApplyMatrix();
				// The flag clears after painting, so later Draw calls paint at once again.
				_shapeStarted = false;
			}
		}

		// Draw image
		public void DrawImage(Obmevel.Graphics.Image image, float x, float y, float width, float height)
		{
			// These overloads default to no transparent color and full opacity.
			DrawImage(image, x, y, width, height, null, 1.0f);
		}
		public void DrawImage(Obmevel.Graphics.Image image, float x, float y, float width, float height, Obmevel.Graphics.Color transparentColor)
		{
			DrawImage(image, x, y, width, height, transparentColor, 1.0f);
		}
		public void DrawImage(Obmevel.Graphics.Image image, float x, float y, float width, float height, float alpha)
		{
			DrawImage(image, x, y, width, height, null, alpha);
		}
		public void DrawImage(Obmevel.Graphics.Image image, float x, float y, float width, float height, Obmevel.Graphics.Color transparentColor, float alpha)
		{
			if (image == null)
				throw new ArgumentNullException("image");
			// Alpha outside 0–1 throws; alpha 0 returns without flushing or writing anything.
			if (alpha < 0.0f || alpha > 1.0f)
				throw new ArgumentOutOfRangeException("alpha", "[0.0, 1.0]");
			if (alpha == 0.0f)
				return;

			FlushText();
			// A PDF save brackets the image so the opacity state applied below is undone by the
			// restore at the end.
			_semaphore.Select(_stateOperator);
			_stateOperator.Save();

			Image pdfImage = _page.GetImage(image);
			// The transparent color is set on the page's image object, null included.
			pdfImage.TransparentColor = transparentColor;
			// When alpha differs from the pen or brush opacity, both wanted opacities become alpha
			// and UpdateOpacity writes them, e.g. alpha 0.5 writes a (0.5, 0.5) state. All four
			// values are then put back, cached ones too, because the restore returns the stream to
			// the earlier opacity.
			if (alpha != _penOpacity || alpha != _brushOpacity)
			{
				float opacitySavePen = _penOpacity;
				float opacitySaveBrush = _brushOpacity;
				float opacitySaveStroke = _strokeOpacity;
				float opacitySaveFill = _fillOpacity;
				_penOpacity = alpha;
				_brushOpacity = alpha;
				UpdateOpacity();
				_penOpacity = opacitySavePen;
				_brushOpacity = opacitySaveBrush;
				_strokeOpacity = opacitySaveStroke;
				_fillOpacity = opacitySaveFill;
			}
			// Widths and heights below 0.5, zero or negative included, are raised to 0.5.
			if (width < 0.5f)
				width = 0.5f;
			if (height < 0.5f)
				height = 0.5f;
			_semaphore.Select(_imageOperator);
			_imageOperator.SetPosition(x, y);
			_imageOperator.SetSize(width, height);
			_imageOperator.OutImage(pdfImage);

			_semaphore.Select(_stateOperator);
			_stateOperator.Restore();
			_semaphore.Select(null);
			_textOperator.ForseApplyMatrix();
		}

		// Flush
		public void Flush()
		{
			// Text is written first so it precedes any decoration lines. The decorations are drawn
			// before Brush is cleared so they still get its color, and then Pen, Brush and Font
			// are cleared through their setters.
			FlushText();
			if (_underlineStarted)
				EndUnderline();
			if (_strikeoutStarted)
				EndStrikeout();
			Pen = null;
			Brush = null;
			Font = null;
			_semaphore.Select(null);
			// The page stream is attached to the document's file buffer last; after Flush, text is
			// dropped until a new font is set.
			_page.Stream.Attach(_page.Document.FileBuffer);
		}
	}
}
