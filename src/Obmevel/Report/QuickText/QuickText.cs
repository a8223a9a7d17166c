/*
 * QuickText lays out a plain string as lines inside a composition, driven by a state machine in
 * Measure. ComposeUnits turns the content into word, space and end-of-line units measured with the
 * current font. ComposeBody fills lines from a marker index and reports when the available height
 * runs out, and Align then sets indents, justify gaps and the vertical offset. _marker survives
 * between calls, so text broken across spaces resumes at the first unplaced unit. The unit list is
 * cached across calls until measuring ends or Reset runs.
 */
using System;
using System.Collections.Generic;
using Obmevel.Graphics;
using Obmevel.Report.Projection;
using Obmevel.Report.Projection.QuickText;

namespace Obmevel.Report.QuickText
{
	internal class QuickText : Block, IQuickText
	{
		private string _content;
		private Font _font;
		private Brush _brush;
		private TextAlignment _alignment;
		private float _indent;
		private float _interval;
		private bool _keepSolid;
		/// <summary>
		/// Cached unit list built on the first Start. ComposeBody edits it in place when it splits
		/// an overlong word.
		/// </summary>
		private UnitCollection _units;
		/// <summary>
		/// Index of the first unit not yet placed. A value of 0 means the text has not started,
		/// which enables the first-line indent.
		/// </summary>
		private int _marker;

		public QuickText(Report report, string content)
			: base(report)
		{
			_font = Fonts.Arial;
			_brush = Brushes.Black;
			_content = content;
			_alignment = new TextAlignment();
		}

		public override ElementType Type
		{
			get { return ElementType.QuickText; }
		}

		public string Content
		{
			get { return _content; }
		}

		public Font Font
		{
			get { return _font; }
			set
			{
				if (value == null)
					throw new ArgumentNullException();
				_font = value;
			}
		}

		public Brush Brush
		{
			get { return _brush; }
			set
			{
				if (value == null)
					throw new ArgumentNullException();
				_brush = value;
			}
		}

		public TextAlignment Alignment
		{
			get { return _alignment; }
			set
			{
				if (value == null)
					throw new ArgumentNullException();
				_alignment = value;
			}
		}

		public float Indent
		{
			get { return _indent; }
			set { _indent = value; }
		}

		public float Interval
		{
			get { return _interval; }
			set { _interval = value; }
		}

		public bool KeepSolid
		{
			get { return _keepSolid; }
			set { _keepSolid = value; }
		}

		public void SetAlignment(string value)
		{
			_alignment = TextAlignment.Parse(value);
		}

		/// <summary>
		/// Loops until End. A BreakBefore return places nothing and leaves the state at FreshBreak,
		/// so the next call re-enters through FreshBreak. A ContentBreak return places part of the
		/// text, and the rest continues from _marker.
		/// </summary>
		public override MeasureResult Measure(Composition composition, Graphics.IGraphics graphics, MeasureMode mode)
		{
			QuickTextComposition textComposition = null;
			// The font is set first because ComposeUnits and ComposeBody read character widths and
			// font metrics from graphics.
			graphics.Font = _font;
			graphics.CharSpacing = 0;

			while (_state != MeasureState.End)
			{
				switch (_state)
				{
					case MeasureState.Start:
						_freshBreak = false;
						// Normal mode checks first that the spacings fit. Flush mode creates
						// output only when some height remains, and MasterFlush always creates.
						switch (mode)
						{
							case MeasureMode.Normal:
								_state = MeasureState.CheckOffset;
								break;
							case MeasureMode.Flush:
								if (composition.ResidualHeight > 0)
									_state = MeasureState.Create;
								else
									_state = MeasureState.End;
								break;
							case MeasureMode.MasterFlush:
								_state = MeasureState.Create;
								break;
						}

						// Flush mode with no room skips unit composition, and the loop exits with
						// Ok.
						if (_state == MeasureState.End)
							continue;

						if (_units == null)
						{
							_units = ComposeUnits(_content, graphics);
						}
						break;
					// Routes exactly as Start does, but marks this as a retry in fresh space.
					// Layout uses that mark to decide whether to give up or force content in.
					case MeasureState.FreshBreak:
						_freshBreak = true;
						switch (mode)
						{
							case MeasureMode.Normal:
								_state = MeasureState.CheckOffset;
								break;
							case MeasureMode.Flush:
								if (composition.ResidualHeight > 0)
									_state = MeasureState.Create;
								else
									_state = MeasureState.End;
								break;
							case MeasureMode.MasterFlush:
								_state = MeasureState.Create;
								break;
						}
						break;

					case MeasureState.CheckOffset:
						// The remaining height must at least hold the top and bottom spacings.
						// With spacings of 5 and 5 and only 8 left, the block breaks before
						// placing anything.
						float totalHeight = _spacings.Top + _spacings.Bottom;
						if (composition.ResidualHeight < totalHeight)
						{
							_state = MeasureState.FreshBreak;
							return MeasureResult.BreakBefore;
						}
						else
							_state = MeasureState.Create;
						break;

					case MeasureState.Create:
						// Builds a child composition inset by the spacings and placed below the
						// height already used. With scene top 100, active height 40 and top
						// spacing 5, the child's top is 145.
						textComposition = new QuickTextComposition(_font, _brush);
						textComposition.Fake = true;
						textComposition.Parent = composition;
						textComposition.Left = composition.Scene.Left + _spacings.Left;
						textComposition.Top = composition.Scene.Top + composition.ActiveHeight + _spacings.Top;
						textComposition.Width = composition.Scene.Width - _spacings.Left - _spacings.Right;
						textComposition.Height = composition.ResidualHeight - _spacings.Top - _spacings.Bottom;
						textComposition.Spacings = _spacings;
						textComposition.ResetScene();
						if (mode == MeasureMode.Normal)
							_state = MeasureState.Layout;
						else
							_state = MeasureState.Flush;
						break;

					case MeasureState.Layout:
						bool wrapped = false;
						// Layout works on a local copy, so _marker keeps the start position until
						// the block is committed.
						int marker = _marker;

						// Kept-solid text that only partly fits moves whole to fresh space. Once
						// already in fresh space, the partial result is accepted and continues on
						// the next break.
						if (_keepSolid)
						{
							var result = ComposeBody(textComposition, graphics, _units,
								_indent, _interval, ref marker, false);
							if (result == MeasureResult.BreakBefore)
							{
								_state = MeasureState.FreshBreak;
								return MeasureResult.BreakBefore;
							}
							else if (result == MeasureResult.ContentBreak)
							{
								if (!_freshBreak)
								{
									_state = MeasureState.FreshBreak;
									return MeasureResult.BreakBefore;
								}
								wrapped = true;
							}
						}
						else
						{
							var result = ComposeBody(textComposition, graphics, _units,
								_indent, _interval, ref marker, false);
							if (result != MeasureResult.Ok)
							{
								// If not even one line fits in fresh space, the lines are cleared
								// and the body is recomposed with flush, which ignores height and
								// forces content in.
								if (_freshBreak && result == MeasureResult.BreakBefore)
								{
									textComposition.Lines.Clear();
									ComposeBody(textComposition, graphics, _units,
										_indent, _interval, ref marker, true);
								}
								else
								{
									if (result == MeasureResult.BreakBefore)
									{
										_state = MeasureState.FreshBreak;
										return MeasureResult.BreakBefore;
									}
									wrapped = true;
								}
							}
						}

						composition.Content.Add(textComposition);
						// Shrinks the child to the height its lines actually used, so unused space
						// is not added to the parent's ActiveHeight.
						if (textComposition.ResidualHeight > 0)
							textComposition.Height -= textComposition.ResidualHeight;
						textComposition.ResetScene();

						// first enables the first-line indent. last tells the justify step that
						// this block ends the text, so its final line stays unjustified.
						bool first = _marker == 0;
						bool last = marker == _units.Count;
						Align(textComposition, _indent, _interval, _alignment.Horizontal,
							_alignment.Vertical, first, last);
						composition.ActiveHeight += textComposition.Height + _spacings.Top + _spacings.Bottom;

						if (_report.FileBuffer != null)
							textComposition.Attach(_report.FileBuffer);

						// The marker is committed only after the block has been added and aligned.
						_marker = marker;

						if (wrapped)
						{
							_state = MeasureState.FreshBreak;
							return MeasureResult.ContentBreak;
						}
						else
							_state = MeasureState.End;
						break;

					// Lays out all remaining units ignoring height, commits the result as Layout
					// does, and always ends.
					case MeasureState.Flush:
						int intMarker = _marker;

						ComposeBody(textComposition, graphics, _units, _indent, _interval,
							ref intMarker, true);

						composition.Content.Add(textComposition);
						if (textComposition.ResidualHeight > 0)
							textComposition.Height -= textComposition.ResidualHeight;
						textComposition.ResetScene();

						bool masterFirst = _marker == 0;
						bool masterLast = intMarker == _units.Count;
						Align(textComposition, _indent, _interval, _alignment.Horizontal,
							_alignment.Vertical, masterFirst, masterLast);
						composition.ActiveHeight += textComposition.Height + _spacings.Top + _spacings.Bottom;
						_marker = intMarker;

						if (_report.FileBuffer != null)
							textComposition.Attach(_report.FileBuffer);

						_state = MeasureState.End;
						break;
				}
			}

			// The cache is dropped once the text is fully measured, so a later Measure rebuilds
			// the units.
			_units = null;
			return MeasureResult.Ok;
		}

		/// <summary>
		/// A '\n' directly after '\r' is skipped, so CRLF yields one end-of-line unit. Tabs and
		/// spaces become single-character spaces, CR or LF becomes an end-of-line unit of width 10,
		/// and any other run of characters forms one word. For example, "ab c\r\nd" gives word,
		/// space, word, end-of-line, word.
		/// </summary>
		public static UnitCollection ComposeUnits(string content, Graphics.IGraphics graphics)
		{
			var result = new UnitCollection();

			Word word = null;
			char prev = '\0';

			foreach (char ch in content)
			{
				if (ch == '\n' && prev == '\r')
				{
					prev = ch;
					continue;
				}
				prev = ch;
				float chWidth = graphics.CharWidth(ch);

				switch (ch)
				{
					case '\t':
					case ' ':
						var space = new Space();
						space.Width = chWidth;
						result.Add(space);
						word = null;
						continue;

					case '\n':
					case '\r':
						var eol = new EOL();
						eol.Width = 10;
						result.Add(eol);
						word = null;
						continue;
				}

				if (word == null)
				{
					word = new Word();
					result.Add(word);
				}
				word.Width += chWidth;
				word.Text.Add(ch);
			}

			return result;
		}

		/// <summary>
		/// Fills lines starting at marker until the units run out or the height does; with flush
		/// set, height is never checked. A height failure before any line is committed returns
		/// BreakBefore, and after one is committed it returns ContentBreak. On success marker ends
		/// at the unit count.
		/// </summary>
		public static MeasureResult ComposeBody(QuickTextComposition body, Graphics.IGraphics graphics,
			UnitCollection units, float indent, float interval, ref int marker, bool flush)
		{
			float maxWidth = body.Scene.Width;
			var line = new Line();
			float width = 0;
			float lineHeight = graphics.FontMetrics.Height;
			body.LineHeight = lineHeight;
			int unitCount = 0;
			int activeCount = 0;
			bool contentBreak = true;
			if (marker == 0)
				width += indent;			// first line;
			line.ActiveWidth = width;

			int index = marker;
			int count = units.Count;
			while (index < count)
			{
				var unit = units[index];
				width += unit.Width;
				if (unit.Type == UnitType.Word)
				{
					// An overflowing word is taken back out of the width. A word that is first on
					// its line, or wider than a whole line, is split in the units list: the
					// fitting prefix stays at this index and the remainder is inserted after it.
					if (width > maxWidth)
					{
						width -= unit.Width;
						bool isSplit = false;

						if (unitCount == 0 || unit.Width > maxWidth)
						{
							var word = (Word)unit;
							var wordStart = new Word();
							var wordEnd = new Word();
							SplitWord(graphics, word, wordStart, wordEnd,
								maxWidth - width, unitCount == 0);
							if (wordStart.Width > 0)
							{
								line.Units.Add(wordStart);
								width += wordStart.Width;
								line.ActiveWidth = width;
								activeCount = unitCount;
							}
							units.RemoveAt(index);
							units.Insert(index, wordStart);
							if (wordEnd.Width > 0)
							{
								units.Insert(index + 1, wordEnd);
								count++;
							}
							isSplit = true;
						}

						// Counts units up to and including the last word that fits, leaving
						// trailing spaces out; Justify relies on this count.
						line.ActiveCount = activeCount + 1;
						if (!flush && body.ResidualHeight < lineHeight)
						{
							if (isSplit)
							{
								// Restores the original unsplit word so a later attempt starts
								// from the same units.
								units.RemoveAt(index);
								units.RemoveAt(index);
								units.Insert(index, unit);
							}

							if (contentBreak)
								return MeasureResult.BreakBefore;
							else
								return MeasureResult.ContentBreak;
						}

						// A line ended by wrapping adds the line height plus the interval.
						body.ActiveHeight += lineHeight + interval;
						body.Lines.Add(line);
						contentBreak = false;

						line = new Line();
						width = 0;
						unitCount = 0;
						activeCount = 0;

						// After a split, the next line starts with the word's remainder at the
						// following index.
						if (isSplit)
						{
							line.ActiveWidth = width;
							index++;
							marker = index;
							continue;
						}
						else
						{
							if (width + unit.Width > maxWidth)
							{
								line.ActiveWidth = width;
								marker = index - 1;
								continue;
							}
							else
							{
								// The overflowing word becomes the first unit of the new line and
								// is appended below.
								width += unit.Width;
								line.ActiveWidth = width;
								marker = index;
							}
						}
					}
					else
					{
						// Records the width and unit count up to this word, so trailing spaces do
						// not widen ActiveWidth.
						line.ActiveWidth = width;
						activeCount = unitCount;
					}
				}

				line.Units.Add(unit);
				unitCount++;

				// An end-of-line unit closes the line and marks it Wrapped, which Justify skips.
				// The interval is added only if more units follow.
				if (unit.Type == UnitType.EOL)
				{
					line.Wrapped = true;
					line.ActiveCount = activeCount + 1;
					if (!flush && body.ResidualHeight < lineHeight)
					{
						if (contentBreak)
							return MeasureResult.BreakBefore;
						else
							return MeasureResult.ContentBreak;
					}

					body.ActiveHeight += lineHeight;
					if (index < count - 1)
						body.ActiveHeight += interval;
					body.Lines.Add(line);
					contentBreak = false;

					line = new Line();
					width = 0;
					marker = index + 1;
					unitCount = 0;
					activeCount = 0;
				}
				index++;
			}

			// The final partial line takes no interval after it.
			if (line.Units.Count > 0)
			{
				line.ActiveCount = activeCount + 1;
				if (!flush && body.ResidualHeight < lineHeight)
				{
					if (contentBreak)
						return MeasureResult.BreakBefore;
					else
						return MeasureResult.ContentBreak;
				}

				body.ActiveHeight += lineHeight;
				body.Lines.Add(line);
				contentBreak = false;
			}

			marker = index;
			return MeasureResult.Ok;
		}

		/// <summary>
		/// Greedily moves characters into wordStart while their summed widths fit the given width.
		/// With first set, the first character goes in even if too wide, so a line always advances.
		/// From the first character that does not fit, everything goes to wordEnd. For example, a
		/// width of 25 and character widths 10, 10 and 10 give a start of 20 and an end of 10.
		/// </summary>
		private static void SplitWord(Graphics.IGraphics graphics, Word word, Word wordStart,
			Word wordEnd, float width, bool first)
		{
			bool split = true;
			float usedWidth = 0f;
			foreach (var ch in word.Text)
			{
				float chWidth = graphics.CharWidth(ch);
				if (split)
				{
					usedWidth += chWidth;
					if (usedWidth <= width || first)
					{
						wordStart.Text.Add(ch);
						wordStart.Width = usedWidth;
						first = false;
					}
					else
						split = false;
				}
				if (!split)
				{
					wordEnd.Text.Add(ch);
					wordEnd.Width += chWidth;
				}
			}
		}

		public static void Align(QuickTextComposition body, float indent, float interval,
			Alignment h, Alignment v, bool first, bool last)
		{
			// ExtraWidth is assigned rather than added, so clearing it first removes gaps left by
			// an earlier justify pass.
			foreach (var line in body.Lines)
				foreach (var unit in line.Units)
					unit.ExtraWidth = 0;

			switch (h)
			{
				case Obmevel.Report.Alignment.Left:
					foreach (var line in body.Lines)
					{
						line.Indent = 0;
						if (first)
						{
							line.Indent += indent;
							first = false;
						}
					}
					break;

				case Obmevel.Report.Alignment.Center:
					foreach (var line in body.Lines)
					{
						// With a scene width of 200 and an active width of 120, the indent is 40.
						line.Indent = (body.Scene.Width - line.ActiveWidth) / 2;
						if (first)
						{
							line.Indent += indent;
							first = false;
						}
					}
					break;

				case Obmevel.Report.Alignment.Right:
					foreach (var line in body.Lines)
					{
						line.Indent = body.Scene.Width - line.ActiveWidth;
						if (first)
						{
							line.Indent += indent;
							first = false;
						}
					}
					break;

				// Skips lines ended by an end-of-line unit, and the text's last line. The spare
				// width is spread evenly over the units before the last word. With maxWidth 200,
				// active width 170 and ActiveCount 4, three units each get 10.
				case Obmevel.Report.Alignment.Justify:
					var lines = body.Lines;
					int count = lines.Count;
					float maxWidth = body.Scene.Width;
					foreach (var line in lines)
					{
						count--;

						if (!line.Wrapped && !(last && count == 0))
						{
							var units = line.Units;
							int activeCount = line.ActiveCount - 1;
							if (activeCount > 0)
							{
								float increment = (maxWidth - line.ActiveWidth) / activeCount;

								for (int i = 0; i < activeCount; i++)
								{
									var unit = units[i];
									unit.ExtraWidth = increment;
								}
							}
						}

						line.Indent = 0;
						if (first)
						{
							line.Indent += indent;
							first = false;
						}
					}
					break;
			}

			body.Interval = interval;
			switch (v)
			{
				case Obmevel.Report.Alignment.Middle:
					body.OffsetY = body.ResidualHeight / 2;
					break;

				case Obmevel.Report.Alignment.Bottom:
					body.OffsetY = body.ResidualHeight;
					break;

				case Obmevel.Report.Alignment.Justify:
					int lineCount = body.Lines.Count;
					if (lineCount > 1)
						body.Interval = (body.Scene.Height - body.LineHeight * lineCount) /
							(lineCount - 1);
					break;
			}
		}

		/// <summary>
		/// Clearing the units and the marker makes the next Measure start again from the first
		/// character.
		/// </summary>
		public override void Reset()
		{
			_units = null;
			_marker = 0;
			base.Reset();
		}

		/// <summary>
		/// The visitor sees the text as a single node with no children.
		/// </summary>
		public override void Process(Visitor visitor)
		{
			visitor.Process(this);
			visitor.Exit(this);
		}
	}

	internal class Space : Unit
	{
		public override UnitType Type
		{
			get { return UnitType.Space; }
		}

		public Space()
		{ }
	}

	internal class UnitCollection : List<Unit>
	{
		public UnitCollection()
		{ }
	}

	/// <summary>
	/// Holds the word's characters together with their summed width, which ComposeUnits accumulates
	/// one character at a time.
	/// </summary>
	internal class Word : Unit
	{
		protected Utils.CharBuffer _text;

		public Word()
		{
			_text = new Utils.CharBuffer();
		}

		public override UnitType Type
		{
			get { return UnitType.Word; }
		}

		public Utils.CharBuffer Text
		{
			get { return _text; }
		}
	}
}
