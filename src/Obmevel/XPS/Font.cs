/*
 * Wraps one TrueType font for XPS output. It parses the stream, keeps the font's metrics and
 * style, and builds a 16-byte key whose hex text names the font part. GlyphWidth records every
 * measured glyph, so GetData can cut the font down to those glyphs and XOR its first 32 bytes with
 * the key. Document.GetFont supplies the index and relation number.
 */
using System;
using System.IO;

using Obmevel.Graphics;
using Obmevel.Utils;

namespace Obmevel.XPS
{
	internal class Font
	{
		int     _index;
		int     _relationId;
		Obmevel.TTF.Font _ttFont;

		string      _name;
		string      _internalName;
		float       _size;

		float    _ascent;
		float    _descent;
		float    _height;

		FontStyle _style;
		FontStyle _internalStyle;

		byte[]   _guid;
		string   _obfuscatedName;

		/// <summary>
		/// Throws on a null stream. A font without a parsed name is called "XPS_" plus its index,
		/// so GetFont's name comparison still has a value to compare.
		/// </summary>
		public Font(int index, int relationId, Stream stream)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");

			_index = index;
			_relationId = relationId;

			_style = Obmevel.Graphics.FontStyle.Regular;
			_internalStyle = Obmevel.Graphics.FontStyle.Regular;

			_ttFont = new Obmevel.TTF.Font(stream);

			if (_ttFont.Name != null)
				_internalName = _ttFont.Name;
			else
				_internalName = "XPS_" + _index.ToString();

			// For a font flagged corrupted, the metrics stay zero, the style stays Regular, and no
			// key or part name is built.
			if (_ttFont.Corrupted)
				return;

			_ascent      = _ttFont.Ascent;
			_descent     = _ttFont.Descent;
			_height      = _ttFont.Height;

			_internalStyle = _ttFont.Style;

			// Fourteen random bytes are followed by the index, high byte then low byte, so two
			// fonts in one document differ at least in their last two bytes. Example: index 258
			// gives 0x01 and 0x02.
			_guid = new byte[16];
			Random r = new Random();
			for (int i = 0; i < 14; ++i)
				_guid[i] = (byte)r.Next(256);

			_guid[14] = (byte)(_index >> 8);
			_guid[15] = (byte) _index;

			// The hex text lists the bytes in the order 3,2,1,0, 5,4, 7,6, 8,9, 10 to 15, with
			// dashes between the groups. That is the usual GUID text form, whose first three
			// fields appear byte-reversed.
			CharBuffer cb = new CharBuffer();
			cb.Add(Converter.ToHex(_guid[ 3]));
			cb.Add(Converter.ToHex(_guid[ 2]));
			cb.Add(Converter.ToHex(_guid[ 1]));
			cb.Add(Converter.ToHex(_guid[ 0]));
			cb.Add('-');
			cb.Add(Converter.ToHex(_guid[ 5]));
			cb.Add(Converter.ToHex(_guid[ 4]));
			cb.Add('-');
			cb.Add(Converter.ToHex(_guid[ 7]));
			cb.Add(Converter.ToHex(_guid[ 6]));
			cb.Add('-');
			cb.Add(Converter.ToHex(_guid[ 8]));
			cb.Add(Converter.ToHex(_guid[ 9]));
			cb.Add('-');
			cb.Add(Converter.ToHex(_guid[10]));
			cb.Add(Converter.ToHex(_guid[11]));
			cb.Add(Converter.ToHex(_guid[12]));
			cb.Add(Converter.ToHex(_guid[13]));
			cb.Add(Converter.ToHex(_guid[14]));
			cb.Add(Converter.ToHex(_guid[15]));

			_obfuscatedName = cb.ToString();
		}

		/// <summary>
		///     Gets or sets a font name.
		/// </summary>
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		/// <summary>
		///     Gets a font name.
		/// </summary>
		public string InternalName
		{
			get { return _internalName; }
		}

		/// <summary>
		///     Gets or sets a font size.
		/// </summary>
		public float Size
		{
			get { return _size; }
			set { _size = value; }
		}

		/// <summary>
		///     Gets a font ascent value.
		/// </summary>
		public float Ascent
		{
			get { return _ascent; }
		}

		/// <summary>
		///     Gets a font descent value.
		/// </summary>
		public float Descent
		{
			get { return _descent; }
		}

		/// <summary>
		///     Gets a font height value.
		/// </summary>
		public float Height
		{
			get { return _height; }
		}

		/// <summary>
		///     Gets or sets the style information for this font.
		/// </summary>
		public FontStyle Style
		{
			get { return _style; }
			set { _style = value; }
		}

		/// <summary>
		///     Gets a style information for this font.
		/// </summary>
		public FontStyle InternalStyle
		{
			get { return _internalStyle; }
		}

		public string ObfuscatedName
		{
			get { return _obfuscatedName; }
		}

		/// <summary>
		/// Marks the character's glyph as used before measuring it. GetData later keeps only the
		/// marked glyphs, so text that was never measured is missing from the written font.
		/// </summary>
		public int GlyphWidth(char ch)
		{
			_ttFont.ActiveGlyphs.Add(_ttFont.GlyphId(ch));

			return _ttFont.GlyphWidth(ch);
		}

		/// <summary>
		/// The relative form starts from the Pages folder and is used in page relations. The full
		/// path is the part name Generate writes.
		/// </summary>
		public string ResourceName(bool relative)
		{
			if (relative)
				return "../Resources/Fonts/" + _obfuscatedName + ".odttf";
			else
				return "Documents/1/Resources/Fonts/" + _obfuscatedName + ".odttf";
		}

		public string RelationId()
		{
			return "rId"+_relationId.ToString();
		}

		public Stream GetData()
		{
			_ttFont.Subset(true);
			Stream stream = _ttFont.Stream;

			// Obfuscate font data
			MemoryStream data = new MemoryStream();
			stream.Position = 0;

			// The 32 leading bytes are XORed with key bytes taken in the order 15 to 8, 6,7, 4,5,
			// 0 to 3. This is the reverse of the byte order in the part name, so a reader can
			// rebuild the key from that name.
			for (int i = 0; i < 2; ++i)
			{
				data.WriteByte((byte)(stream.ReadByte() ^ _guid[15]));
				data.WriteByte((byte)(stream.ReadByte() ^ _guid[14]));
				data.WriteByte((byte)(stream.ReadByte() ^ _guid[13]));
				data.WriteByte((byte)(stream.ReadByte() ^ _guid[12]));
				data.WriteByte((byte)(stream.ReadByte() ^ _guid[11]));
				data.WriteByte((byte)(stream.ReadByte() ^ _guid[10]));
				data.WriteByte((byte)(stream.ReadByte() ^ _guid[ 9]));
				data.WriteByte((byte)(stream.ReadByte() ^ _guid[ 8]));
				data.WriteByte((byte)(stream.ReadByte() ^ _guid[ 6]));
				data.WriteByte((byte)(stream.ReadByte() ^ _guid[ 7]));
				data.WriteByte((byte)(stream.ReadByte() ^ _guid[ 4]));
				data.WriteByte((byte)(stream.ReadByte() ^ _guid[ 5]));
				data.WriteByte((byte)(stream.ReadByte() ^ _guid[ 0]));
				data.WriteByte((byte)(stream.ReadByte() ^ _guid[ 1]));
				data.WriteByte((byte)(stream.ReadByte() ^ _guid[ 2]));
				data.WriteByte((byte)(stream.ReadByte() ^ _guid[ 3]));
			}

			// Copy the rest
			for (int i = (int)stream.Position, end = (int)stream.Length; i < end; ++i)
				data.WriteByte((byte)stream.ReadByte());

			return data;
		}
	}
}
