/*
 * Holds the lines and floating frames already laid out for one block of report text, and paints
 * them onto an IGraphics. Draw clips the area and fills the background, then paints the char and
 * image frames. It then walks the lines twice: first it fills highlight rectangles, then it draws
 * text, line numbers, spacing, tab leaders, images and leaders on top of them. As units change, it
 * opens and closes hyperlinks. Attach writes the lines to a FileBuffer through SaveLine and drops
 * them; GetLines and Detach rebuild them through LoadLine, which must read fields in exactly the
 * order SaveLine writes them.
 */
using System;
using Obmevel.Graphics;
using Obmevel.Report.Targets;
using Obmevel.Report.Text;
using Obmevel.Report.Text.Blocks;
using Obmevel.Utils;


namespace Obmevel.Report.Projection.Text
{
	/// <summary>
	/// A Composition for text. While detached, _lines holds the lines; while attached, the buffer
	/// marker does. Frames stay in memory in both states.
	/// </summary>
	internal class TextComposition : Composition
	{
		/// <summary>
		/// Source text. Draw reads its indents, line interval and line numbering from it, and
		/// serialization uses its Report for the style, hyperlink and target tables.
		/// </summary>
		private Obmevel.Report.Text.Text _text;
		/// <summary>
		/// In-memory lines. Null while attached, when the file buffer holds them instead.
		/// </summary>
		private LineCollection _lines;
		private FrameCollection _frames;
		/// <summary>
		/// Set by Attach and cleared by Detach; non-null means the lines live in the file buffer.
		/// </summary>
		private FileBuffer.IMarker _marker;

		/// <summary>
		/// Added to every drawn line number: with First 1 and this value 10, the first line here is
		/// numbered 11.
		/// </summary>
		private int _firstLineIndex;
		/// <summary>
		/// Vertical shift added to the top of all frames and lines in Draw.
		/// </summary>
		private float _offsetY;
		/// <summary>
		/// Line count saved at Attach, so Empty need not read the buffer. While detached, it is
		/// refreshed from _lines.
		/// </summary>
		private int _linesCount;
		/// <summary>
		/// Images referred to by index from the serialized lines. It exists only while attached,
		/// because images themselves are not written to the buffer.
		/// </summary>
		private ImageCollection _images;


		/// <summary>
		/// Starts detached, with empty line and frame collections.
		/// </summary>
		public TextComposition(Obmevel.Report.Text.Text text)
		{
			_text = text;
			_lines = new LineCollection();
			_frames = new FrameCollection();
		}
		public int FirstLineIndex
		{
			get { return _firstLineIndex; }
			set { _firstLineIndex = value; }
		}
		public float OffsetY
		{
			get { return _offsetY; }
			set { _offsetY = value; }
		}
		/// <summary>
		/// While attached, each read deserializes a fresh copy, so changes made to the returned
		/// lines are not kept.
		/// </summary>
		public LineCollection Lines
		{
			get { return GetLines(); }
		}
		public FrameCollection Frames
		{
			get { return _frames; }
		}
		/// <summary>
		/// True when forced through the setter, or when there are neither lines nor frames;
		/// &amp;&amp; binds tighter than ||.
		/// </summary>
		public override bool Empty
		{
			get
			{
				// While detached, the count comes from _lines. While attached, _lines is null and
				// the count saved by Attach is used.
				if (_marker == null) _linesCount = _lines.Count;
				if (_empty || _linesCount == 0 && _frames.Count == 0) return true;
				return false;
			}
			set { _empty = value; }
		}
		public override void Draw(IGraphics graphics)
		{
			// A zero or negative size draws nothing and saves no graphics state.
			if (_width <= 0f || _height <= 0f) return;
			// Paired with RestoreState at the end, which undoes the clip and any font, brush or
			// spacing changes made below.
			graphics.SaveState();
			var topleft = ClientToView(0f, 0f);
			var ox = topleft.X;
			var oy = topleft.Y;

			Area.ClipBounds(graphics, ox, oy, _width, _height, _borders);
			Area.DrawBackground(graphics, ox, oy, _width, _height, _background);
			var hyperlink = (Hyperlink)null;
			var style = (Style)null;
			// Origin of the content: the scene offset inside the composition, plus the vertical
			// offset.
			var left = ox + _scene.Left;
			var top = oy + _scene.Top + _offsetY;
			// Frames are drawn before lines. hyperlink holds the link opened last, so consecutive
			// frames with the same link share one link.
			foreach (var frame in _frames)
			{
				if (hyperlink != frame.Hyperlink)
				{
					hyperlink = frame.Hyperlink;
					if (graphics.HyperlinkStarted) graphics.EndHyperlink();
					if (hyperlink != null)
					{
						// A leading # marks an internal link; any other reference is passed
						// through unchanged as an external one.
						if (hyperlink.Reference[0] == '#')
						{
							var sr = hyperlink.Reference.Substring(1);
							// #Page: takes one to three parts: page; page and top; or page, left
							// and top. The page is 1-based, hence pageIndex - 1. For example,
							// parts 3 and 10 link to page index 2 at left 0 and top ToPoints of
							// 10. Any other part count links to page index 0 at 0,0.
							if (sr.StartsWith("Page:"))
							{
								var refs = Converter.Split(sr.Substring(5));
								var pageIndex = 1;
								var linkL = 0f;
								var linkT = 0f;
								switch (refs.Length)
								{
									case 1:
										pageIndex = Converter.ToInt(refs[0]);
										break;
									case 2:
										pageIndex = Converter.ToInt(refs[0]);
										linkT = Converter.ToPoints(refs[1]);
										break;
									case 3:
										pageIndex = Converter.ToInt(refs[0]);
										linkL = Converter.ToPoints(refs[1]);
										linkT = Converter.ToPoints(refs[2]);
										break;
								}
								graphics.StartHyperlink(pageIndex - 1, linkL, linkT);
							}
							else
							{
								// Otherwise the text after # names a report target. An unknown
								// name opens no link.
								var target = _text.Report.GetTarget(sr);
								if (target != null) graphics.StartHyperlink(target.Destination.Page.AbsoluteIndex, target.Destination.X, target.Destination.Y);
							}
						}
						else graphics.StartHyperlink(hyperlink.Reference);
					}
				}
				if (((IFrame)frame).Type == FrameType.Char)
				{
					var cf = (CharFrame)frame;
					// Char frames add both their own left indent and the text's. Width and height
					// lose the frame's indents and give the highlight box.
					var sx = left + cf.Indents.Left + _text.Indents.Left;
					var sy = top + cf.Indents.Top;
					var sw = cf.Width - cf.Indents.Left - cf.Indents.Right;
					var sh = cf.Height - cf.Indents.Top - cf.Indents.Bottom;
					// Font, brush and spacing are set only when the style differs from the one
					// applied last.
					if (style != cf.Style)
					{
						style = cf.Style;
						graphics.Font = style.GetFont();
						graphics.Brush = style.Brush;
						graphics.CharSpacing = style.CharSpacing;
					}
					// The highlight is painted under the character, then the style brush is
					// restored for the glyph.
					if (style.Highlight != null)
					{
						graphics.Brush = style.Highlight;
						graphics.FillRectangle(sx, sy, sw, sh);
						graphics.Brush = style.Brush;
					}
					graphics.DrawString(sx, sy, cf.Value.ToString());
				}
				else
				{
					var imgf = (ImageFrame)frame;
					var imgx = left + imgf.Indents.Left;
					var imgy = top + imgf.Y + imgf.Indents.Top;
					var w = imgf.Width - imgf.Indents.Left - imgf.Indents.Right;
					var h = imgf.Height - imgf.Indents.Top - imgf.Indents.Bottom;
					// Left-aligned images start after the text's left indent. Any other alignment
					// places the image against the right edge. Example: scene width 100, frame
					// width 30 and right indent 5 give x = left + frame left indent + 65.
					if (imgf.Alignment == FrameAlignment.Left) imgx += _text.Indents.Left;
					else imgx = imgx + _scene.Width - imgf.Width - _text.Indents.Right;
					graphics.DrawImage(imgf.Value, imgx, imgy, w, h);
					// While a link is open, the image rectangle is added to its area.
					if (graphics.HyperlinkStarted) graphics.HyperlinkArea(imgx, imgy, w, h);
				}
			}
			// First pass over the lines paints only highlight backgrounds, so text drawn in the
			// second pass is never covered by a highlight.
			var ascent = 0f;
			var asc_sep = 0;
			left = ox + _scene.Left;
			top = oy + _scene.Top + _offsetY;
			{
				var ll = left;
				var lt = top;
				{
					// Read once for both passes; while attached, this deserializes the whole line
					// set.
					var lines = GetLines();
					{
						var li = 0;
						{
							var l = lines.Count - 1;
							foreach (var line in lines)
							{
								// The line's ascent puts its baseline at lt + ascent. Each unit
								// sits on the baseline by subtracting its own ascent.
								ascent = line.Ascent;
								ll += line.Indent;
								// Counts the units already passed in this line; separators at or
								// past line.ActiveCount get no highlight.
								asc_sep = 0;
								foreach (var unit in line.Units)
								{
									switch (unit.Type)
									{
										case UnitType.Word:
										{
											var word = (Word)unit;
											if (word.Style.Highlight == null) break;
											var wx = ll;
											var wy = lt + ascent;
											graphics.Brush = word.Style.Highlight;
											// The width includes ExtraWidth, so justification
											// space after the word is highlighted too.
											graphics.FillRectangle(wx, wy - word.Ascent, word.Width + word.ExtraWidth, word.Height);
											break;
										}
										case UnitType.MixedWord:
										{
											var mword = (MixedWord)unit;
											var mx = ll;
											var my = lt + ascent;
											var m = mword.Bricks.Count;
											// m counts down, so only the last brick (m == 0) also
											// covers the word's extra width.
											foreach (var brick in mword.Bricks)
											{
												m--;
												if (brick.Style.Highlight != null)
												{
													graphics.Brush = brick.Style.Highlight;
													if (m == 0) graphics.FillRectangle(mx, my - mword.Ascent, brick.Width + mword.ExtraWidth, mword.Height);
													else graphics.FillRectangle(mx, my - mword.Ascent, brick.Width, mword.Height);
												}
												mx += brick.Width;
											}
											break;
										}
										case UnitType.Separator:
										{
											var sep = (Separator)unit;
											if (asc_sep >= line.ActiveCount || sep.Style.Highlight == null) break;
											var sx = ll;
											var sy = lt + ascent - sep.Ascent;
											graphics.Brush = sep.Style.Highlight;
											graphics.FillRectangle(sx, sy, sep.Width + sep.ExtraWidth, sep.Height);
											break;
										}
										case UnitType.Leader:
										{
											var lead = (Leader)unit;
											if (lead.Width > 0f && lead.Style.Highlight != null)
											{
												var lx = ll;
												var ly = lt + ascent - lead.Ascent;
												graphics.Brush = lead.Style.Highlight;
												graphics.FillRectangle(lx, ly, lead.Width, lead.Height);
											}
											break;
										}
									}
									// Every unit advances x by its width plus extra width, whether
									// or not anything was painted.
									ll += unit.Width;
									ll += unit.ExtraWidth;
									asc_sep += 1;
								}
								ll = left;
								lt += line.Height;
								if (li < l) lt += _text.Interval;
								li += 1;
							}
							// The highlight pass changed the brush, so the cached style is
							// cleared. This forces font, brush and spacing to be set again at the
							// first unit.
							style = null;
							ll = left;
							lt = top;
							li = 0;
							foreach (var line in lines)
							{
								ascent = line.Ascent;
								var lineNumbering = _text.LineNumbering;
								if (lineNumbering != null)
								{
									// An open link is closed before the number so the number is
									// not part of it. Clearing hyperlink makes the next unit
									// reopen its link.
									if (graphics.HyperlinkStarted)
									{
										graphics.EndHyperlink();
										hyperlink = null;
									}
									if (style != lineNumbering.Style)
									{
										style = lineNumbering.Style;
										graphics.Brush = style.Brush;
										graphics.CharSpacing = style.CharSpacing;
									}
									// The number is measured and drawn with the style's Font.
									// GetFont is then restored for the units that follow.
									graphics.Font = style.Font;
									// The number sits left of the content: the numbering offset
									// minus the left padding, moved a further half of the left
									// border pen width when a pen is set. Vertically it shares the
									// line's baseline, using the number font's ascent.
									var num_x = ll + lineNumbering.OffsetX - _paddings.Left;
									var num_y = lt + ascent - graphics.FontMetrics.Ascent + lineNumbering.OffsetY;
									if (_borders.Left.Pen != null) num_x -= _borders.Left.Pen.Width / 2f;
									// Example: First 1, third line here (li 2) and FirstLineIndex
									// 10 give the number 13.
									var num = lineNumbering.First + li + _firstLineIndex;
									graphics.DrawString(num_x, num_y, num.ToString());
									graphics.Font = style.GetFont();
								}
								// The indent is applied after the number is placed, so numbers all
								// share one x.
								ll += line.Indent;
								var active_sep = 0;
								foreach (var unit in line.Units)
								{
									// Units open and close links the same way frames do, so a run
									// of units with one link produces one link.
									if (hyperlink != unit.Hyperlink)
									{
										hyperlink = unit.Hyperlink;
										if (graphics.HyperlinkStarted) graphics.EndHyperlink();
										if (hyperlink != null)
										{
											if (hyperlink.Reference[0] == '#')
											{
												var sr = hyperlink.Reference.Substring(1);
												if (sr.StartsWith("Page:"))
												{
													var refs = Converter.Split(sr.Substring(5));
													var pageIndex = 1;
													var linkL = 0f;
													var linkT = 0f;
													switch (refs.Length)
													{
														case 1:
															pageIndex = Converter.ToInt(refs[0]);
															break;
														case 2:
															pageIndex = Converter.ToInt(refs[0]);
															linkT = Converter.ToPoints(refs[1]);
															break;
														case 3:
															pageIndex = Converter.ToInt(refs[0]);
															linkL = Converter.ToPoints(refs[1]);
															linkT = Converter.ToPoints(refs[2]);
															break;
													}
													graphics.StartHyperlink(pageIndex - 1, linkL, linkT);
												}
												else
												{
													var target = _text.Report.GetTarget(sr);
													if (target != null) graphics.StartHyperlink(target.Destination.Page.AbsoluteIndex, target.Destination.X, target.Destination.Y);
												}
											}
											else graphics.StartHyperlink(hyperlink.Reference);
										}
									}
									if (style != unit.Style)
									{
										style = unit.Style;
										graphics.Font = style.GetFont();
										graphics.Brush = style.Brush;
										graphics.CharSpacing = style.CharSpacing;
									}
									switch (unit.Type)
									{
										case UnitType.Word:
										{
											var word = (Word)unit;
											var wx = ll;
											var wy = lt + ascent;
											// Drawn at the baseline minus the word's own ascent.
											graphics.DrawString(wx, wy - word.Ascent, word.Text.ToString());
											// Justification space after the word is drawn as
											// spacing at the word's end. It joins the open link's
											// area only within the active part of the line.
											if (word.ExtraWidth <= 0f) break;
											wx += word.Width;
											wy -= word.Ascent;
											graphics.TextPosition = new Point(wx, wy);
											graphics.DrawSpacing(word.ExtraWidth);
											if (graphics.HyperlinkStarted && active_sep < line.ActiveCount) graphics.HyperlinkArea(wx, wy, word.ExtraWidth, word.Height);
											break;
										}
										case UnitType.MixedWord:
										{
											var mword = (MixedWord)unit;
											var mx = ll;
											var my = lt + ascent;
											var m = mword.Bricks.Count;
											// Each brick carries its own link and style; bricks
											// are drawn one after another at advancing x.
											foreach (var brick in mword.Bricks)
											{
												m--;
												if (hyperlink != brick.Hyperlink)
												{
													hyperlink = brick.Hyperlink;
													if (graphics.HyperlinkStarted) graphics.EndHyperlink();
													if (hyperlink != null)
													{
														if (hyperlink.Reference[0] == '#')
														{
															var sr = hyperlink.Reference.Substring(1);
															if (sr.StartsWith("Page:"))
															{
																var refs = Converter.Split(sr.Substring(5));
																var pageIndex = 1;
																var linkL = 0f;
																var linkT = 0f;
																switch (refs.Length)
																{
																	case 1:
																		pageIndex = Converter.ToInt(refs[0]);
																		break;
																	case 2:
																		pageIndex = Converter.ToInt(refs[0]);
																		linkT = Converter.ToPoints(refs[1]);
																		break;
																	case 3:
																		pageIndex = Converter.ToInt(refs[0]);
																		linkL = Converter.ToPoints(refs[1]);
																		linkT = Converter.ToPoints(refs[2]);
																		break;
																}
																graphics.StartHyperlink(pageIndex - 1, linkL, linkT);
															}
															else
															{
																var target = _text.Report.GetTarget(sr);
																if (target != null) graphics.StartHyperlink(target.Destination.Page.AbsoluteIndex, target.Destination.X, target.Destination.Y);
															}
														}
														else graphics.StartHyperlink(hyperlink.Reference);
													}
												}
												if (style != brick.Style)
												{
													style = brick.Style;
													graphics.Font = style.GetFont();
													graphics.Brush = style.Brush;
													graphics.CharSpacing = style.CharSpacing;
												}
												graphics.DrawString(mx, my - brick.Ascent, brick.Text.ToString());
												mx += brick.Width;
												// Only after the last brick is the word's extra
												// width drawn as spacing.
												if (m == 0 && mword.ExtraWidth > 0f)
												{
													my -= brick.Ascent;
													graphics.TextPosition = new Point(mx, my);
													graphics.DrawSpacing(mword.ExtraWidth);
													if (graphics.HyperlinkStarted && active_sep < line.ActiveCount) graphics.HyperlinkArea(mx, my, mword.ExtraWidth, brick.Height);
												}
											}
											break;
										}
										case UnitType.Separator:
										{
											var sep = (Separator)unit;
											if (((ISeparator)sep).Type == SeparatorType.Tab)
											{
												var sep_tab = (TabSeparator)sep;
												// A tab of zero width draws nothing. Tabs are drawn
												// even past ActiveCount.
												if (!(sep_tab.Width > 0f)) break;
												var buffer = new CharBuffer();
												// A tab whose leader is none of Dots, Dashes or
												// Lines is filled with spaces.
												var ch = ' ';
												switch (sep_tab.Leader)
												{
													case LeaderFormat.Dots:
														ch = '.';
														break;
													case LeaderFormat.Dashes:
														ch = '-';
														break;
													case LeaderFormat.Lines:
														ch = '_';
														break;
												}
												// Counts whole leader characters that fit. With
												// width 25 and char width 4, the loop adds 6 chars
												// and ends with w at 28. The leading spacing is then
												// 25 - 28 + 4 = 1, so the characters end flush with
												// the tab's right edge.
												var cw = graphics.CharWidth(ch);
												var w = cw;
												while (w <= sep_tab.Width)
												{
													buffer.Add(ch);
													w += cw;
												}
												var sx = ll;
												var sy = lt + ascent - sep_tab.Ascent;
												graphics.TextPosition = new Point(sx, sy);
												graphics.DrawSpacing(sep_tab.Width - w + cw);
												graphics.DrawString(buffer.ToString());
											}
											else
											{
												// Other separators are drawn only inside the active
												// part of the line. The space drawn includes the
												// extra width from justification.
												if (active_sep >= line.ActiveCount) break;
												var sx = ll;
												var sy = lt + ascent - sep.Ascent;
												graphics.TextPosition = new Point(sx, sy);
												graphics.DrawSpacing(sep.Width + sep.ExtraWidth);
												if (graphics.HyperlinkStarted) graphics.HyperlinkArea(sx, sy, sep.Width + sep.ExtraWidth, sep.Height);
											}
											break;
										}
										case UnitType.Image:
										{
											var img = (Obmevel.Report.Text.Blocks.Image)unit;
											var imgx = ll + img.Indents.Left;
											// Vertical position is the line top plus the image's
											// own ascent and top indent.
											var imgy = lt + img.Ascent + img.Indents.Top;
											var w = img.Width - img.Indents.Left - img.Indents.Right;
											var h = img.Height - img.Indents.Top - img.Indents.Bottom;
											graphics.DrawImage(img.Value, imgx, imgy, w, h);
											if (graphics.HyperlinkStarted) graphics.HyperlinkArea(imgx, imgy, w, h);
											break;
										}
										case UnitType.Leader:
										{
											// Leaders repeat their own character at their stored
											// char width. They are drawn from the unit's left edge
											// with no leading gap, so any leftover width falls at
											// the end.
											var lead = (Leader)unit;
											if (lead.Width > 0f)
											{
												var buffer = new CharBuffer();
												var ch = lead.Char;
												var cw = lead.CharWidth;
												var w = cw;
												while (w <= lead.Width)
												{
													buffer.Add(ch);
													w += cw;
												}
												var lx = ll;
												var ly = lt + ascent - lead.Ascent;
												graphics.DrawString(lx, ly, buffer.ToString());
											}
											break;
										}
									}
									ll += unit.Width;
									ll += unit.ExtraWidth;
									active_sep += 1;
								}
								ll = left;
								lt += line.Height;
								if (li < l) lt += _text.Interval;
								li += 1;
							}
							// A link still open after the last unit is closed. Borders are drawn
							// last, over the content.
							if (graphics.HyperlinkStarted) graphics.EndHyperlink();
							Area.DrawBorders(graphics, ox, oy, _width, _height, _borders);
							graphics.RestoreState();
						}
					}
				}
			}
		}

		/// <summary>
		/// Moves the lines into the file buffer; calling it again while attached does nothing. The
		/// format is a line count followed by each line as SaveLine writes it. Afterwards _lines is
		/// null, and lines come only from GetLines.
		/// </summary>
		public void Attach(FileBuffer fb)
		{
			if (_marker == null)
			{
				var writer = fb.GetWriter();
				// A new image list is filled by SaveLine. Images stay in memory, and the buffer
				// stores only their positions in this list.
				_images = new ImageCollection();
				_linesCount = _lines.Count;
				writer.WriteInt(_linesCount);
				foreach (var line in _lines) SaveLine(_text.Report, line, _images, writer);
				_lines = null;
				_marker = writer.Close();
			}
		}
		/// <summary>
		/// Order matters: the lines are read back while the marker and images are still set, and
		/// only then are both cleared. Called while detached, it keeps the current _lines.
		/// </summary>
		public void Detach()
		{
			_lines = GetLines();
			_images = null;
			_marker = null;
		}
		/// <summary>
		/// Reads the count, then each line, from the marker's position, building new Line objects
		/// on every call.
		/// </summary>
		private LineCollection GetLines()
		{
			if (_marker != null)
			{
				var reader = _marker.FileBuffer.GetReader(_marker);
				var lines = new LineCollection();
				for (int i = reader.ReadInt(), l = 0; l < i; l++)
				{
					var line = new Line();
					LoadLine(_text.Report, line, _images, reader);
					lines.Add(line);
				}
				return lines;
			}
			return _lines;
		}


		/// <summary>
		/// Writes the line header, then each unit in this order: type, optional style index,
		/// optional hyperlink index, type-specific data, and finally width, height, ascent and
		/// extra width. LoadLine reads the same fields in the same order, so a change here must be
		/// mirrored there.
		/// </summary>
		private static void SaveLine(Report report, Line line, ImageCollection images, FileBuffer.IWriter writer)
		{
			writer.WriteFloat(line.Width);
			writer.WriteFloat(line.Height);
			writer.WriteFloat(line.Ascent);
			writer.WriteFloat(line.Indent);
			writer.WriteBoolean(line.Wrapped);
			writer.WriteFloat(line.ActiveWidth);
			writer.WriteInt(line.ActiveCount);
			writer.WriteInt(line.LastTabIndex);
			writer.WriteInt(line.Units.Count);
			foreach (var unit in line.Units)
			{
				writer.WriteInt((int)unit.Type);
				// Styles are interned. A known style writes its existing index; a new one is
				// appended to report.Styles with an index equal to the previous count, keeping
				// StyleIndexes and Styles aligned. A null style writes only false.
				if (unit.Style != null)
				{
					writer.WriteBoolean(true);
					if (report.StyleIndexes.ContainsKey(unit.Style)) writer.WriteInt(report.StyleIndexes[unit.Style]);
					else
					{
						var index = report.StyleIndexes.Count;
						report.StyleIndexes.Add(unit.Style, index);
						report.Styles.Add(unit.Style);
						writer.WriteInt(index);
					}
				}
				else writer.WriteBoolean(false);
				// Hyperlinks are interned the same way, in the report's HyperlinkIndexes and
				// Hyperlinks.
				if (unit.Hyperlink != null)
				{
					writer.WriteBoolean(true);
					if (report.HyperlinkIndexes.ContainsKey(unit.Hyperlink)) writer.WriteInt(report.HyperlinkIndexes[unit.Hyperlink]);
					else
					{
						var index = report.HyperlinkIndexes.Count;
						report.HyperlinkIndexes.Add(unit.Hyperlink, index);
						report.Hyperlinks.Add(unit.Hyperlink);
						writer.WriteInt(index);
					}
				}
				else writer.WriteBoolean(false);
				switch (unit.Type)
				{
					case UnitType.Word:
					{
						var word = (Word)unit;
						writer.WriteInt(word.Text.Count);
						foreach (var ch in word.Text) writer.WriteChar(ch);
						break;
					}
					case UnitType.MixedWord:
					{
						var mword = (MixedWord)unit;
						// Each brick is written as its own optional style and link, its width,
						// height and ascent, and its text.
						writer.WriteInt(mword.Bricks.Count);
						foreach (var brick in mword.Bricks)
						{
							if (brick.Style != null)
							{
								writer.WriteBoolean(true);
								if (report.StyleIndexes.ContainsKey(brick.Style)) writer.WriteInt(report.StyleIndexes[brick.Style]);
								else
								{
									var index = report.StyleIndexes.Count;
									report.StyleIndexes.Add(brick.Style, index);
									report.Styles.Add(brick.Style);
									writer.WriteInt(index);
								}
							}
							else writer.WriteBoolean(false);
							if (brick.Hyperlink != null)
							{
								writer.WriteBoolean(true);
								if (report.HyperlinkIndexes.ContainsKey(brick.Hyperlink)) writer.WriteInt(report.HyperlinkIndexes[brick.Hyperlink]);
								else
								{
									var index = report.HyperlinkIndexes.Count;
									report.HyperlinkIndexes.Add(brick.Hyperlink, index);
									report.Hyperlinks.Add(brick.Hyperlink);
									writer.WriteInt(index);
								}
							}
							else writer.WriteBoolean(false);
							writer.WriteFloat(brick.Width);
							writer.WriteFloat(brick.Height);
							writer.WriteFloat(brick.Ascent);
							writer.WriteInt(brick.Text.Count);
							foreach (var ch in brick.Text) writer.WriteChar(ch);
						}
						break;
					}
					case UnitType.Separator:
					{
						var sep = (Separator)unit;
						// Space and EOL separators carry only their type; tabs also store the
						// leader format.
						var type = ((ISeparator)sep).Type;
						writer.WriteInt((int)type);
						if (type == SeparatorType.Tab)
						{
							var tsep = (TabSeparator)sep;
							writer.WriteInt((int)tsep.Leader);
						}
						break;
					}
					case UnitType.Leader:
					{
						var lead = (Leader)unit;
						writer.WriteChar(lead.Char);
						writer.WriteFloat(lead.CharWidth);
						// A leader's width comes with the common unit fields written after this
						// switch.
						writer.WriteFloat(lead.FixedWidth);
						break;
					}
					case UnitType.Image:
					{
						var img = (Obmevel.Report.Text.Blocks.Image)unit;
						// The image's position is written before it is added, so the index matches
						// where it lands in the list.
						writer.WriteInt(images.Count);
						images.Add(img);
						break;
					}
				}
				writer.WriteFloat(unit.Width);
				writer.WriteFloat(unit.Height);
				writer.WriteFloat(unit.Ascent);
				writer.WriteFloat(unit.ExtraWidth);
			}
		}
		/// <summary>
		/// Reads a line in SaveLine's order. Style and hyperlink indexes are resolved against the
		/// report's tables and image indexes against images, so those must still hold the entries
		/// added while saving.
		/// </summary>
		private static void LoadLine(Report report, Line line, ImageCollection images, FileBuffer.IReader reader)
		{
			line.Width = reader.ReadFloat();
			line.Height = reader.ReadFloat();
			line.Ascent = reader.ReadFloat();
			line.Indent = reader.ReadFloat();
			line.Wrapped = reader.ReadBoolean();
			line.ActiveWidth = reader.ReadFloat();
			line.ActiveCount = reader.ReadInt();
			line.LastTabIndex = reader.ReadInt();
			for (int i = reader.ReadInt(), l = 0; l < i; l++)
			{
				var type = (UnitType)reader.ReadInt();
				var unit = (Unit)null;
				var style = (Style)null;
				var hyperlink = (Hyperlink)null;
				if (reader.ReadBoolean()) style = report.Styles[reader.ReadInt()];
				if (reader.ReadBoolean()) hyperlink = report.Hyperlinks[reader.ReadInt()];
				switch (type)
				{
					case UnitType.Word:
					{
						var word = new Word(style, hyperlink);
						for (int j = reader.ReadInt(), k = 0; k < j; k++) word.Text.Add(reader.ReadChar());
						unit = word;
						break;
					}
					case UnitType.MixedWord:
					{
						var mword = new MixedWord(style, hyperlink);
						for (int j = reader.ReadInt(), k = 0; k < j; k++)
						{
							// The word's own style and hyperlink were already passed to the
							// MixedWord, so these variables are reused for each brick.
							style = null;
							hyperlink = null;
							if (reader.ReadBoolean()) style = report.Styles[reader.ReadInt()];
							if (reader.ReadBoolean()) hyperlink = report.Hyperlinks[reader.ReadInt()];
							var brick = new MixedWord.Brick(style, hyperlink);
							brick.Width = reader.ReadFloat();
							brick.Height = reader.ReadFloat();
							brick.Ascent = reader.ReadFloat();
							int textLength = reader.ReadInt();
							for (int t = 0; t < textLength; t++)
							{
								var ch = reader.ReadChar();
								brick.Text.Add(ch);
								// The word's full text is rebuilt as its bricks' text joined in
								// order; it is not stored separately.
								mword.Text.Add(ch);
							}
							mword.Bricks.Add(brick);
						}
						unit = mword;
						break;
					}
					case UnitType.Separator:
					{
						var st = (SeparatorType)reader.ReadInt();
						switch (st)
						{
							case SeparatorType.Space:
								unit = new SpaceSeparator(style, hyperlink);
								break;
							case SeparatorType.Tab:
								unit = new TabSeparator(style, hyperlink) { Leader = (LeaderFormat)reader.ReadInt() };
								break;
							case SeparatorType.EOL:
								unit = new EOLSeparator(style, hyperlink);
								break;
						}
						break;
					}
					case UnitType.Leader:
					{
						var ch = reader.ReadChar();
						var cw = reader.ReadFloat();
						unit = new Leader(style, hyperlink, ch, cw) { FixedWidth = reader.ReadFloat() };
						break;
					}
					case UnitType.Image:
						// Images are not rebuilt. The same Image object from the in-memory list is
						// reused, and its sizes are then overwritten from the buffer.
						unit = images[reader.ReadInt()];
						break;
				}
				// Common fields, read last for every unit type.
				unit.Width = reader.ReadFloat();
				unit.Height = reader.ReadFloat();
				unit.Ascent = reader.ReadFloat();
				unit.ExtraWidth = reader.ReadFloat();
				line.Units.Add(unit);
			}
		}
	}
}
