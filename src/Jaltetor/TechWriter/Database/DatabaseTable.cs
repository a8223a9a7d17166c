/*
 * Holds one table of a database as the documentation sees it: its columns, constraints, indexes,
 * relationships and triggers, the names of the views that use it, its row count and definition,
 * and its title, description and remarks. Each list except Views is serialized as repeated
 * elements named Column, Constraint, Index, Relationship or Trigger. Views has no XmlElement
 * attribute, so XmlSerializer writes it in its default wrapped form. ListToDictionary indexes
 * tables by name, and Clone gives the shallow copy that annotations are applied to.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Jaltetor.TechWriter.Common;

namespace Jaltetor.TechWriter.Database
{
    public class DatabaseTable : IDescribable
    {
        private string mName;
        private DocBookFragment mDescription;
        private DocBookFragment mRemarks;
        private string mTitle;
        private string mDefinition;
        private long mRecordCount;
        private bool mExclude;
        private List<DatabaseColumn> mColumns;
        private List<DatabaseConstraint> mConstraints;
        private List<DatabaseIndex> mIndexes;
        private List<DatabaseRelationship> mRelationships;
        private List<DatabaseTrigger> mTriggers;
        private List<string> mViews;

        /// <summary>
        /// XmlSerializer does not write Exclude, so a deserialized table starts with it false.
        /// </summary>
        [XmlIgnore]
        public bool Exclude
        {
            get { return mExclude; }
            set { mExclude = value; }
        }

        public DatabaseTable()
        {
            // Every list and fragment starts empty rather than null, so a new table can be filled
            // or serialized without null checks; the setters can still replace them.
            mColumns = new List<DatabaseColumn>();
            mConstraints = new List<DatabaseConstraint>();
            mIndexes = new List<DatabaseIndex>();
            mRelationships = new List<DatabaseRelationship>();
            mTriggers = new List<DatabaseTrigger>();
            mViews = new List<string>();
            mDescription = new DocBookFragment();
            mRemarks = new DocBookFragment();
            // -1 marks an unknown row count, which keeps a real count of 0 apart from a table that
            // was never counted.
            mRecordCount = -1;
        }

        public DatabaseTable(string name) : this()
        {
            mName = name;
        }

        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        public string Title
        {
            get
            {
                // A table with no set title gets one from its name: "Orders" gives "Table:
                // Orders". Setting the title to null brings this fallback back, and a null name
                // gives null.
                if (mTitle == null)
                {
                    if (this.Name != null)
                    {
                        return "Table: " + Name;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return mTitle;
                }
            }
            set { mTitle = value; }
        }

        public DocBookFragment Description
        {
            get { return mDescription; }
            set { mDescription = value; }
        }

        public DocBookFragment Remarks
        {
            get { return mRemarks; }
            set { mRemarks = value; }
        }

        [XmlElement(typeof(DatabaseColumn), ElementName = "Column")]
        public List<DatabaseColumn> Columns
        {
            get { return mColumns; }
            set { mColumns = value; }
        }

        [XmlElement(typeof(DatabaseConstraint), ElementName = "Constraint")]
        public List<DatabaseConstraint> Constraints
        {
            get { return mConstraints; }
            set { mConstraints = value; }
        }

        [XmlElement(typeof(DatabaseIndex), ElementName = "Index")]
        public List<DatabaseIndex> Indexes
        {
            get { return mIndexes; }
            set { mIndexes = value; }
        }

        [XmlElement(typeof(DatabaseRelationship), ElementName = "Relationship")]
        public List<DatabaseRelationship> Relationships
        {
            get { return mRelationships; }
            set { mRelationships = value; }
        }

        [XmlElement(typeof(DatabaseTrigger), ElementName = "Trigger")]
        public List<DatabaseTrigger> Triggers
        {
            get { return mTriggers; }
            set { mTriggers = value; }
        }

        /// <summary>
        /// Gets and sets the names of the views that use the table.
        /// </summary>
        public List<string> Views
        {
            get { return mViews; }
            set { mViews = value; }
        }

        /// <summary>
        /// Gets and sets the number of rows; -1 when it is not known.
        /// </summary>
        public long RecordCount
        {
            get { return mRecordCount; }
            set { mRecordCount = value; }
        }

        public string Definition
        {
            get { return mDefinition; }
            set { mDefinition = value; }
        }

        public static Dictionary<String, DatabaseTable> ListToDictionary(List<DatabaseTable> tables)
        {
            if (tables == null)
            {
                throw new ArgumentNullException("tables");
            }

            Dictionary<string, DatabaseTable> retval =
                new Dictionary<string, DatabaseTable>();

            foreach (DatabaseTable table in tables)
            {
                // Names are the keys, so a repeated table name makes Add throw ArgumentException
                // and a null name throws ArgumentNullException, which ends the whole conversion.
                retval.Add(table.Name, table);
            }

            return retval;
        }

        #region IDescribable Members

        public IDescribable Clone()
        {
            // The copy shares the original's lists and fragments, so adding a column to the copy's
            // Columns also changes the original's; only assigning a new list or fragment keeps the
            // two apart.
            return this.MemberwiseClone() as IDescribable;
        }

        #endregion
    }
}
