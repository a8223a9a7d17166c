/*
 * Describes one parameter of a database routine for the documentation: its name, its OLE DB and
 * native types, its direction and size, and the title, description and exclusion flag it has as an
 * IDescribable item. Until a title is set, the title is built from the name. ListToDictionary
 * indexes a list of parameters by name, and Clone gives the shallow copy that annotations are
 * applied to.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Xml.Serialization;
using Jaltetor.TechWriter.Common;

namespace Jaltetor.TechWriter.Database
{
    public class DatabaseParameter : IDescribable
    {
        private string mName;
        private DocBookFragment mDescription;
        private string mTitle;
        private bool mExclude;
        private OleDbType mDataType;
        private string mNativeType;
        private ParameterDirection mDirection;
        private long mSize;

        public DatabaseParameter()
        {
            // A new parameter starts with an empty description and the Input direction, which
            // stays unless something sets another.
            mDescription = new DocBookFragment();
            mDirection = ParameterDirection.Input;
        }

        public DatabaseParameter(string name) : this()
        {
            mName = name;
        }

        /// <summary>
        /// XmlSerializer skips Exclude, so a deserialized parameter starts with it false.
        /// </summary>
        [XmlIgnore]
        public bool Exclude
        {
            get { return mExclude; }
            set { mExclude = value; }
        }

        /// <summary>
        /// Gets and sets the name of the parameter; empty for a return value.
        /// </summary>
        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        public string Title
        {
            get
            {
                // Until a title is set, it is built from the name: a parameter named @Id gets
                // "Parameter: @Id". An empty name, as for a return value, still gives "Parameter:
                // ", and only a null name gives null. Setting the title back to null brings this
                // fallback back.
                if (mTitle == null)
                {
                    if (this.Name != null)
                    {
                        return "Parameter: " + Name;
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

        public ParameterDirection Direction
        {
            get { return mDirection; }
            set { mDirection = value; }
        }

        public long Size
        {
            get { return mSize; }
            set { mSize = value; }
        }

        public static Dictionary<String, DatabaseParameter> ListToDictionary(List<DatabaseParameter> parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            Dictionary<string, DatabaseParameter> retval =
                new Dictionary<string, DatabaseParameter>();

            foreach (DatabaseParameter parameter in parameters)
            {
                // Dictionary.Add throws ArgumentException on a repeated name and
                // ArgumentNullException on a null name; an empty name is accepted once.
                retval.Add(parameter.Name, parameter);
            }

            return retval;
        }

        #region IDescribable Members

        public IDescribable Clone()
        {
            // The copy shares the original's Description fragment until either of them is assigned
            // a new one.
            return this.MemberwiseClone() as IDescribable;
        }

        #endregion
    }
}
