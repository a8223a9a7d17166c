/*
 * Holds a report's document metadata: fixed text fields, creation and modification times, and a
 * dictionary of custom name-value properties. The text fields accept any value, including null.
 * AddProperty rejects null names and values, and replaces the value of an existing name.
 */
using System;
using System.Collections.Generic;

namespace Obmevel.Report
{
    internal class Info : IInfo
    {
        // Fields
        private String _title;
        private String _subject;
        private String _author;
        private String _manager;
        private String _company;
        private String _copyright;
        private String _category;
        private String _keywords;
        private String _comments;
        private String _creator;
        private DateTime _created;
        private DateTime _modified;
        private Dictionary<String, String> _properties;

        // Constructors
        public Info()
        {
            // Both timestamps start at the local time of construction; they are two separate reads
            // of DateTime.Now and may differ slightly.
            _created = DateTime.Now;
            _modified = DateTime.Now;
            _properties = new Dictionary<String, String>();
        }

        // Properties
        public String Title { get { return _title; } set { _title = value; } }

        public String Subject { get { return _subject; } set { _subject = value; } }

        public String Author { get { return _author; } set { _author = value; } }

        public String Manager { get { return _manager; } set { _manager = value; } }

        public String Company { get { return _company; } set { _company = value; } }

        public String Copyright { get { return _copyright; } set { _copyright = value; } }

        public String Category { get { return _category; } set { _category = value; } }

        public String Keywords { get { return _keywords; } set { _keywords = value; } }

        public String Comments { get { return _comments; } set { _comments = value; } }

        public String Creator { get { return _creator; } set { _creator = value; } }

        public DateTime Created { get { return _created; } set { _created = value; } }

        public DateTime Modified { get { return _modified; } set { _modified = value; } }

        /// <summary>
        /// Returns the dictionary itself, so entries changed through it are the same ones
        /// AddProperty works on.
        /// </summary>
        public Dictionary<String, String> Properties { get { return _properties; } }

        // Methods
        public void AddProperty(String name, String value)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            // A repeated name replaces the earlier value instead of throwing, as Dictionary.Add
            // would.
            if (!_properties.ContainsKey(name))
            {
                _properties.Add(name, value);
            }
            else
            {
                _properties[name] = value;
            }
        }
    }
}
