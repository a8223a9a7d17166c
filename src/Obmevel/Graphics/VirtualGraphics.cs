/*
 * Acts as a graphics target that paints nothing and only tracks what text measurement needs: the
 * current font and its metrics, text position, transformation matrix, brush, pen, character
 * spacing and fill mode. Setting Font resolves a parsed TrueType font from a dictionary cache
 * keyed by name and style, and precomputes size-scaled metrics that CharWidth, StringWidth and
 * DrawString then use. DrawString advances the text position by the measured width, so callers can
 * lay out text without output. SaveState and SaveClip push snapshots onto one shared stack, and
 * RestoreState and RestoreClip pop them. The shape, clip and image methods keep no state.
 */
using System.Collections.Generic;

namespace Obmevel.Graphics
{
    /// <summary>
    /// Exhibits other algorithms in doing calculations.
    /// This graphics is most likely used in measurements.
    /// </summary>
    public partial class VirtualGraphics : IGraphics
    {
        partial class State
        {
            /// <summary>
            /// Holds one snapshot made by PushState and read back by PopState, mirroring the outer
            /// instance's font, brush, pen, matrix, spacing and fill mode.
            /// </summary>
            public Font Font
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

            /// <summary>
            /// PushState stores a clone here, so later Transform calls on the live matrix leave the
            /// snapshot unchanged.
            /// </summary>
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

        /// <summary>
        /// Gives this instance a cache of its own with room for 100 fonts, so parsed fonts are not
        /// shared with other instances.
        /// </summary>
        public VirtualGraphics() :
            this(new Dictionary<Obmevel.TTF.Font.HashKey, Obmevel.TTF.Font>(100)) { }

        /// <summary>
        /// The dictionary is kept by reference and fonts parsed later are added to it, so instances
        /// given the same dictionary parse each name and style only once between them. Fill mode
        /// starts as alternate.
        /// </summary>
        public VirtualGraphics(Dictionary<Obmevel.TTF.Font.HashKey, Obmevel.TTF.Font> activeFonts)
        {
            _matrix = new Matrix();
            _states = new Stack<State>();
            _fontHash = activeFonts;
            _alternateFill = true;
        }

        public Font Font
        {
            get { return _font; }
            set
            {
                // The reference check means assigning the same Font object again skips the lookup
                // and the metric recomputation; an equal but distinct object still goes through
                // it.
                if (!ReferenceEquals(_font, value))
                {
                    _font = value;
                    if (_font != null)
                    {
                        // The key holds only name and style, so one parsed font serves every size;
                        // size is applied below.
                        Obmevel.TTF.Font.HashKey key = new Obmevel.TTF.Font.HashKey(_font.Name, _font.Style);
                        if (_fontHash.ContainsKey(key))
                        {
                            _ttFont = _fontHash[key];
                        }
                        else
                        {
                            // On a cache miss the font is parsed from its stream once and stored,
                            // so later lookups with the same key reuse it.
                            _ttFont = new Obmevel.TTF.Font(_font.ToStream());
                            _fontHash.Add(key, _ttFont);
                        }

                        // The font's metrics are per unit of size, so they are multiplied by the
                        // point size; a size of 12 with an Ascent of 0.9 gives an ascent of 10.8.
                        _fontSize = _font.Size;
                        _fontAscent = _fontSize * _ttFont.Ascent;
                        _fontDescent = _fontSize * _ttFont.Descent;
                        _fontHeight = _fontSize * _ttFont.Height;
                        // Bold requested in the style but absent from the loaded font means only
                        // regular widths are available, so CharWidth widens them by the bold
                        // factor; in every other case the factor of 1 leaves widths as they are.
                        bool hardBold = (_font.Style & FontStyle.Bold) == FontStyle.Bold;
                        bool metricBold = (_ttFont.Style & FontStyle.Bold) == FontStyle.Bold;
                        if (hardBold && !metricBold)
                        {
                            // Fine tuned for Times New Roman (Bold about 15% wider than Regular).
                            _boldFactor = Obmevel.Utils.Defs.BoldFactor;
                        }
                        else
                        {
                            _boldFactor = 1.0f;
                        }
                    }
                    else
                    {
                        // With no font, CharWidth returns 0 and DrawString does not advance. Size,
                        // ascent, descent and height keep their previous values, so FontMetrics
                        // still reports the earlier font.
                        _ttFont = null;
                    }
                }
            }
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

        public FontMetrics FontMetrics
        {
            get { return new FontMetrics(_fontAscent, _fontDescent, _fontHeight); }
        }

        /// <summary>
        /// Returns a copy, so callers cannot change the internal matrix; Transform is the only way
        /// in.
        /// </summary>
        public Matrix Transformation
        {
            get { return _matrix.Clone(); }
        }

        public bool HyperlinkStarted
        {
            get { return _hyperlinkStarted; }
        }

        public bool HyperlinkPaused
        {
            get { return _hyperlinkPaused; }
        }

        public Point TextPosition
        {
            get { return new Point(_posX, _posY); }
            // Null is rejected, and the new value goes through the same tolerance as DrawString,
            // so a tiny move may leave the position unchanged.
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException();
                }
                SetTextPosition(value.X, value.Y);
            }
        }

        /// <summary>
        /// Both positions are truncated to hundredths and compared, and both coordinates are
        /// replaced together when either one differs by more than one hundredth. Example: _posX
        /// 10.004 gives 1000 and x 10.015 gives 1001, a difference of 1, so nothing changes; x
        /// 10.025 gives 1002, so the position is updated.
        /// </summary>
        void SetTextPosition(float x, float y)
        {
            // The difference less than 0.01f is neglected.
            int ax = (int)(_posX * 100), bx = (int)(x * 100), ay = (int)(_posY * 100), by = (int)(y * 100);
            if (System.Math.Abs(ax - bx) > 1 || System.Math.Abs(ay - by) > 1)
            {
                _posX = x;
                _posY = y;
            }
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

        /// <summary>
        /// The rectangle is ignored and only a state snapshot is pushed. SaveState uses the same
        /// stack, so restores pop in last-in, first-out order whichever method pushed.
        /// </summary>
        public void SaveClip(float x, float y, float width, float height)
        {
            PushState();
        }

        public void RestoreClip()
        {
            // An unbalanced restore on an empty stack does nothing rather than letting Stack.Pop
            // throw.
            if (_states.Count > 0)
            {
                PopState();
            }
        }

        public void SaveState()
        {
            PushState();
        }

        public void RestoreState()
        {
            if (_states.Count > 0)
            {
                PopState();
            }
        }

        void PushState()
        {
            // Font, brush and pen are stored by reference; only the matrix is cloned, because
            // Transform changes it in place.
            State state = new State();
            state.Font = _font;
            state.Brush = _brush;
            state.Pen = _pen;
            state.Matrix = _matrix.Clone();
            state.CharSpacing = _charSpacing;
            state.AlternateFill = _alternateFill;
            _states.Push(state);
        }

        void PopState()
        {
            State state = _states.Pop();
            // The font is restored through the property, so the TrueType font, size, metrics and
            // bold factor are recomputed to match it.
            Font = state.Font;
            Brush = state.Brush;
            Pen = state.Pen;
            // The snapshot's matrix is adopted directly; the snapshot has just been popped, so
            // nothing else refers to it.
            _matrix = state.Matrix;
            _charSpacing = state.CharSpacing;
            _alternateFill = state.AlternateFill;
        }

        public void Transform(Matrix matrix)
        {
            if (matrix == null)
            {
                throw new System.ArgumentNullException("matrix");
            }
            // Postmultiply in PDF, prepend in GDI+.
            _matrix.Multiply(matrix, MatrixOrder.Prepend);
        }

        public void Translate(float offsetX, float offsetY)
        {
            // Each helper builds a fresh matrix with one operation and routes it through
            // Transform, so they all share its prepend order.
            Matrix mtx = new Matrix();
            mtx.Translate(offsetX, offsetY, MatrixOrder.Prepend);
            Transform(mtx);
        }

        public void Rotate(float centerX, float centerY, float angle)
        {
            Matrix mtx = new Matrix();
            mtx.RotateAt(angle, new Point(centerX, centerY), MatrixOrder.Prepend);
            Transform(mtx);
        }

        public void Scale(float scaleX, float scaleY)
        {
            Matrix mtx = new Matrix();
            mtx.Scale(scaleX, scaleY, MatrixOrder.Prepend);
            Transform(mtx);
        }

        public void Shear(float shearX, float shearY)
        {
            Matrix mtx = new Matrix();
            mtx.Shear(shearX, shearY, MatrixOrder.Prepend);
            Transform(mtx);
        }

        public void Skew(float skewX, float skewY)
        {
            Matrix mtx = new Matrix();
            mtx.Skew(skewX, skewY, MatrixOrder.Prepend);
            Transform(mtx);
        }

        /// <summary>
        /// Only a flag is kept, and the target is discarded; a null reference leaves the flag
        /// unchanged.
        /// </summary>
        public void StartHyperlink(string reference)
        {
            if (reference != null)
            {
                _hyperlinkStarted = true;
            }
        }

        public void StartHyperlink(int pageIndex, float x, float y)
        {
            _hyperlinkStarted = true;
        }

        public void PauseHyperlink()
        {
            // The paused flag is independent of the started flag, and EndHyperlink does not clear
            // it.
            _hyperlinkPaused = true;
        }

        public void ResumeHyperlink()
        {
            _hyperlinkPaused = false;
        }

        public void EndHyperlink()
        {
            _hyperlinkStarted = false;
        }

        public void HyperlinkArea(float x, float y, float width, float height)
        {
        }

        /// <summary>
        /// Glyph widths are in thousandths of the em, scaled by size and bold factor, and the
        /// character spacing is then added. Example: size 10, factor 1, glyph width 500 and spacing
        /// 0.5 give 10 * 500 / 1000 + 0.5 = 5.5. With no font the result is 0 and spacing is not
        /// added either.
        /// </summary>
        public float CharWidth(char ch)
        {
            if (_ttFont == null)
            {
                return 0.0f;
            }
            return _fontSize * _boldFactor * _ttFont.GlyphWidth(ch) / 1000 + _charSpacing;
        }

        public float StringWidth(string text)
        {
            float totalWidth = 0.0f;
            for (int k = 0, len = text.Length; k < len; k++)
            {
                char ch = text[k];
                // Control characters below 32 are measured as a space, so "ab" followed by a tab
                // is measured as "ab ". Spacing is added after every character, including the
                // last.
                if (ch < 32)
                {
                    ch = ' ';
                }
                totalWidth += CharWidth(ch);
            }
            return totalWidth;
        }

        public void DrawString(string text)
        {
            DrawString(_posX, _posY, text);
        }

        public void DrawString(float x, float y, string text)
        {
            if (text == null)
            {
                throw new System.ArgumentNullException("text");
            }

            // The position moves to (x, y) before the font check, so a call with no font still
            // relocates the text position.
            SetTextPosition(x, y);

            if (_ttFont == null)
            {
                return;
            }

            float totalWidth = StringWidth(text);
            // The advance starts from x rather than from the stored position, so any move ignored
            // by the tolerance does not carry into the new position.
            _posX = x + totalWidth;
            _posY = y;
        }


        public void DrawSpacing(float width)
        {
            // Moves the position straight away, without the hundredth tolerance used by
            // SetTextPosition.
            _posX += width;
        }

        public void DrawRectangle(float x, float y, float width, float height)
        {
        }

        public void FillRectangle(float x, float y, float width, float height)
        {
        }

        public void ClipRectangle(float x, float y, float width, float height)
        {
        }

        public void DrawRectangle(float x, float y, float width, float height, PaintMode mode)
        {
        }

        public void DrawRoundRect(float x, float y, float width, float height, float ew, float eh)
        {
        }

        public void FillRoundRect(float x, float y, float width, float height, float ew, float eh)
        {
        }

        public void ClipRoundRect(float x, float y, float width, float height, float ew, float eh)
        {
        }

        public void DrawRoundRect(float x, float y, float width, float height, float ew, float eh, PaintMode mode)
        {
        }

        public void DrawLine(float x1, float y1, float x2, float y2)
        {
        }

        public void DrawLines(Point[] points)
        {
        }

        public void DrawPolygon(Point[] points)
        {
        }

        public void FillPolygon(Point[] points)
        {
        }

        public void ClipPolygon(Point[] points)
        {
        }

        public void DrawPolygon(Point[] points, PaintMode mode)
        {
        }

        public void DrawEllipse(float x, float y, float width, float height)
        {
        }

        public void FillEllipse(float x, float y, float width, float height)
        {
        }

        public void ClipEllipse(float x, float y, float width, float height)
        {
        }

        public void DrawEllipse(float x, float y, float width, float height, PaintMode mode)
        {
        }

        public void DrawArc(float x, float y, float width, float height, float startAngle, float endAngle)
        {
        }

        public void FillArc(float x, float y, float width, float height, float startAngle, float endAngle)
        {
        }

        public void ClipArc(float x, float y, float width, float height, float startAngle, float endAngle)
        {
        }

        public void DrawArc(float x, float y, float width, float height, float startAngle, float endAngle, PaintMode mode)
        {
        }

        public void DrawPie(float x, float y, float width, float height, float startAngle, float endAngle)
        {
        }

        public void FillPie(float x, float y, float width, float height, float startAngle, float endAngle)
        {
        }

        public void ClipPie(float x, float y, float width, float height, float startAngle, float endAngle)
        {
        }

        public void DrawPie(float x, float y, float width, float height, float startAngle, float endAngle, PaintMode mode)
        {
        }

        public void DrawChord(float x, float y, float width, float height, float startAngle, float endAngle)
        {
        }

        public void FillChord(float x, float y, float width, float height, float startAngle, float endAngle)
        {
        }

        public void ClipChord(float x, float y, float width, float height, float startAngle, float endAngle)
        {
        }

        public void DrawChord(float x, float y, float width, float height, float startAngle, float endAngle, PaintMode mode)
        {
        }

        public void DrawCurve(Point[] points, float tension)
        {
        }

        public void DrawClosedCurve(Point[] points, float tension)
        {
        }

        public void FillClosedCurve(Point[] points, float tension)
        {
        }

        public void ClipClosedCurve(Point[] points, float tension)
        {
        }

        public void DrawClosedCurve(Point[] points, float tension, PaintMode mode)
        {
        }

        public void DrawBezier(float x1, float y1, float x2, float y2, float x3, float y3, float x4, float y4)
        {
        }

        public void DrawBeziers(Point[] points)
        {
        }

        public void FillBeziers(Point[] points)
        {
        }

        public void ClipBeziers(Point[] points)
        {
        }

        public void DrawBeziers(Point[] points, PaintMode mode)
        {
        }

        public void StartShape(PaintMode mode)
        {
        }

        public void MoveTo(float x, float y)
        {
        }

        public void LineTo(float x, float y)
        {
        }

        public void CurveTo(float x1, float y1, float x2, float y2, float x3, float y3)
        {
        }

        public void ClosePath()
        {
        }

        public void EndShape()
        {
        }

        public void DrawImage(Image image, float x, float y, float width, float height)
        {
        }

        public void DrawImage(Image image, float x, float y, float width, float height, Color transparentColor)
        {
        }

        public void DrawImage(Image image, float x, float y, float width, float height, float alpha)
        {
        }

        public void DrawImage(Image image, float x, float y, float width, float height, Color transparentColor, float alpha)
        {
        }

        public void Flush()
        {
            // Clearing Font through its property also clears the TrueType font. The matrix, text
            // position and saved states are left as they are.
            Pen = null;
            Brush = null;
            Font = null;
        }
    }
}
