/*
 * Collects eight metadata strings, each held in its own CharBuffer. A value can be built two ways:
 * a property setter clears its buffer and adds the whole string, while the matching Process method
 * appends one character, so a reader can feed text as it arrives. Getters rebuild the string from
 * the buffer on every call.
 */
using Obmevel.Utils;

namespace Obmevel.RTF {
	public class Info {
		private CharBuffer _title;
		private CharBuffer _subject;
		private CharBuffer _author;
		private CharBuffer _manager;
		private CharBuffer _company;
		private CharBuffer _operator;
		private CharBuffer _category;
		private CharBuffer _keywords;

		/// <summary>
		/// All eight buffers are created here, so every getter and Process method can assume a
		/// non-null buffer.
		/// </summary>
		public Info() {
			_title = new CharBuffer(50);
			_subject = new CharBuffer(50);
			_author = new CharBuffer(50);
			_manager = new CharBuffer(50);
			_company = new CharBuffer(50);
			_operator = new CharBuffer(50);
			_category = new CharBuffer(50);
			_keywords = new CharBuffer(50);
		}

		public string Title {
			get { return _title.ToString(); }
			set { _title.Clear(); _title.Add(value); }
		}

		public string Subject {
			get { return _subject.ToString(); }
			set { _subject.Clear(); _subject.Add(value); }
		}

		public string Author {
			get { return _author.ToString(); }
			set { _author.Clear(); _author.Add(value); }
		}

		public string Manager {
			get { return _manager.ToString(); }
			set { _manager.Clear(); _manager.Add(value); }
		}

		public string Company {
			get { return _company.ToString(); }
			set { _company.Clear(); _company.Add(value); }
		}

		public string Operator {
			get { return _operator.ToString(); }
			set { _operator.Clear(); _operator.Add(value); }
		}

		public string Category {
			get { return _category.ToString(); }
			set { _category.Clear(); _category.Add(value); }
		}

		public string Keywords {
			get { return _keywords.ToString(); }
			set { _keywords.Clear(); _keywords.Add(value); }
		}

		/// <summary>
		/// Process methods never clear, so feeding a field twice without assigning in between
		/// concatenates both runs; for example T, i followed by T, i gives TiTi.
		/// </summary>
		public void ProcessTitle(char ch) {
			_title.Add(ch);
		}

		public void ProcessSubject(char ch) {
			_subject.Add(ch);
		}

		public void ProcessAuthor(char ch) {
			_author.Add(ch);
		}

		public void ProcessManager(char ch) {
			_manager.Add(ch);
		}

		public void ProcessCompany(char ch) {
			_company.Add(ch);
		}

		public void ProcessOperator(char ch) {
			_operator.Add(ch);
		}

		public void ProcessCategory(char ch) {
			_category.Add(ch);
		}

		public void ProcessKeywords(char ch) {
			_keywords.Add(ch);
		}
	}
}
