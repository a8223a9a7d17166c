/*
 * Describes a text font by name, point size and style flags, optionally backed by raw font file
 * bytes, and turns it into a System.Drawing.Font or a font data stream. Constructors first store
 * name, size and style; the ones taking a path, stream or byte array then load the bytes into
 * _data and switch on embedding and subsetting in the preferences. ToNative builds the GDI+ font
 * lazily and caches it in _nativeFont, and every setter of name, size or style clears that cache
 * so the next call rebuilds it. Parse, Resize and the hash-key methods derive new fonts or lookup
 * keys from the same three fields.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;

using Obmevel.Utils;

namespace Obmevel.Graphics
{
	/// <summary>Font for text in physical units (points) along with its variation. Used during the text writing.</summary>
	public partial class Font
	{
		private string _name;
		private float _size;
		private FontStyle _style;
		/// <summary>
		/// Raw font file bytes; null for fonts resolved by name, and when set, ToNative and
		/// ToStream use these bytes instead of the name.
		/// </summary>
		private byte[] _data;
		private FontPreferences _preferences;
		/// <summary>
		/// Private collection created on each data-backed rebuild in ToNative; a rebuild replaces
		/// it rather than reusing it.
		/// </summary>
		private System.Drawing.Text.PrivateFontCollection _pfc;
		/// <summary>
		/// Cached result of ToNative; null means the next ToNative call must build a new one.
		/// </summary>
		private System.Drawing.Font _nativeFont;
		/// <summary>Initialises new instance of Font.</summary>
		/// <param name="name">Font name</param>
		/// <param name="size">Font size</param>
		public Font(string name, float size) : this(name, size, FontStyle.Regular) {}
		/// <summary>Initialises new instance of Font.</summary>
		/// <param name="name">Font name</param>
		/// <param name="size">Font size</param>
		/// <param name="style">Font style</param>
		public Font(string name, float size, FontStyle style)
		{
			if (name == null) {
				throw new ArgumentNullException("name");
			}
			// Zero and negative sizes are rejected; any positive float, however small, is
			// accepted.
			if (size <= 0.0F) {
				throw new ArgumentOutOfRangeException("size", "(0.0, ...]");
			}
			_name = name;
			_size = size;
			_style = style;
			// Name-only fonts keep default preferences (Embed and Subset false, Location null);
			// the data-taking constructors turn Embed and Subset on after this chained call.
			_preferences = new FontPreferences();
		}
		/// <summary>Initialises new instance of Font.</summary>
		/// <param name="name">Font name</param>
		/// <param name="size">Font size</param>
		/// <param name="source">Font path</param>
		public Font(string name, float size, string source) : this(name, size, FontStyle.Regular, source) {}
		/// <summary>Initialises new instance of Font.</summary>
		/// <param name="name">Font name</param>
		/// <param name="size">Font size</param>
		/// <param name="style">Font style</param>
		/// <param name="source">Font path</param>
		public Font(string name, float size, FontStyle style, string source) : this(name, size, style)
		{
			if (source == null) {
				throw new ArgumentNullException("source");
			}
			if (source.StartsWith("http://")) {
				WebClient wc = new WebClient();
				_data = wc.DownloadData(source);
			} else {
				FileStream fs = new FileStream(source, FileMode.Open, FileAccess.Read, FileShare.Read);
				int len = (int)fs.Length;
				_data = new byte[len];
				fs.Read(_data, 0, len);
				fs.Close();
			}
			// Only this constructor records Location; the stream and byte-array constructors leave
			// it null.
			_preferences.Location = source;
			_preferences.Embed = true;
			_preferences.Subset = true;
		}
		/// <summary>Initialises new instance of Font.</summary>
		/// <param name="name">Font name</param>
		/// <param name="size">Font size</param>
		/// <param name="stream">Font data</param>
		public Font(string name, float size, Stream stream) : this(name, size, FontStyle.Regular, stream) {}
		/// <summary>Initialises new instance of Font.</summary>
		/// <param name="name">Font name</param>
		/// <param name="size">Font size</param>
		/// <param name="style">Font style</param>
		/// <param name="stream">Font data</param>
		public Font(string name, float size, FontStyle style, Stream stream) : this(name, size, style)
		{
			if (stream == null) {
				throw new ArgumentNullException("stream");
			}
			int len = (int)stream.Length;
			_data = new byte[len];
			// Reading starts at the stream start whatever its current position, for Length bytes;
			// the stream is left open.
			stream.Position = 0;
			stream.Read(_data, 0, len);
			_preferences.Embed = true;
			_preferences.Subset = true;
		}
		/// <summary>Initialises new instance of Font.</summary>
		/// <param name="name">Font name</param>
		/// <param name="size">Font size</param>
		/// <param name="data">Font data</param>
		public Font(string name, float size, byte[] data) : this(name, size, FontStyle.Regular, data) {}
		/// <summary>Initialises new instance of Font.</summary>
		/// <param name="name">Font name</param>
		/// <param name="size">Font size</param>
		/// <param name="style">Font style</param>
		/// <param name="data">Font data</param>
		public Font(string name, float size, FontStyle style, byte[] data) : this(name, size, style)
		{
			if (data == null) {
				throw new ArgumentNullException("data");
			}
			// The caller's array is stored as is, so later changes to it alter this font's data.
			_data = data;
			_preferences.Embed = true;
			_preferences.Subset = true;
		}

		/// <summary>Native font must not have Strikeout or Underline style.</summary>
		/// <param name="font">Native font</param>
		public Font(System.Drawing.Font font)
		{
			if (font == null) {
				throw new ArgumentNullException("font");
			}
			_name = font.Name;
			_size = font.Size;
			_style = FontStyle.Regular;
			// Bold and Italic map straight across; Strikeout and Underline are handled below
			// because they also decide whether the given font can be cached.
			if ((font.Style & System.Drawing.FontStyle.Bold) == System.Drawing.FontStyle.Bold) {
				_style |= FontStyle.Bold;
			}
			if ((font.Style & System.Drawing.FontStyle.Italic) == System.Drawing.FontStyle.Italic) {
				_style |= FontStyle.Italic;
			}
			// The given font becomes the cached native font unless it carries Strikeout or
			// Underline, in which case the cache is dropped and ToNative later builds a font with
			// only Bold and Italic.
			_nativeFont = font;
			if ((font.Style & System.Drawing.FontStyle.Strikeout) == System.Drawing.FontStyle.Strikeout) {
				_style |= FontStyle.Strikeout;
				_nativeFont = null;
			}
			if ((font.Style & System.Drawing.FontStyle.Underline) == System.Drawing.FontStyle.Underline) {
				_style |= FontStyle.Underline;
				_nativeFont = null;
			}
			_preferences = new FontPreferences();
		}

		/// <summary>Font name.</summary>
		public string Name
		{
			get { return _name; }
			set {
				if (value == null) {
					throw new ArgumentNullException();
				}
				_name = value;
				// Invalidates the cache; for data-backed fonts the rebuilt font still takes its
				// family from _data, not from this name.
				_nativeFont = null;
			}
		}

		public float Size
		{
			get { return _size; }
			set {
				if (value <= 0.0F) {
					throw new ArgumentOutOfRangeException(null, "(0.0, ...]");
				}
				_size = value;
				_nativeFont = null;
			}
		}

		public FontStyle Style
		{
			get { return _style; }
			set {
				_style = value;
				_nativeFont = null;
			}
		}

		public bool Bold
		{ 
			get {
				if ((_style & FontStyle.Bold) == FontStyle.Bold) {
					return true;
				}
				return false;
			}
			set {
				if (value) {
					_style |= FontStyle.Bold;
				} else {
					_style &= (~FontStyle.Bold);
				}
				// Clearing a flag leaves the other style bits untouched; each flag setter clears
				// the cached native font even when the value did not change.
				_nativeFont = null;
			}
		}

		public bool Italic
		{ 
			get {
				if ((_style & FontStyle.Italic) == FontStyle.Italic) {
					return true;
				}
				return false;
			}
			set {
				if (value) {
					_style |= FontStyle.Italic;
				} else {
					_style &= (~FontStyle.Italic);
				}
				_nativeFont = null;
			}
		}

		public bool Strikeout
		{ 
			get {
				if ((_style & FontStyle.Strikeout) == FontStyle.Strikeout) {
					return true;
				}
				return false;
			}
			set {
				if (value) {
					_style |= FontStyle.Strikeout;
				} else {
					_style &= (~FontStyle.Strikeout);
				}
				// The cache is cleared although ToNative never passes Strikeout to GDI+; the flag
				// lives only in Style.
				_nativeFont = null;
			}
		}

		public bool DoubleStrikeout
		{ 
			get {
				if ((_style & FontStyle.DoubleStrikeout) == FontStyle.DoubleStrikeout) {
					return true;
				}
				return false;
			}
			set {
				if (value) {
					_style |= FontStyle.DoubleStrikeout;
				} else {
					_style &= (~FontStyle.DoubleStrikeout);
				}
				_nativeFont = null;
			}
		}

		public bool Underline
		{ 
			get {
				if ((_style & FontStyle.Underline) == FontStyle.Underline) {
					return true;
				}
				return false;
			}
			set {
				if (value) {
					_style |= FontStyle.Underline;
				} else {
					_style &= (~FontStyle.Underline);
				}
				_nativeFont = null;
			}
		}

		public bool DoubleUnderline
		{ 
			get {
				if ((_style & FontStyle.DoubleUnderline) == FontStyle.DoubleUnderline) {
					return true;
				}
				return false;
			}
			set {
				if (value) {
					_style |= FontStyle.DoubleUnderline;
				} else {
					_style &= (~FontStyle.DoubleUnderline);
				}
				_nativeFont = null;
			}
		}

		/// <summary>
		/// Returned by reference, so callers change this font's embedding and subsetting settings
		/// directly; there is no setter.
		/// </summary>
		public FontPreferences Preferences { get { return _preferences; } }

		/// <summary>WARNING! Native.Font must not have Strikeout or Underline styles.</summary>
		public System.Drawing.Font ToNative()
		{
			if (_nativeFont != null) {
				return _nativeFont;
			}
			// Only Bold and Italic reach the native style; strikeout and underline flags stay in
			// _style and are never applied to the returned font.
			System.Drawing.FontStyle style = System.Drawing.FontStyle.Regular;
			if ((_style & FontStyle.Bold) == FontStyle.Bold) {
				style |= System.Drawing.FontStyle.Bold;
			}
			if ((_style & FontStyle.Italic) == FontStyle.Italic) {
				style |= System.Drawing.FontStyle.Italic;
			}
			// Unmanaged-code permission is asserted before the Marshal and private font collection
			// calls below.
			SecurityPermission sp = new SecurityPermission(SecurityPermissionFlag.UnmanagedCode);
			sp.Assert();
			if (_data != null) {
				int len = _data.Length;
				// AddMemoryFont takes a pointer and length, so the bytes are copied into an
				// unmanaged buffer of len bytes, released right after the font is added.
				IntPtr pt = Marshal.AllocHGlobal(len * Marshal.SizeOf(typeof(byte)));
				Marshal.Copy(_data, 0, pt, len);
				_pfc = new System.Drawing.Text.PrivateFontCollection();
				_pfc.AddMemoryFont(pt, len);
				Marshal.FreeHGlobal(pt);
				// Families[0] takes the first family found in the data, so the name given to the
				// constructor plays no part here.
				_nativeFont = new System.Drawing.Font(_pfc.Families[0], _size, style);
			} else {
				// Without data the font is resolved by name through GDI+.
				_nativeFont = new System.Drawing.Font(_name, _size, style);
			}
			return _nativeFont;
		}

		/// <summary>Returns overlay stream imitating TTF font. Regular style by default. WARNING! Ability to retrieve TTF stream depeneds on TTF.Font.GetData method.</summary>
		public MemoryStream ToStream()
		{
			// Data-backed fonts return their stored bytes; otherwise TTF.Font.GetData is applied
			// to the native font, which ToNative builds and caches first if needed.
			if (_data != null) {
				return new MemoryStream(_data);
			}
			return TTF.Font.GetData(ToNative());
		}

		internal Font Resize(float size)
		{
			// Non-positive sizes become 1 point instead of throwing, e.g. Resize(0) or Resize(-3)
			// returns a 1pt font.
			if (size <= 0F) {
				size = 1F;
			}
			// The copy shares this font's byte array and gets Embed and Subset on again through
			// the byte-array constructor, but Location is not copied.
			if (_data != null) {
				return new Font(_name, size, _style, _data);
			}
			return new Font(_name, size, _style);
		}

		public static Font Parse(string value)
		{
			if (value == null) {
				throw new ArgumentNullException("value");
			}
			string[] parts = Converter.Split(value);
			int all = parts.Length;
			// Empty input returns the shared Fonts.Arial instance, not a copy, so changing the
			// result changes that preset for every user.
			if (all == 0) {
				return Fonts.Arial;
			}
			string name = parts[0];
			// A name alone gives a 12pt regular font.
			if (all == 1) {
				return new Font(name, 12F);
			}
			float size = Converter.ToPoints(parts[1]);
			if (all == 2) {
				return new Font(name, size);
			}
			FontStyle style = FontStyle.Regular;
			// Tokens after the size are matched case-sensitively and OR-ed together; unknown
			// tokens are ignored, e.g. parts {name, size, "Bold", "bold", "Underline"} give Bold |
			// Underline.
			for (int i = 2; i < all; i++) {
				string sub = parts[i];
				if (sub == "Bold") {
					style |= FontStyle.Bold;
				} else if (sub == "Italic") {
					style |= FontStyle.Italic;
				} else if (sub == "Strikeout") {
					style |= FontStyle.Strikeout;
				} else if (sub == "DoubleStrikeout") {
					style |= FontStyle.DoubleStrikeout;
				} else if (sub == "Underline") {
					style |= FontStyle.Underline;
				} else if (sub == "DoubleUnderline") {
					style |= FontStyle.DoubleUnderline;
				}
			}
			return new Font(name, size, style);
		}

		public ShortHashKey GetShortHashKey()
		{
			// Size is left out, so the same name and style at different sizes share one short key.
			return new ShortHashKey(_name, _style);
		}

		public HashKey GetHashKey()
		{
			// Unlike the short key this includes size; neither key includes font data or
			// preferences.
			return new HashKey(_name, _size, _style);
		}
	}
}
