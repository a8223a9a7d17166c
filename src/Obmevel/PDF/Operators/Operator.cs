/*
 * Buffers PDF content-stream operators, one memory stream per operator, and copies each buffer
 * into a page stream when a different operator is selected. The base Operator owns the buffer and
 * writer. Its subclasses for images, paths, graphics state and text write operator text only while
 * active, and mark the buffer non-empty when they do. Semaphore tracks the current operator.
 * Selecting another one closes the old one, flushes its bytes into the stream's Content, then
 * opens the new one. TextOperator brackets its output with BT/ET and writes font, colour, spacing
 * and matrix changes lazily, just before the next text run.
 */
using System;
using Obmevel.Utils;
using Obmevel.Graphics;

namespace Obmevel.PDF.Operators
{
	/// <summary>
	/// Represents an abstract operator that disposition by pages.
	/// </summary>
	internal class Operator
	{
		/// <summary>
		/// Collects this operator's output until FlushWrite copies it out; _writer always writes
		/// into whichever stream is current here.
		/// </summary>
		protected System.IO.MemoryStream _stream;
		protected Writer _writer;
		/// <summary>
		/// Every subclass output method checks _active and writes nothing while it is false,
		/// although argument null checks still throw.
		/// </summary>
		protected bool _active;
		/// <summary>
		/// Stays true until some output method writes, and becomes true again after each
		/// FlushWrite.
		/// </summary>
		protected bool _empty;

		public Operator()
		{
			_stream = new System.IO.MemoryStream();
			_writer = new Writer(_stream);
			_empty = true;
		}
		public virtual void Open()
		{
			_active = true;
		}
		public virtual void Close()
		{
			_active = false;
		}
		public bool Active
		{
			get { return _active; }
		}
		public bool Empty
		{
			get { return _empty; }
		}
		/// <summary>
		/// Copies the buffered bytes with WriteUnchecked, then replaces the stream and writer with
		/// fresh ones so a later flush does not repeat them. While the buffer is empty nothing is
		/// written.
		/// </summary>
		public void FlushWrite(Writer writer)
		{
			if (_empty == false)
			{
				writer.WriteUnchecked(_stream.ToArray());
				_stream = new System.IO.MemoryStream();
				_writer = new Writer(_stream);
				_empty = true;
			}
		}
	}
	internal class ImageOperator : Operator
	{
		private float _xPos, _yPos;
		private float _width, _height;

		public void SetPosition(float x, float y)
		{
			_xPos = x;
			_yPos = y;
		}
		public void SetSize(float width, float height)
		{
			_width = width;
			_height = height;
		}
		/// <summary>
		/// Writes a cm matrix [w 0 0 -h x y+h] followed by Do for the named image. The negative
		/// height and y+h offset flip the unit image vertically. For example, x=10, y=20, w=100,
		/// h=50 gives "100 0 0 -50 10 70 cm". Position and size persist between calls.
		/// </summary>
		public void OutImage(Image image)
		{
			if (image == null)
				throw new ArgumentNullException("image");
			if (_active)
			{
				_writer.Write(_width); _writer.Write(" ");
				_writer.Write("0 0 "); _writer.Write(-_height); _writer.Write(" ");
				_writer.Write(_xPos); _writer.Write(" "); _writer.Write(_yPos + _height); _writer.Write(" ");
				_writer.Write("cm ");
				_writer.Write("/"); _writer.Write(image.ResourceName());
				_writer.Write(" Do");
				_writer.Write((byte)'\x0A');
				_empty = false;
			}
		}
	}
	internal class PathOperator : Operator
	{
		private Path _path;

		/// <summary>
		/// These four flags choose the painting operator in OutPath and are all reset after each
		/// path is written.
		/// </summary>
		private bool _fill;
		private bool _stroke;
		private bool _clip;
		private bool _alternate;

		public PathOperator()
		{
			_path = new Path();
		}
		public Path Path
		{
			get { return _path; }
		}
		public bool Fill
		{
			get { return _fill; }
			set { _fill = value; }
		}
		public bool Stroke
		{
			get { return _stroke; }
			set { _stroke = value; }
		}
		public bool Clip
		{
			get { return _clip; }
			set { _clip = value; }
		}
		public bool Alternate
		{
			get { return _alternate; }
			set { _alternate = value; }
		}
		/// <summary>
		/// Switches the non-stroking colour space to Pattern and selects the named pattern with
		/// scn.
		/// </summary>
		public void SetFillPattern(Pattern pattern)
		{
			if (pattern == null)
				throw new ArgumentNullException("pattern");
			if (_active)
			{
				_writer.Write("/Pattern cs "); _writer.Write("/");
				_writer.Write(pattern.ResourceName()); _writer.Write(" scn "); _writer.Write((byte)'\x0A');
				_empty = false;
			}
		}
		/// <summary>
		/// Writes the non-stroking RGB colour with rg; SetStrokeColor writes the stroking colour
		/// with RG.
		/// </summary>
		public void SetFillColor(float r, float g, float b)
		{
			if (_active)
			{
				_writer.Write(r); _writer.Write(" ");
				_writer.Write(g); _writer.Write(" ");
				_writer.Write(b); _writer.Write(" ");
				_writer.Write("rg ");
				_empty = false;
			}
		}
		public void SetStrokeColor(float r, float g, float b)
		{
			if (_active)
			{
				_writer.Write(r); _writer.Write(" ");
				_writer.Write(g); _writer.Write(" ");
				_writer.Write(b); _writer.Write(" ");
				_writer.Write("RG ");
				_empty = false;
			}
		}
		public void SetLineWidth(float value)
		{
			if (_active)
			{
				_writer.Write(value); _writer.Write(" w ");
				_empty = false;
			}
		}
		public void SetLineCap(int value)
		{
			if (_active)
			{
				_writer.Write(value); _writer.Write(" J ");
				_empty = false;
			}
		}
		public void SetLineMiterLimit(float value)
		{
			if (_active)
			{
				_writer.Write(value); _writer.Write(" M ");
				_empty = false;
			}
		}
		public void SetLineJoin(int value)
		{
			if (_active)
			{
				_writer.Write(value); _writer.Write(" j ");
				_empty = false;
			}
		}
		/// <summary>
		/// Writes a dash array with phase 0. For example, {3, 2} gives "[3 2] 0 d ", and an empty
		/// array gives "[] 0 d ".
		/// </summary>
		public void SetLinePattern(float[] pattern)
		{
			if (pattern == null)
				throw new ArgumentNullException("pattern");
			if (_active)
			{
				_writer.Write("[");
				int count = pattern.Length;
				for (int i = 0; i < count; i++)
				{
					_writer.Write(pattern[i]);
					if (i < count - 1)
						_writer.Write(" ");
				}
				_writer.Write("] ");
				_writer.Write("0 d "); 
				_empty = false;
			}
		}
	
		/// <summary>
		/// Adds new MoveTo command to path.
		/// </summary>
		/// <param name="x">
		/// An X coordinate.
		/// </param>
		/// <param name="y">
		/// An Y coordinate.
		/// </param>
		public void MoveTo(float x, float y)
		{
			// Path commands go into _path whether or not the operator is active, so they
			// accumulate until the next OutPath.
			_path.MoveTo(x, y);
		}

		/// <summary>
		/// Adds new LineTo command to path.
		/// </summary>
		/// <param name="x">
		/// An X coordinate.
		/// </param>
		/// <param name="y">
		/// An Y coordinate.
		/// </param>
		public void LineTo(float x, float y)
		{
			_path.LineTo(x, y);
		}
	
		/// <summary>
		/// Adds new CurveTo command to path.
		/// </summary>
		/// <param name="x1">
		/// First X coordinate.
		/// </param>
		/// <param name="y1">
		/// First Y coordinate.
		/// </param>
		/// <param name="x2">
		/// Second X coordinate.
		/// </param>
		/// <param name="y2">
		/// Second Y coordinate.
		/// </param>
		/// <param name="x3">
		/// Third X coordinate.
		/// </param>
		/// <param name="y3">
		/// Third Y coordinate.
		/// </param>
		public void CurveTo(float x1, float y1, float x2, float y2, float x3, float y3)
		{
			_path.CurveTo(x1, y1, x2, y2, x3, y3);
		}
		
		/// <summary>
		/// Adds new ClosePath command to path.
		/// </summary>
		public void ClosePath()
		{
			_path.ClosePath();
		}

		/// <summary>
		/// Outs path in the stream.
		/// </summary>
		public void OutPath()
		{
			// When inactive, nothing is written and both the accumulated path and the flags are
			// kept.
			if (_active)
			{
				foreach (Path.ICommand command in _path.Commands)
				{
					switch (command.Type)
					{
						case Path.CommandType.MoveTo:
							Path.MoveToCommand moveTo = (Path.MoveToCommand)command;
							_writer.Write(moveTo.X); _writer.Write(" ");
							_writer.Write(moveTo.Y); _writer.Write(" ");
							_writer.Write("m ");
							break;
						case Path.CommandType.LineTo:
							Path.LineToCommand lineTo = (Path.LineToCommand)command;
							_writer.Write(lineTo.X); _writer.Write(" ");
							_writer.Write(lineTo.Y); _writer.Write(" ");
							_writer.Write("l ");
							break;
						case Path.CommandType.CurveTo:
							Path.CurveToCommand curveTo = (Path.CurveToCommand)command;
							_writer.Write(curveTo.X1); _writer.Write(" "); _writer.Write(curveTo.Y1); _writer.Write(" ");
							_writer.Write(curveTo.X2); _writer.Write(" "); _writer.Write(curveTo.Y2); _writer.Write(" ");
							_writer.Write(curveTo.X3); _writer.Write(" "); _writer.Write(curveTo.Y3); _writer.Write(" ");
							_writer.Write("c ");
							break;
						case Path.CommandType.ClosePath:
							_writer.Write("h ");
							break;
					}
				}
				// Commands are cleared once written, so each OutPath paints only the segments
				// added since the previous call.
				_path.Commands.Clear();
				// Alternate picks the even-odd variants (W*, B*, f*) over the nonzero ones. Clip
				// writes W or W* before the painting operator. With neither fill nor stroke, n
				// ends the path, so only the clip takes effect.
				if (_alternate)
				{
					if (_clip == true)
						_writer.Write("W* ");
					if (_fill == true && _stroke == true)
						_writer.Write("B* ");
					if (_fill == false && _stroke == false)
						_writer.Write("n ");
					if (_fill == true && _stroke == false)
						_writer.Write("f* ");
					if (_fill == false && _stroke == true)
						_writer.Write("S ");
				}
				else
				{
					if (_clip == true)
						_writer.Write("W ");
					if (_fill == true && _stroke == true)
						_writer.Write("B ");
					if (_fill == false && _stroke == false)
						_writer.Write("n ");
					if (_fill == true && _stroke == false)
						_writer.Write("f ");
					if (_fill == false && _stroke == true)
						_writer.Write("S ");
				}
				_writer.Write((byte)'\x0A');
				// Because of this reset, callers must set Fill, Stroke, Clip and Alternate again
				// before every OutPath.
				_fill = false; _stroke = false;
				_clip = false; _alternate = false;
				_empty = false;
			}
		}
	}
	internal class Semaphore
	{
		private Stream _stream;
		private Operator _operator;

		public Semaphore(Stream stream)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");
			_stream = stream;
		}
		public Stream Stream
		{
			get { return _stream; }
		}

		/// <summary>
		/// Compares references, so selecting the current operator again does nothing. The previous
		/// operator is closed before it is flushed, which puts TextOperator's ET inside the flushed
		/// bytes. Passing null closes and flushes the current operator and leaves none selected.
		/// </summary>
		public void Select(Operator op)
		{
			if ((object)_operator != (object)op)
			{
				// switch
				if (_operator != null && _operator.Active == true)
				{
					_operator.Close();
					if (_stream != null)
						_operator.FlushWrite(new Writer(_stream.Content));
				}
				if (op != null && op.Active == false)
					op.Open();
				_operator = op;
			}
		}
	}
	internal class StateOperator : Operator
	{
		/// <summary>
		/// Save and Restore write q and Q; callers must pair them within the same content stream.
		/// </summary>
		public void Save()
		{
			if (_active)
			{
				_writer.Write("q "); _writer.Write((byte)'\x0A');
				_empty = false;
			}
		}
		public void Restore()
		{
			if (_active)
			{
				_writer.Write("Q "); _writer.Write((byte)'\x0A');
				_empty = false;
			}
		}
		public void Apply(ExtGState state)
		{
			if (state == null)
				throw new ArgumentNullException("state");
			if (_active)
			{
				_writer.Write("/"); _writer.Write(state.ResourceName());
				_writer.Write(" gs "); _writer.Write((byte)'\x0A');
				_empty = false;
			}
		}
		/// <summary>
		/// Writes the six matrix entries in order M11 M12 M21 M22 OffsetX OffsetY, followed by cm.
		/// </summary>
		public void Transform(Obmevel.Graphics.Matrix matrix)
		{
			if (matrix == null)
				throw new ArgumentNullException("matrix");
			if (_active)
			{
				_writer.Write(matrix.M11); _writer.Write(" "); _writer.Write(matrix.M12); _writer.Write(" ");
				_writer.Write(matrix.M21); _writer.Write(" "); _writer.Write(matrix.M22); _writer.Write(" ");
				_writer.Write(matrix.OffsetX); _writer.Write(" "); _writer.Write(matrix.OffsetY); _writer.Write(" ");
				_writer.Write("cm "); _writer.Write((byte)'\x0A');
				_empty = false;
			}
		}
	}
	internal class TextOperator : Operator
	{
		private Font _font;
		private string _fontName;
		private float _fontSize;
		private bool _bold, _italic;
		private int _referenceIndex;
		private Obmevel.Graphics.Matrix _matrix;
		private float _posX, _posY;

		private float _fillR, _fillG, _fillB;
		private Pattern _fillPattern;
		private float _charSpacing;
		
		/// <summary>
		/// Each flag marks a pending change that OutText writes before its next text run and then
		/// clears.
		/// </summary>
		private bool _applyFont;
		private bool _applyMatrix;
		private bool _applyFillColor;
		private bool _applyFillPattern;
		private bool _applyCharSpacing;
		
		public TextOperator()
		{
			// -1 lets the first SetFont detect a change unless the font's own index is also -1.
			// The starting matrix flips the y axis.
			_referenceIndex = -1;
			_matrix = new Obmevel.Graphics.Matrix(1, 0, 0, -1, 0, 0);
		}
		public Obmevel.Graphics.Matrix Matrix
		{
			get { return _matrix; }
		}
		/// <summary>
		/// Bold without a bold face is simulated by stretching M11 to 1.15; italic without an
		/// italic face by shearing M21 by 0.35. When the face carries the style, or the style is
		/// dropped, the entries go back to 1 and 0. Any matrix change sets _applyMatrix so the next
		/// OutText writes a full Tm.
		/// </summary>
		public void SetFont(Font font)
		{
			if (font == null)
				throw new ArgumentNullException("font");
			if (_fontName == null || _fontName != font.Name)
			{
				_fontName = font.Name;
				_applyFont = true;
			}
			if (_fontSize != font.Size)
			{
				_fontSize = font.Size;
				_applyFont = true;
			}
			if (_referenceIndex != font.ReferenceIndex)
			{
				_referenceIndex = font.ReferenceIndex;
				_applyFont = true;
			}
			Obmevel.Graphics.FontStyle style = font.Style;
			bool bold = ((style & Obmevel.Graphics.FontStyle.Bold) == Obmevel.Graphics.FontStyle.Bold);
			bool italic = ((style & Obmevel.Graphics.FontStyle.Italic) == Obmevel.Graphics.FontStyle.Italic);
			Obmevel.Graphics.FontStyle innerStyle = font.InternalStyle;
			bool iBold = ((innerStyle & Obmevel.Graphics.FontStyle.Bold) == Obmevel.Graphics.FontStyle.Bold);
			bool iItalic = ((innerStyle & Obmevel.Graphics.FontStyle.Italic) == Obmevel.Graphics.FontStyle.Italic);

			if (_bold != bold)
			{
				_bold = bold;
				_applyFont = true;
			}
			if (_bold == true && iBold == false && _matrix.M11 == 1)
			{
				_matrix.M11 = (float)1.15;
				_applyMatrix = true;
			}
			if (_bold == true)
			{
				if ((iBold == true) && _matrix.M11 != 1)
				{
					_matrix.M11 = 1;
					_applyMatrix = true;
				}
			}
			if (_bold == false && _matrix.M11 != 1)
			{
				_matrix.M11 = 1;
				_applyMatrix = true;
			}

			if (_italic != italic)
			{
				_italic = italic;
				_applyFont = true;
			}
			if (_italic == true && iItalic == false && _matrix.M21 == 0)
			{
				_matrix.M21 = (float)0.35;
				_applyMatrix = true;
			}
			if (_italic == true)
			{
				if ((iItalic == true) && _matrix.M21 != 0)
				{
					_matrix.M21 = 0;
					_applyMatrix = true;
				}
			}
			if (_italic == false && _matrix.M21 != 0)
			{
				_matrix.M21 = 0;
				_applyMatrix = true;
			}


			_font = font;
		}
		public void SetFillPattern(Pattern pattern)
		{
			if (pattern == null)
				throw new ArgumentNullException("pattern");
			// Setting a pattern cancels a pending colour, and SetFillColor cancels a pending
			// pattern, so only the latest one is written.
			_fillPattern = pattern;
			_applyFillPattern = true;
			_applyFillColor = false;
		}
		public void SetFillColor(float r, float g, float b)
		{
			_fillR = r;
			_fillG = g;
			_fillB = b;
			_applyFillColor = true;
			_applyFillPattern = false;
		}
		public void SetCharSpacing(float value)
		{
			_charSpacing = value;
			_applyCharSpacing = true;
		}
		public void SetPosition(float x, float y)
		{
			// Rounds to three decimals; for example, 12.34567 becomes 12346 / 1000 = 12.346.
			// Convert.ToInt32 throws OverflowException when x * 1000 is outside the int range.
			_matrix.OffsetX = Convert.ToInt32(x * 1000) / 1000F;
			_matrix.OffsetY = Convert.ToInt32(y * 1000) / 1000F;
		}
 		public void OutText(string text)
		{
			if (text == null)
				throw new ArgumentNullException("text");
			if (_active && _font != null)
			{
				int length = text.Length;
				// Empty text, or one character at or below the space character, writes nothing and
				// leaves all pending state in place.
				if (length == 0 || (length == 1 && text[0] <= ' '))
					return;

				if (_applyFillPattern)
				{
					_writer.Write("/Pattern cs "); _writer.Write("/");
					_writer.Write(_fillPattern.ResourceName()); _writer.Write(" scn ");
					_applyFillPattern = false;
				}
				if (_applyFillColor)
				{
					_writer.Write(_fillR); _writer.Write(" ");
					_writer.Write(_fillG); _writer.Write(" ");
					_writer.Write(_fillB); _writer.Write(" ");
					_writer.Write("rg ");
					_applyFillColor = false;
				}
				if (_applyCharSpacing)
				{
					// Divided by M11 because the text matrix scales horizontal spacing by that
					// factor. For example, spacing 2.3 under simulated bold (1.15) writes "2 Tc".
					_writer.Write(_charSpacing / _matrix.M11); _writer.Write(" Tc ");
					_applyCharSpacing = false;
				}
				if (_applyMatrix)
				{
					_writer.Write(_matrix.M11); _writer.Write(" "); _writer.Write(_matrix.M12); _writer.Write(" ");
					_writer.Write(_matrix.M21); _writer.Write(" "); _writer.Write(_matrix.M22); _writer.Write(" ");
					_writer.Write(_matrix.OffsetX); _writer.Write(" "); _writer.Write(_matrix.OffsetY); _writer.Write(" ");
					_writer.Write("Tm ");
					_applyMatrix = false;
				}
				else
				{
					// Td moves relative to the previous text origin in text space, so the
					// page-space delta is divided by the scales and the italic shear removed. For
					// example, with M11 1, M22 -1, M21 0.35, previous origin (10,100) and new
					// origin (50,80): y = -20 / -1 = 20, x = 40 - 20 * 0.35 = 33, giving "33 20
					// Td".
					float x = _matrix.OffsetX - _posX, y = _matrix.OffsetY - _posY;
					x /= _matrix.M11; y /= _matrix.M22;
					x -= y * _matrix.M21;
					x = Convert.ToInt32(x * 1000) / 1000F;
					y = Convert.ToInt32(y * 1000) / 1000F;
					
					_writer.Write(x); _writer.Write(" "); _writer.Write(y); _writer.Write(" "); 
					_writer.Write("Td ");
				}
				// Records the origin just written so that the next Td can be computed relative to
				// it.
				_posX = _matrix.OffsetX;
				_posY = _matrix.OffsetY;

				bool started = false;
				for (int i = 0; i < length; i++)
				{
					char ch = text.ToCharArray()[i];
					// Any character above 255 switches the font to embedded and subset output.
					if (ch > 255)
					{
						_font.Embed = true;
						_font.Subset = true;
					}
					int code = _font.CharCode(ch);
					// Checked after CharCode for each character. Whenever a font change is pending
					// or the font's ReferenceIndex differs from the last one written, the open
					// string is closed with Tj and a new Tf is written before continuing.
					if (_applyFont || _referenceIndex != _font.ReferenceIndex)
					{
						_applyFont = false;
						_referenceIndex = _font.ReferenceIndex;
						if (started == true)
						{
							_writer.Write(") Tj ");
							started = false;
						}

						_writer.Write("/"); _writer.Write(_font.ResourceName());
						_writer.Write(" ");
						_writer.Write(_fontSize);
						_writer.Write(" Tf ");
					}
					if (started == false)
					{
						_writer.Write("(");
						started = true;
					}
					// Symbolic fonts get the code as an octal escape; other fonts get the code
					// written as a character.
					if (_font.Symbolic == true)
						_writer.Write("\\" + Obmevel.Utils.Converter.ToOctal(code));
					else
						_writer.Write((char)code);
				}
				if (started == true)
				{
					_writer.Write(") Tj ");
					started = false;
				}
				_empty = false;
			}
		}

		public override void Open()
		{
			// The guard keeps repeated Open calls from writing more than one BT; Close writes ET
			// only once in the same way.
			if (_active == false)
			{
				_writer.Write((byte)'\x0A'); _writer.Write("BT"); _writer.Write((byte)'\x0A');
				_active = true;
			}
		}
		public override void Close()
		{
			if (_active == true)
			{
				_writer.Write((byte)'\x0A'); _writer.Write("ET"); _writer.Write((byte)'\x0A');
				_active = false;
			}
		}
		/// <summary>
		/// Note that the applying is occured only if next text is applied, and the metric is not tied on that state.
		/// </summary>
		public void ForceApplyFont()
		{
			_applyFont = true;
		}
		/// <summary>
		/// Makes the next OutText write a full Tm instead of a relative Td.
		/// </summary>
		public void ForseApplyMatrix()
		{
			_applyMatrix = true;
		}
	}
}
