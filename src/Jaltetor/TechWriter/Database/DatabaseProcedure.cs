/*
 * Models a stored procedure or function for documentation: its name, optional package and
 * overload, definition text, parameters, return value, description and remarks. Name combines the
 * procedure name with package and overload, and both Title and ListToDictionary build on that
 * combined name, so same-named procedures in different packages or overloads stay distinct.
 * Parameters serialize as repeated Parameter elements.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using Jaltetor.TechWriter.Common;

namespace Jaltetor.TechWriter.Database
{
	public class DatabaseProcedure : IDescribable
	{
		private string mOverload;
		public string Overload
		{
			get { return mOverload; }
			set { mOverload = value; }
		}

		private ProcedureType mProcedureType = ProcedureType.Procedure;
		public ProcedureType ProcedureType
		{
			get { return mProcedureType; }
			set { mProcedureType = value; }
		}

		private string mProcedureName;
		public string ProcedureName
		{
			get { return mProcedureName; }
			set { mProcedureName = value; }
		}

		private string mPackageName;
		public string PackageName
		{
			get { return mPackageName; }
			set { mPackageName = value; }
		}

		private string mDefinition;
		public string Definition
		{
			get { return mDefinition; }
			set { mDefinition = value; }
		}

		private string mTitle;
		public string Title
		{
			get
			{
				if (mTitle == null)
				{
					// With no explicit title the section is "Procedures" only for
					// ProcedureType.Procedure and "Functions" for every other type;
					// Content.FormatItemTitle combines it with the combined Name.
					return Content.FormatItemTitle(
						this.ProcedureType == ProcedureType.Procedure ? "Procedures" : "Functions", this.Name);
				}
				else
				{
					return mTitle;
				}
			}
			set { mTitle = value; }
		}

		[XmlIgnore]
		public bool Exclude
		{
			get
			{
				return mExclude;
			}
			set
			{
				mExclude = value;
			}
		}

		/// <summary>
		/// Defaults to a procedure with an empty parameter list and empty description and remarks,
		/// so none of these start null.
		/// </summary>
		public DatabaseProcedure()
		{
			mParameters = new List<DatabaseParameter>();
			mProcedureType = ProcedureType.Procedure;
			mDescription = new DocBookFragment();
			mRemarks = new DocBookFragment();
		}


		public DatabaseProcedure(string name) : this()
		{
			mProcedureName = name;
		}

		public DatabaseProcedure(string packageName, string procName) : this()
		{
			mProcedureName = procName;
			mPackageName = packageName;
			mProcedureType = ProcedureType.Procedure;
		}


		/// <summary>
		/// Appends a bracketed suffix for whichever of package and overload is set, e.g.
		/// ProcedureName "GetOrders", package "SALES", overload "2" gives "GetOrders [Package
		/// SALES, Overload 2]"; with neither set it is just ProcedureName. There is no setter.
		/// </summary>
		public string Name
		{
			get
			{
				if (this.mPackageName == null && this.mOverload == null)
				{
					return this.ProcedureName;
				}
				else if (this.mPackageName != null && this.mOverload == null)
				{
					return this.ProcedureName + " [Package " + this.mPackageName + "]";
				}
				else if (this.mPackageName == null && this.mOverload != null)
				{
					return this.ProcedureName + " [Overload " + this.mOverload + "]";
				}
				else
				{
					return this.ProcedureName + " [Package " + this.mPackageName +
						", Overload " + this.mOverload + "]";
				}
			}
		}

		private DocBookFragment mDescription;
		public DocBookFragment Description
		{
			get { return mDescription; }
			set { mDescription = value; }
		}

		private DocBookFragment mRemarks;
		public DocBookFragment Remarks
		{
			get { return mRemarks; }
			set { mRemarks = value; }
		}

		private List<DatabaseParameter> mParameters;
		/// <summary>
		/// XmlElement with no wrapper writes each parameter as its own Parameter element directly
		/// under the procedure.
		/// </summary>
		[XmlElement(typeof(DatabaseParameter), ElementName = "Parameter")]
		public List<DatabaseParameter> Parameters
		{
			get { return mParameters; }
			set { mParameters = value; }
		}

		private DatabaseParameter mReturnValue;
		public DatabaseParameter ReturnValue
		{
			get { return mReturnValue; }
			set { mReturnValue = value; }
		}

		private bool mExclude;

		/// <summary>
		/// Keyed on the combined Name; a repeated name makes Dictionary.Add throw
		/// ArgumentException.
		/// </summary>
		public static Dictionary<String, DatabaseProcedure> ListToDictionary(
			List<DatabaseProcedure> procedures)
		{
			if (procedures == null) throw new ArgumentNullException("procedures");

			Dictionary<string, DatabaseProcedure> retval = new Dictionary<string, DatabaseProcedure>();

			foreach (DatabaseProcedure proc in procedures)
			{
				retval.Add(proc.Name, proc);
			}

			return retval;
		}

		#region IDescribable Members

		/// <summary>
		/// Shallow copy: the clone shares the parameter list, return value and DocBook fragments
		/// with the original.
		/// </summary>
		public IDescribable Clone()
		{
			return this.MemberwiseClone() as IDescribable;
		}

		#endregion
	}
}
