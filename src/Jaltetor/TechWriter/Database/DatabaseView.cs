/*
 * Describes a database view for documentation: its name, definition text, columns, triggers,
 * underlying table names, description and remarks. The constructor fills every list and fragment
 * so they start empty rather than null, and Title and ListToDictionary both rely on Name.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Jaltetor.TechWriter.Common;

namespace Jaltetor.TechWriter.Database
{
	public class DatabaseView : IDescribable
	{
		private string mName;
		private DocBookFragment mDescription;
		private string mDefinition;
		private List<DatabaseColumn> mColumns;
		private List<DatabaseTrigger> mTriggers;
		private bool mExclude;
		private List<string> mTables;
		private DocBookFragment mRemarks;
		private string mTitle;

		/// <summary>
		/// Unlike DatabaseColumn, a view's Exclude can be set; XmlIgnore keeps it out of the
		/// serialized form.
		/// </summary>
		[XmlIgnore]
		public bool Exclude
		{
			get { return mExclude; }
			set { mExclude = value; }
		}

		public DatabaseView()
		{
			mColumns = new List<DatabaseColumn>();
			mTriggers = new List<DatabaseTrigger>();
			mTables = new List<string>();
			mDescription = new DocBookFragment();
			mRemarks = new DocBookFragment();
		}

		public DatabaseView(string name) : this()
		{
			mName = name;
		}

		public string Definition
		{
			get { return mDefinition; }
			set { mDefinition = value; }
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

		public DocBookFragment Remarks
		{
			get { return mRemarks; }
			set { mRemarks = value; }
		}

		/// <summary>
		/// Falls back to "View: " plus Name, e.g. "View: ActiveOrders", and returns null when
		/// neither a title nor a name is set.
		/// </summary>
		public string Title
		{
			get
			{
				if (mTitle == null)
				{
					if (this.Name != null)
					{
						return "View: " + Name;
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
		/// Columns and Triggers serialize as repeated Column and Trigger elements with no wrapper
		/// element, while Tables keeps the default wrapped list.
		/// </summary>
		[XmlElement(typeof(DatabaseColumn), ElementName = "Column")]
		public List<DatabaseColumn> Columns
		{
			get { return mColumns; }
			set { mColumns = value; }
		}

		[XmlElement(typeof(DatabaseTrigger), ElementName = "Trigger")]
		public List<DatabaseTrigger> Triggers
		{
			get { return mTriggers; }
			set { mTriggers = value; }
		}

		public List<string> Tables
		{
			get { return mTables; }
			set { mTables = value; }
		}

		/// <summary>
		/// A duplicate or null view name makes Dictionary.Add throw, so each name must be set and
		/// unique.
		/// </summary>
		public static Dictionary<String, DatabaseView> ListToDictionary(List<DatabaseView> views)
		{
			if (views == null)
			{
				throw new ArgumentNullException("views");
			}

			Dictionary<string, DatabaseView> retval =
				new Dictionary<string, DatabaseView>();

			foreach (DatabaseView view in views)
			{
				retval.Add(view.Name, view);
			}

			return retval;
		}

		#region IDescribable Members

		/// <summary>
		/// MemberwiseClone shares the column, trigger and table lists with the original, so adding
		/// to a list on the clone changes both.
		/// </summary>
		public IDescribable Clone()
		{
			return this.MemberwiseClone() as IDescribable;
		}

		#endregion
	}
}
