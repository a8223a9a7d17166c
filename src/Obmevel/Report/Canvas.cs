using System;
using System.IO;
using System.Drawing;

using TTFont = Obmevel.TTF.Font;
using Obmevel.Report.Projection.Canvas;

namespace Obmevel.Report
{
	/// <summary>
	/// Реализация интерфейса изображения холста.
	/// </summary>
	/// <remarks>
	/// Поддерживается редактирумость шрифтов, кисти пера,
	/// матрицы трансформации и состояний.
	/// Позиционирование текста выполняется по заранее
	/// заданным координатам.
	/// Поддерживаются гиперссылки.
	/// </remarks>
	internal partial class Canvas : DecoratedBlock, ICanvas, Obmevel.Graphics.IGraphics
	{
		/// <summary>
		/// Every drawing call appends an opcode and its operands here. Nothing is drawn until this
		/// stream is replayed.
		/// </summary>
		MemoryStream		_stream;
		Obmevel.Graphics.Matrix	_matrix;
		TTFont				_ttFont;
		Obmevel.Graphics.Font	_font;
		Obmevel.Graphics.Brush	_brush;
		Obmevel.Graphics.Pen	_pen;
		float				_fontSize;
		float				_fontAscent;
		float				_fontDescent;
		float				_fontHeight;
		float				_boldFactor;

		/// <summary>
		/// These flags only record which hyperlink calls were made. The hyperlink methods
		/// themselves never check them.
		/// </summary>
		bool				_hyperlinkStarted;
		bool				_hyperlinkPaused;

		/// <summary>
		/// The text cursor is kept locally so that DrawString can advance it by the measured width.
		/// </summary>
		float				_posX;
		float				_posY;
		float				_charSpacing;
		bool				_alternateFill;

		/// <param name="report"> Экземпляр менеджра макета. </param>
		public Canvas
		(
			Report report
		) : base(report)
		{
			// The writer wraps this same stream, so all instruction bytes end up in Stream.
			_stream = new MemoryStream();
			_writer = new Writer(_stream);
			// Starts as the identity matrix. Transform changes it in place.
			_matrix = new Obmevel.Graphics.Matrix();
			_states = new System.Collections.Generic.Stack<State>();
			// True from the start without any recorded instruction, so the stream carries
			// SetAlternateFill only after a change.
			_alternateFill = true;
		}

		/// <summary> См. описание интерфейса. </summary>
		public override ElementType Type { get { return (ElementType.Canvas); } }

		/// <summary>
		/// Поток, в котором сериализуются
		/// команды рисования.
		/// </summary>
		public MemoryStream Stream { get { return (_stream); } }

		/// <summary>
		/// Текущие установки шрифта рисования.
		/// </summary>
		/// <remarks>
		/// Не может содержать значения <b>null</b>.
		/// В качестве шрифта используется один из тех,
		/// который перечислен в коллекции <see cref="Report.Fonts"/>.
		/// </remarks>
		public Obmevel.Graphics.Font Font
		{
			get { return (_font); }
			set
			{
				// Compared by reference, bypassing any overloaded equality, so assigning the same
				// font object again records nothing.
				if ((object)_font != (object)value)
				{
					_font = value;
					if (_font != null)
					{
						// Fonts get report-wide indexes, and the stream stores the index rather
						// than the font.
						if (_report.FontIndexes.ContainsKey(_font))
						{
							_writer.Write((byte)Instruction.SetFont);
							_writer.Write(_report.FontIndexes[_font]);
						}
						else
						{
							// The index is taken as Count before adding, so indexes run 0, 1, 2
							// and match each font's position in Report.Fonts.
							int index = _report.FontIndexes.Count;
							_report.FontIndexes.Add(_font, index);
							_report.Fonts.Add(_font);

							_writer.Write((byte)Instruction.SetFont);
							_writer.Write(index);
						}

						// Parsed TrueType data is cached per name and style, so each face is
						// loaded from its stream once per report.
						TTFont.HashKey key = new TTFont.HashKey(_font.Name, _font.Style);
						if (_report.TTFonts.ContainsKey(key))
						{
							_ttFont = _report.TTFonts[key];
						}
						else
						{
							_ttFont = new TTFont(_font.ToStream());
							_report.TTFonts.Add(key, _ttFont);
						}

						// The TrueType metrics are scaled by the point size. With size 12 and an
						// ascent of 0.9, the ascent becomes 10.8.
						_fontSize = _font.Size;
						_fontAscent = _fontSize * _ttFont.Ascent;
						_fontDescent = _fontSize * _ttFont.Descent;
						_fontHeight = _fontSize * _ttFont.Height;

						// When bold is requested but the loaded face is not bold, CharWidth widens
						// glyph widths by 15 percent.
						bool fontIsBold = (0 != (_font.Style & Obmevel.Graphics.FontStyle.Bold));
						bool codeIsBold = (0 != (_ttFont.Style & Obmevel.Graphics.FontStyle.Bold));
						if (fontIsBold && !codeIsBold)
						{
							_boldFactor = 1.15f;
						}
						else
						{
							_boldFactor = 1.0f;
						}
					}
					else
					{
						// With no font, CharWidth returns 0 and DrawString no longer advances the
						// cursor.
						_writer.Write((byte)Instruction.ResetFont);
						_ttFont = null;
					}
				}
			}
		}

		/// <summary>
		/// Текущие установки кисти рисования.
		/// </summary>
		/// <remarks>
		/// В качестве кисти могут использоваться объекты
		/// производных классов, а также <b>null</b>.
		/// В последнем случае будет отключено закрашивание объектов.
		/// </remarks>
		public Obmevel.Graphics.Brush Brush
		{
			get { return (_brush); }
			set
			{
				// Uses the same reference test and index scheme as Font. A null brush records
				// ResetBrush, which turns fills off.
				if ((object)_brush != (object)value)
				{
					_brush = value;
					if (_brush != null)
					{
						if (_report.BrushIndexes.ContainsKey(_brush))
						{
							_writer.Write((byte)Instruction.SetBrush);
							_writer.Write(_report.BrushIndexes[_brush]);
						}
						else
						{
							// The index is taken before adding, which keeps BrushIndexes in step
							// with Report.Brushes.
							int index = _report.BrushIndexes.Count;
							_report.BrushIndexes.Add(_brush, index);
							_report.Brushes.Add(_brush);

							_writer.Write((byte)Instruction.SetBrush);
							_writer.Write(index);
						}
					}
					else
					{
						_writer.Write((byte)Instruction.ResetBrush);
					}
				}
			}
		}

		/// <summary>
		/// Текущие установки пера рисования.
		/// </summary>
		/// <remarks>
		/// В качестве пера могут использоваться объекта
		/// производных классов, а также <b>null</b>.
		/// В последнем случае будет отключено прорисовывание контуров.
		/// </remarks>
		public Obmevel.Graphics.Pen Pen
		{
			get { return (_pen); }
			set
			{
				// Uses the same scheme as Brush. A null pen records ResetPen, which turns outlines
				// off.
				if ((object)_pen != (object)value)
				{
					_pen = value;
					if (_pen != null)
					{
						if (_report.PenIndexes.ContainsKey(_pen))
						{
							_writer.Write((byte)Instruction.SetPen);
							_writer.Write(_report.PenIndexes[_pen]);
						}
						else
						{
							int index = _report.PenIndexes.Count;
							_report.PenIndexes.Add(_pen, index);
							_report.Pens.Add(_pen);

							_writer.Write((byte)Instruction.SetPen);
							_writer.Write(index);
						}
					}
					else
					{
						_writer.Write((byte)Instruction.ResetPen);
					}
				}
			}
		}

		/// <summary>
		/// Размерности текущего шрифта рисования.
		/// </summary>
		public Obmevel.Graphics.FontMetrics FontMetrics
		{
			get
			{
				// Built on every call from the values cached when the font was set.
				return new Obmevel.Graphics.FontMetrics(_fontAscent, _fontDescent, _fontHeight);
			}
		}

		/// <summary>
		/// Получить текущую матрицу трансформации.
		/// </summary>
		/// <remarks>
		/// Данная матрица определяет смещение
		/// и вращение системы координат.
		/// Начальное значение - единичная матрица.
		/// </remarks>
		public Obmevel.Graphics.Matrix Transformation
		{
			// A copy is returned so callers cannot alter the canvas matrix that the recorded
			// Transform instructions describe.
			get { return (_matrix.Clone()); }
		}

		/// <summary>
		/// Открыта-ли текущая гиперссылка.
		/// </summary>
		public bool HyperlinkStarted { get { return (_hyperlinkStarted); } }

		/// <summary>
		/// Приостановлена-ли текущая гиперссылка.
		/// </summary>
		public bool HyperlinkPaused { get { return (_hyperlinkPaused); } }

		/// <summary>
		/// Позиция курсора вывода текста.
		/// </summary>
		public Obmevel.Graphics.Point TextPosition
		{
			get { return (new Obmevel.Graphics.Point(_posX, _posY));  }
			set
			{
				// The instruction is written even when the point equals the current position. Only
				// the local cursor update is filtered.
				if (value == null)
				{
					throw (new ArgumentNullException());
				}

				_writer.Write((byte)Instruction.SetTextPosition);
				_writer.Write(value.X);
				_writer.Write(value.Y);
				SetTextPosition(value.X, value.Y);
			}
		}

		/// <summary>
		/// Updates the cursor only when a coordinate moves by more than 0.01 after truncation to
		/// hundredths. Moving from 10.004 to 10.012 gives 1000 and 1001, so the move is ignored.
		/// </summary>
		void SetTextPosition(float x, float y)
		{
			int rx1 = (int)(_posX * 100);
			int rx2 = (int)(x * 100);
			int ry1 = (int)(_posY * 100);
			int ry2 = (int)(y * 100);
			if (Math.Abs(rx1 - rx2) > 1 || Math.Abs(ry1 - ry2) > 1)
			{
				_posX = x;
				_posY = y;
			}
		}

		/// <summary>
		/// Межсимвольное расстояние (кернинг).
		/// </summary>
		public float CharSpacing
		{
			get { return (_charSpacing); }
			set
			{
				// Uses an exact float comparison, and only a changed value is recorded.
				if (_charSpacing != value)
				{
					_charSpacing = value;
					_writer.Write((byte)Instruction.SetCharSpacing);
					_writer.Write(_charSpacing);
				}
			} 
		}

		/// <summary>
		/// Закрашивание области экрана по схеме "чет/нечет".
		/// </summary>
		/// <value>
		/// Если <b>true</b> то схема устанавливается "чет/нечет",
		/// в противном случае - "не ноль".
		/// Эти схемы закрашивания описаны в спецификации PDF.
		/// </value>
		public bool AlternateFill
		{
			get { return (_alternateFill); }
			set
			{
				if (_alternateFill != value)
				{
					_alternateFill = value;
					_writer.Write((byte)Instruction.SetAlternateFill);
					_writer.Write(_alternateFill);
				}
			}
		}

		/// <summary>
		/// Запомнить текущий прямоугольный буфер отсечения и установить значения заданного.
		/// </summary>
		/// <param name="x"> Координата X точки левого верхнего угла. </param>
		/// <param name="y"> Координата Y точки левого верхнего угла. </param>
		/// <param name="width"> Ширина прямоугольного буфера отсечения. </param>
		/// <param name="height"> Высота прямоугольного буфера отсечения. </param>
		public void SaveClip(float x, float y, float width, float height)
		{
			// The Clip instruction carries the rectangle. PushState then saves the font, brush,
			// pen, matrix, spacing and fill rule, but not the clip.
			_writer.Write((byte)Instruction.Clip);
			_writer.Write(x);
			_writer.Write(y);
			_writer.Write(width);
			_writer.Write(height);

			PushState();
		}

		/// <summary>
		/// Восстановить ранее сохраненный буфер отсечения.
		/// </summary>
		public void RestoreClip()
		{
			// With an empty stack nothing is recorded, so an unmatched restore has no effect.
			if (_states.Count > 0)
			{
				_writer.Write((byte)Instruction.ResetClip);
				PopState();
			}
		}

		/// <summary>
		/// Сохранить текущее состояние холста.
		/// </summary>
		public void SaveState()
		{
			_writer.Write((byte)Instruction.SaveState);
			PushState();
		}

		/// <summary>
		/// Восстановить состояние холста.
		/// </summary>
		public void RestoreState()
		{
			// Same guard as RestoreClip. Because both share one stack, this pops whichever save
			// came last.
			if (_states.Count > 0)
			{
				_writer.Write((byte)Instruction.RestoreState);
				PopState();
			}
		}

		void PushState()
		{
			// The matrix is cloned because Transform changes _matrix in place. Font, brush and pen
			// are kept by reference.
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
			// Restored through the setters, so a font, brush or pen that differs is recorded again
			// right after the restore opcode.
			this.Font = state.Font;
			this.Brush = state.Brush;
			this.Pen = state.Pen;
			// Matrix, spacing and fill rule are set directly and record nothing. After a restore,
			// the stream carries only the restore opcode for them.
			_matrix = state.Matrix;
			_charSpacing = state.CharSpacing;
			_alternateFill = state.AlternateFill;
		}

		/// <summary>
		/// Добавить трансформацию путем умножения матриц.
		/// </summary>
		/// <param name="matrix"> Добавляемая (прибавляемая) матрица трансформации. </param>
		/// <remarks>
		/// Матрица трансформации контролирует перемещение и вращение элементов макета.
		/// Трансформация прибавляется к предыдущей путем умножения матриц. Преобразования
		/// матриц добавляется в конец последовательности преобразований.
		/// </remarks>
		public void Transform(Obmevel.Graphics.Matrix matrix)
		{
			if (matrix == null)
			{
				throw (new ArgumentNullException("matrix"));
			}

			// Recorded before the local matrix is updated. The operand is the given matrix, not
			// the accumulated one.
			_writer.Write((byte)Instruction.Transform);
			_writer.Write(matrix);
			// Prepend applies the new matrix before the existing transformation, so the latest
			// call acts on coordinates first.
			_matrix.Multiply(matrix, Obmevel.Graphics.MatrixOrder.Prepend);
		}

		/// <summary>
		/// Переместить систему координат для следующего вывода.
		/// </summary>
		/// <param name="offsetX"> Смещение по оси X. </param>
		/// <param name="offsetY"> Смещение по оси Y. </param>
		/// <remarks>
		/// Фактически, данная операция прибавляет данное смещение
		/// к текущей матрице трансформации.
		/// </remarks>
		public void Translate(float offsetX, float offsetY)
		{
			Obmevel.Graphics.Matrix matrix = new Obmevel.Graphics.Matrix();
			// Translate, Rotate, Scale, Shear and Skew each build a fresh matrix and go through
			// Transform so that the change is recorded.
			matrix.Translate(offsetX, offsetY, Obmevel.Graphics.MatrixOrder.Prepend);
			this.Transform(matrix);
		}

		/// <summary>
		/// Повернуть систему координат для следующего вывода.
		/// </summary>
		/// <param name="centerX"> Координата X центра. </param>
		/// <param name="centerY"> Координата Y центра. </param>
		/// <param name="angle"> Угол поворота в градусах. </param>
		/// <remarks>
		/// Фактически, данная операция прибавляет данный угол поворота к текущей матрице трансформации.
		/// </remarks>
		public void Rotate(float centerX, float centerY, float angle)
		{
			Obmevel.Graphics.Matrix matrix = new Obmevel.Graphics.Matrix();
			matrix.RotateAt(angle, new Obmevel.Graphics.Point(centerX, centerY), Obmevel.Graphics.MatrixOrder.Prepend);
			this.Transform(matrix);
		}

		/// <summary>
		/// Масштабировать систему координат для следующего вывода.
		/// </summary>
		/// <param name="scaleX"> Коэффициент масштабирования по оси X. </param>
		/// <param name="scaleY"> Коэффициент масштабирования по оси Y. </param>
		public void Scale(float scaleX, float scaleY)
		{
			Obmevel.Graphics.Matrix matrix = new Obmevel.Graphics.Matrix();
			matrix.Scale(scaleX, scaleY, Obmevel.Graphics.MatrixOrder.Prepend);
			this.Transform(matrix);
		}

		/// <summary>
		/// Сдвинуть систему координат для следующего вывода.
		/// </summary>
		/// <param name="shearX"> Сдвиг по оси X. </param>
		/// <param name="shearY"> Сдвиг по оси Y. </param>
		public void Shear(float shearX, float shearY)
		{
			Obmevel.Graphics.Matrix matrix = new Obmevel.Graphics.Matrix();
			matrix.Shear(shearX, shearY, Obmevel.Graphics.MatrixOrder.Prepend);
			this.Transform(matrix);
		}

		/// <summary>
		/// Наклонить систему координат для следующего вывода.
		/// </summary>
		/// <param name="skewX"> Коэффициент наклона по оси X. </param>
		/// <param name="skewY"> Коэффициент наклона по оси Y. </param>
		public void Skew(float skewX, float skewY)
		{
			Obmevel.Graphics.Matrix matrix = new Obmevel.Graphics.Matrix();
			matrix.Skew(skewX, skewY, Obmevel.Graphics.MatrixOrder.Prepend);
			this.Transform(matrix);
		}

		/// <summary>
		/// Начать гиперссылку в альтернативной области,
		/// например в адресной строке браузера.
		/// </summary>
		/// <param name="reference"> Адрес, связанный с данной гиперссылкой. </param>
		/// <remarks>
		/// Если методом <see cref="EndHyperlink"/> не указать свои границы
		/// гиперссылки, то она начнется и завершится в месте
		/// вызова данного метода.
		/// </remarks>
		public void StartHyperlink(string reference)
		{
			// A null reference records nothing and leaves HyperlinkStarted unchanged.
			if (reference != null)
			{
				_writer.Write((byte)Instruction.Anchor);
				_writer.Write(reference);
				_hyperlinkStarted = true;
			}
		}

		/// <summary>
		/// Начать гиперссылку в определенной точке внутри заданного документа.
		/// </summary>
		/// <param name="pageIndex"> Индекс страницы документа. </param>
		/// <param name="x"> Координата X точки вывода области гиперссылки. </param>
		/// <param name="y"> Координата Y точки вывода области гиперссылки. </param>
		/// <remarks>
		/// Если методом <see cref="EndHyperlink"/> не указать свои границы
		/// гиперссылки, то она начнется и завершится в месте вызова данного метода.
		/// </remarks>
		public void StartHyperlink(int pageIndex, float x, float y)
		{
			// Page anchors are recorded unconditionally; pageIndex is not checked here.
			_writer.Write((byte)Instruction.PageAnchor);
			_writer.Write(pageIndex);
			_writer.Write(x);
			_writer.Write(y);
			_hyperlinkStarted = true;
		}

		/// <summary>
		/// Приостановить текущую гиперссылку.
		/// </summary>
		public void PauseHyperlink()
		{
			// Pause and resume are recorded whether or not a hyperlink was started.
			_writer.Write((byte)Instruction.PauseAnchor);
			_hyperlinkPaused = true;
		}

		/// <summary>
		/// Возобновить текущую гиперссылку.
		/// </summary>
		public void ResumeHyperlink()
		{
			_writer.Write((byte)Instruction.ResumeAnchor);
			_hyperlinkPaused = false;
		}

		/// <summary>
		/// Завершить текущую гиперссылку.
		/// </summary>
		/// <remarks>
		/// Границы гиперссылки будут определеться из будущего вызова метода <see cref="DrawString(string)"/>.
		/// </remarks>
		public void EndHyperlink()
		{
			// Ends either kind of anchor. It is recorded even when no hyperlink was started.
			_writer.Write((byte)Instruction.EndAnchor);
			_hyperlinkStarted = false;
		}

		/// <summary>
		/// Задать ограничивающий прямоугольник текущей гиперссылки.
		/// </summary>
		/// <param name="x"> Координата X точки левого верхнего угла альтернативной области. </param>
		/// <param name="y"> Координата Y точки левого верхнего угла альтернативной области. </param>
		/// <param name="width"> Ширина альтернативной области. </param>
		/// <param name="height"> Высота альтернативной области. </param>
		public void HyperlinkArea(float x, float y, float width, float height)
		{
			_writer.Write((byte)Instruction.HyperlinkArea);
			_writer.Write(x);
			_writer.Write(y);
			_writer.Write(width);
			_writer.Write(height);
		}

		/// <summary>
		/// Ширина заданного символа в текущем шрифте.
		/// </summary>
		/// <param name="ch"> Символ. </param>
		public float CharWidth(char ch)
		{
			// Width is the size times the bold factor times the glyph width in thousandths, plus
			// char spacing. Size 10, factor 1.15 and glyph 500 give 5.75 plus spacing. Without a
			// font the result is 0, and no spacing is added.
			return ((_ttFont != null)
				? _fontSize * _boldFactor * _ttFont.GlyphWidth(ch) / 1000f + _charSpacing
				: (0));
		}

		/// <summary>
		/// Ширина заданного текста в текущем шрифте.
		/// </summary>
		/// <param name="text"> Текст. </param>
		public float StringWidth(string text)
		{
			float res = 0;

			for (int i = 0, length = text.Length; i < length; i++)
			{
				char ch = text[i];
				// Control characters below 32, such as tab or newline, are measured as a space.
				if (ch < 32)
				{
					ch = Char.Parse(" ");
				}
				res += CharWidth(ch);
			}

			return (res);
		}

		/// <summary>
		/// Вывести текст в текущей точке и перейти на следующую позицию.
		/// </summary>
		/// <param name="text"> Выводимый текст. </param>
		public void DrawString(string text)
		{
			// Draws at the cursor, which earlier DrawString and DrawSpacing calls have advanced.
			this.DrawString(_posX, _posY, text);
		}

		/// <summary>
		/// Вывести текст в заданной точке и перейти на следующую позицию.
		/// </summary>
		/// <param name="x"> Координата X позиции вывода. </param>
		/// <param name="y"> Координата Y позиции вывода. </param>
		/// <param name="text"> Выводимый текст. </param>
		public void DrawString(float x, float y, string text)
		{
			if (text == null)
			{
				throw new ArgumentNullException("text");
			}

			// The string is recorded even when no font is set. Only the cursor advance depends on
			// the font.
			_writer.Write((byte)Instruction.String);
			_writer.Write(x);
			_writer.Write(y);
			_writer.Write(text);
			// Moves the cursor to the start point first, within the 0.01 tolerance, so a call
			// without a font leaves it at x, y.
			this.SetTextPosition(x, y);

			if (_ttFont == null)
			{	// Не был установлен шрифт рисования...
				return;
			}

			float width = this.StringWidth(text);
			// With a font, the cursor ends right after the text. x of 10 and a width of 25 leave
			// it at 35, with y unchanged.
			_posX = x + width;
			_posY = y;
		}

		/// <summary>
		/// Вывести пустую область после текущей позиции.
		/// </summary>
		/// <param name="width"> Ширина области. </param>
		public void DrawSpacing(float width)
		{
			// Advances X only, and works without a font.
			_writer.Write((byte)Instruction.Spacing);
			_writer.Write(width);
			_posX += width;
		}

		/// <summary>
		/// Нарисовать прямоугольник.
		/// </summary>
		/// <param name="x"> Координата X точки левого верхнего угла. </param>
		/// <param name="y"> Координата Y точки левого верхнего угла. </param>
		/// <param name="width"> Ширина прямоугольника. </param>
		/// <param name="height"> Высота прямоугольника. </param>
		/// <remarks>
		/// Для установки региона заполнения используйте <see cref="Brush"/>.
		/// Для установки контура используйте <see cref="Pen"/>.
		/// </remarks>
		public void DrawRectangle(float x, float y, float width, float height)
		{
			// The overloads without a mode use Stroke; the Fill and Clip variants pass their own
			// mode.
			this.DrawRectangle(x, y, width, height, Obmevel.Graphics.PaintMode.Stroke);
		}

		/// <summary>
		/// Нарисовать закрашенный прямоугольник.
		/// </summary>
		/// <param name="x"> Координата X точки левого верхнего угла. </param>
		/// <param name="y"> Координата Y точки левого верхнего угла. </param>
		/// <param name="width"> Ширина прямоугольника. </param>
		/// <param name="height"> Высота прямоугольника. </param>
		/// <remarks>
		/// Для установки региона заполнения используйте <see cref="Brush"/>.
		/// </remarks>
		public void FillRectangle(float x, float y, float width, float height)
		{
			this.DrawRectangle(x, y, width, height, Obmevel.Graphics.PaintMode.Fill);
		}

		/// <summary>
		/// Задать область обрезки.
		/// </summary>
		/// <param name="x"> Координата X точки левого верхнего угла. </param>
		/// <param name="y"> Координата Y точки левого верхнего угла. </param>
		/// <param name="width"> Ширина прямоугольника. </param>
		/// <param name="height"> Высота прямоугольника. </param>
		public void ClipRectangle(float x, float y, float width, float height)
		{
			this.DrawRectangle(x, y, width, height, Obmevel.Graphics.PaintMode.Clip);
		}

		/// <summary>
		/// Нарисовать прямоугольник в заданном режиме.
		/// </summary>
		/// <param name="x"> Координата X точки левого верхнего угла. </param>
		/// <param name="y"> Координата Y точки левого верхнего угла. </param>
		/// <param name="width"> Ширина прямоугольника. </param>
		/// <param name="height"> Высота прямоугольника. </param>
		/// <param name="mode"> Режим отрисовки прямоугольника. </param>
		/// <remarks>
		/// Для установки региона заполнения используйте <see cref="Brush"/>.
		/// Для установки контура используйте <see cref="Pen"/>.
		/// </remarks>
		public void DrawRectangle(float x, float y, float width, float height, Obmevel.Graphics.PaintMode mode)
		{
			_writer.Write((byte)Instruction.Rectangle);
			_writer.Write(x);
			_writer.Write(y);
			_writer.Write(width);
			_writer.Write(height);
			// The mode is recorded as one byte after the geometry.
			_writer.Write((byte)mode);
		}

		/// <summary>
		/// Нарисовать закругленный прямоугольник.
		/// </summary>
		/// <param name="x"> Координата X точки левого верхнего угла. </param>
		/// <param name="y"> Координата Y точки левого верхнего угла. </param>
		/// <param name="width"> Ширина прямоугольника. </param>
		/// <param name="height"> Высота прямоугольника. </param>
		/// <param name="ew"> Ширина элипса углов. </param>
		/// <param name="eh"> Высота элипса углов. </param>
		/// <remarks>
		/// Для установки региона заполнения используйте <see cref="Brush"/>.
		/// Для установки контура используйте <see cref="Pen"/>.
		/// </remarks>
		public void DrawRoundRect(float x, float y, float width, float height, float ew, float eh)
		{
			this.DrawRoundRect(x, y, width, height, ew, eh, Obmevel.Graphics.PaintMode.Stroke);
		}

		/// <summary>
		/// Нарисовать закрашенный закругленный прямоугольник.
		/// </summary>
		/// <param name="x"> Координата X точки левого верхнего угла. </param>
		/// <param name="y"> Координата Y точки левого верхнего угла. </param>
		/// <param name="width"> Ширина прямоугольника. </param>
		/// <param name="height"> Высота прямоугольника. </param>
		/// <param name="ew"> Ширина элипса углов. </param>
		/// <param name="eh"> Высота элипса углов. </param>
		/// <remarks>
		/// Для установки региона заполнения используйте <see cref="Brush"/>.
		/// </remarks>
		public void FillRoundRect(float x, float y, float width, float height, float ew, float eh)
		{
			this.DrawRoundRect(x, y, width, height, ew, eh, Obmevel.Graphics.PaintMode.Fill);
		}

		/// <summary>
		/// Задать закругленную область обрезки.
		/// </summary>
		/// <param name="x"> Координата X точки левого верхнего угла. </param>
		/// <param name="y"> Координата Y точки левого верхнего угла. </param>
		/// <param name="width"> Ширина прямоугольника. </param>
		/// <param name="height"> Высота прямоугольника. </param>
		/// <param name="ew"> Ширина элипса углов. </param>
		/// <param name="eh"> Высота элипса углов. </param>
		public void ClipRoundRect(float x, float y, float width, float height, float ew, float eh)
		{
			this.DrawRoundRect(x, y, width, height, ew, eh, Obmevel.Graphics.PaintMode.Clip);
		}

		/// <summary>
		/// Нарисовать закругленный прямоугольник в заданном режиме.
		/// </summary>
		/// <param name="x"> Координата X точки левого верхнего угла. </param>
		/// <param name="y"> Координата Y точки левого верхнего угла. </param>
		/// <param name="width"> Ширина прямоугольника. </param>
		/// <param name="height"> Высота прямоугольника. </param>
		/// <param name="ew"> Ширина элипса углов. </param>
		/// <param name="eh"> Высота элипса углов. </param>
		/// <param name="mode"> Режим отрисовки прямоугольника. </param>
		/// <remarks>
		/// Для установки региона заполнения используйте <see cref="Brush"/>.
		/// Для установки контура используйте <see cref="Pen"/>.
		/// </remarks>
		public void DrawRoundRect(float x, float y, float width, float height, float ew, float eh, Obmevel.Graphics.PaintMode mode)
		{
			_writer.Write((byte)Instruction.RoundRect);
			_writer.Write(x);
			_writer.Write(y);
			_writer.Write(width);
			_writer.Write(height);
			_writer.Write(ew);
			_writer.Write(eh);
			_writer.Write((byte)mode);
		}

		/// <summary>
		/// Нарисовать линию.
		/// </summary>
		/// <param name="x1"> Координата X первого конца линии. </param>
		/// <param name="y1"> Координата Y первого конца линии. </param>
		/// <param name="x2"> Координата X второго конца линии. </param>
		/// <param name="y2"> Координата Y второго конца линии. </param>
		/// <remarks>
		/// Для установки контура используйте <see cref="Pen"/>.
		/// </remarks>
		public void DrawLine(float x1, float y1, float x2, float y2)
		{
			_writer.Write((byte)Instruction.Line);
			_writer.Write(x1);
			_writer.Write(y1);
			_writer.Write(x2);
			_writer.Write(y2);
		}

		/// <summary>
		/// Нарисовать линии, соединяющие заданные точки.
		/// </summary>
		/// <param name="points"> Координаты точек. </param>
		/// <remarks>
		/// Для установки контура используйте <see cref="Pen"/>.
		/// </remarks>
		public void DrawLines(Obmevel.Graphics.Point[] points)
		{
			if (points == null)
			{
				throw (new ArgumentNullException("points"));
			}

			// A polyline needs at least two points.
			if (points.Length < 2)
			{
				throw (new ArgumentOutOfRangeException("points", "[2, ...]"));
			}

			_writer.Write((byte)Instruction.Lines);
			_writer.Write(points);
		}

		/// <summary>
		/// Нарисовать полигон.
		/// </summary>
		/// <param name="points"> Координаты вершин полигона. </param>
		/// <remarks>
		/// Для установки региона заполнения используйте <see cref="Brush"/>.
		/// Для установки контура используйте <see cref="Pen"/>.
		/// </remarks>
		public void DrawPolygon(Obmevel.Graphics.Point[] points)
		{
			this.DrawPolygon(points, Obmevel.Graphics.PaintMode.Stroke);
		}

		/// <summary>
		/// Нарисовать закрашенный полигон.
		/// </summary>
		/// <param name="points"> Координаты вершин полигона. </param>
		/// <remarks>
		/// Для установки региона заполнения используйте <see cref="Brush"/>.
		/// </remarks>
		public void FillPolygon(Obmevel.Graphics.Point[] points)
		{
			this.DrawPolygon(points, Obmevel.Graphics.PaintMode.Fill);
		}

		/// <summary>
		/// Задать полигональную область обрезки.
		/// </summary>
		/// <param name="points"> Координаты вершин полигона. </param>
		public void ClipPolygon(Obmevel.Graphics.Point[] points)
		{
			this.DrawPolygon(points, Obmevel.Graphics.PaintMode.Clip);
		}

		/// <summary>
		/// Нарисовать полигон в заданном режиме.
		/// </summary>
		/// <param name="points"> Координаты вершин полигона. </param>
		/// <param name="mode"> Режим отрисовки полигона. </param>
		/// <remarks>
		/// Для установки региона заполнения используйте <see cref="Brush"/>.
		/// Для установки контура используйте <see cref="Pen"/>.
		/// </remarks>
		public void DrawPolygon(Obmevel.Graphics.Point[] points, Obmevel.Graphics.PaintMode mode)
		{
			if (points == null)
			{
				throw (new ArgumentNullException("points"));
			}

			// A polygon needs at least three vertices.
			if (points.Length < 3)
			{
				throw (new ArgumentOutOfRangeException("points", "[3, ...]"));
			}
			
			_writer.Write((byte)Instruction.Polygon);
			_writer.Write(points);
			_writer.Write((byte)mode);
		}

		/// <summary>
		/// Нарисовать элипс.
		/// </summary>
		/// <param name="x"> Координата X точки левого верхнего угла. </param>
		/// <param name="y"> Координата Y точки левого верхнего угла. </param>
		/// <param name="width"> Ширина элипса. </param>
		/// <param name="height"> Высота элипса. </param>
		/// <remarks>
		/// Для установки региона заполнения используйте <see cref="Brush"/>.
		/// Для установки контура используйте <see cref="Pen"/>.
		/// </remarks>
		public void DrawEllipse(float x, float y, float width, float height)
		{
			this.DrawEllipse(x, y, width, height, Obmevel.Graphics.PaintMode.Stroke);
		}

		/// <summary>
		/// Нарисовать закрашенный элипс.
		/// </summary>
		/// <param name="x"> Координата X точки левого верхнего угла. </param>
		/// <param name="y"> Координата Y точки левого верхнего угла. </param>
		/// <param name="width"> Ширина элипса. </param>
		/// <param name="height"> Высота элипса. </param>
		/// <remarks>
		/// Для установки региона заполнения используйте <see cref="Brush"/>.
		/// </remarks>
		public void FillEllipse(float x, float y, float width, float height)
		{
			this.DrawEllipse(x, y, width, height, Obmevel.Graphics.PaintMode.Fill);
		}

		/// <summary>
		/// Задать эллиптическую область обрезки.
		/// </summary>
		/// <param name="x"> Координата X точки левого верхнего угла. </param>
		/// <param name="y"> Координата Y точки левого верхнего угла. </param>
		/// <param name="width"> Ширина элипса. </param>
		/// <param name="height"> Высота элипса. </param>
		public void ClipEllipse(float x, float y, float width, float height)
		{
			this.DrawEllipse(x, y, width, height, Obmevel.Graphics.PaintMode.Clip);
		}

		/// <summary>
		/// Нарисовать элипс в заданном режиме.
		/// </summary>
		/// <param name="x"> Координата X точки левого верхнего угла. </param>
		/// <param name="y"> Координата Y точки левого верхнего угла. </param>
		/// <param name="width"> Ширина элипса. </param>
		/// <param name="height"> Высота элипса. </param>
		/// <param name="mode"> Режим отрисовки элипса. </param>
		/// <remarks>
		/// Для установки региона заполнения используйте <see cref="Brush"/>.
		/// Для установки контура используйте <see cref="Pen"/>.
		/// </remarks>
		public void DrawEllipse(float x, float y, float width, float height, Obmevel.Graphics.PaintMode mode)
		{
			_writer.Write((byte)Instruction.Ellipse);
			_writer.Write(x);
			_writer.Write(y);
			_writer.Write(width);
			_writer.Write(height);
			_writer.Write((byte)mode);
		}

		/// <summary>
		/// Нарисовать дугу.
		/// </summary>
		/// <param name="x"> Координата X точки левого верхнего угла. </param>
		/// <param name="y"> Координата Y точки левого верхнего угла. </param>
		/// <param name="width"> Ширина зоны элипса дуги. </param>
		/// <param name="height"> Высота зоны элипса дуги. </param>
		/// <param name="startAngle"> Угол, под которым начинается дуга. </param>
		/// <param name="endAngle"> Угол, под которым закнчивается дуга. </param>
		/// <remarks>
		/// Для установки региона заполнения используйте <see cref="Brush"/>.
		/// Для установки контура используйте <see cref="Pen"/>.
		/// </remarks>
		public void DrawArc(float x, float y, float width, float height, float startAngle, float endAngle)
		{
			this.DrawArc(x, y, width, height, startAngle, endAngle, Obmevel.Graphics.PaintMode.Stroke);
		}

		/// <summary>
		/// Нарисовать закрашенную дугу.
		/// </summary>
		/// <param name="x"> Координата X точки левого верхнего угла. </param>
		/// <param name="y"> Координата Y точки левого верхнего угла. </param>
		/// <param name="width"> Ширина зоны элипса дуги. </param>
		/// <param name="height"> Высота зоны элипса дуги. </param>
		/// <param name="startAngle"> Угол, под которым начинается дуга. </param>
		/// <param name="endAngle"> Угол, под которым заканчивается дуга. </param>
		/// <remarks>
		/// Для установки региона заполнения используйте <see cref="Brush"/>.
		/// </remarks>
		public void FillArc(float x, float y, float width, float height, float startAngle, float endAngle)
		{
			this.DrawArc(x, y, width, height, startAngle, endAngle, Obmevel.Graphics.PaintMode.Fill);
		}

		/// <summary>
		/// Задать область обрезки в виде дуги.
		/// </summary>
		/// <param name="x"> Координата X точки левого верхнего угла. </param>
		/// <param name="y"> Координата Y точки левого верхнего угла. </param>
		/// <param name="width"> Ширина зоны элипса дуги. </param>
		/// <param name="height"> Высота зоны элипса дуги. </param>
		/// <param name="startAngle"> Угол, под которым начинается дуга. </param>
		/// <param name="endAngle"> Угол, под которым заканчивается дуга. </param>
		public void ClipArc(float x, float y, float width, float height, float startAngle, float endAngle)
		{
			this.DrawArc(x, y, width, height, startAngle, endAngle, Obmevel.Graphics.PaintMode.Clip);
		}

		/// <summary>
		/// Нарисовать дугу в заданном режиме.
		/// </summary>
		/// <param name="x"> Координата X точки левого верхнего угла. </param>
		/// <param name="y"> Координата Y точки левого верхнего угла. </param>
		/// <param name="width"> Ширина зоны элипса дуги. </param>
		/// <param name="height"> Высота зоны элипса дуги. </param>
		/// <param name="startAngle"> Угол, под которым начинается дуга. </param>
		/// <param name="endAngle"> Угол, под которым заканчивается дуга. </param>
		/// <param name="mode"> Режим отрисовки дуги. </param>
		/// <remarks>
		/// Для установки региона заполнения используйте <see cref="Brush"/>.
		/// Для установки контура используйте <see cref="Pen"/>.
		/// </remarks>
		public void DrawArc(float x, float y, float width, float height, float startAngle, float endAngle, Obmevel.Graphics.PaintMode mode)
		{
			_writer.Write((byte)Instruction.Arc);
			_writer.Write(x);
			_writer.Write(y);
			_writer.Write(width);
			_writer.Write(height);
			_writer.Write(startAngle);
			_writer.Write(endAngle);
			_writer.Write((byte)mode);
		}

		/// <summary>
		/// Нарисовать сектор кругового сегмента.
		/// </summary>
		/// <param name="x"> Координата X точки левого верхнего угла. </param>
		/// <param name="y"> Координата Y точки левого верхнего угла. </param>
		/// <param name="width"> Ширина зоны элипса дуги. </param>
		/// <param name="height"> Высота зоны элипса дуги. </param>
		/// <param name="startAngle"> Угол, под которым начинается дуга. </param>
		/// <param name="endAngle"> Угол, под которым заканчивается дуга. </param>
		/// <remarks>
		/// Для установки региона заполнения используйте <see cref="Brush"/>.
		/// Для установки контура используйте <see cref="Pen"/>.
		/// </remarks>
		public void DrawPie(float x, float y, float width, float height, float startAngle, float endAngle)
		{
			this.DrawPie(x, y, width, height, startAngle, endAngle, Obmevel.Graphics.PaintMode.Stroke);
		}

		/// <summary>
		/// Нарисовать закрашенный сектор кругового сегмента.
		/// </summary>
		/// <param name="x"> Координата X точки левого верхнего угла. </param>
		/// <param name="y"> Координата Y точки левого верхнего угла. </param>
		/// <param name="width"> Ширина зоны элипса дуги. </param>
		/// <param name="height"> Высота зоны элипса дуги. </param>
		/// <param name="startAngle"> Угол, под которым начинается дуга. </param>
		/// <param name="endAngle"> Угол, под которым заканчивается дуга. </param>
		/// <remarks>
		/// Для установки региона заполнения используйте <see cref="Brush"/>.
		/// </remarks>
		public void FillPie(float x, float y, float width, float height, float startAngle, float endAngle)
		{
			this.DrawPie(x, y, width, height, startAngle, endAngle, Obmevel.Graphics.PaintMode.Fill);
		}

		/// <summary>
		/// Задать область обрезки в виде сегмента.
		/// </summary>
		/// <param name="x"> Координата X точки левого верхнего угла. </param>
		/// <param name="y"> Координата Y точки левого верхнего угла. </param>
		/// <param name="width"> Ширина зоны элипса дуги. </param>
		/// <param name="height"> Высота зоны элипса дуги. </param>
		/// <param name="startAngle"> Угол, под которым начинается дуга. </param>
		/// <param name="endAngle"> Угол, под которым заканчивается дуга. </param>
		public void ClipPie(float x, float y, float width, float height, float startAngle, float endAngle)
		{
			this.DrawPie(x, y, width, height, startAngle, endAngle, Obmevel.Graphics.PaintMode.Clip);
		}

		/// <summary>
		/// Нарисовать сектор кругового сегмента.
		/// </summary>
		/// <param name="x"> Координата X точки левого верхнего угла. </param>
		/// <param name="y"> Координата Y точки левого верхнего угла. </param>
		/// <param name="width"> Ширина зоны элипса дуги. </param>
		/// <param name="height"> Высота зоны элипса дуги. </param>
		/// <param name="startAngle"> Угол, под которым начинается дуга. </param>
		/// <param name="endAngle"> Угол, под которым заканчивается дуга. </param>
		/// <param name="mode"> Режим отрисовки сектора. </param>
		/// <remarks>
		/// Для установки региона заполнения используйте <see cref="Brush"/>.
		/// Для установки контура используйте <see cref="Pen"/>.
		/// </remarks>
		public void DrawPie(float x, float y, float width, float height, float startAngle, float endAngle, Obmevel.Graphics.PaintMode mode)
		{
			_writer.Write((byte)Instruction.Pie);
			_writer.Write(x);
			_writer.Write(y);
			_writer.Write(width);
			_writer.Write(height);
			_writer.Write(startAngle);
			_writer.Write(endAngle);
			_writer.Write((byte)mode);
		}

		/// <summary>
		/// Нарисовать сектор круга.
		/// </summary>
		/// <param name="x"> Координата X точки левого верхнего угла. </param>
		/// <param name="y"> Координата Y точки левого верхнего угла. </param>
		/// <param name="width"> Ширина зоны элипса дуги. </param>
		/// <param name="height"> Высота зоны элипса дуги. </param>
		/// <param name="startAngle"> Угол, под которым начинается дуга. </param>
		/// <param name="endAngle"> Угол, под которым заканчивается дуга. </param>
		/// <remarks>
		/// Для установки региона заполнения используйте <see cref="Brush"/>.
		/// Для установки контура используйте <see cref="Pen"/>.
		/// </remarks>
		public void DrawChord(float x, float y, float width, float height, float startAngle, float endAngle)
		{
			this.DrawChord(x, y, width, height, startAngle, endAngle, Obmevel.Graphics.PaintMode.Stroke);
		}

		/// <summary>
		/// Нарисовать закрашенный сектор круга.
		/// </summary>
		/// <param name="x"> Координата X точки левого верхнего угла. </param>
		/// <param name="y"> Координата Y точки левого верхнего угла. </param>
		/// <param name="width"> Ширина зоны элипса дуги. </param>
		/// <param name="height"> Высота зоны элипса дуги. </param>
		/// <param name="startAngle"> Угол, под которым начинается дуга. </param>
		/// <param name="endAngle"> Угол, под которым заканчивается дуга. </param>
		/// <remarks>
		/// Для установки региона заполнения используйте <see cref="Brush"/>.
		/// </remarks>
		public void FillChord(float x, float y, float width, float height, float startAngle, float endAngle)
		{
			this.DrawChord(x, y, width, height, startAngle, endAngle, Obmevel.Graphics.PaintMode.Fill);
		}

		/// <summary>
		/// Задать область обрезки в виде сегмента круга.
		/// </summary>
		/// <param name="x"> Координата X точки левого верхнего угла. </param>
		/// <param name="y"> Координата Y точки левого верхнего угла. </param>
		/// <param name="width"> Ширина зоны элипса дуги. </param>
		/// <param name="height"> Высота зоны элипса дуги. </param>
		/// <param name="startAngle"> Угол, под которым начинается дуга. </param>
		/// <param name="endAngle"> Угол, под которым заканчивается дуга. </param>
		public void ClipChord(float x, float y, float width, float height, float startAngle, float endAngle)
		{
			this.DrawChord(x, y, width, height, startAngle, endAngle, Obmevel.Graphics.PaintMode.Clip);
		}

		/// <summary>
		/// Нарисовать сектор круга.
		/// </summary>
		/// <param name="x"> Координата X точки левого верхнего угла. </param>
		/// <param name="y"> Координата Y точки левого верхнего угла. </param>
		/// <param name="width"> Ширина зоны элипса дуги. </param>
		/// <param name="height"> Высота зоны элипса дуги. </param>
		/// <param name="startAngle"> Угол, под которым начинается дуга. </param>
		/// <param name="endAngle"> Угол, под которым заканчивается дуга. </param>
		/// <param name="mode"> Режим отрисовки сектора. </param>
		/// <remarks>
		/// Для установки региона заполнения используйте <see cref="Brush"/>.
		/// Для установки контура используйте <see cref="Pen"/>.
		/// </remarks>
		public void DrawChord(float x, float y, float width, float height, float startAngle, float endAngle, Obmevel.Graphics.PaintMode mode)
		{
			_writer.Write((byte)Instruction.Chord);
			_writer.Write(x);
			_writer.Write(y);
			_writer.Write(width);
			_writer.Write(height);
			_writer.Write(startAngle);
			_writer.Write(endAngle);
			_writer.Write((byte)mode);
		}

		/// <summary>
		/// Нарисовать кривую.
		/// </summary>
		/// <param name="points"> Координаты вершин кривой. </param>
		/// <param name="tension"> Показатель напряженности кривой. </param>
		/// <remarks>
		/// Для установки контура используйте <see cref="Pen"/>.
		/// </remarks>
		public void DrawCurve(Obmevel.Graphics.Point[] points, float tension)
		{
			if (points == null)
			{
				throw (new ArgumentNullException("points"));
			}

			// A curve needs at least four points; closed curves use the same limit.
			if (points.Length < 4)
			{
				throw (new ArgumentOutOfRangeException("points", "[4, ...]"));
			}

			_writer.Write((byte)Instruction.Curve);
			_writer.Write(points);
			_writer.Write(tension);
		}

		/// <summary>
		/// Нарисовать замкнутую кривую.
		/// </summary>
		/// <param name="points"> Координаты вершин кривой. </param>
		/// <param name="tension"> Показатель напряженности кривой. </param>
		/// <remarks>
		/// Для установки региона заполнения используйте <see cref="Brush"/>.
		/// Для установки контура используйте <see cref="Pen"/>.
		/// </remarks>
		public void DrawClosedCurve(Obmevel.Graphics.Point[] points, float tension)
		{
			this.DrawClosedCurve(points, tension, Obmevel.Graphics.PaintMode.Stroke);
		}

		/// <summary>
		/// Нарисовать закрашенную замкнутую кривую.
		/// </summary>
		/// <param name="points"> Координаты вершин кривой. </param>
		/// <param name="tension"> Показатель напряженности кривой. </param>
		/// <remarks>
		/// Для установки региона заполнения используйте <see cref="Brush"/>.
		/// </remarks>
		public void FillClosedCurve(Obmevel.Graphics.Point[] points, float tension)
		{
			this.DrawClosedCurve(points, tension, Obmevel.Graphics.PaintMode.Fill);
		}

		/// <summary>
		/// Задать замкнутую кривую области обрезки.
		/// </summary>
		/// <param name="points"> Координаты вершин кривой. </param>
		/// <param name="tension"> Показатель напряженности кривой. </param>
		public void ClipClosedCurve(Obmevel.Graphics.Point[] points, float tension)
		{
			this.DrawClosedCurve(points, tension, Obmevel.Graphics.PaintMode.Clip);
		}

		/// <summary>
		/// Нарисовать замкнутую кривую в заданном режиме.
		/// </summary>
		/// <param name="points"> Координаты вершин кривой. </param>
		/// <param name="tension"> Показатель напряженности кривой. </param>
		/// <param name="mode"> Режим отрисовки кривой. </param>
		/// <remarks>
		/// Для установки региона заполнения используйте <see cref="Brush"/>.
		/// Для установки контура используйте <see cref="Pen"/>.
		/// </remarks>
		public void DrawClosedCurve(Obmevel.Graphics.Point[] points, float tension, Obmevel.Graphics.PaintMode mode)
		{
			if (points == null)
			{
				throw (new ArgumentNullException("points"));
			}

			if (points.Length < 4)
			{
				throw (new ArgumentOutOfRangeException("points", "[4, ...]"));
			}
			
			_writer.Write((byte)Instruction.ClosedCurve);
			_writer.Write(points);
			_writer.Write(tension);
			_writer.Write((byte)mode);
		}

		/// <summary>
		/// Нарисовать кривую Безье.
		/// </summary>
		/// <param name="x1"> Координата X первой начальной точки. </param>
		/// <param name="y1"> Координата Y первой начальной точки. </param>
		/// <param name="x2"> Координата X второй начальной точки. </param>
		/// <param name="y2"> Координата Y второй начальной точки. </param>
		/// <param name="x3"> Координата X первой конечной точки. </param>
		/// <param name="y3"> Координата Y первой конечной точки. </param>
		/// <param name="x4"> Координата X второй конечной точки. </param>
		/// <param name="y4"> Координата Y второй конечной точки. </param>
		/// <remarks>
		/// Для установки контура используйте <see cref="Pen"/>.
		/// </remarks>
		public void DrawBezier(float x1, float y1, float x2, float y2, float x3, float y3, float x4, float y4)
		{
			_writer.Write((byte)Instruction.Bezier);
			_writer.Write(x1);
			_writer.Write(y1);
			_writer.Write(x2);
			_writer.Write(y2);
			_writer.Write(x3);
			_writer.Write(y3);
			_writer.Write(x4);
			_writer.Write(y4);
		}

		/// <summary>
		/// Нарисовать последовательность кривых Безье.
		/// </summary>
		/// <param name="points"> Координаты вершин последовательностей кривых. </param>
		/// <remarks>
		/// Для установки контура используйте <see cref="Pen"/>.
		/// </remarks>
		public void DrawBeziers(Obmevel.Graphics.Point[] points)
		{
			if (points == null)
			{
				throw (new ArgumentNullException("points"));
			}

			int count = points.Length;
			// A Bezier chain is one start point plus three per segment. 4, 7 or 10 points pass; 5
			// or 6 do not.
			if (count < 4 || (count - 1) % 3 != 0)
			{
				throw (new ArgumentOutOfRangeException("points", "[4, ...] AND MOD 3"));
			}
			
			DrawBeziers(points, Obmevel.Graphics.PaintMode.Stroke);
		}

		/// <summary>
		/// Нарисовать закрашенную последовательность кривых Безье.
		/// </summary>
		/// <param name="points"> Координаты вершин последовательностей кривых. </param>
		/// <remarks>
		/// Для установки региона заполнения используйте <see cref="Brush"/>.
		/// </remarks>
		public void FillBeziers(Obmevel.Graphics.Point[] points)
		{
			this.DrawBeziers(points, Obmevel.Graphics.PaintMode.Fill);
		}

		/// <summary>
		/// Задать область обрезки в виде последовательности кривых Безье.
		/// </summary>
		/// <param name="points"> Координаты вершин последовательностей кривых. </param>
		public void ClipBeziers(Obmevel.Graphics.Point[] points)
		{
			this.DrawBeziers(points, Obmevel.Graphics.PaintMode.Clip);
		}

		/// <summary>
		/// Нарисовать последовательность кривых в заданном режиме.
		/// </summary>
		/// <param name="points"> Координаты вершин последовательностей кривых. </param>
		/// <param name="mode"> Режим отрисовки кривых. </param>
		/// <remarks>
		/// Для установки региона заполнения используйте <see cref="Brush"/>.
		/// Для установки контура используйте <see cref="Pen"/>.
		/// </remarks>
		public void DrawBeziers(Obmevel.Graphics.Point[] points, Obmevel.Graphics.PaintMode mode)
		{
			_writer.Write((byte)Instruction.Beziers);
			_writer.Write(points);
			_writer.Write((byte)mode);
		}

		/// <summary>
		/// Начать описание конструируемой фигуры.
		/// </summary>
		/// <param name="mode"> Режим отрисовки фигуры. </param>
		/// <remarks>
		/// Для установки региона заполнения используйте <see cref="Brush"/>.
		/// Для установки контура используйте <see cref="Pen"/>.
		/// </remarks>
		public void StartShape(Obmevel.Graphics.PaintMode mode)
		{
			// Opens a path that is recorded as MoveTo, LineTo, CurveTo and ClosePath opcodes until
			// EndShape. The paint mode is stored once, here.
			_writer.Write((byte)Instruction.StartShape);
			_writer.Write((byte)mode);
		}

		/// <summary>
		/// Начать новый отдельный контур и установить курсор.
		/// </summary>
		/// <param name="x"> Координата X точки, в которую перемещается курсор. </param>
		/// <param name="y"> Координата Y точки, в которую перемещается курсор. </param>
		public void MoveTo(float x, float y)
		{
			_writer.Write((byte)Instruction.MoveTo);
			_writer.Write(x);
			_writer.Write(y);
		}

		/// <summary>
		/// Провести линию из предыдущего положения курсора в указанную точку.
		/// </summary>
		/// <param name="x"> Координата X точки на контуре, к которой проводить линию. </param>
		/// <param name="y"> Координата Y точки на контуре, к которой проводить линию. </param>
		/// <remarks>
		/// Для установки контура используйте <see cref="Pen"/>.
		/// </remarks>
		public void LineTo(float x, float y)
		{
			_writer.Write((byte)Instruction.LineTo);
			_writer.Write(x);
			_writer.Write(y);
		}

		/// <summary>
		/// Добавить к контуру кривую Безе из предыдущего положения в заданные координаты.
		/// </summary>
		/// <param name="x1"> Координата X первой опорной точки. </param>
		/// <param name="y1"> Координата Y первой опорной точки. </param>
		/// <param name="x2"> Координата X второй опорной точки. </param>
		/// <param name="y2"> Координата Y второй опорной точки. </param>
		/// <param name="x3"> Координата X конечной точки кривой. </param>
		/// <param name="y3"> Координата Y конечной точки кривой. </param>
		/// <remarks>
		/// Для установки контура используйте <see cref="Pen"/>.
		/// </remarks>
		public void CurveTo(float x1, float y1, float x2, float y2, float x3, float y3)
		{
			_writer.Write((byte)Instruction.CurveTo);
			_writer.Write(x1);
			_writer.Write(y1);
			_writer.Write(x2);
			_writer.Write(y2);
			_writer.Write(x3);
			_writer.Write(y3);
		}

		/// <summary>
		/// Замкнуть контур.
		/// </summary>
		/// <remarks>
		/// Для установки региона заполнения используйте <see cref="Brush"/>.
		/// Для установки контура используйте <see cref="Pen"/>.
		/// </remarks>
		public void ClosePath()
		{
			_writer.Write((byte)Instruction.ClosePath);
		}

		/// <summary>
		/// Закончить формирования контура.
		/// </summary>
		public void EndShape()
		{
			_writer.Write((byte)Instruction.EndShape);
		}

		/// <summary>
		/// Нарисовать изображение.
		/// </summary>
		/// <param name="image"> Выводимое изображение. </param>
		/// <param name="x"> Координата X точки левого верхнего угла. </param>
		/// <param name="y"> Координата Y точки левого верхнего угла. </param>
		/// <param name="width"> Ширина прямоугольной области изображения. </param>
		/// <param name="height"> Высота прямоугольной области изображения. </param>
		public void DrawImage(Obmevel.Graphics.Image image, float x, float y, float width, float height)
		{
			this.DrawImage(image, x, y, width, height, null, 1f);
		}

		/// <summary>
		/// Нарисовать изображение.
		/// </summary>
		/// <param name="image"> Выводимое изображение. </param>
		/// <param name="x"> Координата X точки левого верхнего угла. </param>
		/// <param name="y"> Координата Y точки левого верхнего угла. </param>
		/// <param name="width"> Ширина прямоугольной области изображения. </param>
		/// <param name="height"> Высота прямоугольной области изображения. </param>
		/// <param name="transparentColor"> Цвет, который не будет отображаться на картинке. </param>
		public void DrawImage(Obmevel.Graphics.Image image, float x, float y, float width, float height, Obmevel.Graphics.Color transparentColor)
		{
			this.DrawImage(image, x, y, width, height, transparentColor, 1f);
		}

		/// <summary>
		/// Нарисовать изображение с учетом прозрачности.
		/// </summary>
		/// <param name="image"> Выводимое изображение. </param>
		/// <param name="x"> Координата X точки левого верхнего угла. </param>
		/// <param name="y"> Координата Y точки левого верхнего угла. </param>
		/// <param name="width"> Ширина прямоугольной области изображения. </param>
		/// <param name="height"> Высота прямоугольной области изображения. </param>
		/// <param name="alpha"> Прозрачность изображения [0; 1]. </param>
		public void DrawImage(Obmevel.Graphics.Image image, float x, float y, float width, float height, float alpha)
		{
			this.DrawImage(image, x, y, width, height, null, alpha);
		}

		/// <summary>
		/// Нарисовать изображение с учетом прозрачности и цвета.
		/// </summary>
		/// <param name="image"> Выводимое изображение. </param>
		/// <param name="x"> Координата X точки левого верхнего угла. </param>
		/// <param name="y"> Координата Y точки левого верхнего угла. </param>
		/// <param name="width"> Ширина прямоугольной области изображения. </param>
		/// <param name="height"> Высота прямоугольной области изображения. </param>
		/// <param name="transparentColor"> Цвет, который не будет отображаться на картинке. </param>
		/// <param name="alpha"> Прозрачность изображения [0; 1]. </param>
		public void DrawImage(Obmevel.Graphics.Image image, float x, float y, float width, float height, Obmevel.Graphics.Color transparentColor, float alpha)
		{
			if (image == null)
			{
				throw (new ArgumentNullException("image"));
			}

			// An alpha of zero or below records nothing at all, not even the image reference.
			if (alpha <= 0)
			{	// Поведение DirectX...
				return;
			}
			
			_writer.Write((byte)Instruction.Image);
			// Images use the same report-wide index scheme as fonts, brushes and pens.
			if (_report.ImageIndexes.ContainsKey(image))
			{
				_writer.Write(_report.ImageIndexes[image]);
			}
			else
			{
				int index = _report.ImageIndexes.Count;
				_report.ImageIndexes.Add(image, index);
				_report.Images.Add(image);
				_writer.Write(index);
			}
			_writer.Write(x);
			_writer.Write(y);
			_writer.Write(width);
			_writer.Write(height);
			// A flag byte tells the reader whether a color follows; false means there is no
			// transparent color.
			if (transparentColor != null)
			{
				_writer.Write(true);
				_writer.Write(transparentColor);
			}
			else
			{
				_writer.Write(false);
			}
			_writer.Write(alpha);
		}

		/// <summary>
		/// Сбросить выходной буфер рисования.
		/// </summary>
		/// <remarks>
		/// В данной реализации холста этот метод игнорируется.
		/// </remarks>
		public void Flush()
		{	// does nothing...
		}

		/// <summary>
		/// Создать интерфейс <see cref="System.Drawing.Graphics"/>, который использует холст.
		/// </summary>
		/// <returns> Обработчик интерфейс <see cref="System.Drawing.Graphics"/>, использующий холст. </returns>
		public System.Drawing.Graphics CreateGraphics()
		{
			return (Obmevel.Graphics.GraphicsProxy.CreateGraphics(this));
		}

		/// <summary>
		/// Вычислить минимальную и максимальную ширину элемента.
		/// </summary>
		public override Bounds GetBounds(Projection.Composition composition, Obmevel.Graphics.IGraphics graphics)
		{
			// minWidth stays 0 except for a Fixed width or a constrained Relative width.
			float minWidth = 0;
			float maxWidth = 0;

			// No variations are needed.
			float space = _spacings.Left + _spacings.Right;

			// Spacings are added back at the end, so both bounds include them.
			switch (_width.Type)
			{
			case WidthType.Fixed :
				minWidth = ((FixedWidth)_width).Value;
				maxWidth = minWidth;
				break;
			case WidthType.Relative :
				RelativeWidth rw = (RelativeWidth) _width;
				// A Relative width is a percentage of the scene width less spacings. A scene of
				// 500, spacings of 10 and 10, and a value of 50 give 240, reported as 260.
				maxWidth = composition.Scene.Width - space;
				maxWidth *= rw.Value / 100f;
				if (rw.Constraint != null)
				{
					minWidth = rw.Constraint.Apply(minWidth);
					maxWidth = rw.Constraint.Apply(maxWidth);
				}
				break;
			case WidthType.Max :
			// Max and Auto both stretch to the whole scene width less spacings, with a minimum of
			// 0.
			case WidthType.Auto :
				maxWidth = composition.Scene.Width - space;
				break;
			}

			return (new Bounds(minWidth + space, maxWidth + space));
		}

		/// <summary>
		/// Измерить элемент и разместить его область в композиции.
		/// </summary>
		public override MeasureResult Measure(Projection.Composition composition, Obmevel.Graphics.IGraphics graphics, MeasureMode mode)
		{
			CanvasArea area = null;

			//
			// Determine width.
			//
			// No variations are needed.
			float width = 0;

			// Same width rules as GetBounds, but the spacings are not added back.
			switch (_width.Type)
			{
			case WidthType.Fixed :
				width = ((FixedWidth)_width).Value;
				break;

			case WidthType.Relative :
				RelativeWidth rw = (RelativeWidth) _width;
				width = composition.Scene.Width - _spacings.Left - _spacings.Right;
				width *= rw.Value / 100f;
				if (rw.Constraint != null)
				{
					width = rw.Constraint.Apply(width);
				}
				break;

			case WidthType.Max :
			case WidthType.Auto :
				width = composition.Scene.Width - _spacings.Left - _spacings.Right;
				break;
			}
			
			// Spacings wider than the scene would otherwise give a negative width.
			if (width < 0f)
			{
				width = 0f;
			}

			//
			// Determine height.
			//
			float height = 65535f;

			// Height starts at 65535 and keeps that value when no case sets it, such as Auto
			// height in MasterFlush mode.
			switch (_height.Type)
			{
			case HeightType.Fixed :
				height = ((FixedHeight)_height).Value;
				break;

			case HeightType.Relative :
				RelativeHeight rh = (RelativeHeight) _height;
				// A Relative height is a share of the residual height less vertical spacings. A
				// residual of 200, spacings of 10 and 10, and a value of 25 give 45.
				height = composition.ResidualHeight - _spacings.Top - _spacings.Bottom;
				height *= rh.Value / 100f;
				if (rh.Constraint != null)
				{
					height = rh.Constraint.Apply(height);
				}
				break;

			case HeightType.Max :
				height = composition.ResidualHeight - _spacings.Top - _spacings.Bottom;
				break;

			case HeightType.Auto :
				// Auto height fills the residual space, except in MasterFlush, where the 65535
				// default is kept.
				if (mode != MeasureMode.MasterFlush)
				{
					height = composition.ResidualHeight - _spacings.Top - _spacings.Bottom;
				}
				break;
			}

			// Height goes negative when the spacings exceed the residual height.
			if (height < 0f)
			{
				height = 0f;
			}

			// _state survives between calls. After BreakBefore, the next call resumes at
			// FreshBreak rather than Start.
			while (_state != MeasureState.End)
			{
				switch (_state)
				{
				case MeasureState.Start:
					// Only Normal mode checks the fit. Flush skips creation when no height
					// remains, and MasterFlush always creates the area.
					_freshBreak = false;

					switch (mode)
					{
					case MeasureMode.Normal:
						_state = MeasureState.CheckOffset;
						continue;

					case MeasureMode.Flush:
						if (composition.ResidualHeight > 0f)
						{
							_state = MeasureState.Create;
						}
						else
						{
							_state = MeasureState.End;
						}
						continue;

					case MeasureMode.MasterFlush:
						_state = MeasureState.Create;
						continue;
					}
					continue;

				case MeasureState.FreshBreak:
					// Same dispatch as Start, but it marks that this measure follows a break.
					_freshBreak = true;

					switch (mode)
					{
					case MeasureMode.Normal:
						_state = MeasureState.CheckOffset;
						continue;

					case MeasureMode.Flush:
						if (composition.ResidualHeight > 0f)
						{
							_state = MeasureState.Create;
						}
						else
						{
							_state = MeasureState.End;
						}
						continue;

					case MeasureMode.MasterFlush:
						_state = MeasureState.Create;
						continue;
					}
					continue;

				case MeasureState.CheckOffset:
					{
						// We must evaluate all paddings too.
						float height2 = height + _spacings.Top + _spacings.Bottom;

						// Compares height plus top and bottom spacing. A residual of 100 with
						// height 80 and spacings of 5 and 5 fits; height 95 would not.
						if (composition.ResidualHeight < height2)
						{
							// We have not enough space to render our line.
							_state = MeasureState.FreshBreak;
							// The state is left at FreshBreak, so the retry after the break runs
							// the same dispatch again.
							return (MeasureResult.BreakBefore);
						}
						else
						{
							_state = MeasureState.Create;
						}
					}
					continue;

				case MeasureState.Create:
					// The area starts at the scene origin and is offset below by the flow layout
					// or the panel placement.
					area = new CanvasArea(this);
					area.Parent = composition;
					area.Left = composition.Scene.Left;
					area.Top = composition.Scene.Top;
					area.Width = width;
					area.Height = height;
					area.Borders = _borders;
					area.Spacings = _spacings;
					area.Paddings = _paddings;
					area.Background = _background;

					// Outside a panel, the area follows the content already laid out and moves
					// down by ActiveHeight plus the top spacing.
					if (_panel == null)
					{
						area.Left += _spacings.Left;
						area.Top += composition.ActiveHeight + _spacings.Top;
					}
					else
					{
						// In a panel, Left, Top and Angle come from properties attached to this
						// canvas and default to 0.
						PropertyCollection panelPropertyCollection = _panel.AttachedProperties[this];
						area.Left += panelPropertyCollection.GetValue("Left", 0f);
						area.Top += panelPropertyCollection.GetValue("Top", 0f);
						area.RotationAngle = panelPropertyCollection.GetValue("Angle", 0f);
					}

					// Called only after position and size are final.
					area.ResetScene();

					_state = MeasureState.Layout;
					continue;

				case MeasureState.Layout:
					composition.Content.Add(area);

					if (_panel == null)
					{
						// Only flow layout consumes height. A canvas placed in a panel leaves
						// ActiveHeight unchanged.
						composition.ActiveHeight += height + _spacings.Top + _spacings.Bottom;
					}

					_state = MeasureState.End;
					continue;
				}
			}

			// Also reached when Flush ends without an area because no height remained.
			return (MeasureResult.Ok);
		}

		/// <summary>
		/// Обработать элемент макета заданным обработчиком.
		/// </summary>
		public override void Process(Visitor visitor)
		{
			// Process is always followed by Exit for this element.
			visitor.Process(this);
			visitor.Exit(this);
		}
	}
}
