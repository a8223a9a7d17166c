using System;
using System.IO;
using Obmevel.Utils;
using Obmevel.Graphics;

namespace Obmevel.PDF.Atoms
{
	/// <summary>
	/// Represents a boolean atom.
	/// </summary>
	internal class Boolean : IAtom
	{
		private bool _value;

		/// <summary>
		/// Creates a new instance of the Boolean with the specified value.
		/// </summary>
		/// <param name="value">
		/// A bool value to store.
		/// </param>
		public Boolean(bool value)
		{
			_value = value;
		}

		/// <summary>
		/// Writes the Boolean atom in PDF format.
		/// </summary>
		/// <param name="writer">
		/// A Writer object to use.
		/// </param>
		public void Write(Writer writer)
		{
			writer.Write(_value);
		}
	}

	/// <summary>
	/// Represents a date as an atom.
	/// </summary>
	internal class Date : IAtom
	{
		private DateTime _value;

		/// <summary>
		/// Creates a new instance of the Date with the specified value.
		/// </summary>
		/// <param name="value">
		/// A DateTime object to store.
		/// </param>
		public Date(DateTime value)
		{
			_value = value;
		}

		/// <summary>
		/// Writes the Date atom in PDF format.
		/// </summary>
		/// <param name="writer">
		/// A Writer object to use.
		/// </param>
		public void Write(Writer writer)
		{
			// With an encryptor, the date text is built in a separate stream, encrypted, and
			// written as a hex string <...>. Without one it is written directly as a literal
			// string (...). Both branches must build the same text.
			Encryptor encryptor = writer.Encryptor;
			if (encryptor != null)
			{
				writer.Write("<");
				// Hex format covers only the payload and is restored before '>', so the delimiters
				// are written unencoded.
				writer.Format = StreamFormat.Hex;
				Cipher cipher = encryptor.Cipher;
				MemoryStream stream = new MemoryStream();

				Writer plainWriter = new Writer(stream);
				plainWriter.Write("D:");
				string part = _value.Year.ToString("0000");
				plainWriter.Write(part);
				part = _value.Month.ToString("00");
				plainWriter.Write(part);
				part = _value.Day.ToString("00");
				plainWriter.Write(part);
				part = _value.Hour.ToString("00");
				plainWriter.Write(part);
				part = _value.Minute.ToString("00");
				plainWriter.Write(part);
				part = _value.Second.ToString("00");
				plainWriter.Write(part);
				// The offset is that of the local time zone at _value. A zero offset is written as
				// "Z".
				TimeSpan diff = TimeZone.CurrentTimeZone.GetUtcOffset(_value);
				if (diff.Hours == 0 && diff.Minutes == 0)
					plainWriter.Write("Z");
				else
				{
					// A positive offset gives '+'. For a negative offset TimeSpan makes both Hours
					// and Minutes negative, so Math.Abs gives the magnitudes: -5:30 becomes
					// "-05'30'".
					if (diff.Hours > 0 || diff.Hours == 0 && diff.Minutes > 0)
						plainWriter.Write("+");
					else
						plainWriter.Write("-");
					plainWriter.Write(Math.Abs(diff.Hours).ToString("00"));
					plainWriter.Write("'");
					plainWriter.Write(Math.Abs(diff.Minutes).ToString("00"));
					plainWriter.Write("'");
				}
				
				// The stream is rewound so the cipher reads from the start. The stream it returns
				// is rewound again before copying.
				stream.Position = 0;
				stream = cipher.Encrypt(stream, encryptor.Key, encryptor.Document.Cipher);
				stream.Position = 0;
				writer.Write(stream);
				writer.Format = StreamFormat.Default;
				writer.Write(">");
			}
			else
			{
				writer.Write("(D:");
				string part = _value.Year.ToString("0000");
				writer.Write(part);
				part = _value.Month.ToString("00");
				writer.Write(part);
				part = _value.Day.ToString("00");
				writer.Write(part);
				part = _value.Hour.ToString("00");
				writer.Write(part);
				part = _value.Minute.ToString("00");
				writer.Write(part);
				part = _value.Second.ToString("00");
				writer.Write(part);
				TimeSpan diff = TimeZone.CurrentTimeZone.GetUtcOffset(_value);
				if (diff.Hours == 0 && diff.Minutes == 0)
					writer.Write("Z");
				else
				{
					if (diff.Hours > 0 || diff.Hours == 0 && diff.Minutes > 0)
						writer.Write("+");
					else
						writer.Write("-");
					writer.Write(Math.Abs(diff.Hours).ToString("00"));
					writer.Write("'");
					writer.Write(Math.Abs(diff.Minutes).ToString("00"));
					writer.Write("'");
				}
				writer.Write(")");
			}
		}
	}

	/// <summary>
	/// Represents a PDF link destination.
	/// </summary>
	internal class Destination : IAtom
	{
		private Page _page;
		private float _left;
		private float _top;

		/// <summary>
		/// Creates an instance of the Destination class with the specified parameters.
		/// </summary>
		/// <param name="page">
		/// A Page to be destination.
		/// </param>
		/// <param name="left">
		/// A left position.
		/// </param>
		/// <param name="top">
		/// A top position.
		/// </param>
		public Destination(Page page, float left, float top)
		{
			if (page == null)
				throw new ArgumentNullException("page");
			_page = page;
			_left = left;
			_top = top;
		}

		/// <summary>
		/// Writes the Destination atom in PDF format.
		/// </summary>
		/// <param name="writer">
		/// A Writer object to use.
		/// </param>
		public void Write(Writer writer)
		{
			writer.Write("[ ");
			new Reference(_page).Write(writer);
			// This is the /XYZ left top zoom form. The trailing 0 is the zoom, which PDF treats as
			// leaving the current zoom unchanged.
			writer.Write(" /XYZ ");
			writer.Write(_left);
			writer.Write(" ");
			writer.Write(_top);
			writer.Write(" ");
			writer.Write(0);
			writer.Write(" ]");
		}
	}

	/// <summary>
	/// Represents an abstract number atom.
	/// </summary>
	internal abstract class Number : IAtom
	{
		/// <summary>
		/// Writes the Number atom in PDF format.
		/// </summary>
		/// <param name="writer">
		/// A Writer object to use.
		/// </param>
		public abstract void Write(Writer writer);
	}

	/// <summary>
	/// Represents flags atom.
	/// </summary>
	internal class Flags : Number
	{
		private ulong _value;

		/// <summary>
		/// Creates a new instance of the Flags with the specified value.
		/// </summary>
		/// <param name="value">
		/// An unsigned long value to store.
		/// </param>
		public Flags(ulong value) 
		{ 
			_value = value; 
		}

		/// <summary>
		/// Writes the Flags atom in PDF format.
		/// </summary>
		/// <param name="writer">
		/// A Writer object to use.
		/// </param>
		public override void Write(Writer writer)
		{
			writer.Write(_value);
		}
	}

	/// <summary>
	/// Represents an integer number atom.
	/// </summary>
	internal class Integer : Number
	{
		private int _value;

		/// <summary>
		/// Creates a new instance of the Integer with the specified value.
		/// </summary>
		/// <param name="value">
		/// An int value to store.
		/// </param>
		public Integer(int value)
		{
			_value = value;
		}

		/// <summary>
		/// Writes the Integer atom in PDF format.
		/// </summary>
		/// <param name="writer">
		/// A Writer object to use.
		/// </param>
		public override void Write(Writer writer)
		{
			writer.Write(_value);
		}
	}

	/// <summary>
	/// Represents a special string atom. 
	/// </summary>
	internal class Literal : IAtom
	{
		private byte[] _value;

		/// <summary>
		/// Creates a new instance of the Literal witn the specified value.
		/// </summary>
		/// <param name="value">
		/// A bytes array to store.
		/// </param>
		public Literal(byte[] value)
		{
			if (value == null)
				throw new ArgumentNullException("value");
			_value = value;
		}

		/// <summary>
		/// Creates a new instance of the Literal with the specified string value.
		/// </summary>
		/// <param name="value">
		/// A string value to store.
		/// </param>
		public Literal(string value)
		{
			if (value == null)
				throw new ArgumentNullException("value");
			CharBuffer buffer = new CharBuffer();
			buffer.Add(value);
			_value = buffer.Bytes(Defs.ByteOrder.LowOnly);
		}

		/// <summary>
		/// Writes the Literal atom in PDF format.
		/// </summary>
		/// <param name="writer">
		/// A Writer object to use.
		/// </param>
		public void Write(Writer writer)
		{
			writer.Write("<");
			// Hex format is switched on only for the bytes and reset before '>'.
			writer.Format = StreamFormat.Hex;
			writer.Write(_value);
			writer.Format = StreamFormat.Default;
			writer.Write(">");
		}
	}

	/// <summary>
	/// Represent a long number atom.
	/// </summary>
	internal class Long : Number
	{
		private long _value;

		/// <summary>
		/// Creates a new instance of the Long with the specified value.
		/// </summary>
		/// <param name="value">
		/// A long value to store.
		/// </param>
		public Long(long value)
		{
			_value = value;
		}

		/// <summary>
		/// Writes the Long atom in PDF format.
		/// </summary>
		/// <param name="writer">
		/// A Writer object to use.
		/// </param>
		public override void Write(Writer writer)
		{
			writer.Write(_value);
		}
	}

	/// <summary>
	/// Represents a markup atom.
	/// </summary>
	internal class Marker : IAtom
	{
		private IAtom _value;
		private int _start;
		private int _end;

		/// <summary>
		/// Creates an instance of the Marker with the specified value.
		/// </summary>
		/// <param name="value">
		/// An IAtom object to store.
		/// </param>
		public Marker(IAtom value)
		{
			if (value == null)
				throw new ArgumentNullException("value");
			_value = value;
		}

		/// <summary>
		/// Gets a start position in the stream.
		/// </summary>
		public int Start
		{ 
			get { return _start; } 
		}

		/// <summary>
		/// Gets an end position in the stream.
		/// </summary>
		public int End 
		{ 
			get { return _end; } 
		}

		/// <summary>
		/// Writes the Marker atom in PDF format.
		/// </summary>
		/// <param name="writer">
		/// A Writer object to use.
		/// </param>
		public void Write(Writer writer)
		{
			// Start and End are writer.Counter values taken around the inner write, so End - Start
			// is the span it produced. Both are 0 until Write has run.
			_start = writer.Counter;
			_value.Write(writer);
			_end = writer.Counter;
		}
	}

	/// <summary>
	/// Represents a name atom.
	/// </summary>
	internal class Name : IAtom
	{
		private string _value;
		private bool _encode;

		/// <summary>
		/// Creates a new instance of the Name with the specified value.
		/// </summary>
		/// <param name="value">
		/// A string value to store.
		/// </param>
		public Name(string value) : this(value, true)
		{ }

		/// <summary>
		/// Creates a new instance of the Name with the specified value.
		/// </summary>
		/// <param name="value">
		/// A string value to store.
		/// </param>
		/// <param name="encode">
		/// True, if the name must encoding.
		/// </param>
		public Name(string value, bool encode)
		{
			if (value == null)
				throw new ArgumentNullException("value");
			_value = value;
			_encode = encode;
		}

		/// <summary>
		/// Writes the Name atom in PDF format.
		/// </summary>
		/// <param name="writer">
		/// A Writer object to use.
		/// </param>
		public void Write(Writer writer)
		{
			if (_encode)
			{
				CharBuffer buffer = new CharBuffer(25);
				foreach (char c in _value)
				{
					// Char.IsLetterOrDigit is Unicode-aware, so non-ASCII letters are copied
					// unescaped. Any other character becomes '#' plus the HexDigits entries for
					// the high and low nibble of its low byte. For example, '(' (0x28) gives '#',
					// HexDigits[2], HexDigits[8].
					if (Char.IsLetterOrDigit(c) || c == '_')
						buffer.Add(c);
					else
					{
						byte b = (byte)c;
						buffer.Add('#');
						buffer.Add(Defs.HexDigits[b >> 4]);
						buffer.Add(Defs.HexDigits[b & 0xF]);
					}
				}
				writer.Write("/");
				// Only an empty value leaves the buffer empty. "/NoName" is written then instead
				// of a bare '/'.
				if (buffer.Count > 0)
					writer.Write(buffer.ToString());
				else
					writer.Write("NoName");
			}
			else
			{
				// Unencoded names are written exactly as given, so the caller must supply valid
				// name characters.
				writer.Write("/");
				writer.Write(_value);
			}
		}
	}

	/// <summary>
	/// Represents a padding atom.
	/// </summary>
	internal class Padding : IAtom
	{
		private char _ch;
		private int _count;

		/// <summary>
		/// Creates a new instance of the Padding with the specified value.
		/// </summary>
		/// <param name="ch">
		/// A char value to store.
		/// </param>
		/// <param name="count">
		/// A count of the char value.
		/// </param>
		public Padding(char ch, int count)
		{
			_ch = ch;
			_count = count;
		}

		/// <summary>
		/// Writes the Padding atom in PDF format.
		/// </summary>
		/// <param name="writer">
		/// A Writer object to use.
		/// </param>
		public void Write(Writer writer)
		{
			// Writes the low byte of _ch _count times. A count of zero or less writes nothing.
			for (int i = 0; i < _count; i++)
				writer.Write(unchecked((byte)_ch));
		}
	}

	/// <summary>
	/// Represents a float number atom.
	/// </summary>
	internal class Real : Number
	{
		private float _value;

		/// <summary>
		/// Creates a new instance of the Real with the specified value.
		/// </summary>
		/// <param name="value">
		/// A float value to store.
		/// </param>
		public Real(float value)
		{
			_value = value;
		}

		/// <summary>
		/// Writes the Real atom in PDF format.
		/// </summary>
		/// <param name="writer">
		/// A Writer object to use.
		/// </param>
		public override void Write(Writer writer)
		{
			writer.Write(_value);
		}
	}

	/// <summary>
	/// Represents a rectangle atom.
	/// </summary>
	internal class Rectangle : IAtom
	{
		private Obmevel.Graphics.Rectangle _bounds;

		/// <summary>
		/// Creates an instance of the Rectangle with the specified parameters.
		/// </summary>
		/// <param name="x">
		/// An X-coordinate of the rectangle.
		/// </param>
		/// <param name="y">
		/// An Y-coordinate of the rectangle.
		/// </param>
		/// <param name="width">
		/// A width of the rectangle.
		/// </param>
		/// <param name="height">
		/// A height of the rectangle.
		/// </param>
		public Rectangle(float x, float y, float width, float height)
		{
			_bounds = new Obmevel.Graphics.Rectangle(x, y, width, height);
		}

		/// <summary>
		/// Creates an instance of the Rectangle with the specified parameters.
		/// </summary>
		/// <param name="bounds">
		/// A Rectangle object with bound coordinates.
		/// </param>
		public Rectangle(Obmevel.Graphics.Rectangle bounds)
		{
			if (bounds == null)
				throw new ArgumentNullException("bounds");
			_bounds = bounds;
		}

		/// <summary>
		/// Writes the Rectangle atom in PDF format.
		/// </summary>
		/// <param name="writer">
		/// A Writer object to use.
		/// </param>
		public void Write(Writer writer)
		{
			writer.Write("[ ");
			writer.Write(_bounds.X);
			writer.Write(" ");
			writer.Write(_bounds.Y);
			writer.Write(" ");
			// Stored as x, y, width and height but written as corner coordinates. (10, 20, 100,
			// 50) gives [ 10 20 110 70 ].
			writer.Write(_bounds.X + _bounds.Width);
			writer.Write(" ");
			writer.Write(_bounds.Y + _bounds.Height);
			writer.Write(" ]");
		}
	}

	/// <summary>
	/// Represents a reference atom.
	/// </summary>
	internal class Reference : IAtom
	{
		private IObject _value;

		/// <summary>
		/// Creates a new instance of the Reference with the specified value.
		/// </summary>
		/// <param name="value">
		/// An IObject object to store.
		/// </param>
		public Reference(IObject value)
		{
			if (value == null)
				throw new ArgumentNullException("value");
			_value = value;
		}

		/// <summary>
		/// Writes the Reference atom in PDF format.
		/// </summary>
		/// <param name="writer">
		/// A Writer object to use.
		/// </param>
		public void Write(Writer writer)
		{
			writer.Write(_value.Id);
			// The generation number is always written as 0.
			writer.Write(" 0 R");
		}
	}

	/// <summary>
	/// Represents a string atom.
	/// </summary>
	internal class String : IAtom
	{
		private string _value;

		/// <summary>
		/// Creates a new instance of the String with the specified value.
		/// </summary>
		/// <param name="value">
		/// A string value to store.
		/// </param>
		public String(string value)
		{
			if (value == null)
				throw new ArgumentNullException("value");
			_value = value;
		}
		public void Write(Writer writer)
		{
			Encryptor encryptor = writer.Encryptor;
			MemoryStream stream = new MemoryStream();
			bool unicode = false;
			// The first pass tries single-byte output. Any character above 0xFF switches to
			// UTF-16BE with a leading FE FF byte order mark, and the partial stream is discarded.
			foreach (char c in _value)
			{
				if (c > 0xFF)
				{
					unicode = true;
					break;
				}
				else
					stream.WriteByte((byte)c);
			}
			if (unicode)
			{
				stream = new MemoryStream();
				stream.WriteByte(0xFE);
				stream.WriteByte(0xFF);
				foreach (char c in _value)
				{
					// The high byte goes first: U+4E2D becomes 4E 2D.
					byte hi = (byte)(c >> 8), lo = (byte)c;
					stream.WriteByte(hi);
					stream.WriteByte(lo);
				}
			}
			// Encrypted bytes go out as hex <...>. Plain bytes go out as (...) using the Escape
			// format.
			if (encryptor != null)
			{
				Cipher cipher = encryptor.Cipher;
				stream.Position = 0;
				stream = cipher.Encrypt(stream, encryptor.Key, encryptor.Document.Cipher);
				writer.Write("<");
				writer.Format = StreamFormat.Hex;
				// Unicode is set only around the payload and reset before the closing delimiter,
				// so later writes are unaffected.
				writer.Unicode = unicode;
				stream.Position = 0;
				writer.Write(stream);
				writer.Unicode = false;
				writer.Format = StreamFormat.Default;
				writer.Write(">");
			}
			else
			{
				writer.Write("(");
				writer.Format = StreamFormat.Escape;
				writer.Unicode = unicode;
				stream.Position = 0;
				writer.Write(stream);
				writer.Unicode = false;
				writer.Format = StreamFormat.Default;
				writer.Write(")");
			}

		}
	}
}
