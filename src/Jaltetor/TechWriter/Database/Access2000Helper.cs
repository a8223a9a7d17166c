using Jaltetor.TechWriter.Common;

namespace Jaltetor.TechWriter.Database
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.OleDb;

    /// <summary>
    ///   Provides helper methods for using Microsoft Access 2000 sources.
    /// </summary>
    public class Access2000Helper
    {
        /// <summary>
        ///   Compiles a list of tables based on the specified source.
        /// </summary>
        /// <param name="source">
        ///   The source to use to create this instance.
        /// </param>
        /// <returns>
        ///   A <see cref="List{T}" /> that contains information about the
        ///   user tables in the specified data source.
        /// </returns>
        public static List<DatabaseTable> FindTables(AccessSource source)
        {
            // define objects used by methods
            dao.Database database = null;
            OleDbConnection connection = null;
            Dictionary<string, DatabaseColumn> columnDictionary = null;
            // A SortedDictionary keyed by name, so the returned list is ordered by the default
            // string comparer rather than in DAO order.
            SortedDictionary<string, DatabaseTable> tables = new SortedDictionary<string, DatabaseTable>();

            try
            {
                // open the database
                database = OpenDatabase(source);

                // cycle through the table definitions
                foreach (dao.TableDef t in database.TableDefs)
                {
                    // ignore system tables and make sure the collection exists
                    if ((t.Attributes & (int) dao.TableDefAttributeEnum.dbSystemObject) == 0)
                    {
                        // create a new database table
                        DatabaseTable table = new DatabaseTable(t.Name);
                        // ParseComments receives null when the table has no Description property.
                        source.ParseComments(GetStringProperty(t.Properties, "Description"), table);
                        table.RecordCount = t.RecordCount;

                        // check for a table validation rule
                        string rule = t.ValidationRule;
                        // An empty or missing rule adds no constraint. A table-level constraint is
                        // named after the table.
                        if ((rule != null) && (rule.Length > 0))
                        {
                            // create a table constraint
                            DatabaseConstraint constraint = new DatabaseConstraint(table.Name);
                            constraint.Condition = rule;

                            // add the constraint to the table
                            table.Constraints.Add(constraint);
                        }

                        foreach (dao.Field fd in t.Fields)
                        {
                            // get the name of the column
                            DatabaseColumn column = new DatabaseColumn(fd.Name);
                            column.DataType = GetOleDbType(fd.Type);
                            // A default value that is not a string arrives as null, which only
                            // matters for the GUID check in GetNativeType.
                            column.NativeType = GetNativeType(fd.Type, fd.Attributes, fd.DefaultValue as string);
                            column.Size = fd.Size;
                            source.ParseComments(GetStringProperty(fd.Properties, "Description"), column);
                            column.Nullable = !fd.Required;
                            // GUID fields never have their default copied, so DefaultValue keeps
                            // its initial value for them.
                            if (fd.Type != (short) dao.DataTypeEnum.dbGUID)
                            {
                                column.DefaultValue = fd.DefaultValue.ToString();
                            }

                            // add the column to the table
                            table.Columns.Add(column);


                            // check for a column validation rule
                            rule = fd.ValidationRule;
                            if ((rule != null) && (rule.Length > 0))
                            {
                                // create a column constraint
                                DatabaseConstraint constraint = new DatabaseConstraint(column.Name);
                                // A column rule is stored in the table's constraint list, named
                                // after the column, alongside any table-level rule.
                                constraint.Condition = rule;

                                // add the constraint to the table
                                table.Constraints.Add(constraint);
                            }
                        }

                        // create the column dictionary
                        columnDictionary = DatabaseColumn.ListToDictionary(table.Columns);

                        // dictionary to eliminate duplicate indices that name doesn't identify
                        Dictionary<string, string> indexDictionary = new Dictionary<string, string>();

                        // cycle through the indexes
                        foreach (dao.Index i in t.Indexes)
                        {
                            // create the new index
                            DatabaseIndex index = new DatabaseIndex(i.Name);
                            // Only the index named "PrimaryKey" keeps its name; every other index
                            // gets an empty name.
                            if (i.Name != "PrimaryKey")
                            {
                                index.Name = "";
                            }

                            // store the updated flag
                            index.IsUnique = i.Unique;
                            index.IsClustered = i.Clustered;
                            index.IsPrimaryKey = i.Primary;

                            // grab columns names
                            foreach (dao.Field c in (dao.IndexFields) i.Fields)
                            {
                                index.Columns.Add(c.Name);

                                // set primary key in column
                                if (index.IsPrimaryKey)
                                {
                                    // This relies on every field already being in
                                    // columnDictionary, which is rebuilt from this table's columns
                                    // after the field loop. That is why indexes are read after
                                    // fields.
                                    DatabaseColumn column = columnDictionary[c.Name];
                                    column.PrimaryKey = true;
                                }
                            }

                            // index already exists
                            if ((index.Columns.Count <= 1) &&
                                indexDictionary.ContainsKey(
                                    Convert.ToString(index.IsPrimaryKey) + "|" +
                                    Convert.ToString(index.IsUnique) + "|" + index.Columns[0]))
                            {
                                // A single-column index is skipped when one with the same primary
                                // flag, unique flag and column was already added, e.g. key
                                // "False|True|CustomerID". Multi-column indexes are never skipped.
                                continue;
                            }
                                // add index to table
                            else
                            {
                                // make sure that the primary key is always
                                // at the start of the collection of indices
                                if (index.IsPrimaryKey)
                                {
                                    // Inserting at position 0 puts the primary key first whatever
                                    // order DAO enumerates the indexes in.
                                    table.Indexes.Insert(0, index);
                                }
                                else
                                {
                                    table.Indexes.Add(index);
                                }

                                // 1-column indices go in dictionary
                                if (index.Columns.Count == 1)
                                {
                                    // Only single-column indexes are recorded, in the same
                                    // "primary|unique|column" form as the lookup above, so every
                                    // multi-column index reaches the table.
                                    indexDictionary.Add(
                                        Convert.ToString(index.IsPrimaryKey) + "|" +
                                        Convert.ToString(index.IsUnique) + "|" + index.Columns[0], null);
                                }
                            }
                        }

                        // add the table to the sorted list
                        tables.Add(table.Name, table);
                    }
                }

                // cycle through the relations
                foreach (dao.Relation r in database.Relations)
                {
                    // One DatabaseRelationship is made per field pair, so a relation over two
                    // fields gives two entries. Relations that touch a table not gathered above,
                    // such as a system table, are dropped.
                    foreach (dao.Field fd in r.Fields)
                    {
                        // create the database relationship and populate it
                        DatabaseRelationship relationship = new DatabaseRelationship();
                        relationship.ForeignTable = r.ForeignTable;
                        relationship.PrimaryTable = r.Table;
                        relationship.ForeignColumn = fd.ForeignName;
                        relationship.PrimaryColumn = fd.Name;

                        // add the relationship to the table
                        if (tables.ContainsKey(relationship.PrimaryTable) &&
                            tables.ContainsKey(relationship.ForeignTable))
                        {
                            // always add primary relationship
                            tables[relationship.PrimaryTable].Relationships.Add(relationship);

                            // add to foreign table if not a self-reference
                            if (relationship.PrimaryTable != relationship.ForeignTable)
                            {
                                // A self-referencing relationship is added once, not twice, to the
                                // same table's list.
                                tables[relationship.ForeignTable].Relationships.Add(relationship);
                            }
                        }
                    }
                }

                // open the OLE DB connection
                connection = new OleDbConnection(source.ConnectionString);
                // This connection is used only to fill precision and scale, which DAO does not
                // supply here. It is opened after the DAO pass so the tables dictionary is
                // complete for lookups.
                connection.Open();

                // get the schema for column definitions
                DataTable schema = connection.GetSchema(OleDbMetaDataCollectionNames.Columns);
                DataColumn tableColumn = schema.Columns["TABLE_NAME"];
                DataColumn columnColumn = schema.Columns["COLUMN_NAME"];
                DataColumn precisionColumn = schema.Columns["NUMERIC_PRECISION"];
                DataColumn scaleColumn = schema.Columns["NUMERIC_SCALE"];
                string currentTableName = null;
                columnDictionary = null;

                // The column dictionary is rebuilt whenever the table name changes between rows.
                // Rows for one table that are not contiguous cost extra rebuilds but still resolve
                // correctly.
                foreach (DataRow row in schema.Rows)
                {
                    string tableName = row.ItemArray[tableColumn.Ordinal] as string;
                    // Rows for system tables, or for any table not gathered above, are ignored.
                    if (tables.ContainsKey(tableName))
                    {
                        DatabaseTable currentTable = tables[tableName];
                        
                        // update column dictionary if necessary
                        if (tableName != currentTableName)
                        {
                            columnDictionary = DatabaseColumn.ListToDictionary(currentTable.Columns);
                            currentTableName = tableName;
                        }

                        // grab the column
                        string currentColumnName = row.ItemArray[columnColumn.Ordinal] as string;
                        // Every column listed by the schema for a gathered table must exist in
                        // that table's column list; the dictionary indexer throws otherwise.
                        DatabaseColumn currentColumn = columnDictionary[currentColumnName];

                        // update the precision and scale as available
                        if (row.ItemArray[precisionColumn.Ordinal] != DBNull.Value)
                        {
                            currentColumn.Precision = Convert.ToInt32(row.ItemArray[precisionColumn.Ordinal]);
                        }
                        if (row.ItemArray[scaleColumn.Ordinal] != DBNull.Value)
                        {
                            currentColumn.Scale = Convert.ToInt32(row.ItemArray[scaleColumn.Ordinal]);
                        }
                    }
                }

                // return the list of tables
                return new List<DatabaseTable>(tables.Values);
            }
            finally
            {
                // always close the connection
                if (connection != null)
                {
                    // This runs even when the DAO pass throws before the connection exists, hence
                    // the null check.
                    connection.Close();
                }

                // always close the database
                if (database != null)
                {
                    // close and release the reference
                    database.Close();
                    // This only clears the local reference after Close.
                    database = null;
                }
            }
        }

        /// <summary>
        ///   Opens the specified Microsoft Access database.
        /// </summary>
        /// <param name="source">
        ///   The source to open.
        /// </param>
        /// <returns>
        ///   A reference to the newly opened workspace.
        /// </returns>
        private static dao.Database OpenDatabase(AccessSource source)
        {
            // store the DAO engine
            dao.PrivDBEngine engine = null;

            try
            {
                // create the engine
                engine = new dao.PrivDBEngineClass();

                // check for a workgroup file
                if ((source.WorkGroupFile != null) && (source.WorkGroupFile.Trim().Length > 0))
                {
                    // change the SystemDB property to set the workgroup file
                    engine.SystemDB = source.WorkGroupFile;
                    engine.DefaultUser = source.UserName;
                    engine.DefaultPassword = source.Password;

                    // return the database using the first workspace
                    return engine.Workspaces[0].OpenDatabase(source.AccessFile, false, true, string.Empty);
                }

                string connectionString = "";
                if ((source.DatabasePassword != null) && (source.DatabasePassword.Trim().Length > 0))
                {
                    // The connect string carries only the database password, e.g. ";pwd=secret". A
                    // password that is null, empty or only whitespace gives an empty connect
                    // string.
                    connectionString = string.Format(";pwd={0}", source.DatabasePassword);
                }

                return engine.OpenDatabase(source.AccessFile, false, true, connectionString);
            }
                // convert invalid cast exceptions to COM exceptions
            catch (InvalidCastException exception)
            {
                // Callers need only handle COMException; the cast failure is kept as the inner
                // exception.
                throw new System.Runtime.InteropServices.COMException(exception.Message, exception);
            }
            finally
            {
                // release resources
                engine = null;
            }
        }

        /// <summary>
        ///   Gets a string representation of the specified property.
        /// </summary>
        /// <param name="properties">
        ///   A collection of properties to retrieve from.
        /// </param>
        /// <param name="name">
        ///   The name of the property to retrieve.
        /// </param>
        /// <returns>
        ///   The property specified by the <paramref name="name" /> as a string, or
        ///   <b>null</b> if the property cannot be found.
        /// </returns>
        private static string GetStringProperty(dao.Properties properties, string name)
        {
            try
            {
                // A missing property surfaces as a COMException and yields null, as does a value
                // that is not a string.
                return properties[name].Value as string;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                return null;
            }
        }

        /// <summary>
        ///   Gets an integer representation of the specified property.
        /// </summary>
        /// <param name="properties">
        ///   A collection of properties to retrieve from.
        /// </param>
        /// <param name="name">
        ///   The name of the property to retrieve.
        /// </param>
        /// <returns>
        ///   The property specified by the <paramref name="name" /> as an integer,
        ///   or <b>0</b> if the property cannot be found.
        /// </returns>
        private static int GetIntegerProperty(dao.Properties properties, string name)
        {
            try
            {
                // A property whose value is null converts to 0, the same as a missing property.
                return Convert.ToInt32(properties[name].Value);
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                return 0;
            }
        }

        /// <summary>
        ///   Gets the parameter direction of the specified DAO parameter.
        /// </summary>
        /// <param name="parameter">
        ///   The DAO parameter to retrieve the direction from.
        /// </param>
        /// <returns>
        ///   The ADO.NET representation of the parameter direction.
        /// </returns>
        private static ParameterDirection GetParameterDirection(dao.Parameter parameter)
        {
            switch (parameter.Direction)
            {
                case (int) dao.ParameterDirectionEnum.dbParamInput:
                    return ParameterDirection.Input;
                case (int) dao.ParameterDirectionEnum.dbParamInputOutput:
                    return ParameterDirection.InputOutput;
                case (int) dao.ParameterDirectionEnum.dbParamOutput:
                    return ParameterDirection.Output;
                case (int) dao.ParameterDirectionEnum.dbParamReturnValue:
                    return ParameterDirection.ReturnValue;
                default:
                    // Any direction outside the four mapped values throws, which aborts
                    // FindProcedures for the whole database.
                    throw new DataException("Unexpected parameter direction");
            }
        }

        /// <summary>
        ///   Compiles a list of views based on the specified source.
        /// </summary>
        /// <param name="source">
        ///   The source to use to create this instance.
        /// </param>
        /// <returns>
        ///   A <see cref="List{T}" /> that contains information about the
        ///   user-defined queries in the specified data source.
        /// </returns>
        public static List<DatabaseView> FindViews(AccessSource source)
        {
            // define objects used by methods
            dao.Database database = null;
            // Views only link to tables already in source.Tables. Base table, base column,
            // precision and scale all come from there, so with an empty list no view column gets
            // them.
            Dictionary<string, DatabaseTable> tables = DatabaseTable.ListToDictionary(source.Tables);
            // Views are returned sorted by name, like tables.
            SortedDictionary<string, DatabaseView> views = new SortedDictionary<string, DatabaseView>();

            try
            {
                // open the database
                database = OpenDatabase(source);

                // cycle through the query definitions
                foreach (dao.QueryDef q in database.QueryDefs)
                {
                    // ignore system queries and other types of queries
                    if (!q.Name.StartsWith("~sq") && (q.Type == (int) dao.QueryDefTypeEnum.dbQSelect))
                    {
                        // get the parameter count
                        int parameterCount = -1;
                        // When Parameters cannot be read, parameterCount stays -1. Since -1 is not
                        // 0, such a query is never treated as a view.
                        try
                        {
                            parameterCount = q.Parameters.Count;
                        }
                        catch (System.Runtime.InteropServices.COMException)
                        {
                            // swallow this exception if we can't understand
                            // its message. swallowing a "foreign" exception
                            // is NOT pretty...
                        }

                        // no parameters = a view
                        if (parameterCount == 0)
                        {
                            // get the view and description
                            DatabaseView view = new DatabaseView(q.Name);
                            string description = GetStringProperty(q.Properties, "Description");
                            // The description is read here but parsed only after the columns are
                            // added.
                            view.Definition = q.SQL;

                            // cycle through fields
                            foreach (dao.Field fd in q.Fields)
                            {
                                // get and populate the column
                                DatabaseColumn column = new DatabaseColumn(fd.Name);
                                column.DataType = GetOleDbType(fd.Type);
                                column.NativeType = GetNativeType(fd.Type, fd.Attributes, fd.DefaultValue as string);
                                column.Size = fd.Size;
                                source.ParseComments(GetStringProperty(fd.Properties, "Description"), column);
                                column.Nullable = !fd.Required;
                                // As for tables, GUID fields never have their default copied into
                                // the view column.
                                if (fd.Type != (short) dao.DataTypeEnum.dbGUID)
                                {
                                    column.DefaultValue = fd.DefaultValue.ToString();
                                }

                                // add column via properties
                                view.Columns.Add(column);

                                // amend column with base columns if possible
                                if (tables.ContainsKey(fd.SourceTable))
                                {
                                    // populate the column
                                    column.BaseTable = fd.SourceTable;
                                    // Only fields whose source table is a known table get base
                                    // information. Others keep no BaseTable or BaseColumn.
                                    column.BaseColumn = fd.SourceField;

                                    // add table to view collection
                                    bool viewTableRequired = true;
                                    // This linear scan keeps view.Tables free of duplicates when
                                    // several fields come from one table.
                                    foreach (string existingTable in view.Tables)
                                    {
                                        if (fd.SourceTable == existingTable)
                                        {
                                            viewTableRequired = false;
                                            break;
                                        }
                                    }
                                    if (viewTableRequired)
                                    {
                                        view.Tables.Add(fd.SourceTable);
                                    }

                                    // add view to table definition
                                    bool tableViewRequired = true;
                                    {
                                        DatabaseTable table = tables[fd.SourceTable];
                                        // This keeps table.Views free of duplicates when several
                                        // fields of one view come from this table.
                                        foreach (string existingView in table.Views)
                                        {
                                            if (view.Name == existingView)
                                            {
                                                tableViewRequired = false;
                                                break;
                                            }
                                        }
                                        if (tableViewRequired)
                                        {
                                            table.Views.Add(view.Name);
                                        }

                                        // populate precision and scale
                                        foreach (DatabaseColumn existingColumn in table.Columns)
                                        {
                                            // The first column with the source field's name
                                            // supplies precision and scale. With no match they
                                            // keep their defaults.
                                            if (existingColumn.Name == fd.SourceField)
                                            {
                                                column.Precision = existingColumn.Precision;
                                                column.Scale = existingColumn.Scale;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            // set the description
                            source.ParseComments(description, view);

                            // add the view to the dictionary
                            views.Add(view.Name, view);
                        }
                    }
                }

                // return the list
                return new List<DatabaseView>(views.Values);
            }
            finally
            {
                // always close the database
                if (database != null)
                {
                    // close and release the reference
                    database.Close();
                    // This only clears the local reference after Close.
                    database = null;
                }
            }
        }

        /// <summary>
        ///   Compiles a list of procedures based on the specified source.
        /// </summary>
        /// <param name="source">
        ///   The source to use to create the procedures.
        /// </param>
        /// <returns>
        ///   A <see cref="List{T}" /> that contains information about the
        ///   parameter queries in the specified data source.
        /// </returns>
        public static List<DatabaseProcedure> FindProcedures(AccessSource source)
        {
            // define objects used by methods
            dao.Database database = null;
            // Procedures are returned sorted by name.
            SortedDictionary<string, DatabaseProcedure> procedures = new SortedDictionary<string, DatabaseProcedure>();

            try
            {
                // open the database
                database = OpenDatabase(source);

                // cycle through the query definitions
                foreach (dao.QueryDef q in database.QueryDefs)
                {
                    // ignore system queries
                    if (!q.Name.StartsWith("~sq"))
                    {
                        // get the parameter count
                        int parameterCount = -1;
                        // A count left at -1 makes the query a procedure, because -1 is not 0. The
                        // "> 0" test below then skips its parameter loop, so it is listed with no
                        // parameters.
                        try
                        {
                            parameterCount = q.Parameters.Count;
                        }
                        catch (System.Runtime.InteropServices.COMException)
                        {
                            // swallow this exception if we can't understand
                            // its message. swallowing a "foreign" exception
                            // is NOT pretty...
                        }

                        // non-select query or parameters = a procedure
                        if ((q.Type != (int) dao.QueryDefTypeEnum.dbQSelect) || (parameterCount != 0))
                        {
                            // get the procedure and description
                            DatabaseProcedure procedure = new DatabaseProcedure(q.Name);
                            string description = GetStringProperty(q.Properties, "Description");
                            procedure.Definition = q.SQL;

                            // cycle through the parameters if necessary
                            if (parameterCount > 0)
                            {
                                foreach (dao.Parameter p in q.Parameters)
                                {
                                    DatabaseParameter parameter = new DatabaseParameter(p.Name);
                                    parameter.DataType = GetOleDbType(p.Type);
                                    // Parameters have no field attributes or default value, so 0
                                    // and null are passed. A Long parameter therefore always maps
                                    // to "Long Integer" and a GUID parameter to "Replication ID".
                                    parameter.NativeType = GetNativeType(p.Type, 0, null);
                                    parameter.Direction = GetParameterDirection(p);
                                    source.ParseComments(GetStringProperty(p.Properties, "Description"), parameter);
                                    procedure.Parameters.Add(parameter);
                                }
                            }

                            // set the description
                            source.ParseComments(description, procedure);

                            // add the procedure to the dictionary
                            procedures.Add(procedure.Name, procedure);
                        }
                    }
                }

                // return the list
                return new List<DatabaseProcedure>(procedures.Values);
            }
            finally
            {
                // always close the database
                if (database != null)
                {
                    // close and release the reference
                    database.Close();
                    // This only clears the local reference after Close.
                    database = null;
                }
            }
        }

        /// <summary>
        /// Returns the type name as Access shows it. Attributes separate AutoNumber from Long
        /// Integer and Hyperlink from Memo. The default value separates the two GUID kinds.
        /// Unmapped codes give "Unknown".
        /// </summary>
        private static string GetNativeType(short type, int attributes, string defaultValue)
        {
            switch ((dao.DataTypeEnum) type)
            {
                case dao.DataTypeEnum.dbBoolean:
                    return "Yes/No";
                case dao.DataTypeEnum.dbByte:
                    return "Byte";
                case dao.DataTypeEnum.dbInteger:
                    return "Integer";
                case dao.DataTypeEnum.dbLong:
                    if ((attributes & (int) dao.FieldAttributeEnum.dbAutoIncrField) == 0)
                    {
                        return "Long Integer";
                    }

                    return "AutoNumber";
                case dao.DataTypeEnum.dbCurrency:
                    return "Currency";
                case dao.DataTypeEnum.dbSingle:
                    return "Single";
                case dao.DataTypeEnum.dbDouble:
                    return "Double";
                case dao.DataTypeEnum.dbDate:
                    return "Date/Time";
                case dao.DataTypeEnum.dbBinary:
                    return "Binary";
                case dao.DataTypeEnum.dbText:
                    return "Text";
                case dao.DataTypeEnum.dbLongBinary:
                    return "OLE Object";
                case dao.DataTypeEnum.dbMemo:
                    if ((attributes & (int) dao.FieldAttributeEnum.dbHyperlinkField) == 0)
                    {
                        return "Memo";
                    }

                    return "Hyperlink";

                case dao.DataTypeEnum.dbGUID:
                    // This is an exact, case-sensitive match. Any other default, or a default that
                    // is not a string (passed as null), gives "Replication ID".
                    if (defaultValue == "GenGUID()")
                    {
                        return "AutoReplication ID";
                    }

                    return "Replication ID";

                case dao.DataTypeEnum.dbBigInt:
                    return "Big Integer";
                case dao.DataTypeEnum.dbVarBinary:
                    return "VarBinary";
                case dao.DataTypeEnum.dbChar:
                    return "Char";
                case dao.DataTypeEnum.dbNumeric:
                    return "Numeric";
                case dao.DataTypeEnum.dbDecimal:
                    return "Decimal";
                case dao.DataTypeEnum.dbFloat:
                    return "Float";
                case dao.DataTypeEnum.dbTime:
                    return "Time";
                case dao.DataTypeEnum.dbTimeStamp:
                    return "Time Stamp";
                default:
                    return "Unknown";
            }
        }

        /// <summary>
        /// dbBinary and dbVarBinary both map to VarBinary, and dbFloat maps to Single. Text and
        /// Memo map to the Unicode types. Unmapped codes give IUnknown.
        /// </summary>
        private static OleDbType GetOleDbType(short type)
        {
            switch ((dao.DataTypeEnum) type)
            {
                case dao.DataTypeEnum.dbBoolean:
                    return OleDbType.Boolean;
                case dao.DataTypeEnum.dbByte:
                    return OleDbType.UnsignedTinyInt;
                case dao.DataTypeEnum.dbInteger:
                    return OleDbType.SmallInt;
                case dao.DataTypeEnum.dbLong:
                    return OleDbType.Integer;
                case dao.DataTypeEnum.dbCurrency:
                    return OleDbType.Currency;
                case dao.DataTypeEnum.dbSingle:
                    return OleDbType.Single;
                case dao.DataTypeEnum.dbDouble:
                    return OleDbType.Double;
                case dao.DataTypeEnum.dbDate:
                    return OleDbType.Date;
                case dao.DataTypeEnum.dbBinary:
                    return OleDbType.VarBinary;
                case dao.DataTypeEnum.dbText:
                    return OleDbType.VarWChar;
                case dao.DataTypeEnum.dbLongBinary:
                    return OleDbType.LongVarBinary;
                case dao.DataTypeEnum.dbMemo:
                    return OleDbType.LongVarWChar;
                case dao.DataTypeEnum.dbGUID:
                    return OleDbType.Guid;
                case dao.DataTypeEnum.dbBigInt:
                    return OleDbType.BigInt;
                case dao.DataTypeEnum.dbVarBinary:
                    return OleDbType.VarBinary;
                case dao.DataTypeEnum.dbChar:
                    return OleDbType.Char;
                case dao.DataTypeEnum.dbNumeric:
                    return OleDbType.Numeric;
                case dao.DataTypeEnum.dbDecimal:
                    return OleDbType.Decimal;
                case dao.DataTypeEnum.dbFloat:
                    return OleDbType.Single;
                case dao.DataTypeEnum.dbTime:
                    return OleDbType.DBTime;
                case dao.DataTypeEnum.dbTimeStamp:
                    return OleDbType.DBTimeStamp;
                default:
                    return OleDbType.IUnknown;
            }
        }
    }
}
