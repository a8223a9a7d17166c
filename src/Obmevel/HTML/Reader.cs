/*
 * Turns HTML text from a TextReader into Element objects, one per Next call. ReadChar and
 * UnreadChar wrap the TextReader in a small replay buffer, so the parsing methods can look ahead
 * and push characters back. Content is scanned for '&' escapes by running every Scanner in Escapes
 * side by side, one character at a time, until one accepts or all give up. Malformed or truncated
 * markup makes Next return null, the same value that marks the end of input.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Obmevel.Utils;

namespace Obmevel.HTML
{
	/// <summary>
	/// 转义字符扫描器
	/// </summary>
	public class Scanner
	{
		#region 成员定义

		/// <summary>
		/// The scanner protocol is: Reset, then Process once per character. Active means the
		/// scanner is still matching; Accepted means a full match, and Char then holds the
		/// replacement.
		/// </summary>
		[CLSCompliant(false)]
		protected bool _active;				//是否活动
		[CLSCompliant(false)]
		protected bool _accepted;			//是否已成定论
		[CLSCompliant(false)]
		protected int _position;			//当前匹配位置
		[CLSCompliant(false)]
		protected char _ch;					//替代字符文本

		#endregion

		#region 构造函数

		public Scanner()
		{
			_active = true;
		}

		#endregion

		//返回指示Process函数已搜寻但未成定论
		public bool Active
		{
			get
			{
				return _active;
			}
		}

		//返回指示Process函数已成定论
		public bool Accepted
		{
			get
			{
				return _accepted;
			}
		}

		/// <summary>
		/// 替代字符文本
		/// </summary>
		public char Char
		{
			get
			{
				return _ch;
			}
		}

		/// <summary>
		/// 依次输入收到的字符
		/// </summary>
		/// <param name="ch">新收到的文本输入</param>
		public virtual void Process(char ch)
		{
		}

		/// <summary>
		/// Resets the shared matching state. Subclasses that keep extra state override this and
		/// call it.
		/// </summary>
		public virtual void Reset()
		{
			_active = true;
			_accepted = false;
			_position = 0;
		}
	}

	/// <summary>
	/// 名字元素
	/// </summary>
	public class NameScanner : Scanner
	{
		#region 成员定义

		string _name;				//文本标记

		#endregion

		#region 构造函数

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="name">文本标记</param>
		/// <param name="ch">替代字符文本</param>
		public NameScanner(string name, char ch)
		{
			if (name == null)
				throw new ArgumentNullException("name");
			_name = name;
			_ch = ch;
		}

		#endregion

		//名字标记
		public string Name
		{
			get
			{
				return _name;
			}
		}

		#region 方法

		/// <summary>
		/// 输入收到的字符
		/// </summary>
		/// <param name="ch">新收到的文本输入</param>
		public override void Process(char ch)
		{
			if (_active)
			{
				_active = false;
				_accepted = false;

				// Compares the input with the expected character at the current position. The
				// first mismatch stops matching until Reset, and matching the last character sets
				// Accepted. For example, "gt;" accepts on its third character, ';'.
				char match = _name[_position];
				_position++;

				if (ch == match)
				{
					if (_position == _name.Length)
						_accepted = true;
					else
						_active = true;
				}
			}
		}

		#endregion
	}

	public class NumberScanner : Scanner
	{
		#region 成员定义

		private int _value;         //值

		#endregion

		#region 方法

		public override void Process(char ch)
		{
			if (_active)
			{
				// A leading '#' keeps the scanner active, and digits accumulate in decimal. A ';'
				// after at least two characters accepts, and anything else stops it. "#65;" gives
				// 65, which is 'A'. "65;" is accepted too, because the '#' is optional.
				_active = false;
				_accepted = false;

				//第0条件
				if (_position == 0 && ch == '#')
					_active = true;

				//第0或者其他位置
				if (Char.IsDigit(ch))
				{
					_value *= 10;
					_value += Converter.ToDigit(ch, 10);
					_active = true;
				}

				//最后位置
				if (_position > 1 && ch == ';')
				{
					// The cast to char keeps only the low 16 bits of the accumulated value.
					_ch = (char)_value;
					_accepted = true;
				}

				_position++;
			}
		}

		public override void Reset()
		{
			// The accumulated value must be cleared as well, or digits from the previous escape
			// would carry over.
			_value = 0;
			base.Reset();
		}

		#endregion 方法
	}

	/// <summary>
	/// 基本元素集
	/// </summary>
	public class ScannerCollection : List<Scanner>
	{
	}

	/// <summary>
	/// HTML文本读取器
	/// </summary>
	public class Reader
	{
		#region 成员定义

		private TextReader _reader;
		private ScannerCollection _escapes;
		private List<int> _buffer;
		private int _capacity;
		private int _position;

		#endregion

		#region 构造函数

		public Reader(TextReader reader)
		{
			if (reader == null)
				throw new ArgumentNullException("reader");

			_reader = reader;

			// 默认基本元素
			_escapes = new ScannerCollection();
			// List order matters, because ReadEscape returns the first scanner that accepts. Names
			// include the ';' and are matched against lower-cased input, so "&AMP;" also decodes.
			_escapes.Add(new NameScanner("amp;", '&'));
			_escapes.Add(new NameScanner("gt;", '>'));
			_escapes.Add(new NameScanner("lt;", '<'));
			_escapes.Add(new NameScanner("nbsp;", ' '));
			_escapes.Add(new NameScanner("tab;", '\t'));
			_escapes.Add(new NameScanner("quot;", '\"'));
			_escapes.Add(new NameScanner("apos;", '\''));
			_escapes.Add(new NameScanner("cent;", '¢'));
			_escapes.Add(new NameScanner("pound;", '£'));
			_escapes.Add(new NameScanner("curren;", '¤'));
			_escapes.Add(new NameScanner("yen;", '¥'));
			_escapes.Add(new NameScanner("copy;", '©'));
			_escapes.Add(new NameScanner("acute;", '´'));
			_escapes.Add(new NameScanner("middot;", '·'));
			// Handles numeric escapes such as "&#169;".
			_escapes.Add(new NumberScanner());

			// The replay buffer holds the last 25 characters, so nothing can be pushed back
			// further than that.
			_buffer = new List<int>(25);
			_capacity = 25;
		}

		#endregion

		/// <summary>
		/// 基本元素集
		/// </summary>
		public ScannerCollection Escapes
		{
			get
			{
				return _escapes;
			}
		}

		/// <summary>
		/// 读取下一个元素
		/// </summary>
		/// <returns>元素,或者null没有元素了</returns>
		public Element Next()
		{
			int ch = ReadChar();
			if (ch == -1)
				return null;

			switch (ch)
			{
				case '<':
					{
						// Whitespace after '<' is skipped, so "< p>" still reads as a start tag.
						SkipWhiteSpaces();

						ch = ReadChar();	//开始
						if (ch == -1)
							return null;
						switch (ch)
						{
							case '/':
								return ReadEndTag();        //结束</..>
							case '!':
								return ReadExclam();        //处理<!..>
							case '?':
								return ReadInstruction();   //处理<?..>
							default:
								// If the next character cannot start a name, as in "a < b", the
								// result is "<" as content. That character is left for the next
								// call.
								UnreadChar();
								if (!IsNameChar(ch))
									return new Content("<");    //普通文本中的<
								return ReadStartTag();      //开始<..>
						}
					}
				default:
					UnreadChar();
					return ReadContent();
			}
		}

		private int ReadChar()
		{
			int ch = -1;
			// Pushed-back characters are replayed before any new ones are read.
			if (_position < _buffer.Count)
			{
				ch = _buffer[_position];
				_position++;
			}
			else
			{
				ch = _reader.Read();	//从文本解析器中读取下一个字符
				if (ch != -1)
				{
					// Until 25 characters have been read, the buffer grows and _position advances.
					// After that the oldest character is dropped, and _position stays at 25, which
					// is still the end of the buffer.
					if (_position < _capacity)
					{
						_buffer.Add(ch);
						_position++;
					}
					else
					{
						_buffer.RemoveAt(0);
						_buffer.Add(ch);
					}
				}
			}
			return ch;
		}

		//由缓冲区位置向前移动一位
		private void UnreadChar()
		{
			// Clamped at zero, so unreading past the start of the buffer does nothing.
			_position--;
			if (_position < 0)
				_position = 0;
		}

		//判断是否为空格字符
		private bool IsWhiteSpace(int ch)
		{
			if (ch == 32 || ch == 9 || ch == 13 || ch == 10)
				return true;
			return false;
		}

		//判断是否为标记名称字符
		private bool IsNameChar(int ch)
		{
			// Accepts only ASCII letters, ASCII digits, and the characters _ - . :
			if ((ch >= 97 && ch <= 122) || (ch >= 65 && ch <= 90) ||
				(ch >= 48 && ch <= 57) || (ch == '_' || ch == '-' || ch == '.' ||
				ch == ':'))
				return true;
			return false;
		}

		//跳过所有空格字符
		private void SkipWhiteSpaces()
		{
			int ch = ReadChar();
			while (IsWhiteSpace(ch))
				ch = ReadChar();
			// At end of input nothing was consumed, so there is nothing to push back.
			if (ch != -1)
				UnreadChar();
		}

		/// <summary>
		/// 匹配逃脱字符
		/// </summary>
		/// <returns>逃脱字符</returns>
		private char ReadEscape()
		{
			ScannerCollection escapes = _escapes;
			// Every scanner must start fresh, because the previous escape left them part-way
			// through a match.
			foreach (Scanner escape in escapes)
				escape.Reset();

			int pos = 0;
			bool ret = true;
			// Keeps reading while at least one scanner is still active. After "&", the input
			// "amp;" makes the "amp;" scanner accept on ';', and '&' is returned. With "&x", every
			// scanner drops out on 'x'.
			while (ret)
			{
				int ch = ReadChar();
				if (ch == -1)
					break;

				ret = false;
				pos++;

				foreach (Scanner escape in escapes)
				{
					escape.Process(Char.ToLower((char)ch));
					if (escape.Accepted)
						return escape.Char;
					if (escape.Active)
						ret = true;
				}
			}

			// When nothing matched, every consumed character is pushed back so it is read again as
			// ordinary content, and the '&' is kept literally.
			while (pos > 0)
			{
				UnreadChar();
				pos--;
			}

			return '&';
		}

		//名称
		private string ReadName()
		{
			int ch = ReadChar();
			if (ch == -1)
				return null;

			CharBuffer cbuf = new CharBuffer();
			while (IsNameChar(ch))
			{
				cbuf.Add((char)ch);
				// End of input inside a name fails the name, and with it the whole tag.
				ch = ReadChar();	//循环至末尾一个空格
				if (ch == -1)
					return null;
			}
			// Pushes back the character that ended the name.
			UnreadChar();

			if (cbuf.Count > 0)
				return cbuf.ToString();
			return null;
		}

		//值
		private string ReadValue()
		{
			int ch = ReadChar();
			if (ch == -1)
				return null;

			CharBuffer cbuf = new CharBuffer();
			// An unquoted value runs until whitespace or '>'. The terminator is pushed back so
			// that ReadStartTag still sees the '>'.
			while (!IsWhiteSpace(ch) && ch != '>')	//以空格和>(结束符)做为结尾
			{
				cbuf.Add((char)ch);
				ch = ReadChar();	//循环至末尾一个空格
				if (ch == -1)
					return null;
			}
			UnreadChar();

			if (cbuf.Count > 0)
				return cbuf.ToString();
			return null;
		}

		//值
		private string ReadValue(int quote)
		{
			int ch = ReadChar();
			if (ch == -1)
				return null;

			CharBuffer cbuf = new CharBuffer(15);
			// The closing quote is consumed and dropped, and whitespace inside becomes a plain
			// space. An empty value such as "" gives an empty string, not null.
			while (ch != quote)			//以引用标记符做为结尾
			{
				if (IsWhiteSpace(ch))
					ch = ' ';
				cbuf.Add((char)ch);
				ch = ReadChar();	//循环至末尾一个空格
				if (ch == -1)
					return null;
			}

			return cbuf.ToString();
		}

		//属性
		private Attribute ReadAttribute()
		{
			string name = ReadName();
			if (name == null)
				return null;

			SkipWhiteSpaces();

			int ch = ReadChar();	//等号
			if (ch == -1)
				return null;

			Attribute attr = null;
			// The pattern is name [ws] = [ws] value. A quote selects ReadValue(quote), and a '>'
			// right after '=' fails the attribute.
			if (ch == '=')
			{
				SkipWhiteSpaces();

				ch = ReadChar();
				if (ch == -1)
					return null;

				string value = null;
				switch (ch)
				{
					case '\"':
					case '\'':
						value = ReadValue(ch);	//以引用标记开始
						break;
					case '>':
						return null;
					default:
						UnreadChar();
						value = ReadValue();	//以空格开始
						break;
				}

				if (value != null)
					attr = new Attribute(name, value);
			}
			else
			{
				// With no '=', the character is pushed back and the attribute has no value, as in
				// "<input disabled>".
				UnreadChar();
				attr = new Attribute(name);
			}

			return attr;
		}

		//起始标记
		private Element ReadStartTag()
		{
			SkipWhiteSpaces();

			string name = ReadName();
			if (name == null)
				return null;

			StartTag tag = new StartTag(name);

			while (true)
			{
				SkipWhiteSpaces();

				int ch = ReadChar();
				if (ch == -1)
					return null;

				switch (ch)
				{
					case '/':
						// Sets Closed but keeps reading until the '>'.
						tag.Closed = true;	//已封闭
						break;
					case '>':
						// Builds the name index once the attribute list is complete.
						tag.Attributes.UpdateItems();
						return tag;
					default:
						UnreadChar();
						// A single unreadable attribute discards the whole tag.
						Attribute attr = ReadAttribute();		//此处解析失败,主要是可以由于不正确的属性标记
						if (attr == null)
							return null;
						tag.Attributes.Add(attr);
						break;
				}
			}
		}

		//结束标记
		private Element ReadEndTag()
		{
			SkipWhiteSpaces();

			string name = ReadName();
			if (name == null)
				return null;

			SkipWhiteSpaces();

			int ch = ReadChar();
			// Anything other than '>' after the name, including end of input, fails the end tag.
			if (ch != '>')
				return null;

			return new EndTag(name);
		}

		//内容
		private Element ReadContent()
		{
			int ch = ReadChar();
			if (ch == -1)
				return null;

			// Each whitespace character becomes its own element.
			if (IsWhiteSpace(ch))
				return new WhiteSpace((char)ch);

			CharBuffer cbuf = new CharBuffer(15);
			// Content runs until whitespace or '<', decoding escapes along the way. At end of
			// input, the run collected so far is returned.
			while (!IsWhiteSpace(ch) && ch != '<')
			{
				if (ch == '&')
					cbuf.Add(ReadEscape());
				else
					cbuf.Add((char)ch);
				ch = ReadChar();
				if (ch == -1) //文件结束
					break;
			}
			if (ch != -1) //当不是文件结束时
				UnreadChar();

			return new Content(cbuf.ToString());
		}

		//处理<!..>
		private Element ReadExclam()
		{
			int ch = ReadChar();
			if (ch == -1)
				return null;

			// Peeks one character: '-' means a comment, and anything else means a declaration.
			if (ch == '-')
			{
				UnreadChar();
				return ReadComment();
			}
			else
			{
				UnreadChar();
				return ReadDeclaration();
			}
		}

		//注释
		private Element ReadComment()
		{
			// The first read returns the '-' already peeked. The second character after "<!" is
			// skipped without being checked.
			int ch = ReadChar();	//skip -
			if (ch == -1)
				return null;
			ch = ReadChar();	//skip -
			if (ch == -1)
				return null;
			ch = ReadChar();
			if (ch == -1)
				return null;

			CharBuffer cbuf = new CharBuffer();
			while (true)
			{
				if (ch == '-')	//-
				{
					// A lone '-', or a "--" not followed by '>', is pushed back and kept in the
					// text. Only "-->" ends the comment.
					int next = ReadChar();
					if (next == -1)
						return null;
					if (next == '-') //-
					{
						next = ReadChar();	//>
						if (next == -1)
							return null;
						if (next == '>')
							break;
						UnreadChar();
					}
					// Pushes back the character after this '-' so it is read again in the next
					// round.
					UnreadChar();
				}
				cbuf.Add((char)ch);
				ch = ReadChar();
				// An unterminated comment yields null.
				if (ch == -1)
					return null;
			}

			return new Comment(cbuf.ToString());
		}

		//处理<!..>
		private Element ReadDeclaration()
		{
			// Next already consumed the '!', so this is the first character of the content and is
			// kept. "<!DOCTYPE html>" therefore gives "DOCTYPE html".
			int ch = ReadChar();	//skip !
			if (ch == -1)

				return null;

			CharBuffer cbuf = new CharBuffer();
			while (ch != '>')
			{
				cbuf.Add((char)ch);
				ch = ReadChar();
				if (ch == -1)
					return null;
			}

			return new Declaration(cbuf.ToString());
		}

		//处理<?..>
		private Element ReadInstruction()
		{
			int ch = ReadChar();	//skip ?
			if (ch == -1)
				return null;

			CharBuffer cbuf = new CharBuffer();
			// Ends at "?>" or at any '>', so "<?xml v?>" gives "xml v".
			while (ch != '>')
			{
				if (ch == '?')	//?
				{
					int next = ReadChar();
					if (next == -1)
						return null;
					if (next == '>')
						break;
					UnreadChar();
				}
				cbuf.Add((char)ch);
				ch = ReadChar();
				if (ch == -1)
					return null;
			}

			return new Instruction(cbuf.ToString());
		}
	}
}
