/*
 * Holds one index of a table as read from a database: its name, whether it is unique, clustered or
 * the primary key, and the ordered names of its columns. XmlSerializer writes and reads it as a
 * plain data holder, with each column name as its own Column element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Jaltetor.TechWriter.Database
{
    public class DatabaseIndex
    {
        private string mName;
        private bool mIsUnique;
        private bool mIsClustered;
        private bool mIsPrimaryKey;
        private List<string> mColumns;

        public DatabaseIndex()
        {
            // The column list starts empty, so a new index can take column names at once; the
            // setter can still replace the list.
            mColumns = new List<string>();
        }

        public DatabaseIndex(string name) : this()
        {
            mName = name;
        }

        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        public bool IsUnique
        {
            get { return mIsUnique; }
            set { mIsUnique = value; }
        }

        public bool IsClustered
        {
            get { return mIsClustered; }
            set { mIsClustered = value; }
        }

        public bool IsPrimaryKey
        {
            get { return mIsPrimaryKey; }
            set { mIsPrimaryKey = value; }
        }

        /// <summary>
        /// Gets and sets the names of the indexed columns, in order.
        /// </summary>
        [XmlElement(typeof(string), ElementName = "Column")]
        public List<string> Columns
        {
            get { return mColumns; }
            set { mColumns = value; }
        }
    }
}
