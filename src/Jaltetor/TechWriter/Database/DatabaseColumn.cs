/*
 * Describes one column of a table or view for the documentation model: its name, OLE DB and native
 * type, nullability, key flag, size, precision, scale, default value, source table and column, and
 * a DocBook description. Size, Precision and Scale each pair with a Specified flag that their
 * setters raise, so a column can tell a given zero from a value that was never set. Columns sort
 * by name through CompareTo, and ListToDictionary indexes a list by that same name.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Xml.Serialization;
using Jaltetor.TechWriter.Common;

namespace Jaltetor.TechWriter.Database
{
    public class DatabaseColumn : IDescribable, IComparable
    {
		/// <summary>
		/// Starts with an empty description so callers can use Description without a null check,
		/// while Name and Title stay null until set.
		/// </summary>
		public DatabaseColumn()
		{
			mDescription = new DocBookFragment();
		}

        public DatabaseColumn(string name) : this()
        {
            mName = name;
        }

		private int mPrecision;
		private bool mPrecisionSpecified;
		private int mScale;
		private bool mScaleSpecified;
		private string mDefaultValue;
		private string mBaseColumn;
		private string mOtherType;

		public string OtherType
		{
			get { return mOtherType; }
			set { mOtherType = value; }
		}

		public string BaseColumn
		{
			get { return mBaseColumn; }
			set { mBaseColumn = value; }
		}

		private string mBaseTable;

		public string BaseTable
		{
			get { return mBaseTable; }
			set { mBaseTable = value; }
		}

		/// <summary>
		/// Assigning any value, zero included, also sets PrecisionSpecified; XmlSerializer reads a
		/// public XxxSpecified property to decide whether to write Xxx, so a precision that was
		/// never set is left out.
		/// </summary>
		public int Precision
		{
			get
			{
				return mPrecision;
			}
			set
			{
				mPrecision = value;
				mPrecisionSpecified = true;
			}
		}

		[XmlIgnore]
		public bool PrecisionSpecified
		{
			get
			{
				return mPrecisionSpecified;
			}
			set
			{
				mPrecisionSpecified = value;
			}
		}

		public int Scale
		{
			get
			{
				return mScale;
			}
			set
			{
				mScale = value;
				mScaleSpecified = true;
			}
		}

		[XmlIgnore]
		public bool ScaleSpecified
		{
			get
			{
				return mScaleSpecified;
			}
			set
			{
				mScaleSpecified = value;
			}
		}

		public string DefaultValue
		{
			get { return mDefaultValue; }
			set { mDefaultValue = value; }
		}

		public string Name
		{
			get { return mName; }
			set { mName = value; }
		}

		public DocBookFragment Description
		{
			get { return mDescription; }
			set { mDescription = value; }
		}

		/// <summary>
		/// With no explicit title the text is built from Name, e.g. Name "OrderId" gives "Column:
		/// OrderId"; with neither set it returns null.
		/// </summary>
		public string Title
		{
			get
			{
				if (mTitle == null)
				{
					if (this.Name != null)
					{
						return "Column: " + Name;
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

		/// <summary>
		/// Columns are never excluded: the getter is fixed at false and there is no setter.
		/// </summary>
		[XmlIgnore]
		public bool Exclude
		{
			get { return false; }
		}

        public OleDbType DataType
        {
            get { return mDataType; }
            set { mDataType = value; }
        }

        public string NativeType
        {
            get { return mNativeType; }
            set { mNativeType = value; }
        }

        public bool Nullable
        {
            get { return mNullable; }
            set { mNullable = value; }
        }

        public bool PrimaryKey
        {
            get { return mPrimaryKey; }
            set { mPrimaryKey = value; }
        }

		public long Size
		{
			get
			{
				return mSize;
			}
			set
			{
				mSize = value;
				mSizeSpecified = true;
			}
		}

		public bool SizeSpecified
		{
			get
			{
				return mSizeSpecified;
			}
			set
			{
				mSizeSpecified = value;
			}
		}

		private string mTitle;
		private string mName;
		private DocBookFragment mDescription;
        private OleDbType mDataType;
        private string mNativeType;
        private bool mNullable;
        private bool mPrimaryKey;
		private long mSize;
		private bool mSizeSpecified;

		/// <summary>
		/// Keys are Name, so Dictionary.Add throws ArgumentException when two columns share a name
		/// and ArgumentNullException when a name is null, failing the whole call.
		/// </summary>
		public static Dictionary<String, DatabaseColumn> ListToDictionary(List<DatabaseColumn> columns)
        {
            if (columns == null)
            {
                throw new ArgumentNullException("columns");
            }

            Dictionary<string, DatabaseColumn> retval =
                new Dictionary<string, DatabaseColumn>();

            foreach (DatabaseColumn column in columns)
            {
                retval.Add(column.Name, column);
            }

            return retval;
        }



		#region IComparable Members

		/// <summary>
		/// Orders by Name with String.CompareTo, which compares using the current culture; unnamed
		/// columns and non-column arguments throw rather than sort.
		/// </summary>
		public int CompareTo(object obj)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}

			DatabaseColumn other = obj as DatabaseColumn;

			if (other == null)
			{
				throw new ArgumentException("Must be of type DatabaseColumn.", "obj");
			}

			if (this.Name == null || other.Name == null)
			{
				throw new InvalidOperationException("Cannot compare unnamed objects.");
			}

			return this.Name.CompareTo(other.Name);
		}

		#endregion

		#region IDescribable Members

		/// <summary>
		/// MemberwiseClone copies shallowly, so the clone and the original share one
		/// DocBookFragment description.
		/// </summary>
		public IDescribable Clone()
		{
			return this.MemberwiseClone() as IDescribable;
		}

		#endregion
	}

}
