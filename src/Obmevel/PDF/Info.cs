/*
 * Holds document metadata and writes it as the PDF information dictionary. The standard text
 * fields appear only when non-empty, and CreationDate always appears. ModDate appears only when
 * Modified is later than Created. Free-form entries from AddProperty follow the standard keys.
 */
namespace Obmevel.PDF {
	using System;
	using Obmevel.PDF.Atoms;

	internal partial class Info: Object, IInfo {
		private string      _author;
		private string      _creator;
		private string      _producer;
		private string      _title;
		private string      _subject;
		private string      _keywords;
		private DateTime    _created;
		private DateTime    _modified;

		public Info(): base() {
			// Both dates default to construction time until callers set them through the
			// properties.
			_created = DateTime.Now;
			_modified = DateTime.Now;
			_dictionary = new Dictionary();
		}

		public string Author {
			get {
				return _author;
			}
			set {
				_author = value;
			}
		}

		public string Creator {
			get {
				return _creator;
			}
			set {
				_creator = value;
			}
		}

		public string Producer {
			get {
				return _producer;
			}
			set {
				_producer = value;
			}
		}

		public string Title {
			get {
				return _title;
			}
			set {
				_title = value;
			}
		}

		public string Subject {
			get {
				return _subject;
			}
			set {
				_subject = value;
			}
		}

		public string Keywords {
			get {
				return _keywords;
			}
			set {
				_keywords = value;
			}
		}

		public DateTime Created {
			get {
				return _created;
			}
			set {
				_created = value;
			}
		}

		public DateTime Modified {
			get {
				return _modified;
			}
			set {
				_modified = value;
			}
		}

		/// <summary>
		/// Entries gathered here are appended after the standard keys in Write. A null name or
		/// value is rejected, but empty strings pass.
		/// </summary>
		public void AddProperty(string name, string value) {
			if(name == null) {
				throw new ArgumentNullException("name");
			}
			if(value == null) {
				throw new ArgumentNullException("value");
			}
			_dictionary.Add(
				new Name(name),
				new Atoms.String(value)
			);
		}

		public override void Write(Writer writer) {
			writer.Write(_id);
			writer.Write(" 0 obj");
			writer.Write((byte)0x0A);
			Dictionary dictionary = new Dictionary();
			dictionary.WrapBound = 1;
			// Null or empty fields are left out rather than written as empty strings.
			if(!string.IsNullOrEmpty(_author)) {
				dictionary.Add(
					new Name("Author"),
					new Atoms.String(_author)
				);
			}
			if(!string.IsNullOrEmpty(_creator)) {
				dictionary.Add(
					new Name("Creator"),
					new Atoms.String(_creator)
				);
			}
			if(!string.IsNullOrEmpty(_producer)) {
				dictionary.Add(
					new Name("Producer"),
					new Atoms.String(_producer)
				);
			}
			if(!string.IsNullOrEmpty(_title)) {
				dictionary.Add(
					new Name("Title"),
					new Atoms.String(_title)
				);
			}
			if(!string.IsNullOrEmpty(_subject)) {
				dictionary.Add(
					new Name("Subject"),
					new Atoms.String(_subject)
				);
			}
			if(!string.IsNullOrEmpty(_keywords)) {
				dictionary.Add(
					new Name("Keywords"),
					new Atoms.String(_keywords)
				);
			}
			dictionary.Add(
				new Name("CreationDate"),
				new Date(_created)
			);
			// Only a strictly later Modified is written; equal dates, or a Modified earlier than
			// Created, leave ModDate out.
			if(_modified.CompareTo(_created) > 0) {
				dictionary.Add(
					new Name("ModDate"),
					new Date(_modified)
				);
			}
			// Custom entries go last, after the standard ones.
			foreach(Dictionary.Entry entry in _dictionary) {
				dictionary.Add(entry);
			}
			dictionary.Write(writer);
			writer.Write((byte)0x0A);
			writer.Write("endobj");
			writer.Write((byte)0x0A);
		}
	}
}
