/*
 * Streams drawing calls for one XPS FixedPage through a Writer: shapes become Path elements, text
 * becomes Glyphs, and saved states, transforms and clips become nested Canvas elements. Shapes are
 * built in the shared _path and written when the call that created it, or EndShape, finishes, so
 * drawing calls made between StartShape and EndShape merge into one path. Consecutive DrawString
 * calls collect in _textState and are written as one Glyphs element by FlushText, which
 * state-changing and drawing methods call first so that output order follows call order. Underline
 * and strikeout are kept as pending segments from a start x to the current text position and are
 * drawn as lines when they end. A page is finished by Flush, which closes the open canvases and
 * the FixedPage, flushes the writer and attaches the page.
 */
namespace Obmevel.XPS {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Obmevel.Graphics;
    using Obmevel.Utils;
    using System.IO;

    internal partial class Graphics : IGraphics, Obmevel.Graphics.IGraphics {
        private Page _page;
        private Writer _writer;
        /// <summary>
        /// Accumulated user transformation. Transform prepends to it, PushState stores a clone and
        /// PopState puts that clone back; it is reset after the constructor's page scale, so it
        /// never includes that scale.
        /// </summary>
        private Matrix _matrix;
        /// <summary>
        /// True while the innermost Canvas was just opened by PushState and nothing has been put on
        /// or in it yet, so Transform, ClipPath and SaveClip may set their attribute on that Canvas
        /// instead of opening another. Writing any element or using the Canvas for an attribute
        /// clears it, because attributes can no longer be added to an element once it has a child.
        /// </summary>
        private bool _freshState;
        private Obmevel.Graphics.Font _font;
        private Obmevel.Graphics.Brush _brush;
        /// <summary>
        /// Set by the Brush setter only when the brush is an IndirectBrush; such a brush is bound
        /// to the bounds of each painted path or text run before it is written.
        /// </summary>
        private IndirectBrush _indirectBrush;
        private Obmevel.Graphics.Pen _pen;
        /// <summary>
        /// Shape under construction. It is non-null between StartShape and EndShape, or during a
        /// single drawing call; a drawing method that finds it already set only appends to it and
        /// leaves the writing to whoever created it.
        /// </summary>
        private Obmevel.Graphics.Path _path;
        /// <summary>
        /// Paint mode of _path, fixed by the call that created the path.
        /// </summary>
        private Obmevel.Graphics.PaintMode _paintMode;
        private Font _xpsFont;
        private Action _xpsAction;
        /// <summary>
        /// Font size and the metrics below are in page units, the size times the XPS font's
        /// per-unit metrics; setting Font to null leaves them at their last values.
        /// </summary>
        private float _fontSize;
        private float _fontAscent;
        private float _fontDescent;
        private float _fontHeight;
        /// <summary>
        /// Horizontal stretch that simulates bold when the style asks for bold the face lacks; 1
        /// means no simulation. It widens measured characters and is the x scale of the Glyphs
        /// RenderTransform.
        /// </summary>
        private float _boldFactor;
        /// <summary>
        /// Shear that simulates italic in the Glyphs RenderTransform; 0 means none.
        /// </summary>
        private float _italicFactor;
        private bool _hyperlinkStarted;
        private bool _hyperlinkPaused;
        private bool _underlineStarted;
        private bool _strikeoutStarted;
        /// <summary>
        /// Start of the pending underline: x is the text position when it started, y lies below the
        /// baseline.
        /// </summary>
        private float _underlineX, _underlineY;
        private float _strikeoutX, _strikeoutY;
        /// <summary>
        /// Current text position: DrawString() writes here, and pending underline and strikeout
        /// segments end here.
        /// </summary>
        private float _posX;
        private float _posY;
        private float _charSpacing;
        private bool _alternateFill;

        #region Public Constructors
        /// <summary>
        /// Opens the FixedPage element, sized by converting the page's width and height with
        /// PointsToPixels, and wraps everything drawn later in a Canvas that scales by 1.333 on
        /// both axes.
        /// </summary>
        public Graphics(Page page) {
            if (page == null)
                throw new ArgumentNullException("page");

            _page = page;
            // The text buffer and the state stack must exist before the Transform call below,
            // which flushes text and may push onto _states.
            _textState = new TextState();

            _writer = new Writer(_page.Stream);
            _writer.StartElement("FixedPage");
            _writer.SetAttribute("xmlns", "http://schemas.microsoft.com/xps/2005/06");
            _writer.SetAttribute("Width", Converter.PointsToPixels(_page.Width));
            _writer.SetAttribute("Height", Converter.PointsToPixels(_page.Height));
            _writer.SetAttribute("xml:lang", "en-US");

            _matrix = new Matrix();
            _states = new Stack<State>();

            // Even-odd filling is the default; the setting is read only when a shape is written.
            _alternateFill = true;

            // _freshState is still false here, so this opens a Canvas carrying the scale and
            // pushes a DummyState; the PopState in Flush closes it again.
            this.Transform(new Matrix(1.333f, 0.0f, 0.0f, 1.333f, 0.0f, 0.0f));
            // Reset so that Transformation and HyperlinkArea work in the caller's coordinates
            // without the page scale.
            _matrix.Reset();
        }
        #endregion
        #region Public Properties
        public IPage Page {
            get {
                return _page;
            }
        }

        public Obmevel.Graphics.Font Font {
            get {
                return _font;
            }
            set {
                // Assigning the same instance does nothing; a real change flushes the pending run
                // so it is written in the old font.
                if(!ReferenceEquals(_font, value)) {
                    FlushText();

                    // Pending decorations are drawn before _font is replaced, because EndUnderline
                    // and EndStrikeout read _font.Style to choose single or double lines.
                    if(_underlineStarted)
                        EndUnderline();

                    if(_strikeoutStarted)
                        EndStrikeout();

                    _font = value;

                    if(_font != null) {
                        _xpsFont = _page.GetFont(_font);

                        _fontSize = _font.Size;
                        // Metrics scale with the size: at size 12 and a font Ascent of 0.9 the
                        // ascent is 10.8 page units.
                        _fontAscent = _fontSize * _xpsFont.Ascent;
                        _fontDescent = _fontSize * _xpsFont.Descent;
                        _fontHeight = _fontSize * _xpsFont.Height;

                        // The requested name, size and style are copied onto the font object the
                        // page returned for this font.
                        _xpsFont.Name = _font.Name;
                        _xpsFont.Size = _fontSize;
                        _xpsFont.Style = _font.Style;
                        {
                            // Bold is simulated only when Style asks for it and InternalStyle does
                            // not have it; a face that already carries bold is used unstretched.
                            bool hardBold = (_xpsFont.Style & FontStyle.Bold) == FontStyle.Bold;
                            bool metricBold = (_xpsFont.InternalStyle & FontStyle.Bold) == FontStyle.Bold;
                            if(hardBold && !metricBold) {
                                _boldFactor = Defs.BoldFactor;
                            }
                            else {
                                _boldFactor = 1.0f;
                            }
                        }
                        {
                            // Italic follows the same rule as bold, giving a shear instead of a
                            // stretch.
                            bool hardItalic = (_xpsFont.Style & FontStyle.Italic) == FontStyle.Italic;
                            bool metricItalic = (_xpsFont.InternalStyle & FontStyle.Italic) == FontStyle.Italic;
                            if(hardItalic && !metricItalic) {
                                _italicFactor = Defs.ItalicFactor;
                            }
                            else {
                                _italicFactor = 0.0f;
                            }
                        }

                        // Single and double variants both start one pending segment at the current
                        // position; the ending method decides how many lines to draw.
                        if((_font.Style & FontStyle.Underline) == FontStyle.Underline
                           || (_font.Style & FontStyle.DoubleUnderline) == FontStyle.DoubleUnderline) {
                            StartUnderline();
                        }

                        if((_font.Style & FontStyle.Strikeout) == FontStyle.Strikeout
                           || (_font.Style & FontStyle.DoubleStrikeout) == FontStyle.DoubleStrikeout) {
                            StartStrikeout();
                        }
                    }
                    else {
                        // Without a font, DrawString returns early and CharWidth yields 0.
                        _xpsFont = null;
                    }
                }
            }
        }

        public Obmevel.Graphics.Brush Brush {
            get {
                return _brush;
            }
            set {
                // Assigning the same instance does nothing; otherwise the pending run is flushed
                // with the old brush.
                if(!ReferenceEquals(_brush, value)) {
                    FlushText();

                    // A pending decoration takes its color from _brush when it ends, so the
                    // segment so far is drawn with the old brush and a new segment starts at the
                    // current position for the new one.
                    if(_underlineStarted) {
                        EndUnderline();
                        StartUnderline();
                    }

                    if(_strikeoutStarted) {
                        EndStrikeout();
                        StartStrikeout();
                    }
                                        
                    // Cleared first so a non-indirect brush never leaves an old indirect one
                    // behind.
                    _indirectBrush = null;
                    _brush = value;

                    if(_brush != null) {
                        if(_brush is IndirectBrush) {
                            _indirectBrush = (IndirectBrush)_brush;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the indirect brush bound to the given rectangle, or null when width or height is
        /// zero or negative; a null result makes SaveBrush write no fill at all.
        /// </summary>
        private Obmevel.Graphics.Brush BoundIndirectBrush(Obmevel.Graphics.Rectangle rectangle) {
            if(rectangle.Width <= 0.0f || rectangle.Height <= 0.0f) {
                return null;
            }
            // Pending decorations are ended at the current position and restarted there before the
            // brush is bound.
            if(_underlineStarted) {
                EndUnderline();
                StartUnderline();
            }
            if(_strikeoutStarted) {
                EndStrikeout();
                StartStrikeout();
            }
            return _indirectBrush.Bound(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
        }

        public Obmevel.Graphics.Pen Pen {
            get {
                return _pen;
            }
            set {
                // Same-instance assignments are ignored; a change flushes text so earlier output
                // is unaffected.
                if(!ReferenceEquals(_pen, value)) {
                    FlushText();

                    _pen = value;
                }
            }
        }

        public Obmevel.Graphics.FontMetrics FontMetrics {
            get {
                // Built on each read from the cached metrics of the current font.
                return new Obmevel.Graphics.FontMetrics(_fontAscent, _fontDescent, _fontHeight);
            }
        }

        public Matrix Transformation {
            get {
                // A clone is handed out, so callers cannot change the tracked matrix directly.
                return _matrix.Clone();
            }
        }

        public bool HyperlinkStarted {
            get {
                return _hyperlinkStarted;
            }
        }

        public bool HyperlinkPaused {
            get {
                return _hyperlinkPaused;
            }
        }

        public Obmevel.Graphics.Point TextPosition {
            get {
                return new Obmevel.Graphics.Point(_posX, _posY);
            }
            set {
                // Null is rejected; any other point goes through SetTextPosition with its
                // small-move tolerance.
                if(value == null)
                    throw new ArgumentNullException();
                SetTextPosition(value.X, value.Y);
            }
        }

        /// <summary>
        /// Moves the text position only when x or y changes by more than 0.01, compared as
        /// truncated hundredths: from 10.0 to 10.004 both give 1000, so nothing happens. On a real
        /// move, pending decorations are drawn up to the old position and restarted at the new one.
        /// </summary>
        private void SetTextPosition(float x, float y) {
            int dx = (int)(_posX * 100.0f);
            int nx = (int)(x * 100.0f);

            int dy = (int)(_posY * 100.0f);
            int ny = (int)(y * 100.0f);

            if(Math.Abs(dx - nx) > 1 || Math.Abs(dy - ny) > 1) {
                bool underlineStarted = false;
                bool strikeoutStarted = false;

                if(_underlineStarted) {
                    underlineStarted = true;
                    EndUnderline();
                }

                if(_strikeoutStarted) {
                    strikeoutStarted = true;
                    EndStrikeout();
                }

                _posX = x;
                _posY = y;

                if(underlineStarted)
                    StartUnderline();

                if(strikeoutStarted)
                    StartStrikeout();
            }
        }

        public float CharSpacing {
            get {
                return _charSpacing;
            }
            set {
                // A change flushes the pending run, because spacing enters every CharWidth and the
                // Indices written for the run.
                if(_charSpacing != value) {
                    FlushText();
                    _charSpacing = value;
                }
            }
        }

        public bool AlternateFill {
            get {
                return _alternateFill;
            }
            // Not flushed: the fill rule is read when a shape is written, so a change applies to
            // the next path written, including one already under construction.
            set {
                _alternateFill = value;
            }
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Saves the state in a new Canvas and sets that Canvas's Clip to the rectangle in the
        /// current user coordinates; RestoreClip or RestoreState removes it.
        /// </summary>
        public void SaveClip(float x, float y, float width, float height) {
            FlushText();
            PushState();

            float x1 = x;
            float y1 = y;
            float x2 = x1 + width;
            float y2 = y1 + height;

            Obmevel.Graphics.Path clip = new Obmevel.Graphics.Path();
            clip.MoveTo(x1, y1);
            clip.LineTo(x2, y1);
            clip.LineTo(x2, y2);
            clip.LineTo(x1, y2);
            clip.ClosePath();
            // Marking the Canvas as used makes a later Transform open a nested Canvas rather than
            // add a RenderTransform to the one that carries this clip.
            _writer.SetAttribute("Clip", Converter.ToString(clip));
            _freshState = false;
        }
        /// <summary>
        /// Behaves exactly like RestoreState and does nothing when the state stack is empty.
        /// </summary>
        public void RestoreClip() {
            if(_states.Count > 0) {
                FlushText();

                // Pending decorations are drawn before popping, so they land inside the Canvas
                // whose clip and transform were in effect while the text was written.
                if(_underlineStarted)
                    EndUnderline();

                if(_strikeoutStarted)
                    EndStrikeout();

                PopState();
            }
        }
        /// <summary>
        /// Flushes text so the pending run stays outside the new Canvas, then opens it with a
        /// snapshot of the state.
        /// </summary>
        public void SaveState() {
            FlushText();
            PushState();
        }
        public void RestoreState() {
            if(_states.Count > 0) {
                FlushText();

                if(_underlineStarted)
                    EndUnderline();

                if(_strikeoutStarted)
                    EndStrikeout();

                PopState();
            }
        }
        /// <summary>
        /// Opens a Canvas and records font, brush, pen, a clone of the matrix, char spacing and
        /// fill rule in a RealState; the new Canvas is fresh until something is put on it.
        /// </summary>
        private void PushState() {
            _writer.StartElement("Canvas");
            _freshState = true;

            RealState state = new RealState();

            state.Font = _font;
            state.Brush = _brush;
            state.Pen = _pen;
            state.Matrix = _matrix.Clone();
            state.CharSpacing = _charSpacing;
            state.AlternateFill = _alternateFill;

            _states.Push(state);
        }
        /// <summary>
        /// Pops entries until one RealState has been handled; every popped entry, DummyState or
        /// RealState, closes one Canvas. Example: SaveState then Translate puts a RenderTransform
        /// on the fresh Canvas, a following ClipRectangle opens a second Canvas with a DummyState,
        /// and RestoreState then pops both and closes two canvases.
        /// </summary>
        private void PopState() {
            while(_states.Count > 0) {
                State state = _states.Pop();
                _writer.EndElement();
                _freshState = false;

                if(state.Type == StateType.Real) {
                    RealState realState = (RealState)state;
                    // Font, brush and pen go through their setters so text is flushed and
                    // decorations restart with the restored values; matrix, spacing and fill rule
                    // are assigned directly.
                    this.Font = realState.Font;
                    this.Brush = realState.Brush;
                    this.Pen = realState.Pen;
                    _matrix = realState.Matrix;
                    _charSpacing = realState.CharSpacing;
                    _alternateFill = realState.AlternateFill;
                    break;
                }
            }
        }
        /// <summary>
        /// Writes _path as one Path element. No brush or a solid color goes into the Fill
        /// attribute; other brushes need a Path.Fill child, which can only be written after the
        /// Data attribute because attributes come before children.
        /// </summary>
        private void DrawPath(bool fill, bool stroke) {
            _writer.StartElement("Path");
            _freshState = false;

            bool save = true;
            Obmevel.Graphics.Brush useBrush = _brush;

            if(fill) {
                // An indirect brush is bound to the path's bounds first; an empty bound gives a
                // null brush and so no fill.
                if(_indirectBrush != null) {
                    useBrush = BoundIndirectBrush(_path.GetBounds());
                }
                save = SaveBrush(useBrush);
            }

            if(stroke) {
                // A null pen writes no Stroke attribute, so the path is then invisible unless
                // filled.
                SavePen(_pen);
            }

            _writer.SetAttribute("Data", Converter.ToString(_path));

            if(!save) {
                SaveBrush("Path.Fill", useBrush);
            }

            _writer.EndElement();
        }

        /// <summary>
        /// Returns true when no child element is needed: null writes nothing and a solid color
        /// becomes a hex Fill attribute. Any other type returns false, and the caller writes it
        /// with the tagged overload.
        /// </summary>
        private bool SaveBrush(Obmevel.Graphics.Brush brush) {
            if(brush == null)
                return true;
            if(brush.Type == BrushType.SolidColor) {
                _writer.SetAttribute("Fill", ((SolidColorBrush)brush).Color.ToHex());
                return true;
            }
            return false;
        }
        /// <summary>
        /// Writes a property element such as Path.Fill or Glyphs.Fill holding the XPS brush. Brush
        /// types other than the four cases below, solid color included, leave the element empty.
        /// </summary>
        private void SaveBrush(string tag, Obmevel.Graphics.Brush brush) {
            if(brush == null)
                return;

            _writer.StartElement(tag);
            switch(brush.Type) {
                case BrushType.LinearGradientDirect: {
                        LinearGradientDirectBrush directBrush = (LinearGradientDirectBrush)brush;

                        _writer.StartElement("LinearGradientBrush");
                        // Absolute mapping with start and end on y = 0 across the rectangle's x
                        // range gives a horizontal gradient; the brush Transform places and
                        // orients it.
                        _writer.SetAttribute("MappingMode", "Absolute");
                        _writer.SetAttribute("StartPoint", Converter.ToString(directBrush.Rectangle.X, 3) + ", 0");
                        _writer.SetAttribute("EndPoint", Converter.ToString(directBrush.Rectangle.X + directBrush.Rectangle.Width, 3) + ", 0");
                        _writer.SetAttribute("Transform", Converter.ToString(directBrush.Transform));

                        _writer.StartElement("LinearGradientBrush.GradientStops");
                        // Every entry of the completed blend becomes one GradientStop, in order,
                        // with its offset unchanged.
                        ColorBlend blend = directBrush.Blend.Complete();
                        foreach(ColorBlend.Entry entry in blend) {
                            _writer.StartElement("GradientStop");
                            _writer.SetAttribute("Color", entry.Color.ToHex());
                            _writer.SetAttribute("Offset", entry.Offset);
                            _writer.EndElement();
                        }
                        _writer.EndElement();

                        _writer.EndElement();
                    }
                    break;
                case BrushType.RadialGradientDirect: {
                        RadialGradientDirectBrush directBrush = (RadialGradientDirectBrush)brush;

                        // XPS gets a circle of radius rx, the larger radius, and a scale about the
                        // center by ax and ay turns it into the ellipse. Example: RadiusX 50 and
                        // RadiusY 25 give rx 50, ax 1 and ay 0.5.
                        float rx = Math.Max(directBrush.RadiusX, directBrush.RadiusY);
                        float ax = directBrush.RadiusX / rx;
                        float ay = directBrush.RadiusY / rx;

                        Obmevel.Graphics.Point focus = directBrush.Focus.Clone();
                        // The focus is pushed away from the center by 1/ax and 1/ay so the scale
                        // brings it back: a focus 10 below the center is written 20 below, and ay
                        // 0.5 maps it back to 10.
                        focus.X = directBrush.Center.X + (focus.X - directBrush.Center.X) / ax;
                        focus.Y = directBrush.Center.Y + (focus.Y - directBrush.Center.Y) / ay;

                        Matrix matrix = new Matrix();
                        // Appended in order: move the center to the origin, scale, move back, then
                        // apply the brush's own transform.
                        matrix.Multiply(new Matrix(1, 0, 0, 1, -directBrush.Center.X, -directBrush.Center.Y), MatrixOrder.Append);
                        matrix.Multiply(new Matrix(ax, 0, 0, ay, 0, 0), MatrixOrder.Append);
                        matrix.Multiply(new Matrix(1, 0, 0, 1, directBrush.Center.X, directBrush.Center.Y), MatrixOrder.Append);
                        matrix.Multiply(directBrush.Transform, MatrixOrder.Append);

                        _writer.StartElement("RadialGradientBrush");
                        _writer.SetAttribute("MappingMode", "Absolute");
                        _writer.SetAttribute("Center", Converter.ToString(directBrush.Center.X, 3) + ", " + Converter.ToString(directBrush.Center.Y, 3));
                        _writer.SetAttribute("GradientOrigin", Converter.ToString(focus.X, 3) + ", " + Converter.ToString(focus.Y, 3));
                        _writer.SetAttribute("RadiusX", Converter.ToString(rx, 3));
                        _writer.SetAttribute("RadiusY", Converter.ToString(rx, 3));
                        _writer.SetAttribute("Transform", Converter.ToString(matrix));

                        _writer.StartElement("RadialGradientBrush.GradientStops");
                        ColorBlend blend = directBrush.Blend.Complete();
                        // Stops are written last to first with offset 1 - o, so blend offset 0
                        // ends up at the outer edge: entries at 0 and 0.3 are written as 0.7, then
                        // 1.0.
                        int index = blend.Count;
                        while(index > 0) {
                            index--;
                            ColorBlend.Entry entry = blend[index];
                            _writer.StartElement("GradientStop");
                            _writer.SetAttribute("Color", entry.Color.ToHex());
                            _writer.SetAttribute("Offset", 1.0f - entry.Offset);
                            _writer.EndElement();
                        }
                        _writer.EndElement();

                        _writer.EndElement();
                    }
                    break;
                case BrushType.TextureDirect: {
                        TextureDirectBrush directBrush = (TextureDirectBrush)brush;

                        // The page supplies the image resource; one tile covers the image's own
                        // size and the brush Transform positions the tiling.
                        Image image = _page.GetImage(directBrush.Image, null);

                        _writer.StartElement("ImageBrush");
                        _writer.SetAttribute("ImageSource", image.ResourceName(true));
                        _writer.SetAttribute("TileMode", "Tile");
                        _writer.SetAttribute("Viewbox", "0, 0, " + Converter.ToString(directBrush.Image.Width) + ", " + Converter.ToString(directBrush.Image.Height));
                        _writer.SetAttribute("ViewboxUnits", "Absolute");
                        _writer.SetAttribute("Viewport", "0, 0, " + Converter.ToString(directBrush.Image.Width) + ", " + Converter.ToString(directBrush.Image.Height));
                        _writer.SetAttribute("ViewportUnits", "Absolute");
                        _writer.SetAttribute("Transform", Converter.ToString(directBrush.Transform));
                        _writer.EndElement();
                    }
                    break;
                case BrushType.Hatch: {
                        HatchBrush hatchBrush = (HatchBrush)brush;

                        Color back = hatchBrush.BackColor;
                        Color fore = hatchBrush.ForeColor;

                        // Each pattern byte is one 8-pixel row, read from the high bit: a set bit
                        // takes ForeColor, a clear bit BackColor. A byte of 0x81 gives ForeColor
                        // at pixels 0 and 7 and BackColor between.
                        byte[] pattern = hatchBrush.GetStylePattern();
                        int size = pattern.Length;
                        Obmevel.Graphics.Image image = new Obmevel.Graphics.Image(8, size);
                        image.Preferences.Compressor = Obmevel.Graphics.Image.Compressors.Flate;

                        int y, x;
                        byte bits;
                        for(y = 0; y < size; y++) {
                            bits = pattern[y];
                            for(x = 0; x < 8; x++) {
                                if((bits & 0x80) == 0) {
                                    image.SetPixel(x, y, back);
                                }
                                else {
                                    image.SetPixel(x, y, fore);
                                }
                                bits <<= 1;
                            }
                        }

                        // The generated tile is registered with the page like any other image and
                        // tiled at its own pixel size with no brush transform.
                        Image xpsImage = _page.GetImage(image, null);

                        _writer.StartElement("ImageBrush");
                        _writer.SetAttribute("ImageSource", xpsImage.ResourceName(true));
                        _writer.SetAttribute("TileMode", "Tile");
                        _writer.SetAttribute("Viewbox", "0, 0, " + Converter.ToString(image.Width) + ", " + Converter.ToString(image.Height));
                        _writer.SetAttribute("ViewboxUnits", "Absolute");
                        _writer.SetAttribute("Viewport", "0, 0, " + Converter.ToString(image.Width) + ", " + Converter.ToString(image.Height));
                        _writer.SetAttribute("ViewportUnits", "Absolute");
                        _writer.EndElement();
                    }
                    break;
            }
            _writer.EndElement();
        }
        /// <summary>
        /// Writes stroke attributes and leaves out each value equal to the XPS default: thickness
        /// 1, solid line, flat caps, miter join and miter limit 10.
        /// </summary>
        private void SavePen(Obmevel.Graphics.Pen pen) {
            if(pen == null)
                return;

            _writer.SetAttribute("Stroke", pen.Color.ToHex());

            if(pen.Width != 1.0f)
                _writer.SetAttribute("StrokeThickness", pen.Width);
            if(pen.Style != DashStyle.Solid) {
                // XPS dash lengths are multiples of the stroke thickness, so each pattern length
                // is divided by the pen width before PointsToPixels: a length of 6 with width 2
                // becomes 3 before conversion. Entries are separated by single spaces.
                float[] pattern = pen.GetStylePattern();

                CharBuffer buffer = new CharBuffer();

                int index = pattern.Length;
                for(int i = 0; i < index; i++) {
                    buffer.Add(Converter.ToString(Converter.PointsToPixels(pattern[i] / pen.Width), 3));
                    if(i < index - 1) {
                        buffer.Add(" ");
                    }
                }
                _writer.SetAttribute("StrokeDashArray", buffer.ToString());
            }

            if(pen.Cap != LineCap.Flat) {
                // The enum name is written as the value for both line ends.
                string cap = pen.Cap.ToString();
                _writer.SetAttribute("StrokeStartLineCap", cap);
                _writer.SetAttribute("StrokeEndLineCap", cap);
            }
            if(pen.Join != LineJoin.Miter)
                _writer.SetAttribute("StrokeLineJoin", pen.Join.ToString());
            if(pen.MiterLimit != 10.0f)
                _writer.SetAttribute("StrokeMiterLimit", pen.MiterLimit);
        }
        /// <summary>
        /// Clips later drawing to _path. On a fresh Canvas the Clip goes on it directly and lasts
        /// until that saved state is restored; otherwise a new Canvas with a DummyState is opened
        /// and stays open until the next RestoreState or RestoreClip pops it.
        /// </summary>
        private void ClipPath() {
            if(_freshState) {
                _writer.SetAttribute("Clip", Converter.ToString(_path));
                _freshState = false;
            }
            else {
                _writer.StartElement("Canvas");
                _writer.SetAttribute("Clip", Converter.ToString(_path));
                _states.Push(new DummyState());
            }
        }

        public void Transform(Matrix matrix) {
            if(matrix == null)
                throw new ArgumentNullException("matrix");

            FlushText();
            // Prepending makes the new matrix act before the transforms already in effect, the
            // same order as the nested Canvas elements compose it.
            _matrix.Multiply(matrix, MatrixOrder.Prepend);

            // Only this call's matrix is written as RenderTransform; the Canvas nesting composes
            // it with the outer ones. A fresh Canvas takes it directly, otherwise a new Canvas
            // with a DummyState is opened.
            if(_freshState) {
                _writer.SetAttribute("RenderTransform", matrix);
                _freshState = false;
            }
            else {
                _writer.StartElement("Canvas");
                _writer.SetAttribute("RenderTransform", matrix);
                _states.Push(new DummyState());
            }
        }

        public void Translate(float offsetX, float offsetY) {
            // This and the following helpers build a matrix from identity and hand it to
            // Transform, so they flush text and nest canvases the same way.
            Matrix matrix = new Matrix();
            matrix.Translate(offsetX, offsetY, MatrixOrder.Prepend);
            this.Transform(matrix);
        }

        public void Rotate(float centerX, float centerY, float angle) {
            Matrix matrix = new Matrix();
            matrix.RotateAt(angle, new Obmevel.Graphics.Point(centerX, centerY), MatrixOrder.Prepend);
            this.Transform(matrix);
        }

        public void Scale(float scaleX, float scaleY) {
            Matrix matrix = new Matrix();
            matrix.Scale(scaleX, scaleY, MatrixOrder.Prepend);
            this.Transform(matrix);
        }

        public void Shear(float shearX, float shearY) {
            Matrix matrix = new Matrix();
            matrix.Shear(shearX, shearY, MatrixOrder.Prepend);
            this.Transform(matrix);
        }

        public void Skew(float skewX, float skewY) {
            Matrix matrix = new Matrix();
            matrix.Skew(skewX, skewY, MatrixOrder.Prepend);
            this.Transform(matrix);
        }

        /// <summary>
        /// A null reference is ignored. The current run is flushed first so earlier text stays
        /// unlinked; text flushed afterwards gets an area for the URI action until EndHyperlink.
        /// </summary>
        public void StartHyperlink(string reference) {
            if(reference == null)
                return;

            FlushText();

            _hyperlinkStarted = true;

            _xpsAction = new URIAction(reference);
        }

        /// <summary>
        /// The target is a point on another page of the same document, picked by index.
        /// </summary>
        public void StartHyperlink(int pageIndex, float x, float y) {
            FlushText();

            Page page = _page.Document.Pages[pageIndex];

            _hyperlinkStarted = true;

            _xpsAction = new GotoAction(page.GetTarget(x, y));
        }

        /// <summary>
        /// While paused, FlushText registers no areas, but the action is kept for ResumeHyperlink.
        /// </summary>
        public void PauseHyperlink() {
            FlushText();
            _hyperlinkPaused = true;
        }

        public void ResumeHyperlink() {
            FlushText();
            _hyperlinkPaused = false;
        }

        /// <summary>
        /// Text flushed up to here still gets the link; afterwards the action is dropped.
        /// </summary>
        public void EndHyperlink() {
            FlushText();
            _hyperlinkStarted = false;
            _xpsAction = null;
        }

        /// <summary>
        /// Maps the rectangle with only the scale terms M11, M22 and the offsets of _matrix;
        /// rotation and shear terms are not applied. Example: with M11 = M22 = 2 and offsets 10 and
        /// 5, a rectangle at (5, 5) sized 20 by 12 becomes (20, 15) sized 40 by 24.
        /// </summary>
        public void HyperlinkArea(float x, float y, float width, float height) {
            FlushText();

            float xx = x * _matrix.M11 + _matrix.OffsetX;
            float yy = y * _matrix.M22 + _matrix.OffsetY;

            float w = width * _matrix.M11;
            float h = height * _matrix.M22;

            _page.AddHyperlink(new Obmevel.Graphics.Rectangle(xx, yy, w, h), _xpsAction);
        }

        /// <summary>
        /// Records the start at the current position, with y at posY + ascent + size/6: size 12,
        /// ascent 10.8 and posY 100 give 112.8. A call while already started keeps the first start.
        /// </summary>
        private void StartUnderline() {
            if(!_underlineStarted) {
                _underlineStarted = true;
                _underlineX = _posX;
                _underlineY = _posY + _fontAscent + (_fontSize / 6.0f);
            }
        }

        /// <summary>
        /// Draws the pending underline from its start to _posX - _charSpacing, which drops the
        /// spacing added after the last character. Nothing is drawn when the two x values differ by
        /// 0.01 or less, and the state is cleared either way.
        /// </summary>
        private void EndUnderline() {
            if(_underlineStarted) {
                _underlineStarted = false;

                int x = (int)(_underlineX * 100.0f);
                int nx = (int)(_posX * 100.0f);

                if(Math.Abs(x - nx) > 1) {
                    Obmevel.Graphics.Pen oldPen = _pen;

                    // Thickness is a tenth of the font size, in the solid brush color, or black
                    // for any other brush or none.
                    float underlineWidth = _fontSize / 10.0f;
                    Obmevel.Graphics.Color color = Colors.Black;
                    if(_brush != null && _brush.Type == BrushType.SolidColor) {
                        color = ((SolidColorBrush)_brush).Color;
                    }

                    // Double underline: two lines of half thickness w, at y - 2w and y + w/2. Size
                    // 12 gives w 0.6 and lines at y - 1.2 and y + 0.3.
                    if((_font.Style & FontStyle.DoubleUnderline) == FontStyle.DoubleUnderline) {
                        underlineWidth /= 2.0f;
                        // The pen is swapped through the setter for the line and put back
                        // afterwards; DrawLine writes its own path unless a shape is open.
                        this.Pen = new Obmevel.Graphics.Pen(color, underlineWidth);
                        DrawLine(_underlineX, _underlineY - underlineWidth * 2.0f, _posX - _charSpacing, _underlineY - underlineWidth * 2.0f);
                        DrawLine(_underlineX, _underlineY + (underlineWidth / 2.0f), _posX - _charSpacing, _underlineY + (underlineWidth / 2.0f));
                    }
                    else {
                        this.Pen = new Obmevel.Graphics.Pen(color, underlineWidth);

                        DrawLine(_underlineX, _underlineY, _posX - _charSpacing, _underlineY);
                    }

                    this.Pen = oldPen;
                }

                _underlineX = 0.0f;
                _underlineY = 0.0f;
            }
        }

        /// <summary>
        /// Strikeout sits at posY + ascent - size/3: size 12, ascent 10.8 and posY 100 give 106.8.
        /// </summary>
        private void StartStrikeout() {
            if(!_strikeoutStarted) {
                _strikeoutStarted = true;
                _strikeoutX = _posX;
                _strikeoutY = _posY + _fontAscent - (_fontSize / 3.0f);
            }
        }

        /// <summary>
        /// Ends the pending strikeout the same way as EndUnderline, with its own line positions.
        /// </summary>
        private void EndStrikeout() {
            if(_strikeoutStarted) {
                _strikeoutStarted = false;

                int x = (int)(_strikeoutX * 100.0f);
                int nx = (int)(_posX * 100.0f);

                if(Math.Abs(x - nx) > 1) {
                    Obmevel.Graphics.Pen oldPen = _pen;

                    float strikeoutWidth = _fontSize / 10.0f;
                    Obmevel.Graphics.Color color = Colors.Black;
                    if(_brush != null && _brush.Type == BrushType.SolidColor) {
                        color = ((SolidColorBrush)_brush).Color;
                    }

                    // Double strikeout: two lines of half thickness w, at y - w and y + 1.5w. Size
                    // 12 gives w 0.6 and lines at y - 0.6 and y + 0.9.
                    if((_font.Style & FontStyle.DoubleStrikeout) == FontStyle.DoubleStrikeout) {
                        strikeoutWidth /= 2.0f;
                        this.Pen = new Obmevel.Graphics.Pen(color, strikeoutWidth);
                        DrawLine(_strikeoutX, _strikeoutY - strikeoutWidth * 1, _posX - _charSpacing, _strikeoutY - strikeoutWidth);
                        DrawLine(_strikeoutX, _strikeoutY + strikeoutWidth * 1.5f, _posX - _charSpacing, _strikeoutY + strikeoutWidth * 1.5f);
                    }
                    else {
                        this.Pen = new Obmevel.Graphics.Pen(color, strikeoutWidth);

                        DrawLine(_strikeoutX, _strikeoutY, _posX - _charSpacing, _strikeoutY);
                    }

                    this.Pen = oldPen;
                }

                _strikeoutX = 0.0f;
                _strikeoutY = 0.0f;
            }
        }

        /// <summary>
        /// Advance of one character: size × boldFactor × glyph width / 1000, plus char spacing.
        /// Example: size 10, glyph width 500, no bold and spacing 0.5 give 5.5. Returns 0 without a
        /// font.
        /// </summary>
        public float CharWidth(char ch) {
            if(_xpsFont != null) {
                return (_fontSize * _boldFactor * _xpsFont.GlyphWidth(ch) / 1000.0f) + _charSpacing;
            }
            return 0.0f;
        }

        /// <summary>
        /// Sums CharWidth over the text, measuring control characters below 32 as spaces, the same
        /// substitution FlushText makes when writing them.
        /// </summary>
        public float StringWidth(string text) {
            float width = 0.0f;
            for(int i = 0, l = text.Length; i < l; i++) {
                char ch = text[i];
                if(ch < 32)
                    ch = ' ';
                width += this.CharWidth(ch);
            }
            return width;
        }

        /// <summary>
        /// Continues at the current position, so consecutive calls join one run.
        /// </summary>
        public void DrawString(string text) {
            this.DrawString(_posX, _posY, text);
        }

        /// <summary>
        /// Adds text to the pending run, which FlushText writes later. A null text throws; without
        /// a font the call does nothing and the position is not moved.
        /// </summary>
        public void DrawString(float x, float y, string text) {
            if(text == null)
                throw new ArgumentNullException("text");

            if(_xpsFont == null)
                return;

            // Text starting one space width after the run's end, within 0.01 on x and y, joins the
            // run with a space character; anything else flushes the run and starts a new one.
            // Example: a run at x 10 with width 20 and space width 2.5 is joined by text at x
            // 32.5.
            if(_textState.Buffer.Count > 0) {
                int ax = (int)(x * 100.0f);
                int bx = (int)((_textState.X + _textState.Width + this.CharWidth(' ')) * 100.0f);

                int ay = (int)(y * 100.0f);
                int by = (int)(_textState.Y * 100.0f);

                if(Math.Abs(ax - bx) <= 1 && Math.Abs(ay - by) <= 1) {
                    _textState.Buffer.Add(' ');
                }
                else {
                    FlushText();
                    _textState.X = x;
                    _textState.Y = y;
                }
            }
            else {
                _textState.X = x;
                _textState.Y = y;
            }

            // Moving the position before the advance lets pending decorations end at the old place
            // when the text jumps.
            SetTextPosition(x, y);

            // The position advances by the measured width, spacing included.
            _posX = x + StringWidth(text);
            _posY = y;

            _textState.Buffer.Add(text);
            // Measured from the run start, so joining spaces count in the width.
            _textState.Width = _posX - _textState.X;
        }

        /// <summary>
        /// Advances only the position; no text is added. If the width equals the space width, a
        /// following DrawString() passes the join test and the run receives a space character.
        /// </summary>
        public void DrawSpacing(float width) {
            _posX += width;
        }

        /// <summary>
        /// Writes the pending run as one Glyphs element and resets it. The Flushing flag makes
        /// nested calls return at once, since hyperlink registration and indirect brush binding,
        /// which may end decorations and draw lines, call FlushText again.
        /// </summary>
        private void FlushText() {
            if(_textState.Flushing)
                return;

            if(_textState.Buffer.Count > 0) {
                _textState.Flushing = true;

                float x = _textState.X;
                float y = _textState.Y;

                float width = _textState.Width;

                // The link area starts at the run's top-left and is one font height tall; a
                // negative spacing is subtracted, widening it: spacing -0.5 adds 0.5.
                if(_hyperlinkStarted && !_hyperlinkPaused) {
                    if(_charSpacing < 0.0f)
                        width -= _charSpacing;
                    this.HyperlinkArea(x, y, width, _fontHeight);
                }

                // With no brush the text is not painted, though any hyperlink area was already
                // added.
                if(_brush == null) {
                    _textState.Reset();
                    return;
                }

                Obmevel.Graphics.Brush useBrush = _brush;

                //since the italic text & related bound makes a kind of
                //erorr, we work around this by an inaccuracy bound.
                //before bound is x, y, x+width, y+_fontheight
                //after bound is x, y, x+width+0.15h, y+_fontheight
                if(_indirectBrush != null) {
                    // Italic runs get a wider bound, as the comment above describes.
                    if((_xpsFont.Style & FontStyle.Italic) == FontStyle.Italic) {
                        useBrush = BoundIndirectBrush(new Obmevel.Graphics.Rectangle(x, y, width + (_fontHeight * 0.15f), _fontHeight));
                    }
                    else {
                        useBrush = BoundIndirectBrush(new Obmevel.Graphics.Rectangle(x, y, width, _fontHeight));
                    }
                }

                CharBuffer text = new CharBuffer();
                CharBuffer indices = new CharBuffer();

                // XPS requires a UnicodeString that begins with '{' to be escaped with a leading
                // "{}".
                if(_textState.Buffer[0] == '{') {
                    text.Add("{}");
                }

                // Without spacing the font's own advances apply, so no Indices are written.
                if(_charSpacing == 0.0f) {
                    foreach(char ch in _textState.Buffer) {
                        if(ch < 32)
                            text.Add(' ');
                        else
                            text.Add(ch);
                    }
                }
                else {
                    // With spacing each character gets an Indices entry ",advance" in hundredths
                    // of the em size, divided by boldFactor because the RenderTransform widens it
                    // again: size 10 and CharWidth 5.5 give 55. Entries are joined by ';' with
                    // none after the last.
                    int rest = _textState.Buffer.Count;
                    foreach(char ch in _textState.Buffer) {
                        if(ch < 32)
                            text.Add(' ');
                        else
                            text.Add(ch);

                        indices.Add(',');
                        indices.Add(Converter.ToString(this.CharWidth(ch) * 100.0f / _fontSize / _boldFactor, 3));

                        rest--;
                        if(rest > 0)
                            indices.Add(';');
                    }
                }

                this._writer.StartElement("Glyphs");
                _freshState = false;

                // OriginY is the baseline, one ascent below the run's top.
                y += _fontAscent;

                // The RenderTransform (bold, 0, -italic, 1) maps origin x to bold·x - italic·y, so
                // x is preset to (x + y·italic)/bold to keep the run's start in place. With bold
                // 1, italic 0.2, x 10 and baseline 20, the origin is 14 and maps back to 10.
                if(_boldFactor != 1.0f || _italicFactor != 0.0f) {
                    x = (x + y * _italicFactor) / _boldFactor;
                    _writer.SetAttribute("RenderTransform", new Matrix(_boldFactor, 0, -_italicFactor, 1, 0, 0));
                }
                
                _writer.SetAttribute("OriginX", x);
                _writer.SetAttribute("OriginY", y);
                _writer.SetAttribute("FontRenderingEmSize", _fontSize);
                _writer.SetAttribute("FontUri", _xpsFont.ResourceName(true));
                _writer.SetAttribute("UnicodeString", text.ToString());

                if(indices.Count > 0)
                    _writer.SetAttribute("Indices", indices.ToString());

                //fill painting
                bool save = SaveBrush(useBrush);
                // Brushes that are not solid go into a Glyphs.Fill child, written after all
                // attributes.
                if(!save) {
                    SaveBrush("Glyphs.Fill", useBrush);
                }
                
                _writer.EndElement();


                _textState.Reset();
            }
        }

        public void DrawRectangle(float x, float y, float width, float height) {
            this.DrawRectangle(x, y, width, height, PaintMode.Stroke);
        }
        public void FillRectangle(float x, float y, float width, float height) {
            this.DrawRectangle(x, y, width, height, PaintMode.Fill);
        }
        public void ClipRectangle(float x, float y, float width, float height) {
            this.DrawRectangle(x, y, width, height, PaintMode.Clip);
        }

        /// <summary>
        /// Width or height of zero or less draws nothing. With a shape open via StartShape the
        /// rectangle is only appended and the shape's mode applies; otherwise it becomes its own
        /// path, written with the current fill rule and then cleared.
        /// </summary>
        public void DrawRectangle(float x, float y, float width, float height, PaintMode mode) {
            if(width <= 0.0f || height <= 0.0f)
                return;

            FlushText();

            // True only when this call created _path and so must write it.
            bool isFinal = false;
            if(_path == null) {
                _path = new Obmevel.Graphics.Path();
                _paintMode = mode;
                isFinal = true;
            }

            float x1 = x;
            float y1 = y;
            float x2 = x1 + width;
            float y2 = y1 + height;

            _path.MoveTo(x1, y1);
            _path.LineTo(x2, y1);
            _path.LineTo(x2, y2);
            _path.LineTo(x1, y2);
            _path.ClosePath();

            if(isFinal) {

                // The fill rule is read at write time, so the current AlternateFill setting
                // decides.
                if(_alternateFill)
                    _path.Mode = Obmevel.Graphics.Path.FillMode.Alternate;
                else
                    _path.Mode = Obmevel.Graphics.Path.FillMode.Winding;
                // Fill, Stroke and FillStroke go to DrawPath, Clip to ClipPath; a mode outside
                // these four writes nothing, but the path is still cleared.
                switch(_paintMode) {
                    case PaintMode.Fill:
                        DrawPath(true, false);
                        break;
                    case PaintMode.Stroke:
                        DrawPath(false, true);
                        break;
                    case PaintMode.FillStroke:
                        DrawPath(true, true);
                        break;
                    case PaintMode.Clip:
                        ClipPath();
                        break;
                }
                _path = null;
            }
        }

        public void DrawRoundRect(float x, float y, float width, float height, float ew, float eh) {
            this.DrawRoundRect(x, y, width, height, ew, eh, PaintMode.Stroke);
        }
        public void FillRoundRect(float x, float y, float width, float height, float ew, float eh) {
            this.DrawRoundRect(x, y, width, height, ew, eh, PaintMode.Fill);
        }
        public void ClipRoundRect(float x, float y, float width, float height, float ew, float eh) {
            this.DrawRoundRect(x, y, width, height, ew, eh, PaintMode.Clip);
        }
        /// <summary>
        /// ew and eh are the full width and height of the corner ellipse, so the radii are halved;
        /// negative values draw nothing. x1..x8 are where the straight edges meet the corners,
        /// clockwise from the top edge: x 0, width 100 and ew 20 give a top edge from 10 to 90.
        /// </summary>
        public void DrawRoundRect(float x, float y, float width, float height, float ew, float eh, PaintMode mode) {
            if(width <= 0.0f || height <= 0.0f || ew < 0.0f || eh < 0.0f)
                return;

            FlushText();

            bool isFinal = false;
            if(_path == null) {
                _path = new Obmevel.Graphics.Path();
                _paintMode = mode;
                isFinal = true;
            }

            float ewr = ew / 2.0f;
            float ehr = eh / 2.0f;

            float x1 = x + ewr;
            float y1 = y;
            float x2 = x + width - ewr;
            float y2 = y1;
            float x3 = x + width;
            float y3 = y + ehr;
            float x4 = x3;
            float y4 = y + height - ehr;
            float x5 = x + width - ewr;
            float y5 = y + height;
            float x6 = x + ewr;
            float y6 = y5;
            float x7 = x;
            float y7 = y + height - ehr;
            float x8 = x;
            float y8 = y + ehr;

            #region
            float angleAlpha = 0;
            float angleBeta = (float)(Math.PI / 2.0);

            float sinAlpha = (float)Math.Sin(angleAlpha);
            float cosAlpha = (float)Math.Cos(angleAlpha);
            float sinBeta = (float)Math.Sin(angleBeta);
            float cosBeta = (float)Math.Cos(angleBeta);
            // k = 4(1 - cos(θ/2)) / (3 sin(θ/2)) is the Bezier control distance as a fraction of
            // the radius for an arc θ wide; for 90° it is about 0.5523.
            float angle = (4 * (float)(1 - Math.Cos((angleBeta - angleAlpha) / 2.0f)) / (float)Math.Sin((angleBeta - angleAlpha) / 2.0f)) / 3.0f;

            // For the top-right corner, centred at (x2, y3), the first control point comes out at
            // (x2 + k·ewr, y) on the top edge and the second at (x3, y3 - k·ehr) on the right
            // edge, so the curve is tangent to both edges.
            float cp2x1 = ewr * (cosBeta + angle * sinBeta);
            float cp2y1 = -ehr * (sinBeta - angle * cosBeta);
            float cp1x2 = ewr * (cosAlpha - angle * sinAlpha);
            float cp1y2 = -ehr * (sinAlpha + angle * cosAlpha);

            cp2x1 += x2;
            cp2y1 += y3;
            cp1x2 += x2;
            cp1y2 += y3;
            #endregion

            #region
            // Same construction for the bottom-right corner, centred at (x5, y4).
            angleAlpha = (float)((Math.PI * 3) / 2.0);
            angleBeta = (float)(Math.PI * 2.0);

            sinAlpha = (float)Math.Sin(angleAlpha);
            cosAlpha = (float)Math.Cos(angleAlpha);
            sinBeta = (float)Math.Sin(angleBeta);
            cosBeta = (float)Math.Cos(angleBeta);

            angle = (4 * (float)(1 - Math.Cos((angleBeta - angleAlpha) / 2.0f)) / (float)Math.Sin((angleBeta - angleAlpha) / 2.0f)) / 3.0f;

            float cp1x3 = ewr * (cosBeta + angle * sinBeta);
            float cp1y3 = -ehr * (sinBeta - angle * cosBeta);
            float cp2x2 = ewr * (cosAlpha - angle * sinAlpha);
            float cp2y2 = -ehr * (sinAlpha + angle * cosAlpha);

            cp1x3 += x5;
            cp1y3 += y4;
            cp2x2 += x5;
            cp2y2 += y4;
            #endregion

            #region
            // Same construction for the bottom-left corner, centred at (x6, y7).
            angleAlpha = (float)(Math.PI);
            angleBeta = (float)((Math.PI * 3) / 2.0);

            sinAlpha = (float)Math.Sin(angleAlpha);
            cosAlpha = (float)Math.Cos(angleAlpha);
            sinBeta = (float)Math.Sin(angleBeta);
            cosBeta = (float)Math.Cos(angleBeta);

            angle = (4 * (float)(1 - Math.Cos((angleBeta - angleAlpha) / 2.0f)) / (float)Math.Sin((angleBeta - angleAlpha) / 2.0f)) / 3.0f;

            float cp2x3 = ewr * (cosBeta + angle * sinBeta);
            float cp2y3 = -ehr * (sinBeta - angle * cosBeta);
            float cp1x4 = ewr * (cosAlpha - angle * sinAlpha);
            float cp1y4 = -ehr * (sinAlpha + angle * cosAlpha);

            cp2x3 += x6;
            cp2y3 += y7;
            cp1x4 += x6;
            cp1y4 += y7;
            #endregion

            #region
            // Same construction for the top-left corner, centred at (x1, y8).
            angleAlpha = (float)(Math.PI / 2.0);
            angleBeta = (float)(Math.PI);

            sinAlpha = (float)Math.Sin(angleAlpha);
            cosAlpha = (float)Math.Cos(angleAlpha);
            sinBeta = (float)Math.Sin(angleBeta);
            cosBeta = (float)Math.Cos(angleBeta);

            angle = (4 * (float)(1 - Math.Cos((angleBeta - angleAlpha) / 2.0f)) / (float)Math.Sin((angleBeta - angleAlpha) / 2.0f)) / 3.0f;

            float cp1x5 = ewr * (cosBeta + angle * sinBeta);
            float cp1y5 = -ehr * (sinBeta - angle * cosBeta);
            float cp2x4 = ewr * (cosAlpha - angle * sinAlpha);
            float cp2y4 = -ehr * (sinAlpha + angle * cosAlpha);

            cp1x5 += x1;
            cp1y5 += y8;
            cp2x4 += x1;
            cp2y4 += y8;
            #endregion

            // Edges and corners alternate clockwise and the last curve returns to the starting
            // point.
            _path.MoveTo(x1, y1);
            _path.LineTo(x2, y2);
            _path.CurveTo(cp2x1, cp2y1, cp1x2, cp1y2, x3, y3);
            _path.LineTo(x4, y4);
            _path.CurveTo(cp1x3, cp1y3, cp2x2, cp2y2, x5, y5);
            _path.LineTo(x6, y6);
            _path.CurveTo(cp2x3, cp2y3, cp1x4, cp1y4, x7, y7);
            _path.LineTo(x8, y8);
            _path.CurveTo(cp1x5, cp1y5, cp2x4, cp2y4, x1, y1);
            _path.ClosePath();

            if(isFinal) {

                if(_alternateFill)
                    _path.Mode = Obmevel.Graphics.Path.FillMode.Alternate;
                else
                    _path.Mode = Obmevel.Graphics.Path.FillMode.Winding;
                switch(_paintMode) {
                    case PaintMode.Fill:
                        DrawPath(true, false);
                        break;
                    case PaintMode.Stroke:
                        DrawPath(false, true);
                        break;
                    case PaintMode.FillStroke:
                        DrawPath(true, true);
                        break;
                    case PaintMode.Clip:
                        ClipPath();
                        break;
                }
                _path = null;
            }
        }

        /// <summary>
        /// Writes one stroked line, or appends a MoveTo and LineTo pair to an open shape.
        /// </summary>
        public void DrawLine(float x1, float y1, float x2, float y2) {
            FlushText();

            bool isFinal = false;
            if(_path == null) {
                _path = new Obmevel.Graphics.Path();
                _paintMode = PaintMode.Stroke;
                isFinal = true;
            }

            _path.MoveTo(x1, y1);
            _path.LineTo(x2, y2);

            if(isFinal) {
                DrawPath(false, true);
                _path = null;
            }
        }

        /// <summary>
        /// Needs at least two points; the polyline stays open and, on its own, is stroked only.
        /// </summary>
        public void DrawLines(Obmevel.Graphics.Point[] points) {
            if(points == null)
                throw new ArgumentNullException("points");
            if(points.Length < 2)
                throw new ArgumentOutOfRangeException("points", "[2, ...]");

            FlushText();

            bool isFinal = false;
            if(_path == null) {
                _path = new Obmevel.Graphics.Path();
                _paintMode = PaintMode.Stroke;
                isFinal = true;
            }

            _path.MoveTo(points[0].X, points[0].Y);
            for(int i = 1, l = points.Length; i < l; i++) {
                _path.LineTo(points[i].X, points[i].Y);
            }

            if(isFinal) {
                DrawPath(false, true);
                _path = null;
            }
        }

        public void DrawPolygon(Obmevel.Graphics.Point[] points) {
            this.DrawPolygon(points, PaintMode.Stroke);
        }
        public void FillPolygon(Obmevel.Graphics.Point[] points) {
            this.DrawPolygon(points, PaintMode.Fill);
        }
        public void ClipPolygon(Obmevel.Graphics.Point[] points) {
            this.DrawPolygon(points, PaintMode.Clip);
        }

        /// <summary>
        /// Needs at least three points; the outline is closed back to the first point.
        /// </summary>
        public void DrawPolygon(Obmevel.Graphics.Point[] points, PaintMode mode) {
            if(points == null)
                throw new ArgumentNullException("points");
            if(points.Length < 3)
                throw new ArgumentOutOfRangeException("points", "[3, ...]");

            FlushText();

            bool isFinal = false;
            if(_path == null) {
                _path = new Obmevel.Graphics.Path();
                _paintMode = mode;
                isFinal = true;
            }

            _path.MoveTo(points[0].X, points[0].Y);
            for(int i = 1, l = points.Length; i < l; i++) {
                _path.LineTo(points[i].X, points[i].Y);
            }
            _path.ClosePath();

            if(isFinal) {

                if(_alternateFill)
                    _path.Mode = Obmevel.Graphics.Path.FillMode.Alternate;
                else
                    _path.Mode = Obmevel.Graphics.Path.FillMode.Winding;
                switch(_paintMode) {
                    case PaintMode.Fill:
                        DrawPath(true, false);
                        break;
                    case PaintMode.Stroke:
                        DrawPath(false, true);
                        break;
                    case PaintMode.FillStroke:
                        DrawPath(true, true);
                        break;
                    case PaintMode.Clip:
                        ClipPath();
                        break;
                }
                _path = null;
            }
        }
        #region ellipse
        public void DrawEllipse(float x, float y, float width, float height) {
            this.DrawEllipse(x, y, width, height, PaintMode.Stroke);
        }
        public void FillEllipse(float x, float y, float width, float height) {
            this.DrawEllipse(x, y, width, height, PaintMode.Fill);
        }
        public void ClipEllipse(float x, float y, float width, float height) {
            this.DrawEllipse(x, y, width, height, PaintMode.Clip);
        }
        /// <summary>
        /// Four 90° Bezier segments starting at angle 0, the point (cx + wr, cy), with angles
        /// growing toward +y: x 0 and width 100 start at (100, cy). Width or height of zero or less
        /// draws nothing.
        /// </summary>
        public void DrawEllipse(float x, float y, float width, float height, PaintMode mode) {
            if(width <= 0.0f || height <= 0.0f)
                return;

            FlushText();

            bool isFinal = false;
            if(_path == null) {
                _path = new Obmevel.Graphics.Path();
                _paintMode = mode;
                isFinal = true;
            }

            float wr = width / 2.0f;
            float hr = height / 2.0f;
            float cx = x + wr;
            float cy = y + hr;

            float angleStart = 0.0f;
            float angleStop = 360.0f;

            // A segment is 90° wide unless less remains, in which case it ends at the stop angle.
            for(bool firstPoint = true; angleStart < angleStop; angleStart += 90.0f) {
                float alpha, beta;
                if(angleStop - angleStart < 90.0f) {
                    alpha = angleStart;
                    beta = angleStop;
                }
                else {
                    alpha = angleStart;
                    beta = alpha + 90.0f;
                }

                // Degree values are converted for Math.Sin and Math.Cos.
                alpha *= (float)Defs.RadianFactor;
                beta *= (float)Defs.RadianFactor;

                float sinAlpha = (float)Math.Sin(alpha);
                float cosAlpha = (float)Math.Cos(alpha);
                float sinBeta = (float)Math.Sin(beta);
                float cosBeta = (float)Math.Cos(beta);

                // Same k as for round corners, here for the segment's actual width: a 60° segment
                // gets about 0.3573.
                float angle = (4 * (float)(1 - Math.Cos((beta - alpha) / 2.0f)) / (float)Math.Sin((beta - alpha) / 2.0f)) / 3.0f;

                // x1,y1 is the segment start, x4,y4 and x5,y5 are its controls along the tangents,
                // and x8,y8 is its end.
                float x1 = wr * cosAlpha + cx;
                float y1 = hr * sinAlpha + cy;
                float x4 = wr * (cosAlpha - angle * sinAlpha) + cx;
                float y4 = hr * (sinAlpha + angle * cosAlpha) + cy;
                float x5 = wr * (cosBeta + angle * sinBeta) + cx;
                float y5 = hr * (sinBeta - angle * cosBeta) + cy;
                float x8 = wr * cosBeta + cx;
                float y8 = hr * sinBeta + cy;

                if(firstPoint) {
                    firstPoint = false;
                    _path.MoveTo(x1, y1);
                }
                _path.CurveTo(x4, y4, x5, y5, x8, y8);
            }
            _path.ClosePath();

            if(isFinal) {

                if(_alternateFill)
                    _path.Mode = Obmevel.Graphics.Path.FillMode.Alternate;
                else
                    _path.Mode = Obmevel.Graphics.Path.FillMode.Winding;
                switch(_paintMode) {
                    case PaintMode.Fill:
                        DrawPath(true, false);
                        break;
                    case PaintMode.Stroke:
                        DrawPath(false, true);
                        break;
                    case PaintMode.FillStroke:
                        DrawPath(true, true);
                        break;
                    case PaintMode.Clip:
                        ClipPath();
                        break;
                }
                _path = null;
            }
        }

        public void DrawArc(float x, float y, float width, float height, float startAngle, float endAngle) {
            this.DrawArc(x, y, width, height, startAngle, endAngle, PaintMode.Stroke);
        }
        public void FillArc(float x, float y, float width, float height, float startAngle, float endAngle) {
            this.DrawArc(x, y, width, height, startAngle, endAngle, PaintMode.Fill);
        }
        public void ClipArc(float x, float y, float width, float height, float startAngle, float endAngle) {
            this.DrawArc(x, y, width, height, startAngle, endAngle, PaintMode.Clip);
        }
        /// <summary>
        /// Angles are in degrees. endAngle gets 360 added until it is no longer below startAngle,
        /// and equal angles draw nothing: 350 to 10 becomes 350 to 370, while 0 to 360 stays a full
        /// turn.
        /// </summary>
        public void DrawArc(float x, float y, float width, float height, float startAngle, float endAngle, PaintMode mode) {
            if(width <= 0.0f || height <= 0.0f)
                return;

            FlushText();

            while(endAngle < startAngle) {
                endAngle += 360.0f;
            }
            if(startAngle == endAngle)
                return;

            bool isFinal = false;
            if(_path == null) {
                _path = new Obmevel.Graphics.Path();
                _paintMode = mode;
                isFinal = true;
            }


            float wr = width / 2.0f;
            float hr = height / 2.0f;
            float cx = x + wr;
            float cy = y + hr;
            // Modes other than Stroke start at the centre and draw a line to the arc start, and
            // the path is closed at the end, giving a pie wedge. This check reads the mode
            // argument, even when a shape opened by StartShape has another mode.
            if(mode != PaintMode.Stroke) {
                _path.MoveTo(cx, cy);
            }

            bool firstPoint = true;
            // Example 30 to 200: segments 30 to 120 and 120 to 200.
            for(; startAngle < endAngle; startAngle += 90.0f) {
                float alpha, beta;
                if(endAngle - startAngle < 90.0f) {
                    alpha = startAngle;
                    beta = endAngle;
                }
                else {
                    alpha = startAngle;
                    beta = alpha + 90.0f;
                }

                alpha *= (float)Defs.RadianFactor;
                beta *= (float)Defs.RadianFactor;

                float sinAlpha = (float)Math.Sin(alpha);
                float cosAlpha = (float)Math.Cos(alpha);
                float sinBeta = (float)Math.Sin(beta);
                float cosBeta = (float)Math.Cos(beta);

                float angle = (4 * (float)(1 - Math.Cos((beta - alpha) / 2.0f)) / (float)Math.Sin((beta - alpha) / 2.0f)) / 3.0f;

                float x1 = wr * cosAlpha + cx;
                float y1 = hr * sinAlpha + cy;
                float x4 = wr * (cosAlpha - angle * sinAlpha) + cx;
                float y4 = hr * (sinAlpha + angle * cosAlpha) + cy;
                float x5 = wr * (cosBeta + angle * sinBeta) + cx;
                float y5 = hr * (sinBeta - angle * cosBeta) + cy;
                float x8 = wr * cosBeta + cx;
                float y8 = hr * sinBeta + cy;

                if(firstPoint) {
                    firstPoint = false;
                    if(mode == PaintMode.Stroke) {
                        _path.MoveTo(x1, y1);
                    }
                    else {
                        _path.LineTo(x1, y1);
                    }
                }
                _path.CurveTo(x4, y4, x5, y5, x8, y8);
            }

            if(isFinal) {
                // Only non-stroke shapes are closed, so a stroked arc stays an open curve.
                if(_paintMode != PaintMode.Stroke) {
                    _path.ClosePath();
                }

                if(_alternateFill)
                    _path.Mode = Obmevel.Graphics.Path.FillMode.Alternate;
                else
                    _path.Mode = Obmevel.Graphics.Path.FillMode.Winding;
                switch(_paintMode) {
                    case PaintMode.Fill:
                        DrawPath(true, false);
                        break;
                    case PaintMode.Stroke:
                        DrawPath(false, true);
                        break;
                    case PaintMode.FillStroke:
                        DrawPath(true, true);
                        break;
                    case PaintMode.Clip:
                        ClipPath();
                        break;
                }
                _path = null;
            }
        }

        public void DrawPie(float x, float y, float width, float height, float startAngle, float endAngle) {
            this.DrawPie(x, y, width, height, startAngle, endAngle, PaintMode.Stroke);
        }
        public void FillPie(float x, float y, float width, float height, float startAngle, float endAngle) {
            this.DrawPie(x, y, width, height, startAngle, endAngle, PaintMode.Fill);
        }
        public void ClipPie(float x, float y, float width, float height, float startAngle, float endAngle) {
            this.DrawPie(x, y, width, height, startAngle, endAngle, PaintMode.Clip);
        }
        /// <summary>
        /// Always starts at the centre, lines to the arc start and closes back to the centre, so
        /// stroking draws both radii along with the arc.
        /// </summary>
        public void DrawPie(float x, float y, float width, float height, float startAngle, float endAngle, PaintMode mode) {
            if(width <= 0.0f || height <= 0.0f)
                return;

            FlushText();

            while(endAngle < startAngle) {
                endAngle += 360.0f;
            }
            if(startAngle == endAngle)
                return;

            bool isFinal = false;
            if(_path == null) {
                _path = new Obmevel.Graphics.Path();
                _paintMode = mode;
                isFinal = true;
            }

            float wr = width / 2.0f;
            float hr = height / 2.0f;
            float cx = x + wr;
            float cy = y + hr;
            _path.MoveTo(cx, cy);

            bool firstPoint = true;
            for(; startAngle < endAngle; startAngle += 90.0f) {
                float alpha, beta;
                if(endAngle - startAngle < 90.0f) {
                    alpha = startAngle;
                    beta = endAngle;
                }
                else {
                    alpha = startAngle;
                    beta = alpha + 90.0f;
                }

                alpha *= (float)Defs.RadianFactor;
                beta *= (float)Defs.RadianFactor;

                float sinAlpha = (float)Math.Sin(alpha);
                float cosAlpha = (float)Math.Cos(alpha);
                float sinBeta = (float)Math.Sin(beta);
                float cosBeta = (float)Math.Cos(beta);

                float angle = (4 * (float)(1 - Math.Cos((beta - alpha) / 2.0f)) / (float)Math.Sin((beta - alpha) / 2.0f)) / 3.0f;

                float x1 = wr * cosAlpha + cx;
                float y1 = hr * sinAlpha + cy;
                float x4 = wr * (cosAlpha - angle * sinAlpha) + cx;
                float y4 = hr * (sinAlpha + angle * cosAlpha) + cy;
                float x5 = wr * (cosBeta + angle * sinBeta) + cx;
                float y5 = hr * (sinBeta - angle * cosBeta) + cy;
                float x8 = wr * cosBeta + cx;
                float y8 = hr * sinBeta + cy;

                if(firstPoint) {
                    firstPoint = false;
                    _path.LineTo(x1, y1);
                }
                _path.CurveTo(x4, y4, x5, y5, x8, y8);
            }
            _path.ClosePath();

            if(isFinal) {

                if(_alternateFill)
                    _path.Mode = Obmevel.Graphics.Path.FillMode.Alternate;
                else
                    _path.Mode = Obmevel.Graphics.Path.FillMode.Winding;
                switch(_paintMode) {
                    case PaintMode.Fill:
                        DrawPath(true, false);
                        break;
                    case PaintMode.Stroke:
                        DrawPath(false, true);
                        break;
                    case PaintMode.FillStroke:
                        DrawPath(true, true);
                        break;
                    case PaintMode.Clip:
                        ClipPath();
                        break;
                }
                _path = null;
            }
        }

        public void DrawChord(float x, float y, float width, float height, float startAngle, float endAngle) {
            this.DrawChord(x, y, width, height, startAngle, endAngle, PaintMode.Stroke);
        }
        public void FillChord(float x, float y, float width, float height, float startAngle, float endAngle) {
            this.DrawChord(x, y, width, height, startAngle, endAngle, PaintMode.Fill);
        }
        public void ClipChord(float x, float y, float width, float height, float startAngle, float endAngle) {
            this.DrawChord(x, y, width, height, startAngle, endAngle, PaintMode.Clip);
        }
        /// <summary>
        /// Starts on the arc itself, and the closing segment is the straight line between its two
        /// ends.
        /// </summary>
        public void DrawChord(float x, float y, float width, float height, float startAngle, float endAngle, PaintMode mode) {
            if(width <= 0.0f || height <= 0.0f)
                return;

            FlushText();

            while(endAngle < startAngle) {
                endAngle += 360.0f;
            }
            if(startAngle == endAngle)
                return;

            bool isFinal = false;
            if(_path == null) {
                _path = new Obmevel.Graphics.Path();
                _paintMode = mode;
                isFinal = true;
            }

            float wr = width / 2.0f;
            float hr = height / 2.0f;
            float cx = x + wr;
            float cy = y + hr;

            bool firstPoint = true;
            for(; startAngle < endAngle; startAngle += 90.0f) {
                float alpha, beta;
                if(endAngle - startAngle < 90.0f) {
                    alpha = startAngle;
                    beta = endAngle;
                }
                else {
                    alpha = startAngle;
                    beta = alpha + 90.0f;
                }

                alpha *= (float)Defs.RadianFactor;
                beta *= (float)Defs.RadianFactor;

                float sinAlpha = (float)Math.Sin(alpha);
                float cosAlpha = (float)Math.Cos(alpha);
                float sinBeta = (float)Math.Sin(beta);
                float cosBeta = (float)Math.Cos(beta);

                float angle = (4 * (float)(1 - Math.Cos((beta - alpha) / 2.0f)) / (float)Math.Sin((beta - alpha) / 2.0f)) / 3.0f;

                float x1 = wr * cosAlpha + cx;
                float y1 = hr * sinAlpha + cy;
                float x4 = wr * (cosAlpha - angle * sinAlpha) + cx;
                float y4 = hr * (sinAlpha + angle * cosAlpha) + cy;
                float x5 = wr * (cosBeta + angle * sinBeta) + cx;
                float y5 = hr * (sinBeta - angle * cosBeta) + cy;
                float x8 = wr * cosBeta + cx;
                float y8 = hr * sinBeta + cy;

                if(firstPoint) {
                    firstPoint = false;
                    _path.MoveTo(x1, y1);
                }
                _path.CurveTo(x4, y4, x5, y5, x8, y8);
            }
            _path.ClosePath();

            if(isFinal) {

                if(_alternateFill)
                    _path.Mode = Obmevel.Graphics.Path.FillMode.Alternate;
                else
                    _path.Mode = Obmevel.Graphics.Path.FillMode.Winding;
                switch(_paintMode) {
                    case PaintMode.Fill:
                        DrawPath(true, false);
                        break;
                    case PaintMode.Stroke:
                        DrawPath(false, true);
                        break;
                    case PaintMode.FillStroke:
                        DrawPath(true, true);
                        break;
                    case PaintMode.Clip:
                        ClipPath();
                        break;
                }
                _path = null;
            }
        }
        #endregion
        /// <summary>
        /// Cardinal spline through all points as Bezier segments: each control point is offset from
        /// its end point by tension times half the vector between that point's neighbours. Needs at
        /// least four points; the first and last segments use the segment itself where a neighbour
        /// is missing.
        /// </summary>
        public void DrawCurve(Obmevel.Graphics.Point[] points, float tension) {
            if(points == null)
                throw new ArgumentNullException("points");
            if(points.Length < 4)
                throw new ArgumentOutOfRangeException("points", "[4, ...]");

            FlushText();

            bool isFinal = false;
            if(_path == null) {
                _path = new Obmevel.Graphics.Path();
                _paintMode = PaintMode.Stroke;
                isFinal = true;
            }

            float xa = points[0].X;
            float ya = points[0].Y;
            float xb = points[1].X;
            float yb = points[1].Y;
            float xc = points[2].X;
            float yc = points[2].Y;

            float xa2 = xa + tension * ((xb - xa) / 2.0f);
            float ya2 = ya + tension * ((yb - ya) / 2.0f);
            float xb1 = xb - tension * ((xc - xa) / 2.0f);
            float yb1 = yb - tension * ((yc - ya) / 2.0f);

            _path.MoveTo(xa, ya);
            _path.CurveTo(xa2, ya2, xb1, yb1, xb, yb);

            // With 4 points l is 2, so the loop draws only the middle segment from point 1 to 2;
            // the first segment is drawn before it and the last after.
            int l = points.Length - 2;

            for(int i = 1; i < l; i++) {
                xa = points[i - 1].X;
                ya = points[i - 1].Y;
                xb = points[i].X;
                yb = points[i].Y;
                xc = points[i + 1].X;
                yc = points[i + 1].Y;
                float xd = points[i + 2].X;
                float yd = points[i + 2].Y;

                xa2 = xb + tension * ((xc - xa) / 2.0f);
                ya2 = yb + tension * ((yc - ya) / 2.0f);
                xb1 = xc - tension * ((xd - xb) / 2.0f);
                yb1 = yc - tension * ((yd - yb) / 2.0f);

                _path.CurveTo(xa2, ya2, xb1, yb1, xc, yc);
            }

            // l is the point count again, and the last segment uses the final three points.
            l += 2;
            xa = points[l - 3].X;
            ya = points[l - 3].Y;
            xb = points[l - 2].X;
            yb = points[l - 2].Y;
            xc = points[l - 1].X;
            yc = points[l - 1].Y;

            xa2 = xb + tension * ((xc - xa) / 2.0f);
            ya2 = yb + tension * ((yc - ya) / 2.0f);
            xb1 = xc - tension * ((xc - xb) / 2.0f);
            yb1 = yc - tension * ((yc - yb) / 2.0f);

            _path.CurveTo(xa2, ya2, xb1, yb1, xc, yc);

            if(isFinal) {
                DrawPath(false, true);
                _path = null;
            }
        }

        public void DrawClosedCurve(Obmevel.Graphics.Point[] points, float tension) {
            this.DrawClosedCurve(points, tension, PaintMode.Stroke);
        }
        public void FillClosedCurve(Obmevel.Graphics.Point[] points, float tension) {
            this.DrawClosedCurve(points, tension, PaintMode.Fill);
        }
        public void ClipClosedCurve(Obmevel.Graphics.Point[] points, float tension) {
            this.DrawClosedCurve(points, tension, PaintMode.Clip);
        }
        /// <summary>
        /// Closed cardinal spline with one segment per point and neighbours wrapping around. With 4
        /// points the last segment runs from p3 to p0 with p2 and p1 as neighbours; it ends at the
        /// start point, so no ClosePath is added.
        /// </summary>
        public void DrawClosedCurve(Obmevel.Graphics.Point[] points, float tension, PaintMode mode) {
            if(points == null)
                throw new ArgumentNullException("points");
            if(points.Length < 4)
                throw new ArgumentOutOfRangeException("points", "[4, ...]");

            FlushText();

            bool isFinal = false;
            if(_path == null) {
                _path = new Obmevel.Graphics.Path();
                _paintMode = mode;
                isFinal = true;
            }

            int l = points.Length;
            for(int k = 0; k < l; k++) {
                float xa, ya;
                if(k == 0) {
                    xa = points[l - 1].X;
                    ya = points[l - 1].Y;
                }
                else {
                    xa = points[k - 1].X;
                    ya = points[k - 1].Y;
                }
                float xb = points[k].X;
                float yb = points[k].Y;

                int ik = k + 1;
                int mk = k + 2;

                // For k = l - 2 only the far neighbour wraps, to 0; for k = l - 1 both wrap, to 0
                // and 1.
                if(mk >= l) {
                    mk = 0;
                }
                if(ik >= l) {
                    ik = 0;
                    mk = 1;
                }

                float xc = points[ik].X;
                float yc = points[ik].Y;
                float xd = points[mk].X;
                float yd = points[mk].Y;

                float xa2 = xb + tension * ((xc - xa) / 2.0f);
                float ya2 = yb + tension * ((yc - ya) / 2.0f);
                float xb1 = xc - tension * ((xd - xb) / 2.0f);
                float yb1 = yc - tension * ((yd - yb) / 2.0f);

                if(k == 0) {
                    _path.MoveTo(xb, yb);
                }
                _path.CurveTo(xa2, ya2, xb1, yb1, xc, yc);
            }

            if(isFinal) {

                if(_alternateFill)
                    _path.Mode = Obmevel.Graphics.Path.FillMode.Alternate;
                else
                    _path.Mode = Obmevel.Graphics.Path.FillMode.Winding;
                switch(_paintMode) {
                    case PaintMode.Fill:
                        DrawPath(true, false);
                        break;
                    case PaintMode.Stroke:
                        DrawPath(false, true);
                        break;
                    case PaintMode.FillStroke:
                        DrawPath(true, true);
                        break;
                    case PaintMode.Clip:
                        ClipPath();
                        break;
                }
                _path = null;
            }
        }

        /// <summary>
        /// One cubic from (x1, y1) through two controls to (x4, y4), stroked alone or appended to
        /// an open shape.
        /// </summary>
        public void DrawBezier(float x1, float y1, float x2, float y2, float x3, float y3, float x4, float y4) {
            FlushText();

            bool isFinal = false;
            if(_path == null) {
                _path = new Obmevel.Graphics.Path();
                _paintMode = PaintMode.Stroke;
                isFinal = true;
            }

            _path.MoveTo(x1, y1);
            _path.CurveTo(x2, y2, x3, y3, x4, y4);

            if(isFinal) {
                DrawPath(false, true);
                _path = null;
            }
        }

        public void DrawBeziers(Obmevel.Graphics.Point[] points) {
            this.DrawBeziers(points, PaintMode.Stroke);
        }
        public void FillBeziers(Obmevel.Graphics.Point[] points) {
            this.DrawBeziers(points, PaintMode.Fill);
        }
        public void ClipBeziers(Obmevel.Graphics.Point[] points) {
            this.DrawBeziers(points, PaintMode.Clip);
        }
        /// <summary>
        /// The points are a start plus three per curve, so the count must be 3n + 1 with n at least
        /// 1: 7 points give curves from points 1 to 3 and 4 to 6. The count is checked after
        /// FlushText, so a rejected call has still flushed text.
        /// </summary>
        public void DrawBeziers(Obmevel.Graphics.Point[] points, PaintMode mode) {
            if(points == null)
                throw new ArgumentNullException("points");

            FlushText();

            int index = points.Length;
            if(index < 4 || (index - 1) % 3 != 0)
                throw new ArgumentOutOfRangeException("points", "[4, ...] AND MOD 3");

            bool isFinal = false;
            if(_path == null) {
                _path = new Obmevel.Graphics.Path();
                _paintMode = mode;
                isFinal = true;
            }

            float sx = points[0].X;
            float sy = points[0].Y;

            _path.MoveTo(sx, sy);
            // index - 2 ends the loop before a group with fewer than three points left; for 7
            // points it runs for i = 1 and 4.
            index -= 2;
            for(int i = 1; i < index; i += 3) {
                float x1 = points[i].X;
                float y1 = points[i].Y;
                float x2 = points[i + 1].X;
                float y2 = points[i + 1].Y;
                float x3 = points[i + 2].X;
                float y3 = points[i + 2].Y;

                _path.CurveTo(x1, y1, x2, y2, x3, y3);
            }

            if(isFinal) {

                if(_alternateFill)
                    _path.Mode = Obmevel.Graphics.Path.FillMode.Alternate;
                else
                    _path.Mode = Obmevel.Graphics.Path.FillMode.Winding;
                switch(_paintMode) {
                    case PaintMode.Fill:
                        DrawPath(true, false);
                        break;
                    case PaintMode.Stroke:
                        DrawPath(false, true);
                        break;
                    case PaintMode.FillStroke:
                        DrawPath(true, true);
                        break;
                    case PaintMode.Clip:
                        ClipPath();
                        break;
                }
                _path = null;
            }
        }
        #region Path Drawing Implementation
        /// <summary>
        /// Opens a shared path. Drawing calls and MoveTo, LineTo, CurveTo and ClosePath then add to
        /// it until EndShape writes it in this mode; a call while a shape is already open is
        /// ignored and keeps the first mode.
        /// </summary>
        public void StartShape(PaintMode mode) {
            if(_path == null) {
                FlushText();

                _path = new Obmevel.Graphics.Path();
                _paintMode = mode;
            }
        }

        /// <summary>
        /// This and the following path commands do nothing while no shape is open.
        /// </summary>
        public void MoveTo(float x, float y) {
            if(_path != null) {
                _path.MoveTo(x, y);
            }
        }

        public void LineTo(float x, float y) {
            if(_path != null) {
                _path.LineTo(x, y);
            }
        }

        public void CurveTo(float x1, float y1, float x2, float y2, float x3, float y3) {
            if(_path != null) {
                _path.CurveTo(x1, y1, x2, y2, x3, y3);
            }
        }

        public void ClosePath() {
            if(_path != null) {
                _path.ClosePath();
            }
        }

        /// <summary>
        /// Writes the open shape with the current fill rule, as the single-shape methods do, and
        /// clears it; with no shape open it does nothing.
        /// </summary>
        public void EndShape() {
            if(_path != null) {

                if(_alternateFill)
                    _path.Mode = Obmevel.Graphics.Path.FillMode.Alternate;
                else
                    _path.Mode = Obmevel.Graphics.Path.FillMode.Winding;
                switch(_paintMode) {
                    case PaintMode.Fill:
                        DrawPath(true, false);
                        break;
                    case PaintMode.Stroke:
                        DrawPath(false, true);
                        break;
                    case PaintMode.FillStroke:
                        DrawPath(true, true);
                        break;
                    case PaintMode.Clip:
                        ClipPath();
                        break;
                }
                _path = null;
            }
        }
        #endregion
        #region Image Drawing Implementation
        public void DrawImage(Obmevel.Graphics.Image image, float x, float y, float width, float height) {
            this.DrawImage(image, x, y, width, height, null, 1.0f);
        }
        public void DrawImage(Obmevel.Graphics.Image image, float x, float y, float width, float height, Obmevel.Graphics.Color transparentColor) {
            this.DrawImage(image, x, y, width, height, transparentColor, 1.0f);
        }
        public void DrawImage(Obmevel.Graphics.Image image, float x, float y, float width, float height, float alpha) {
            this.DrawImage(image, x, y, width, height, null, alpha);
        }
        /// <summary>
        /// alpha must lie within 0 to 1, and 0 draws nothing. The page supplies the image resource
        /// with transparentColor passed along, and a rectangle path is filled with an untiled
        /// ImageBrush at that opacity.
        /// </summary>
        public void DrawImage(Obmevel.Graphics.Image image, float x, float y, float width, float height, Obmevel.Graphics.Color transparentColor, float alpha) {
            if(image == null)
                throw new ArgumentNullException("image");
            if(alpha < 0.0f || alpha > 1.0f)
                throw new ArgumentOutOfRangeException("alpha", "[0.0, 1.0]");
            if(alpha == 0.0f)
                return;

            FlushText();

            Image xpsImage = _page.GetImage(image, transparentColor);

            this._writer.StartElement("Path");
            _freshState = false;

            Obmevel.Graphics.Path path = new Obmevel.Graphics.Path();

            // Width and height below 0.5 are raised to 0.5, so tiny images still get a visible
            // rectangle.
            if(width < 0.5f)
                width = 0.5f;
            if(height < 0.5f)
                height = 0.5f;

            path.MoveTo(x, y);
            path.LineTo(x + width, y);
            path.LineTo(x + width, y + height);
            path.LineTo(x, y + height);
            path.ClosePath();

            _writer.SetAttribute("Data", Converter.ToString(path));
            _writer.StartElement("Path.Fill");

            _writer.StartElement("ImageBrush");
            _writer.SetAttribute("ImageSource", xpsImage.ResourceName(true));
            _writer.SetAttribute("TileMode", "None");
            _writer.SetAttribute("Opacity", Converter.ToString(alpha, 3));
            _writer.SetAttribute("Viewbox", "0, 0, " + Converter.ToString(image.Width) + ", " + Converter.ToString(image.Height));
            _writer.SetAttribute("ViewboxUnits", "Absolute");
            _writer.SetAttribute("Viewport", "0, 0, " + Converter.ToString(image.Width) + ", " + Converter.ToString(image.Height));
            _writer.SetAttribute("ViewportUnits", "Absolute");
            // Viewbox and viewport are both the image's pixel size, so this transform alone maps
            // it onto the target: a 200 × 100 image into 50 × 50 at (10, 20) gives (0.25, 0, 0,
            // 0.5, 10, 20).
            _writer.SetAttribute("Transform", Converter.ToString(new Matrix(width / image.Width, 0, 0, height / image.Height, x, y)));

            // Closes ImageBrush, then Path.Fill, then Path.
            _writer.EndElement();

            _writer.EndElement();
            _writer.EndElement();
        }
        #endregion
        /// <summary>
        /// Finishes the page: ends text and decorations, clears pen, brush and font through their
        /// setters, pops states, closes FixedPage, flushes the writer and attaches the page.
        /// </summary>
        public void Flush() {
            FlushText();

            if(_underlineStarted)
                EndUnderline();

            if(_strikeoutStarted)
                EndStrikeout();

            // Going through the setters flushes nothing new but ends any decoration left by the
            // font.
            Pen = null;
            Brush = null;
            Font = null;
            // Pops down to the most recent RealState or until the stack is empty, closing a Canvas
            // for each entry, including the constructor's scaling Canvas when no saved state
            // remains.
            PopState();
            this._writer.EndElement();
            _writer.Flush();
            _page.Attach();
        }
        #endregion
    }
}
