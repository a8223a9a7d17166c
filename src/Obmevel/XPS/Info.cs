/*
 * Holds document-level metadata: descriptive strings such as title, creator, subject and keywords,
 * creation and modification times, and a dictionary of extra named properties. Every string starts
 * null and the setters accept any value; only AddProperty checks its input.
 */
using System;
using System.Collections.Generic;

namespace Obmevel.XPS
{
    /// <summary>
    /// Document Information.
    /// </summary>
    internal class Info : IInfo
    {
        private String _category;
        private String _creator;
        private String _title;
        private String _subject;
        private String _description;
        private String _keywords;
        private String _language;
        private String _content;
        private String _status;
        private String _version;
        private String _identifier;
        /// <summary>
        /// Both times start as the local clock time at construction, not UTC, and change only when
        /// a caller sets them.
        /// </summary>
        private DateTime _created;
        private DateTime _modified;

        /// <summary>
        /// Extra metadata keyed by name. The 10 is only the starting capacity; the dictionary grows
        /// beyond it.
        /// </summary>
        private Dictionary<String, String> _properties;
        
        public Info()
        {
            _created    = DateTime.Now;
            _modified   = DateTime.Now;
            _properties = new Dictionary<String, String>(10);
        }

        public String Category
        {
            get { return _category; }
            set { _category = value; }
        }
        
        public String Creator
        {
            get { return _creator; }
            set { _creator = value; }
        }

        public String Title
        {
            get { return _title; }
            set { _title = value; }
        }

        public String Subject
        {
            get { return _subject; }
            set { _subject = value; }
        }
        
        public String Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public String Keywords
        {
            get { return _keywords; }
            set { _keywords = value; }
        }
        
        public String Language
        {
            get { return _language; }
            set { _language = value; }
        }
        
        public String Content
        {
            get { return _content; }
            set { _content = value; }
        }
        
        public String Status
        {
            get { return _status; }
            set { _status = value; }
        }

        public String Version
        {
            get { return _version; }
            set { _version = value; }
        }

        /// <summary>
        /// Gets or sets the document identifier.
        /// </summary>
        public String Identifier
        {
            get { return _identifier; }
            set { _identifier = value; }
        }
        
        public DateTime Created
        {
            get { return _created; }
            set { _created = value; }
        }
        
        public DateTime Modified
        {
            get { return _modified; }
            set { _modified = value; }
        }
        
        /// <summary>
        /// Returns the live dictionary, so entries added through it skip AddProperty's null checks.
        /// </summary>
        public Dictionary<String, String> Properties
        {
            get { return _properties; }
        }


        public void AddProperty(String name, String value)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            
            // Dictionary.Add throws ArgumentException when the name is already present, so each
            // name can be added only once; to replace a value, go through Properties.
            _properties.Add(name, value);
        }
    }
}
