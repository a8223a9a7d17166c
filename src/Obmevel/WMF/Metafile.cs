/*
 * Reads a placeable Windows metafile from a seekable stream. GetSize checks the 22-byte placeable
 * header and turns its bounding box into points. Playback skips past the standard metafile header
 * and plays records onto an IGraphics until an end record or the end of the stream. Play
 * dispatches on each record's function number and reads the parameters in stored order; a State
 * maps logical coordinates to output points and holds the selected pen, brush and font, and save
 * and restore records push and pop it together with the output's own state. Objects live in a
 * fixed table sized from the header, and SelectObjects decides for each drawing record whether
 * anything is drawn.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Obmevel.Graphics;
using Obmevel.Utils;

namespace Obmevel.WMF
{
	/// <summary>
	/// A Windows metafile (placeable WMF): its size from the placeable header, and the playback of its
	/// records onto an IGraphics, with the object table (pens, brushes, fonts), map modes, window and viewport.
	/// </summary>
	internal class Metafile
	{
		/// <summary>
		/// GetSize compares this key with the first four bytes, read little-endian.
		/// </summary>
		private const uint PlaceableKey = 0x9AC6CDD7;

		private Stream _stream;
		private Reader _reader;
		private State _state;
		/// <summary>
		/// Each state on this stack was pushed together with one SaveState on the output, so
		/// popping one must be matched by one RestoreState.
		/// </summary>
		private Stack<State> _states;
		/// <summary>
		/// One slot per object the metafile header declares; a null slot is free, Create fills it
		/// and META_DELETEOBJECT empties it.
		/// </summary>
		private Object[] _objects;
		private IGraphics _graphics;
		private IFontMapper _fontMapper;

		/// <summary>
		/// Only keeps the stream; both GetSize and Playback set Position, so the stream must
		/// support seeking.
		/// </summary>
		public Metafile(Stream stream)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");

			_stream = stream;
		}

		/// <summary>Size of the picture in points (1/72 inch).</summary>
		public Size GetSize()
		{
			// The reader is never disposed, so it does not close the stream that Playback still
			// needs.
			BinaryReader reader = new BinaryReader(_stream);
			_stream.Position = 0;

			// The 22 bytes are the placeable header: key, handle, four bounds, units per inch,
			// reserved and checksum.
			if (_stream.Length < 22 || reader.ReadUInt32() != PlaceableKey)
				throw new FormatException("Not a placeable metafile");

			// Skips the handle, leaving the stream at offset 6 where the bounds start.
			reader.ReadUInt16();
			short left = reader.ReadInt16();
			short top = reader.ReadInt16();
			short right = reader.ReadInt16();
			short bottom = reader.ReadInt16();
			ushort inch = reader.ReadUInt16();

			if (inch == 0)
				throw new FormatException("Placeable metafile without units per inch");

			// Example: left 0, right 1440 and inch 1440 give 1440 * 72 / 1440 = 72 points;
			// Math.Abs accepts bounds given in either order.
			return new Size(Math.Abs(right - left) * 72f / inch, Math.Abs(bottom - top) * 72f / inch);
		}

		/// <summary>
		/// Draws the picture with its top left corner at (x, y), in points, at scale percent of its size.
		/// </summary>
		public void Playback(IGraphics graphics, float x, float y, float scale, IFontMapper fontMapper)
		{
			if (graphics == null)
				throw new ArgumentNullException("graphics");

			// Used only to validate the header; the size is dropped, and the call throws for a
			// stream that is not a placeable metafile.
			GetSize(); // a placeable metafile
			_reader = new Reader(_stream);
			_stream.Position = 6;
			short left = _reader.ReadShort();
			short top = _reader.ReadShort();
			short right = _reader.ReadShort();
			short bottom = _reader.ReadShort();
			// The cast keeps values above 32767 positive.
			ushort inch = (ushort)_reader.ReadShort();

			// META_HEADER after the placeable header (22 bytes): type, header size, version, size, objects, ...
			_stream.Position = 22 + 2;
			// The header size is counted in 16-bit words; a 9-word header puts the first record at
			// 22 + 18 = 40.
			int headerSize = _reader.ReadShort();
			_stream.Position = 22 + 10;
			// The object count is cast to ushort so that a count above 32767 does not become a
			// negative array size.
			_objects = new Object[(ushort)_reader.ReadShort()];
			_stream.Position = 22 + headerSize * 2;

			_graphics = graphics;
			_fontMapper = fontMapper;
			_states = new Stack<State>();
			_state = new State(x, y, Math.Min(left, right), Math.Min(top, bottom),
				Math.Abs(right - left), Math.Abs(bottom - top), inch, scale);
			// No brush is assigned here; while _state.Brush is null, SelectObjects fills with
			// white and META_PATBLT draws nothing.
			_state.Pen = new Pen();
			_state.Font = new Font();

			// The outer save is matched by the last RestoreState, which undoes whatever the
			// records changed on the output.
			graphics.SaveState();
			// A record header takes 6 bytes: a 32-bit size in words and a 16-bit function.
			while (_stream.Position + 6 <= _stream.Length)
			{
				long start = _stream.Position;
				// The size counts 16-bit words, including the 3-word header; the uint cast keeps a
				// large size from turning negative.
				long length = (uint)_reader.ReadInt();
				int function = (ushort)_reader.ReadShort();
				// A record shorter than its own header would send the next position back to or
				// before this record, so it also ends playback.
				if (function == 0 || length < 3) // META_EOF
					break;

				Play(function, length);
				// The next record is found from the size, not from what Play read, so unknown or
				// partly read records are skipped. Example: size 5 at byte 100 gives 110.
				_stream.Position = start + length * 2;
			}
			// Restores each level the metafile saved but never restored.
			while (_states.Count > 0)
			{
				_states.Pop();
				graphics.RestoreState();
			}
			graphics.RestoreState();
		}

		/// <summary>
		/// The stream sits just after the record header, and each case reads its parameters in
		/// stored order; functions without a case read nothing.
		/// </summary>
		private void Play(int function, long length)
		{
			switch (function)
			{
				// Objects
				case 0x02FA: Create(new Pen()); break;          // META_CREATEPENINDIRECT
				case 0x02FC:                                    // META_CREATEBRUSHINDIRECT
				case 0x0142: Create(new Brush()); break;        // META_DIBCREATEPATTERNBRUSH
				case 0x02FB: Create(new Font()); break;         // META_CREATEFONTINDIRECT
				case 0x00F7:                                    // META_CREATEPALETTE
				case 0x01F9:                                    // META_CREATEPATTERNBRUSH
				// These objects only take a table slot, so the indices of later objects match the
				// metafile's numbering.
				case 0x06FF: Create(new Object()); break;       // META_CREATEREGION
				case 0x012D: Select(_reader.ReadShort()); break; // META_SELECTOBJECT
				case 0x01F0:                                    // META_DELETEOBJECT
					{
						// The index is read unsigned, and an index beyond the table is ignored.
						int index = (ushort)_reader.ReadShort();
						if (index < _objects.Length) _objects[index] = null;
						break;
					}

				// State
				case 0x0201: _state.BackColor = _reader.ReadRGBColor(); break;            // META_SETBKCOLOR
				case 0x0102: _state.BackMode = (ushort)_reader.ReadShort(); break;        // META_SETBKMODE
				case 0x0209: _state.TextColor = _reader.ReadRGBColor(); break;            // META_SETTEXTCOLOR
				case 0x012E: _state.TextAlign = (ushort)_reader.ReadShort(); break;       // META_SETTEXTALIGN
				// Mode 2 is winding; every other value selects the alternate (even-odd) rule.
				case 0x0106: _state.AlternateFill = _reader.ReadShort() != 2; break;      // META_SETPOLYFILLMODE
				case 0x0103: _state.SetMapMode(_reader.ReadShort()); break;               // META_SETMAPMODE
				case 0x001E:                                                              // META_SAVEDC
					_states.Push(_state);
					// The saved state is left untouched while work continues on a copy.
					_state = _state.Clone();
					_graphics.SaveState();
					break;
				case 0x0127:                                                              // META_RESTOREDC
					{
						int level = _reader.ReadShort();
						// A negative level counts back from the current one, a positive level is
						// absolute. Example: with 3 saved states, level 2 gives 3 - 2 + 1 = 2 pops
						// and level -1 gives one; the loop stops at an empty stack, so a count
						// that is too large only empties it.
						int count = level < 0 ? -level : _states.Count - level + 1;
						for (; count > 0 && _states.Count > 0; count--)
						{
							_state = _states.Pop();
							_graphics.RestoreState();
						}
						break;
					}

				// Window and viewport: the parameters come in reverse order (y before x)
				case 0x020B: { short y = _reader.ReadShort(); _state.SetWindowOrg(_reader.ReadShort(), y); break; }
				case 0x020C: { short y = _reader.ReadShort(); _state.SetWindowExt(_reader.ReadShort(), y); break; }
				case 0x020F: { short y = _reader.ReadShort(); _state.OffsetWindowOrg(_reader.ReadShort(), y); break; }
				case 0x020D: { short y = _reader.ReadShort(); _state.SetViewportOrg(_reader.ReadShort(), y); break; }
				case 0x020E: { short y = _reader.ReadShort(); _state.SetViewportExt(_reader.ReadShort(), y); break; }
				case 0x0211: { short y = _reader.ReadShort(); _state.OffsetViewportOrg(_reader.ReadShort(), y); break; }
				case 0x0410:                                                              // META_SCALEWINDOWEXT
				case 0x0412:                                                              // META_SCALEVIEWPORTEXT
					{
						// Both records store y denominator, y numerator, x denominator, x
						// numerator, and differ only in which extent they scale.
						short yDenom = _reader.ReadShort(), yNum = _reader.ReadShort();
						short xDenom = _reader.ReadShort(), xNum = _reader.ReadShort();
						if (function == 0x0410) _state.ScaleWindowExt(xNum, xDenom, yNum, yDenom);
						else _state.ScaleViewportExt(xNum, xDenom, yNum, yDenom);
						break;
					}
				case 0x0416:                                                              // META_INTERSECTCLIPRECT
					{
						float[] r = ReadRectangle();
						_graphics.ClipRectangle(r[0], r[1], r[2], r[3]);
						break;
					}

				// Drawing
				case 0x0214: _state.PosY = _reader.ReadShort(); _state.PosX = _reader.ReadShort(); break; // META_MOVETO
				case 0x0213:                                                              // META_LINETO
					{
						float y = _reader.ReadShort(), x = _reader.ReadShort();
						// Without a fill no brush is set, so Clip here means the pen draws
						// nothing; the position still moves.
						if (SelectObjects(false) != PaintMode.Clip)
							_graphics.DrawLine(_state.X(_state.PosX), _state.Y(_state.PosY), _state.X(x), _state.Y(y));
						_state.PosX = x;
						_state.PosY = y;
						break;
					}
				case 0x0325:                                                              // META_POLYLINE
					{
						Point[] points = ReadPoints(_reader.ReadShort());
						if (SelectObjects(false) != PaintMode.Clip) _graphics.DrawLines(points);
						break;
					}
				case 0x0324:                                                              // META_POLYGON
					{
						Point[] points = ReadPoints(_reader.ReadShort());
						PaintMode mode = SelectObjects(true);
						if (mode != PaintMode.Clip) _graphics.DrawPolygon(points, mode);
						break;
					}
				case 0x0538:                                                              // META_POLYPOLYGON
					{
						// All counts come before any point, so the counts are read first; on Clip
						// the points stay unread and the record size skips them.
						short[] counts = new short[_reader.ReadShort()];
						for (int i = 0; i < counts.Length; i++) counts[i] = _reader.ReadShort();
						PaintMode mode = SelectObjects(true);
						if (mode == PaintMode.Clip) break;
						// All polygons form one shape with one closed path each, painted once in
						// the chosen mode.
						_graphics.StartShape(mode);
						foreach (short count in counts)
						{
							Point[] points = ReadPoints(count);
							for (int i = 0; i < points.Length; i++)
							{
								if (i == 0) _graphics.MoveTo(points[i].X, points[i].Y);
								else _graphics.LineTo(points[i].X, points[i].Y);
							}
							_graphics.ClosePath();
						}
						_graphics.EndShape();
						break;
					}
				case 0x041B:                                                              // META_RECTANGLE
				case 0x0418:                                                              // META_ELLIPSE
					{
						float[] r = ReadRectangle();
						PaintMode mode = SelectObjects(true);
						if (mode == PaintMode.Clip) break;
						if (function == 0x041B) _graphics.DrawRectangle(r[0], r[1], r[2], r[3], mode);
						else _graphics.DrawEllipse(r[0], r[1], r[2], r[3], mode);
						break;
					}
				case 0x061C:                                                              // META_ROUNDRECT
					{
						// The corner ellipse size comes before the rectangle and is turned into
						// output sizes rather than positions.
						float eh = _state.Height(_reader.ReadShort());
						float ew = _state.Width(_reader.ReadShort());
						float[] r = ReadRectangle();
						PaintMode mode = SelectObjects(true);
						if (mode != PaintMode.Clip) _graphics.DrawRoundRect(r[0], r[1], r[2], r[3], ew, eh, mode);
						break;
					}
				case 0x0817:                                                              // META_ARC
				case 0x081A:                                                              // META_PIE
				case 0x0830:                                                              // META_CHORD
					{
						float ye = _reader.ReadShort(), xe = _reader.ReadShort();
						float ys = _reader.ReadShort(), xs = _reader.ReadShort();
						float[] r = ReadRectangle();
						// An arc is only stroked; a pie and a chord are also filled.
						PaintMode mode = SelectObjects(function != 0x0817);
						if (mode == PaintMode.Clip) break;
						// GDI runs counterclockwise from the start to the end radial; the IGraphics angles run clockwise.
						float start = Angle(r, _state.X(xe), _state.Y(ye));
						float end = Angle(r, _state.X(xs), _state.Y(ys));
						if (_state.Mirrored)
						{
							float a = start;
							start = end;
							end = a;
						}
						if (function == 0x0817) _graphics.DrawArc(r[0], r[1], r[2], r[3], start, end);
						else if (function == 0x081A) _graphics.DrawPie(r[0], r[1], r[2], r[3], start, end, mode);
						else _graphics.DrawChord(r[0], r[1], r[2], r[3], start, end, mode);
						break;
					}
				case 0x061D:                                                              // META_PATBLT
					{
						// The raster operation is ignored: the area is always filled with the
						// brush and has no outline.
						_reader.ReadInt(); // raster operation
						float h = _reader.ReadShort(), w = _reader.ReadShort(), y = _reader.ReadShort(), x = _reader.ReadShort();
						Obmevel.Graphics.Brush brush = _state.Brush == null ? null : _state.Brush.GetBrush(_state);
						if (brush == null) break;
						_graphics.Brush = brush;
						// When the mapping flips an axis, X(x + w) or Y(y + h) lies before the
						// origin, so Min gives the corner and Abs a positive size.
						_graphics.DrawRectangle(Math.Min(_state.X(x), _state.X(x + w)), Math.Min(_state.Y(y), _state.Y(y + h)),
							Math.Abs(_state.X(x + w) - _state.X(x)), Math.Abs(_state.Y(y + h) - _state.Y(y)), PaintMode.Fill);
						break;
					}
				case 0x0940:                                                              // META_DIBBITBLT
				case 0x0B41:                                                              // META_DIBSTRETCHBLT
				case 0x0F43:                                                              // META_STRETCHDIB
					{
						// The high byte of the function is taken as the number of fixed parameter
						// words. Example: 0x0940 gives 9 + 3 = 12 words, a record with no bitmap
						// to draw.
						if (length == (function >> 8) + 3) break; // no bitmap: a pattern operation
						_reader.ReadInt(); // raster operation
						if (function == 0x0F43) _reader.ReadShort(); // colour usage
						// The source rectangle, four shorts, is skipped; META_DIBBITBLT stores
						// only a source origin of two shorts. The whole image is drawn into the
						// target rectangle.
						if (function != 0x0940) _stream.Position += 8; // source rectangle
						else _stream.Position += 4; // source origin
						float h = _reader.ReadShort(), w = _reader.ReadShort(), y = _reader.ReadShort(), x = _reader.ReadShort();
						Image image = new Image();
						// The bitmap fills the rest of the record, starting at the current
						// position.
						image.Load(_reader);
						_graphics.DrawImage(image.GetImage(), Math.Min(_state.X(x), _state.X(x + w)), Math.Min(_state.Y(y), _state.Y(y + h)),
							Math.Abs(_state.X(x + w) - _state.X(x)), Math.Abs(_state.Y(y + h) - _state.Y(y)));
						break;
					}
				case 0x0521:                                                              // META_TEXTOUT
					{
						// The byte count comes first, then the text padded to a whole word, then y
						// and x.
						short count = _reader.ReadShort();
						byte[] text = ReadBytes(count);
						float y = _reader.ReadShort(), x = _reader.ReadShort();
						DrawText(x, y, text);
						break;
					}
				case 0x0A32:                                                              // META_EXTTEXTOUT
					{
						float y = _reader.ReadShort(), x = _reader.ReadShort();
						short count = _reader.ReadShort();
						short options = _reader.ReadShort();
						// Either of these option bits means a rectangle of four shorts follows; it
						// is skipped, and no background box or clip is applied from it.
						if ((options & 0x0006) != 0) _stream.Position += 8; // ETO_OPAQUE, ETO_CLIPPED: a rectangle
						DrawText(x, y, ReadBytes(count));
						break;
					}
			}
		}

		// An object goes into the first free place of the table.
		private void Create(Object obj)
		{
			obj.Load(_reader);
			int index = Array.IndexOf(_objects, null);
			if (index >= 0) _objects[index] = obj;
		}

		private void Select(int index)
		{
			// The index is read signed, so indices above 32767 become negative and are ignored,
			// like empty slots.
			if (index < 0 || index >= _objects.Length || _objects[index] == null) return;
			Object obj = _objects[index];
			// Objects of any other type leave the state unchanged.
			switch (obj.Type)
			{
				case ObjectType.Pen: _state.Pen = (Pen)obj; break;
				case ObjectType.Brush: _state.Brush = (Brush)obj; break;
				case ObjectType.Font: _state.Font = (Font)obj; break;
			}
		}

		/// <summary>Sets the pen and the brush on the output; Clip stands for nothing to draw.</summary>
		private PaintMode SelectObjects(bool fill)
		{
			Obmevel.Graphics.Pen pen = _state.Pen.GetPen(_state);
			Obmevel.Graphics.Brush brush = null;
			if (fill)
				brush = _state.Brush == null ? new SolidColorBrush(Colors.White) : _state.Brush.GetBrush(_state);

			_graphics.Pen = pen;
			_graphics.Brush = brush;
			_graphics.AlternateFill = _state.AlternateFill;
			if (pen != null && brush != null) return PaintMode.FillStroke;
			if (pen != null) return PaintMode.Stroke;
			if (brush != null) return PaintMode.Fill;
			return PaintMode.Clip;
		}

		private void DrawText(float x, float y, byte[] bytes)
		{
			// The bytes are converted with the character set of the selected font.
			string text = TextEncoding.GetEncoding(_state.Font.Charset).Encode(bytes);
			_graphics.Font = _state.Font.GetFont(_state, _fontMapper);
			float width = _graphics.StringWidth(text);
			FontMetrics metrics = _graphics.FontMetrics;
			ushort align = _state.TextAlign;
			// With this bit set the text starts at the current position, and the record's x and y
			// are not used.
			if ((align & 1) != 0) // TA_UPDATECP
			{
				x = _state.PosX;
				y = _state.PosY;
			}

			float px = _state.X(x);
			float py = _state.Y(y);
			float dx = 0;
			float dy = 0;
			// Example: a text 50 points wide and centred moves left by 25.
			switch (align & 6)
			{
				case 2: dx = -width; break;     // TA_RIGHT
				case 6: dx = -width / 2; break; // TA_CENTER
			}
			// Top alignment adds no shift, so the text is placed by its top edge; bottom alignment
			// lifts it by the full height, baseline alignment by the ascent.
			switch (align & 24)
			{
				case 8: dy = -metrics.Ascent - metrics.Descent; break; // TA_BOTTOM
				case 24: dy = -metrics.Ascent; break;                  // TA_BASELINE
			}

			_graphics.SaveState();
			// The rotation turns about the unshifted reference point, so the alignment offsets
			// turn with the text.
			if (_state.Font.Angle != 0)
				_graphics.Rotate(px, py, -_state.Font.Angle);
			// The background box covers the text width and its ascent plus descent.
			if (_state.BackMode == (ushort)BkMode.Opaque)
			{
				_graphics.Brush = new SolidColorBrush(_state.BackColor);
				_graphics.FillRectangle(px + dx, py + dy, width, metrics.Ascent + metrics.Descent);
			}
			_graphics.Brush = new SolidColorBrush(_state.TextColor);
			_graphics.DrawString(px + dx, py + dy, text);
			_graphics.RestoreState();

			// Only left-aligned text moves the current position, by the width turned back into
			// logical units. Example: 36 points at 0.05 points per unit adds 720.
			if ((align & 1) != 0 && (align & 6) == 0)
				_state.PosX = x + width / _state.Width(1);
		}

		// Left, top, right, bottom in reverse order; returns x, y, width, height on the output.
		private float[] ReadRectangle()
		{
			// The rectangle is stored as bottom, right, top, left.
			float bottom = _reader.ReadShort(), right = _reader.ReadShort(), top = _reader.ReadShort(), left = _reader.ReadShort();
			float x1 = _state.X(left), x2 = _state.X(right), y1 = _state.Y(top), y2 = _state.Y(bottom);
			return new float[] { Math.Min(x1, x2), Math.Min(y1, y2), Math.Abs(x2 - x1), Math.Abs(y2 - y1) };
		}

		private Point[] ReadPoints(int count)
		{
			// A negative count gives no points.
			Point[] points = new Point[Math.Max(0, count)];
			for (int i = 0; i < points.Length; i++)
			{
				float x = _reader.ReadShort();
				// Each point is stored x first, then y.
				points[i] = new Point(_state.X(x), _state.Y(_reader.ReadShort()));
			}
			return points;
		}

		private byte[] ReadBytes(int count)
		{
			byte[] bytes = new byte[Math.Max(0, count)];
			_stream.Read(bytes, 0, bytes.Length);
			// Text with an odd length is padded to a whole word, and the pad byte is skipped here.
			if ((bytes.Length & 1) != 0) _stream.ReadByte();
			int end = Array.IndexOf(bytes, (byte)0);
			// The text ends at the first zero byte.
			if (end >= 0) Array.Resize(ref bytes, end);
			return bytes;
		}

		// Angle (degrees, clockwise on the output) of the radial through (x, y) of the ellipse in r.
		private static float Angle(float[] r, float x, float y)
		{
			double rx = r[2] / 2, ry = r[3] / 2;
			// An ellipse with no width or height would divide by zero, so its angle is 0.
			if (rx == 0 || ry == 0) return 0;
			// The point is scaled onto a unit circle around the centre. Example: a point right of
			// the centre gives 0, and one below it (larger y) gives 90.
			return (float)(Math.Atan2((y - r[1] - ry) / ry, (x - r[0] - rx) / rx) * 180 / Math.PI);
		}
	}
}
