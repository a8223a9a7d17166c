/*
 * Reads a TrueType font program from a stream and serves what measuring and the writers need:
 * style, per-em ascent and descent, a PDF font descriptor, character-to-glyph mapping, advance
 * widths, glyph names, and a subset of the program. The constructor runs Load, which builds the
 * table directory, reads head, maxp, hhea and hmtx plus the optional OS/2, name and post tables,
 * and then calls LoadCmap. Any exception in Load marks the font Corrupted instead of propagating.
 * Callers add glyph ids to ActiveGlyphs; Subset then rereads the source and replaces Stream with a
 * smaller program. GetData asks fc-match for an installed font's file and returns its bytes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

using Obmevel.Graphics;

namespace Obmevel.TTF
{
	/// <summary>
	/// TrueType font program: reads the tables the writers and the measuring need
	/// (head, hhea, maxp, hmtx, OS/2, name, post, cmap) and writes subsets of it.
	/// </summary>
	public partial class Font
	{
		public partial class HashKey
		{
			private string _name;
			private FontStyle _style;
		}

		// The 258 glyph names of the standard Macintosh order ('post' formats 1 and 2); all but the first three are AGL names.
		private static readonly string[] _macNames = (".notdef .null nonmarkingreturn space exclam quotedbl numbersign dollar percent ampersand quotesingle " +
			"parenleft parenright asterisk plus comma hyphen period slash zero one two three four five six seven eight nine colon semicolon less equal " +
			"greater question at A B C D E F G H I J K L M N O P Q R S T U V W X Y Z bracketleft backslash bracketright asciicircum underscore grave " +
			"a b c d e f g h i j k l m n o p q r s t u v w x y z braceleft bar braceright asciitilde Adieresis Aring Ccedilla Eacute Ntilde Odieresis " +
			"Udieresis aacute agrave acircumflex adieresis atilde aring ccedilla eacute egrave ecircumflex edieresis iacute igrave icircumflex " +
			"idieresis ntilde oacute ograve ocircumflex odieresis otilde uacute ugrave ucircumflex udieresis dagger degree cent sterling section " +
			"bullet paragraph germandbls registered copyright trademark acute dieresis notequal AE Oslash infinity plusminus lessequal greaterequal " +
			"yen mu partialdiff summation product pi integral ordfeminine ordmasculine Omega ae oslash questiondown exclamdown logicalnot radical " +
			"florin approxequal Delta guillemotleft guillemotright ellipsis nonbreakingspace Agrave Atilde Otilde OE oe endash emdash quotedblleft " +
			"quotedblright quoteleft quoteright divide lozenge ydieresis Ydieresis fraction currency guilsinglleft guilsinglright fi fl daggerdbl " +
			"periodcentered quotesinglbase quotedblbase perthousand Acircumflex Ecircumflex Aacute Edieresis Egrave Iacute Icircumflex Idieresis " +
			"Igrave Oacute Ocircumflex apple Ograve Uacute Ucircumflex Ugrave dotlessi circumflex tilde macron breve dotaccent ring cedilla " +
			"hungarumlaut ogonek caron Lslash lslash Scaron scaron Zcaron zcaron brokenbar Eth eth Yacute yacute Thorn thorn minus multiply " +
			"onesuperior twosuperior threesuperior onehalf onequarter threequarters franc Gbreve gbreve Idotaccent Scedilla scedilla Cacute cacute " +
			"Ccaron ccaron dcroat").Split(' ');

		// Tables a subset keeps: those PDF requires of a /FontFile2 program (with cmap), and for a complete font also name, OS/2 and post.
		private static readonly string[] _pdfTables = { "cmap", "cvt ", "fpgm", "glyf", "head", "hhea", "hmtx", "loca", "maxp", "prep" };
		private static readonly string[] _fullTables = { "OS/2", "name", "post" };

		/// <summary>
		/// _source keeps the stream read at construction, because Subset always reads from it.
		/// _stream is what Stream returns, and Subset replaces it.
		/// </summary>
		private Stream _source;
		private Stream _stream;
		private bool _corrupted;
		private string _name;
		private FontStyle _style;
		private bool _symbolic;
		private float _ascent;
		private float _descent;
		private float _height;
		private Descriptor _descriptor;
		private Utils.HashSet<ushort> _activeGlyphs;
		/// <summary>
		/// Table directory: each tag maps to { offset, length } in the source. Load fills it, and
		/// Seek and Subset use it.
		/// </summary>
		private Dictionary<string, uint[]> _tables;
		private ushort _unitsPerEm;
		private ushort _numGlyphs;
		/// <summary>
		/// Copied from head's indexToLocFormat: 0 means loca stores halved offsets as ushorts; any
		/// other value means full uint offsets.
		/// </summary>
		private short _locaFormat;
		private MetricCollection _metrics;
		private Dictionary<char, ushort> _cmap;
		/// <summary>
		/// Holds one 'post' name index per glyph id; indices below 258 point into _macNames. It
		/// stays null without a post table, or for post formats other than 1 and 2.
		/// </summary>
		private ushort[] _postNames;

		/// <summary>
		/// Reads a TrueType font program; a stream that is no readable TrueType font leaves the font <see cref="Corrupted"/>.
		/// </summary>
		public Font(Stream stream)
		{
			if (stream == null) throw new ArgumentNullException("stream");
			_source = stream;
			_stream = stream;
			_style = FontStyle.Regular;
			_activeGlyphs = new Utils.HashSet<ushort>();
			// Any exception from Load, such as Seek's failure on a missing table, sets Corrupted.
			// Fields assigned before the failure keep their values.
			try
			{
				Load(new Reader(stream));
			}
			catch (Exception)
			{
				_corrupted = true;
			}
		}

		/// <summary>PostScript name of the font, or null.</summary>
		public string Name { get { return _name; } }
		public bool Corrupted { get { return _corrupted; } }
		/// <summary>Ascent per em (Windows ascent), positive.</summary>
		public float Ascent { get { return _ascent; } }
		/// <summary>Descent per em (Windows descent), positive.</summary>
		public float Descent { get { return _descent; } }
		/// <summary>Ascent plus descent, per em.</summary>
		public float Height { get { return _height; } }
		/// <summary>Bold and italic as the font itself declares them.</summary>
		public FontStyle Style { get { return _style; } }
		/// <summary>The font maps characters through a (3,0) symbol cmap only.</summary>
		public bool Symbolic { get { return _symbolic; } }
		internal Descriptor Descriptor { get { return _descriptor; } }
		/// <summary>The glyph ids a subset keeps.</summary>
		public Utils.HashSet<ushort> ActiveGlyphs { get { return _activeGlyphs; } }
		/// <summary>The font program: the stream read, or the subset after <see cref="Subset"/>.</summary>
		public Stream Stream { get { return _stream; } }

		/// <summary>Glyph id of a character from the cmap, 0 (.notdef) if the font has none.</summary>
		public ushort GlyphId(char ch)
		{
			ushort id;
			// _cmap is still null when Load failed before reaching LoadCmap.
			if (_cmap == null) return 0;
			if (_cmap.TryGetValue(ch, out id)) return id;
			// Symbol fonts map single-byte codes into U+F000–U+F0FF. So 'A' (0x41), when missing,
			// is looked up again as 0xF041.
			if (_symbolic && ch < 256 && _cmap.TryGetValue((char)(0xF000 | ch), out id)) return id;
			return 0;
		}

		/// <summary>Advance width of a character's glyph in 1/1000 em.</summary>
		public int GlyphWidth(char ch)
		{
			if (_metrics == null || _metrics.Count == 0) return 0;
			// hmtx holds only numberOfHMetrics advances, and later glyph ids share the last one,
			// hence the clamp. Example: with 3 metrics, glyph 7 reads metric 2.
			int id = Math.Min(GlyphId(ch), _metrics.Count - 1);
			// Example: an advance of 1024 with unitsPerEm 2048 gives 500.
			return (int)Math.Round(_metrics[id].AdvanceWidth * 1000.0 / _unitsPerEm);
		}

		/// <summary>Adobe Glyph List name of a character: the font's standard glyph name, else uniXXXX.</summary>
		public string AGLName(char ch)
		{
			int id = GlyphId(ch);
			// Only standard indices 3 to 257 are used. Glyph 0, the first three Macintosh names
			// and custom post names all fall back to uniXXXX. Example: index 36 gives "A".
			if (_postNames != null && id > 0 && id < _postNames.Length && _postNames[id] > 2 && _postNames[id] < 258)
				return _macNames[_postNames[id]];
			// Example: U+20AC gives "uni20AC".
			return "uni" + ((int)ch).ToString("X4");
		}

		/// <summary>
		/// Replaces <see cref="Stream"/> with a font program that keeps the outlines of the active glyphs,
		/// of .notdef and of the components of composite glyphs only (glyph ids stay as they are).
		/// </summary>
		/// <param name="complete">Keep name, OS/2 and post too (a font a system can load, as XPS wants); else only the tables PDF needs.</param>
		public void Subset(bool complete)
		{
			// A corrupted font keeps Stream unchanged.
			if (_corrupted) return;
			// Reading from _source means a second call subsets the original program again, using
			// the current ActiveGlyphs.
			Reader reader = new Reader(_source);
			uint glyf = Seek(reader, "glyf", 0);
			// loca has numGlyphs + 1 entries; glyph i spans loca[i] to loca[i+1] within glyf.
			// Format 0 offsets are stored halved, so they are doubled here.
			uint[] loca = new uint[_numGlyphs + 1];
			Seek(reader, "loca", 0);
			for (int i = 0; i <= _numGlyphs; i++)
				loca[i] = _locaFormat == 0 ? 2u * reader.ReadUShort() : reader.ReadUInt();

			// Used glyphs with the components of composite glyphs.
			bool[] used = new bool[_numGlyphs];
			Stack<int> todo = new Stack<int>(_activeGlyphs.Items.ConvertAll(x => (int)x));
			// Glyph 0 (.notdef) is pushed along with the active glyphs, so it is kept in every
			// subset.
			todo.Push(0);
			while (todo.Count > 0)
			{
				int id = todo.Pop();
				// Out-of-range ids are dropped, and each glyph is visited once. Repeated or cyclic
				// component references therefore end the walk.
				if (id >= _numGlyphs || used[id]) continue;
				used[id] = true;
				// A zero-length glyph has no outline and no components.
				if (loca[id + 1] <= loca[id]) continue;
				reader.Stream.Position = glyf + loca[id];
				// A negative numberOfContours marks a composite glyph; simple glyphs need no
				// further scan.
				if (reader.ReadShort() >= 0) continue;
				// Skips the four-short bounding box to reach the first component record.
				reader.Stream.Position += 8;
				ushort flags;
				do
				{
					flags = reader.ReadUShort();
					// The component's glyph id is pushed too, so components of nested composites
					// are also kept.
					todo.Push(reader.ReadUShort());
					// Argument size: 4 bytes when flag 0x0001 is set, else 2. Then a transform of
					// one, two or four 2-byte values follows for flag 0x0008, 0x0040 or 0x0080.
					// Example: flags 0x0021 skip 4 bytes, and bit 0x0020 means another record
					// follows.
					int skip = (flags & 0x0001) != 0 ? 4 : 2;
					if ((flags & 0x0008) != 0) skip += 2;
					else if ((flags & 0x0040) != 0) skip += 4;
					else if ((flags & 0x0080) != 0) skip += 8;
					reader.Stream.Position += skip;
				} while ((flags & 0x0020) != 0);
			}

			// New glyf and loca: unused glyphs become empty.
			MemoryStream glyfData = new MemoryStream();
			// loca is rewritten in the source's own format, so the indexToLocFormat in the
			// unchanged head stays valid.
			Writer locaWriter = new Writer(new MemoryStream());
			for (int i = 0; i <= _numGlyphs; i++)
			{
				// Entry i is written before glyph i's data, and the pass with i == numGlyphs
				// writes only the closing entry. An unused glyph gets the same offset as the next
				// one, meaning zero length. Each glyph therefore keeps its id.
				if (_locaFormat == 0) locaWriter.WriteUShort((ushort)(glyfData.Length / 2));
				else locaWriter.WriteUInt((uint)glyfData.Length);
				if (i == _numGlyphs || !used[i] || loca[i + 1] <= loca[i]) continue;
				reader.Stream.Position = glyf + loca[i];
				glyfData.Write(reader.ReadBlock((int)(loca[i + 1] - loca[i])), 0, (int)(loca[i + 1] - loca[i]));
				// Pads to even length so halved format-0 offsets stay exact. Example: a 37-byte
				// glyph gets one zero byte, so the next offset is 38, stored as 19.
				if (glyfData.Length % 2 != 0) glyfData.WriteByte(0);
			}

			// Ordinal sorting puts the table directory in ascending tag order.
			SortedDictionary<string, byte[]> tables = new SortedDictionary<string, byte[]>(StringComparer.Ordinal);
			foreach (string tag in _tables.Keys)
			{
				// A table is kept if PDF needs it, or if complete is set and it is OS/2, name or
				// post. Only tables present in the source are considered, so a missing cvt, fpgm
				// or prep is simply left out.
				if (Array.IndexOf(_pdfTables, tag) < 0 && (!complete || Array.IndexOf(_fullTables, tag) < 0)) continue;
				if (tag == "glyf") tables[tag] = glyfData.ToArray();
				else if (tag == "loca") tables[tag] = ((MemoryStream)locaWriter.Stream).ToArray();
				else
				{
					Seek(reader, tag, 0);
					// Every other kept table is copied byte for byte, using its directory length.
					tables[tag] = reader.ReadBlock((int)_tables[tag][1]);
				}
			}
			// head is always present here: Load fails without it, and a corrupted font has already
			// returned.
			byte[] head = tables["head"];
			// checkSumAdjustment (head bytes 8–11) must be zero while the checksums are taken; it
			// is filled in last.
			head[8] = head[9] = head[10] = head[11] = 0;

			// Offset table, table directory, the tables on 4-byte bounds, then head's checkSumAdjustment.
			MemoryStream result = new MemoryStream();
			Writer writer = new Writer(result);
			int count = tables.Count, power = 1, log = 0;
			// power is the largest power of two not above count, and log is its exponent. Example:
			// 10 tables give power 8, log 3, searchRange 128 and rangeShift 32.
			while (power * 2 <= count) { power *= 2; log++; }
			// Version 1.0 is written whichever of the two accepted versions the source had.
			writer.WriteUInt(0x00010000);
			writer.WriteUShort((ushort)count);
			writer.WriteUShort((ushort)(power * 16));
			writer.WriteUShort((ushort)log);
			writer.WriteUShort((ushort)(count * 16 - power * 16));
			// Table data starts after the 12-byte offset table and the 16-byte directory entries.
			uint offset = (uint)(12 + count * 16), headOffset = 0;
			foreach (KeyValuePair<string, byte[]> table in tables)
			{
				if (table.Key == "head") headOffset = offset;
				// Each tag is four ASCII bytes, "cvt " including its trailing space.
				writer.WriteBlock(System.Text.Encoding.ASCII.GetBytes(table.Key));
				// The zero padding written later does not change this checksum, because CheckSum
				// already treats missing trailing bytes as zeros.
				writer.WriteUInt(CheckSum(table.Value));
				writer.WriteUInt(offset);
				writer.WriteUInt((uint)table.Value.Length);
				// Offsets advance in multiples of 4. Example: a 37-byte table moves the next
				// offset by 40.
				offset += (uint)(table.Value.Length + 3) & ~3u;
			}
			foreach (byte[] data in tables.Values)
			{
				writer.WriteBlock(data);
				// Writes (4 − length mod 4) mod 4 zero bytes. Example: 37 bytes get 3, matching
				// the rounding above.
				writer.WriteBlock(new byte[3], (4 - data.Length % 4) % 4);
			}
			// The TrueType format's constant minus the checksum of the whole file becomes head's
			// checkSumAdjustment.
			uint adjustment = unchecked(0xB1B0AFBA - CheckSum(result.ToArray()));
			// headOffset + 8 is the checkSumAdjustment field.
			result.Position = headOffset + 8;
			writer.WriteUInt(adjustment);
			// Rewinds so readers of Stream start at the first byte.
			result.Position = 0;
			_stream = result;
		}

		/// <summary>
		/// Bytes of the installed font file that fontconfig (fc-match) picks for a native font's family, bold and italic.
		/// </summary>
		public static MemoryStream GetData(System.Drawing.Font font)
		{
			if (font == null) throw new ArgumentNullException("font");
			// Escapes the characters that fontconfig patterns treat as special, plus quotes for
			// the command line. The backslash goes first so the later escapes are not doubled.
			string pattern = font.Name.Replace("\\", "\\\\").Replace("-", "\\-").Replace(":", "\\:").Replace(",", "\\,").Replace("\"", "\\\"");
			if (font.Bold) pattern += ":bold";
			if (font.Italic) pattern += ":italic";
			// -f "%{file}" makes fc-match print only the path of the matched file.
			ProcessStartInfo info = new ProcessStartInfo("fc-match", "-f \"%{file}\" \"" + pattern + "\"");
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			info.CreateNoWindow = true;
			string file;
			using (Process process = Process.Start(info))
			{
				// The output is read to the end before WaitForExit, so a full pipe cannot stall
				// the child process.
				file = process.StandardOutput.ReadToEnd().Trim();
				process.WaitForExit();
			}
			// The whole file is loaded into memory, so the returned stream holds no file handle.
			// An empty path makes File.ReadAllBytes throw.
			return new MemoryStream(File.ReadAllBytes(file));
		}

		private void Load(Reader reader)
		{
			Stream s = reader.Stream;
			s.Position = 0;
			uint version = reader.ReadUInt();
			// Only the two TrueType version values pass; any other, such as a CFF-based OpenType
			// font, throws and leaves the font Corrupted.
			if (version != 0x00010000 && version != 0x74727565) throw new InvalidDataException("Not a TrueType font");
			int count = reader.ReadUShort();
			// Skips searchRange, entrySelector and rangeShift.
			s.Position += 6;
			_tables = new Dictionary<string, uint[]>(count);
			for (int i = 0; i < count; i++)
			{
				string tag = System.Text.Encoding.ASCII.GetString(reader.ReadBlock(4));
				// The per-table checksum is read and discarded.
				reader.ReadUInt();
				uint offset = reader.ReadUInt();
				uint length = reader.ReadUInt();
				// The long addition avoids uint wraparound. Example: offset 0xFFFFFFF0 plus length
				// 0x20 would otherwise wrap to a small value.
				if ((long)offset + length > s.Length) throw new InvalidDataException("Table " + tag + " out of the font");
				// With a duplicate tag, the later entry replaces the earlier one.
				_tables[tag] = new uint[] { offset, length };
			}

			Seek(reader, "head", 18);
			_unitsPerEm = reader.ReadUShort();
			// Zero is rejected because every per-em value divides by unitsPerEm.
			if (_unitsPerEm == 0) throw new InvalidDataException("unitsPerEm");
			// head offset 36 holds xMin, yMin, xMax and yMax, followed directly by macStyle.
			Seek(reader, "head", 36);
			short xMin = reader.ReadShort(), yMin = reader.ReadShort(), xMax = reader.ReadShort(), yMax = reader.ReadShort();
			ushort macStyle = reader.ReadUShort();
			Seek(reader, "head", 50);
			_locaFormat = reader.ReadShort();
			Seek(reader, "maxp", 4);
			_numGlyphs = reader.ReadUShort();
			// hhea holds ascender and descender at offset 4 and numberOfHMetrics at offset 34.
			Seek(reader, "hhea", 4);
			short ascender = reader.ReadShort(), descender = reader.ReadShort();
			Seek(reader, "hhea", 34);
			int hMetrics = reader.ReadUShort();
			// This guarantees at least one metric after a successful load, which GlyphWidth's
			// clamp relies on.
			if (hMetrics == 0 || hMetrics * 4 > _tables["hmtx"][1]) throw new InvalidDataException("hmtx");
			Seek(reader, "hmtx", 0);
			_metrics = new MetricCollection();
			for (int i = 0; i < hMetrics; i++)
			{
				Metric metric = new Metric();
				metric.AdvanceWidth = reader.ReadUShort();
				metric.Lsb = reader.ReadShort();
				_metrics.Add(metric);
			}

			OS2 os2 = null;
			if (_tables.ContainsKey("OS/2"))
			{
				Seek(reader, "OS/2", 0);
				os2 = new OS2();
				os2.Load(reader);
			}
			if (_tables.ContainsKey("name"))
			{
				Seek(reader, "name", 0);
				Name name = new Name();
				name.Load(reader);
				// Names[6] is taken only when non-empty; otherwise Name stays null.
				if (name.Names[6].Length > 0) _name = name.Names[6];
			}
			float italicAngle = 0;
			bool fixedPitch = false;
			if (_tables.ContainsKey("post"))
			{
				uint post = Seek(reader, "post", 0);
				uint format = reader.ReadUInt();
				// italicAngle is a 16.16 fixed-point value. Example: 0xFFF40000 becomes −12.
				italicAngle = reader.ReadInt() / 65536f;
				// isFixedPitch sits at offset 12, after the underline position and thickness.
				s.Position = post + 12;
				fixedPitch = reader.ReadUInt() != 0;
				if (format == 0x00010000)
				{
					_postNames = new ushort[258];
					// Format 1: glyph i carries standard name i, for 258 glyphs.
					for (int i = 0; i < 258; i++) _postNames[i] = (ushort)i;
				}
				else if (format == 0x00020000)
				{
					s.Position = post + 32;
					// Format 2: numberOfGlyphs at offset 32, then one name index per glyph.
					_postNames = new ushort[reader.ReadUShort()];
					for (int i = 0; i < _postNames.Length; i++) _postNames[i] = reader.ReadUShort();
				}
			}
			LoadCmap(reader);

			// Bold comes from macStyle bit 0 or OS/2 fsSelection bit 5; italic from macStyle bit 1
			// or fsSelection bit 0.
			bool bold = (macStyle & 1) != 0 || (os2 != null && (os2.FSSelection & 0x20) != 0);
			bool italic = (macStyle & 2) != 0 || (os2 != null && (os2.FSSelection & 0x01) != 0);
			if (bold) _style |= FontStyle.Bold;
			if (italic) _style |= FontStyle.Italic;
			_ascent = (os2 != null ? os2.USWinAscent : (int)ascender) / (float)_unitsPerEm;
			// hhea's descender is negative, so it is negated to keep Descent positive. Example:
			// usWinDescent 434 with unitsPerEm 2048 gives about 0.212.
			_descent = (os2 != null ? os2.USWinDescent : -descender) / (float)_unitsPerEm;
			_height = _ascent + _descent;

			_descriptor = new Descriptor();
			// The descriptor scales the hhea values to 1/1000 em, so FontDescent stays negative,
			// unlike Descent.
			_descriptor.FontAscent = Scale(ascender);
			_descriptor.FontDescent = Scale(descender);
			// sCapHeight is used only from OS/2 version 2 onward and when non-zero; otherwise the
			// ascender stands in.
			_descriptor.FontCapHeight = Scale(os2 != null && os2.Version > 1 && os2.SCapHeight != 0 ? os2.SCapHeight : (int)ascender);
			int weight = os2 != null ? os2.USWeightClass : (bold ? 700 : 400);
			// Integer division. Example: weight 400 gives 50 + 37 = 87, and weight 700 gives 50 +
			// 115 = 165.
			_descriptor.FontStemVertical = 50 + weight * weight / 4225;   // (weight / 65)^2 + 50, the usual estimate
			// Each corner is scaled separately and width and height are taken from the scaled
			// corners, so rounding happens per corner.
			_descriptor.FontBBox = new Rectangle(Scale(xMin), Scale(yMin), Scale(xMax) - Scale(xMin), Scale(yMax) - Scale(yMin));
			_descriptor.FontItalicAngle = italicAngle;
			// Exactly one of Symbolic (4) and Nonsymbolic (32) is set.
			ulong flags = _symbolic ? 4UL : 32UL;
			if (fixedPitch) flags |= 1;
			// Serif is set for PANOSE family kind 2 with a serif style from 2 to 10.
			if (os2 != null && os2.Panose[0] == 2 && os2.Panose[1] >= 2 && os2.Panose[1] <= 10) flags |= 2;
			if (italic || italicAngle != 0) flags |= 64;
			if (bold) flags |= 0x40000;
			_descriptor.FontFlags = flags;
		}

		// Reads the Windows Unicode (3,1) or Unicode-platform subtable, else the symbol (3,0), else the Macintosh Roman (1,0) one.
		private void LoadCmap(Reader reader)
		{
			// Offset 2 skips the cmap version and lands on numTables.
			uint cmap = Seek(reader, "cmap", 2);
			int count = reader.ReadUShort();
			uint unicode = 0, symbol = 0, mac = 0;
			for (int i = 0; i < count; i++)
			{
				ushort platform = reader.ReadUShort(), encoding = reader.ReadUShort();
				uint offset = reader.ReadUInt();
				// (3,1) always wins, while a Unicode-platform record is taken only if nothing has
				// been found yet. So (3,1) is preferred whichever order the records come in.
				if ((platform == 3 && encoding == 1) || (platform == 0 && unicode == 0)) unicode = offset;
				else if (platform == 3 && encoding == 0) symbol = offset;
				else if (platform == 1 && encoding == 0) mac = offset;
			}
			// The font counts as symbolic only when there is no Unicode subtable but a symbol one
			// exists.
			_symbolic = unicode == 0 && symbol != 0;
			uint sub = cmap + (unicode != 0 ? unicode : symbol != 0 ? symbol : mac);
			_cmap = new Dictionary<char, ushort>();
			Stream s = reader.Stream;
			s.Position = sub;
			// Formats other than 0, 4, 6 and 12 leave _cmap empty, so GlyphId returns 0 for every
			// character.
			switch (reader.ReadUShort())
			{
				case 0:
					s.Position = sub + 6;
					// Format 0: 256 one-byte glyph ids after a 6-byte header.
					for (int c = 0; c < 256; c++) _cmap[(char)c] = (ushort)reader.ReadByte();
					break;
				case 4:
					s.Position = sub + 6;
					// segCountX2 is stored at offset 6, so it is halved here.
					int segments = reader.ReadUShort() / 2;
					// After endCode comes a 2-byte pad, then startCode, idDelta and idRangeOffset
					// arrays of 2 × segments bytes each. Example: 4 segments put them at sub+14,
					// +24, +32 and +40.
					uint ends = sub + 14, starts = ends + 2u * (uint)segments + 2, deltas = starts + 2u * (uint)segments, ranges = deltas + 2u * (uint)segments;
					for (int i = 0; i < segments; i++)
					{
						s.Position = ends + 2 * i; int end = reader.ReadUShort();
						s.Position = starts + 2 * i; int start = reader.ReadUShort();
						s.Position = deltas + 2 * i; int delta = reader.ReadShort();
						s.Position = ranges + 2 * i; int range = reader.ReadUShort();
						// c < 0xFFFF skips the final 0xFFFF code that ends the table.
						for (int c = start; c <= end && c < 0xFFFF; c++)
						{
							int id = c;
							if (range != 0)
							{
								// idRangeOffset counts from its own slot, so the glyph id sits at
								// slot + range + 2 × (c − start).
								s.Position = ranges + 2 * i + range + 2 * (c - start);
								id = reader.ReadUShort();
								// A zero in the glyph array means the character is unmapped, so no
								// entry is added.
								if (id == 0) continue;
							}
							// The ushort cast adds delta modulo 65536. Example: code 65 with delta
							// −29 maps to glyph 36.
							_cmap[(char)c] = (ushort)(id + delta);
						}
					}
					break;
				case 6:
					s.Position = sub + 6;
					int first = reader.ReadUShort(), entries = reader.ReadUShort();
					// Format 6: a dense run of glyph ids starting at firstCode.
					for (int i = 0; i < entries; i++) _cmap[(char)(first + i)] = reader.ReadUShort();
					break;
				case 12:
					// The format 12 header is 12 bytes (format, reserved, length, language),
					// followed by numGroups.
					s.Position = sub + 12;
					uint groups = reader.ReadUInt();
					for (uint i = 0; i < groups; i++)
					{
						uint start = reader.ReadUInt(), end = reader.ReadUInt(), id = reader.ReadUInt();
						// Only codes below 0xFFFF fit a char, so groups beyond the BMP add
						// nothing. Example: start 0x41, id 36 maps 'B' to 37.
						for (uint c = start; c <= end && c < 0xFFFF; c++) _cmap[(char)c] = (ushort)(id + c - start);
					}
					break;
			}
		}

		// Positions the reader in a table; a missing table fails the font.
		private uint Seek(Reader reader, string tag, uint offset)
		{
			uint[] table;
			if (!_tables.TryGetValue(tag, out table)) throw new InvalidDataException("No " + tag + " table");
			reader.Stream.Position = table[0] + offset;
			// Returns the table start so callers can reposition relative to it, as Load does for
			// post and LoadCmap for its subtables.
			return table[0];
		}

		private int Scale(int value)
		{
			// Example: −434 with unitsPerEm 2048 gives −211.9, rounded to −212.
			return (int)Math.Round(value * 1000.0 / _unitsPerEm);
		}

		private static uint CheckSum(byte[] data)
		{
			uint sum = 0;
			for (int i = 0; i < data.Length; i += 4)
			{
				uint word = 0;
				// Data is read as big-endian 32-bit words, with missing trailing bytes taken as
				// zeros. Example: 5 bytes make two words, and the sum wraps on overflow.
				for (int k = 0; k < 4; k++) word = (word << 8) | (i + k < data.Length ? data[i + k] : 0u);
				sum = unchecked(sum + word);
			}
			return sum;
		}
	}
}
