/*
 * Reads the schema of an Access database through DAO and returns it as the program's table, view
 * and procedure objects. FindTables collects the non-system tables with their columns, validation
 * rules, indexes and relationships, then opens a second, OLE DB connection only to fill in column
 * precision and scale. FindViews and FindProcedures both walk the saved queries: a select query
 * with zero parameters becomes a view, and any other query becomes a procedure. FindViews links
 * view columns back to the tables in source.Tables, so its base-table links and inherited
 * precision depend on those table objects having been filled. Each public method opens its own
 * database through OpenDatabase and closes it in a finally block, and the private mapping methods
 * turn DAO type codes into OleDbType values and Access display names.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using Jaltetor.TechWriter.Common;
using System.Runtime.InteropServices;
using System.Data;
using Microsoft.Office.Interop.Access.Dao;

namespace Jaltetor.TechWriter.Database
{
    /// <summary>
    /// Only static methods and no fields, so calls share nothing but the AccessSource passed in;
    /// every public call opens and closes its own DAO database.
    /// </summary>
    public class Access2007Helper
    {
        // =================================================================
        //
        // F I N D   T A B L E S
        //
        // =================================================================

        public static List<DatabaseTable> FindTables(AccessSource source)
        {
            // These are declared outside the try so the finally block can close whatever was
            // opened before a failure.
            Microsoft.Office.Interop.Access.Dao.Database database = null;
            System.Data.OleDb.OleDbConnection connection = null;
            Dictionary<String, DatabaseColumn> columnDictionary = null;
            // Keyed by table name so the relationship and OLE DB passes can find tables by name;
            // being sorted, it also makes the returned list come out ordered by name under the
            // default string comparer.
            SortedDictionary<String, DatabaseTable> tableDictionary = new SortedDictionary<string, DatabaseTable>();

            try
            {
                database = OpenDatabase(source);

                // Find and create tables

                foreach (TableDef td in database.TableDefs)
                {
                    // Attributes is a bit mask, and any table carrying the system-object bit is
                    // left out entirely, including from the later relationship and precision
                    // passes.
                    if ((td.Attributes & (int)TableDefAttributeEnum.dbSystemObject) == 0)
                    {
                        DatabaseTable table = new DatabaseTable(td.Name);

                        // GetStringProperty returns null when the table has no Description
                        // property, so ParseComments may receive null.
                        source.ParseComments(Access2007Helper.GetStringProperty(td.Properties, "Description"), table);

                        table.RecordCount = td.RecordCount;

                        // A table-level validation rule becomes a constraint named after the
                        // table; a null or zero-length rule adds nothing.
                        String condition = td.ValidationRule;
                        if (condition != null && condition.Length > 0)
                        {
                            DatabaseConstraint constraint = new DatabaseConstraint(table.Name);
                            constraint.Condition = condition;
                            table.Constraints.Add(constraint);
                        }

                        // ... columns

                        foreach (Microsoft.Office.Interop.Access.Dao.Field column in td.Fields)
                        {
                            DatabaseColumn databaseColumn = new DatabaseColumn(column.Name);

                            databaseColumn.DataType = Access2007Helper.GetOleDbType(column.Type);
                            // The attributes and default value are passed so GetNativeType can
                            // tell AutoNumber from Long Integer, Hyperlink from Memo, and
                            // AutoReplication ID from Replication ID.
                            databaseColumn.NativeType = GetNativeType(column.Type, column.Attributes, column.DefaultValue as String);
                            databaseColumn.Size = column.Size;

                            source.ParseComments(Access2007Helper.GetStringProperty(column.Properties, "Description"), databaseColumn);

                            // DAO's Required flag is the inverse of nullability: Required true
                            // gives Nullable false.
                            databaseColumn.Nullable = !column.Required;

                            // GUID columns never get a DefaultValue here; every other type stores
                            // its DefaultValue converted to a string.
                            if (column.Type != (short) Microsoft.Office.Interop.Access.Dao.DataTypeEnum.dbGUID)
                            {
                                databaseColumn.DefaultValue = column.DefaultValue.ToString();
                            }
                            
                            table.Columns.Add(databaseColumn);

                            // A column validation rule is stored as a constraint named after the
                            // column, but it goes into the same table-level constraint list as the
                            // table rule.
                            condition = column.ValidationRule;
                            if (condition != null && condition.Length > 0)
                            {
                                DatabaseConstraint constraint = new DatabaseConstraint(databaseColumn.Name);
                                constraint.Condition = condition;
                                table.Constraints.Add(constraint);
                            }
                        }

                        // ... and indexes

                        columnDictionary = DatabaseColumn.ListToDictionary(table.Columns);

                        // Keys have the form "IsPrimaryKey|IsUnique|column", for example
                        // "True|True|ID"; the values are unused, and only the presence of a key
                        // matters.
                        Dictionary<String, String> indexDictionary = new Dictionary<String, String>();

                        foreach (Microsoft.Office.Interop.Access.Dao.Index index in td.Indexes)
                        {
                            DatabaseIndex databaseIndex = new DatabaseIndex(index.Name);

                            // Only an index named exactly "PrimaryKey" keeps its name; every other
                            // index name is blanked.
                            if (index.Name != "PrimaryKey")
                            {
                                databaseIndex.Name = "";
                            }

                            databaseIndex.IsUnique = index.Unique;
                            databaseIndex.IsClustered = index.Clustered;
                            databaseIndex.IsPrimaryKey = index.Primary;

                            foreach (Microsoft.Office.Interop.Access.Dao.Field field in (Microsoft.Office.Interop.Access.Dao.IndexFields) index.Fields)
                            {
                                databaseIndex.Columns.Add(field.Name);

                                // The column is marked as primary key before the duplicate check
                                // below, so it is marked even when this index is later dropped as
                                // a duplicate.
                                if (databaseIndex.IsPrimaryKey)
                                {
                                    DatabaseColumn column = columnDictionary[field.Name];
                                    column.PrimaryKey = true;
                                }
                            }

                            // A single-column index is skipped when an index with the same
                            // primary/unique flags on the same column was already kept. For
                            // example, after a primary key on ID records "True|True|ID", a second
                            // primary-key index on ID is dropped. A unique non-primary index on ID
                            // gives "False|True|ID" and is kept.
                            if (databaseIndex.Columns.Count <= 1 && indexDictionary.ContainsKey(databaseIndex.IsPrimaryKey + "|" + databaseIndex.IsUnique + "|" + databaseIndex.Columns[0]))
                            {
                                // Eliminate multiple indexes (ie duplicate unique/pk indexes) on the same column
                                continue;
                            }

                            // Inserting at position 0 puts the primary key index first in the
                            // table's list, ahead of indexes added earlier.
                            if (databaseIndex.IsPrimaryKey)
                            {
                                table.Indexes.Insert(0, databaseIndex);
                            }
                            else
                            {
                                table.Indexes.Add(databaseIndex);
                            }

                            // Only single-column indexes are remembered, so multi-column indexes
                            // are never treated as duplicates. Duplicates were skipped above, so
                            // this Add does not meet a key that is already present.
                            if (databaseIndex.Columns.Count == 1)
                            {
                                indexDictionary.Add(databaseIndex.IsPrimaryKey + "|" + databaseIndex.IsUnique + "|" + databaseIndex.Columns[0], null);
                            }
                        }
                        
                        tableDictionary.Add(table.Name, table);
                    }
                }


                // Relations

                foreach (Relation relation in database.Relations)
                {
                    // One DatabaseRelationship is created per field pair, so a relation joined on
                    // two fields produces two entries.
                    foreach (Microsoft.Office.Interop.Access.Dao.Field field in relation.Fields)
                    {
                        DatabaseRelationship rel = new DatabaseRelationship();

                        rel.ForeignTable = relation.ForeignTable;
                        rel.PrimaryTable = relation.Table;
                        rel.ForeignColumn = field.ForeignName;
                        rel.PrimaryColumn = field.Name;

                        // The relationship is kept only when both ends are among the collected
                        // tables, so relations that touch system tables are ignored.
                        if (tableDictionary.ContainsKey(rel.PrimaryTable) && tableDictionary.ContainsKey(rel.ForeignTable))
                        {
                            tableDictionary[rel.PrimaryTable].Relationships.Add(rel);

                            // A self-referencing relation is added once rather than twice to the
                            // same table.
                            if (rel.PrimaryTable != rel.ForeignTable)
                            {
                                tableDictionary[rel.ForeignTable].Relationships.Add(rel);
                            }
                        }
                    }
                }

                // --------------------------------------------------------------------------
                //
                // Open up OLEDB, thereby overcoming a bug with DAO, which cannot report
                // precision or scale correctly.
                //

                connection = new OleDbConnection( source.ConnectionString );
                // This connection uses source.ConnectionString, which is separate from the file
                // and credentials that OpenDatabase uses for DAO.
                connection.Open();

                // The Columns schema collection has one row per column of every table the provider
                // reports. Rows for tables not in tableDictionary, such as system tables, are
                // skipped below.
                DataTable schema = connection.GetSchema(OleDbMetaDataCollectionNames.Columns);
                DataColumn tableColumn = schema.Columns["TABLE_NAME"];
                DataColumn columnColumn = schema.Columns["COLUMN_NAME"];
                DataColumn precisionColumn = schema.Columns["NUMERIC_PRECISION"];
                DataColumn scaleColumn = schema.Columns["NUMERIC_SCALE"];

                String tableName = null;
                columnDictionary = null;

                foreach (DataRow row in schema.Rows)
                {
                    // The column ordinals are looked up once, above, and used to read each row's
                    // ItemArray by position.
                    String thisTableName = row.ItemArray[tableColumn.Ordinal] as String;
                    if (tableDictionary.ContainsKey(thisTableName))
                    {
                        DatabaseTable databaseTable = tableDictionary[thisTableName];
                        // The column dictionary is rebuilt only when the table name changes from
                        // the previous row. If a table's rows are not adjacent, it is simply
                        // rebuilt again, which gives the same result.
                        if (thisTableName != tableName)
                        {
                            columnDictionary = DatabaseColumn.ListToDictionary(databaseTable.Columns);
                            tableName = thisTableName;
                        }

                        String columnName = row.ItemArray[columnColumn.Ordinal] as String;
                        DatabaseColumn databaseColumn = columnDictionary[columnName];

                        // A DBNull precision or scale, as for text columns, leaves the value
                        // already on the column untouched.
                        if (row.ItemArray[precisionColumn.Ordinal] != System.DBNull.Value)
                        {
                            databaseColumn.Precision = Convert.ToInt32(row.ItemArray[precisionColumn.Ordinal]);
                        }

                        if( row.ItemArray[scaleColumn.Ordinal] != System.DBNull.Value )
                        {
                            databaseColumn.Scale = Convert.ToInt32(row.ItemArray[scaleColumn.Ordinal]);
                        }
                    }
                }

                // --------------------------------------------------------------------------

                //
                // Construct result
                //
                return new List<DatabaseTable>(tableDictionary.Values);
            }
            finally
            {
                // The finally block runs on success and on any exception, closing OLE DB first and
                // then DAO.
                if (connection != null)
                {
                    connection.Close();
                }

                if (database != null)
                {
                    database.Close();
                    database = null;
                }
            }
        }

        /// <summary>
        /// Reading a property that does not exist raises a COMException, which is turned into null;
        /// a value that is not a string also gives null through the as cast.
        /// </summary>
        private static String GetStringProperty(Microsoft.Office.Interop.Access.Dao.Properties properties, String name)
        {
            try
            {
                return properties[name].Value as String;
            }
            catch (COMException)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns 0 when the property is missing; a value that Convert.ToInt32 cannot handle still
        /// throws its own non-COM exception.
        /// </summary>
        private static Int32 GetIntegerProperty(Microsoft.Office.Interop.Access.Dao.Properties properties, String name)
        {
            try
            {
                return Convert.ToInt32(properties[name].Value);
                
            }
            catch (COMException)
            {
                return 0;
            }
        }

        /// <summary>
        /// There are two ways in: a workgroup security file with user credentials, or a plain open
        /// with an optional database password. Both open the file read-only and non-exclusive. The
        /// caller owns the returned Database and must close it.
        /// </summary>
        private static Microsoft.Office.Interop.Access.Dao.Database OpenDatabase(AccessSource source)
        {
            Microsoft.Office.Interop.Access.Dao.PrivDBEngine dbe = null;

            try
            {
                dbe = new Microsoft.Office.Interop.Access.Dao.PrivDBEngine();

                String password = "";

                // When a non-blank workgroup file is given, the engine is given the system
                // database, user and password before the first workspace opens the file, and
                // DatabasePassword is ignored on this path.
                if (source.WorkGroupFile != null &&
                    source.WorkGroupFile.Trim().Length > 0)
                {
                    //
                    // MUST set everything up properly
                    //
                    dbe.SystemDB = source.WorkGroupFile;
                    dbe.DefaultUser = source.UserName;
                    dbe.DefaultPassword = source.Password;
                    return dbe.Workspaces[0].OpenDatabase(source.AccessFile, false, true, String.Empty);
                }

                if( source.DatabasePassword != null &&
                    source.DatabasePassword.Trim().Length > 0 )
                {
                    // The password is passed through the DAO connect argument in the ";pwd=" form.
                    password = String.Format( ";pwd={0}", source.DatabasePassword );
                }

                return dbe.OpenDatabase(source.AccessFile, false, true, password);
            }
            catch (COMException comEx)
            {
                // This one COM error code is turned into a DataException carrying the message
                // shown; every other COMException is rethrown unchanged.
                if (comEx.ErrorCode == -2147221164)
                {
                    throw new DataException("The Access 2007 database engine does not appear to be installed.");
                }
                throw;
            }
            finally
            {
                // Only the local reference is cleared; the Database returned from the try block
                // stays open for the caller.
                dbe = null;
            }
        }

        /// <summary>
        /// Maps each of the four DAO parameter directions to the ADO.NET one, and throws a
        /// DataException for any other value instead of guessing.
        /// </summary>
        private static System.Data.ParameterDirection GetParameterDirection(Parameter parameter)
        {
            switch (parameter.Direction)
            {
                case (short)ParameterDirectionEnum.dbParamInput:
                    return System.Data.ParameterDirection.Input;

                case (short)ParameterDirectionEnum.dbParamInputOutput:
                    return System.Data.ParameterDirection.InputOutput;

                case (short)ParameterDirectionEnum.dbParamOutput:
                    return System.Data.ParameterDirection.Output;

                case (short)ParameterDirectionEnum.dbParamReturnValue:
                    return System.Data.ParameterDirection.ReturnValue;

                default:
                    throw new System.Data.DataException("Unexpected parameter direction");
            }
        }

        // =================================================================
        //
        // F I N D   V I E W S
        //
        // =================================================================

        public static List<DatabaseView> FindViews(AccessSource source)
        {
            Microsoft.Office.Interop.Access.Dao.Database database = null;

            // Built from source.Tables, so the views can only be linked to tables already held
            // there.
            Dictionary<String, DatabaseTable> tableDictionary = DatabaseTable.ListToDictionary(source.Tables);

            SortedDictionary<String, DatabaseView> viewDictionary = new SortedDictionary<string, DatabaseView>();

            try
            {
                database = OpenDatabase(source);

                foreach (QueryDef query in database.QueryDefs)
                {
                    // Queries whose names begin with "~sq" are skipped, and only select queries
                    // can become views; FindProcedures applies the same name filter.
                    if (!query.Name.StartsWith("~sq") &&
                        query.Type == (int)QueryDefTypeEnum.dbQSelect)
                    {
                        // -----------------------------------------------------------------
                        // The following code is a best attempt to determine whether this is an
                        // Access stored procedure or a plain old view, and to treat it as such.
                        //
                        // Parameters.Count will throw a COM exception when the view contains an
                        // embedded code expression (like a calculated column).  Though not confirmed,
                        // it may do this for lots of other reasons.  In this case it is treated
                        // like a parameterless stored procedure.
                        //

                        Int32 count = -1;
                        // count stays -1 when reading Parameters.Count throws. Such a query then
                        // fails the count == 0 test here, and FindProcedures picks it up as a
                        // procedure without listing any parameters.
                        try
                        {
                            count = query.Parameters.Count;
                        }
                        catch (COMException)
                        {
                        }

                        if (count == 0 )
                        {
                            DatabaseView view = new DatabaseView(query.Name);

                            String comment = Access2007Helper.GetStringProperty(query.Properties, "Description");

                            // The query's SQL text is stored as the view definition.
                            view.Definition = query.SQL;

                            //
                            // The the columns in the view
                            //

                            foreach (Microsoft.Office.Interop.Access.Dao.Field column in query.Fields)
                            {
                                DatabaseColumn databaseColumn = new DatabaseColumn(column.Name);

                                databaseColumn.DataType = Access2007Helper.GetOleDbType(column.Type);
                                // The column mapping repeats the table-column steps in FindTables,
                                // including skipping the default value for GUID columns.
                                databaseColumn.NativeType = GetNativeType(column.Type, column.Attributes, column.DefaultValue as String);
                                databaseColumn.Size = column.Size;

                                source.ParseComments(Access2007Helper.GetStringProperty(column.Properties, "Description"), databaseColumn);

                                databaseColumn.Nullable = !column.Required;

                                if (column.Type != (short)Microsoft.Office.Interop.Access.Dao.DataTypeEnum.dbGUID)
                                {
                                    databaseColumn.DefaultValue = column.DefaultValue.ToString();
                                }

                                view.Columns.Add(databaseColumn);

                                // Only columns whose source table is a known table get base-table
                                // information; other columns keep no base link.
                                if (tableDictionary.ContainsKey(column.SourceTable))
                                {
                                    //
                                    // Sweep up the columns in the base tables
                                    //

                                    databaseColumn.BaseTable = column.SourceTable;
                                    databaseColumn.BaseColumn = column.SourceField;

                                    // ... the list of tables that are involved in this view
                                    bool found = false;

                                    // Linear scans keep view.Tables free of duplicates when
                                    // several columns come from the same table.
                                    foreach (String tableName in view.Tables)
                                    {
                                        if (column.SourceTable == tableName)
                                        {
                                            found = true;
                                            break;
                                        }
                                    }

                                    if (!found)
                                    {
                                        view.Tables.Add(column.SourceTable);
                                    }

                                    // ... plus the vice versa
                                    DatabaseTable databaseTable = tableDictionary[column.SourceTable];

                                    bool exists = false;

                                    foreach (String viewName in databaseTable.Views)
                                    {
                                        if (view.Name == viewName)
                                        {
                                            exists = true;
                                            break;
                                        }
                                    }

                                    if (!exists)
                                    {
                                        databaseTable.Views.Add(view.Name);
                                    }

                                    // ... inherit precision and scale from column(s) of the base tables
                                    foreach (DatabaseColumn baseColumn in databaseTable.Columns)
                                    {
                                        if (baseColumn.Name == column.SourceField)
                                        {
                                            databaseColumn.Precision = baseColumn.Precision;
                                            databaseColumn.Scale = baseColumn.Scale;
                                            break;
                                        }
                                    }
                                }
                            }
                            

                            // The view's own Description is read before the columns but parsed
                            // only after they have all been added.
                            source.ParseComments(comment, view);

                            viewDictionary.Add(view.Name, view);
                        }
                    }
                }

                //
                // Construct result
                //
                return new List<DatabaseView>(viewDictionary.Values);
            }
            finally
            {
                if (database != null)
                {
                    database.Close();
                    database = null;
                }
            }
        }

        // =================================================================
        //
        // F I N D   P R O C E D U R E S
        //
        // =================================================================

        public static List<DatabaseProcedure> FindProcedures(AccessSource source)
        {
            Microsoft.Office.Interop.Access.Dao.Database database = null;

            SortedDictionary<String, DatabaseProcedure> procedureDictionary = new SortedDictionary<string, DatabaseProcedure>();

            try
            {
                database = OpenDatabase(source);

                // Every query not named "~sq..." is examined. Non-select queries always become
                // procedures, whatever their parameter count; select queries become procedures
                // when count is not 0.
                foreach (QueryDef query in database.QueryDefs)
                {
                    if (!query.Name.StartsWith("~sq"))
                    {
                        Int32 count = -1;
                        try
                        {
                            count = query.Parameters.Count;
                        }
                        catch (COMException)
                        {
                        }

                        // For example, a select query with 2 parameters or an action query with 0
                        // parameters becomes a procedure, but a select query with 0 parameters is
                        // left to FindViews.
                        if (query.Type != (int)QueryDefTypeEnum.dbQSelect || count != 0)
                        {
                            DatabaseProcedure procedure = new DatabaseProcedure(query.Name);

                            String comment = Access2007Helper.GetStringProperty(query.Properties, "Description");

                            procedure.Definition = query.SQL;

                            // Parameters are listed only for a positive count, so a query whose
                            // count read failed (-1) or is 0 has an empty parameter list.
                            if (count > 0)
                            {
                                //
                                // The the columns in the procedure
                                //

                                foreach (Microsoft.Office.Interop.Access.Dao.Parameter parameter in query.Parameters)
                                {
                                    DatabaseParameter databaseParameter = new DatabaseParameter(parameter.Name);

                                    databaseParameter.DataType = Access2007Helper.GetOleDbType(parameter.Type);
                                    // With attributes 0 and no default value, dbLong always maps
                                    // to "Long Integer", dbMemo to "Memo" and dbGUID to
                                    // "Replication ID".
                                    databaseParameter.NativeType = GetNativeType(parameter.Type, 0, null);
                                    databaseParameter.Direction = GetParameterDirection(parameter);

                                    source.ParseComments(Access2007Helper.GetStringProperty(parameter.Properties, "Description"), databaseParameter);

                                    procedure.Parameters.Add(databaseParameter);
                                }
                            }

                            source.ParseComments(comment, procedure);

                            procedureDictionary.Add(procedure.Name, procedure);
                        }
                    }
                }

                //
                // Construct result
                //
                return new List<DatabaseProcedure>(procedureDictionary.Values);
            }
            finally
            {
                if (database != null) 
                {
                    database.Close();
                    database = null;
                }
            }
        }

        /// <summary>
        /// Returns the Access display name for a DAO type code. Attribute bits split dbLong and
        /// dbMemo into two names each, the default value splits dbGUID, and any code not listed
        /// gives "Unknown".
        /// </summary>
        private static String GetNativeType(short type, int attributes, String defaultValue)
        {
            switch ((Microsoft.Office.Interop.Access.Dao.DataTypeEnum)type)
            {
                case Microsoft.Office.Interop.Access.Dao.DataTypeEnum.dbBoolean:
                    return "Yes/No";
                case Microsoft.Office.Interop.Access.Dao.DataTypeEnum.dbByte:
                    return "Byte";
                case Microsoft.Office.Interop.Access.Dao.DataTypeEnum.dbInteger:
                    return "Integer";
                case Microsoft.Office.Interop.Access.Dao.DataTypeEnum.dbLong:
                    // Only the auto-increment bit matters here: a dbLong field with it set is
                    // reported as "AutoNumber".
                    if ((attributes & (int)FieldAttributeEnum.dbAutoIncrField) == 0)
                    {
                        return "Long Integer";
                    }
                    return "AutoNumber";
                case Microsoft.Office.Interop.Access.Dao.DataTypeEnum.dbCurrency:
                    return "Currency";
                case Microsoft.Office.Interop.Access.Dao.DataTypeEnum.dbSingle:
                    return "Single";
                case Microsoft.Office.Interop.Access.Dao.DataTypeEnum.dbDouble:
                    return "Double";
                case Microsoft.Office.Interop.Access.Dao.DataTypeEnum.dbDate:
                    return "Date/Time";
                case Microsoft.Office.Interop.Access.Dao.DataTypeEnum.dbBinary:
                    return "Binary";
                case Microsoft.Office.Interop.Access.Dao.DataTypeEnum.dbText:
                    return "Text";
                case Microsoft.Office.Interop.Access.Dao.DataTypeEnum.dbLongBinary:
                    return "OLE Object";
                case Microsoft.Office.Interop.Access.Dao.DataTypeEnum.dbMemo:
                    // A memo field with the hyperlink attribute bit set is reported as
                    // "Hyperlink".
                    if ((attributes & (int)FieldAttributeEnum.dbHyperlinkField) == 0)
                    {
                        return "Memo";
                    }
                    return "Hyperlink";
                case Microsoft.Office.Interop.Access.Dao.DataTypeEnum.dbGUID:
                    // An exact, case-sensitive match on "GenGUID()" is required; a null or other
                    // default gives "Replication ID".
                    if (defaultValue == "GenGUID()")
                    {
                        return "AutoReplication ID";
                    }
                    return "Replication ID";

                // Access 2007
                case Microsoft.Office.Interop.Access.Dao.DataTypeEnum.dbBigInt:
                    return "Big Integer";
                case Microsoft.Office.Interop.Access.Dao.DataTypeEnum.dbVarBinary:
                    return "VarBinary";
                case Microsoft.Office.Interop.Access.Dao.DataTypeEnum.dbChar:
                    return "Char";
                case Microsoft.Office.Interop.Access.Dao.DataTypeEnum.dbNumeric:
                    return "Numeric";
                case Microsoft.Office.Interop.Access.Dao.DataTypeEnum.dbDecimal:
                    return "Decimal";
                case Microsoft.Office.Interop.Access.Dao.DataTypeEnum.dbFloat:
                    return "Float";
                case Microsoft.Office.Interop.Access.Dao.DataTypeEnum.dbTime:
                    return "Time";
                case Microsoft.Office.Interop.Access.Dao.DataTypeEnum.dbTimeStamp:
                    return "Time Stamp";
                case Microsoft.Office.Interop.Access.Dao.DataTypeEnum.dbAttachment:
                    return "Attachment";
                case Microsoft.Office.Interop.Access.Dao.DataTypeEnum.dbComplexByte:
                    return "Complex Byte";
                case Microsoft.Office.Interop.Access.Dao.DataTypeEnum.dbComplexInteger:
                    return "Complex Integer";
                case Microsoft.Office.Interop.Access.Dao.DataTypeEnum.dbComplexLong:
                    return "Complex Long";
                case Microsoft.Office.Interop.Access.Dao.DataTypeEnum.dbComplexSingle:
                    return "Complex Single";
                case Microsoft.Office.Interop.Access.Dao.DataTypeEnum.dbComplexDouble:
                    return "Complex Double";
                case Microsoft.Office.Interop.Access.Dao.DataTypeEnum.dbComplexGUID:
                    return "Complex GUID";
                case Microsoft.Office.Interop.Access.Dao.DataTypeEnum.dbComplexDecimal:
                    return "Complex Decimal";
                case Microsoft.Office.Interop.Access.Dao.DataTypeEnum.dbComplexText:
                    return "Complex Text";

                default:
                    return "Unknown";
            }
            
        }

        /// <summary>
        /// Maps a DAO type code to the OleDbType stored as the DataType of columns and parameters;
        /// unlisted codes give OleDbType.IUnknown.
        /// </summary>
        private static OleDbType GetOleDbType(short type)
        {
            switch (type)
            {
                case (short)DataTypeEnum.dbBoolean:
                    return OleDbType.Boolean;

                case (short)DataTypeEnum.dbByte:
                    return OleDbType.UnsignedTinyInt;

                case (short)DataTypeEnum.dbInteger:
                    return OleDbType.SmallInt;

                case (short)DataTypeEnum.dbLong:
                    return OleDbType.Integer;

                case (short)DataTypeEnum.dbCurrency:
                    return OleDbType.Currency;

                case (short)DataTypeEnum.dbSingle:
                    return OleDbType.Single;

                case (short)DataTypeEnum.dbDouble:
                    return OleDbType.Double;
                 
                case (short)DataTypeEnum.dbDate:
                    return OleDbType.Date;

                case (short)DataTypeEnum.dbBinary:
                    // dbBinary and dbVarBinary both map to VarBinary, so the two are told apart
                    // only by the native type name.
                    return OleDbType.VarBinary;

                case (short)DataTypeEnum.dbText:
                    return OleDbType.VarWChar;

                case (short)DataTypeEnum.dbLongBinary:
                    return OleDbType.LongVarBinary;

                case (short)DataTypeEnum.dbMemo:
                    return OleDbType.LongVarWChar;

                case (short)DataTypeEnum.dbGUID:
                    return OleDbType.Guid;

                // Access 2007
                case (short)DataTypeEnum.dbBigInt:
                    return OleDbType.BigInt;

                case (short)DataTypeEnum.dbVarBinary:
                    return OleDbType.VarBinary;

                case (short)DataTypeEnum.dbChar:
                    return OleDbType.Char;

                case (short)DataTypeEnum.dbNumeric:
                    return OleDbType.Numeric;

                case (short)DataTypeEnum.dbDecimal:
                    return OleDbType.Decimal;

                case (short)DataTypeEnum.dbFloat:
                    // dbFloat maps to Single, the same OleDbType as dbSingle and dbComplexSingle.
                    return OleDbType.Single;

                case (short)DataTypeEnum.dbTime:
                    return OleDbType.DBTime;

                case (short)DataTypeEnum.dbTimeStamp:
                    return OleDbType.DBTimeStamp;

                case (short)DataTypeEnum.dbAttachment:
                    // Attachments map to LongVarBinary, the same as OLE Object fields.
                    return OleDbType.LongVarBinary;

                case (short)DataTypeEnum.dbComplexByte:
                    // Each complex type maps to the OleDbType of its element type, for example
                    // dbComplexLong to Integer, the same as dbLong.
                    return OleDbType.UnsignedTinyInt;

                case (short)DataTypeEnum.dbComplexInteger:
                    return OleDbType.SmallInt;

                case (short)DataTypeEnum.dbComplexLong:
                    return OleDbType.Integer;

                case (short)DataTypeEnum.dbComplexSingle:
                    return OleDbType.Single;

                case (short)DataTypeEnum.dbComplexDouble:
                    return OleDbType.Double;

                case (short)DataTypeEnum.dbComplexGUID:
                    return OleDbType.Guid;

                case (short)DataTypeEnum.dbComplexDecimal:
                    return OleDbType.Decimal;

                case (short)DataTypeEnum.dbComplexText:
                    return OleDbType.VarWChar;

                default:
                    return OleDbType.IUnknown;
            }
        }
    }
}
