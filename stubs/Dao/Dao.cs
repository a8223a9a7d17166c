// Stands in for the COM interop assembly of Microsoft DAO 3.6 (the `dao` namespace), which no package registry serves and
// which needs the Jet engine (a Windows COM server). It declares the types and members that src/Jaltetor/TechWriter/Database/Access2000Helper.cs
// calls. Creating the engine reports what Windows reports where that engine is not installed
// (COM error 0x80040154, class not registered), so an Access source does not load.
using System.Collections;
using System.Runtime.InteropServices;

namespace dao
{
    public interface PrivDBEngine
    {
        string SystemDB { get; set; }
        string DefaultUser { get; set; }
        string DefaultPassword { get; set; }
        Workspaces Workspaces { get; }
        Database OpenDatabase(string name, object options, object readOnly, object connect);
    }

    public class PrivDBEngineClass : PrivDBEngine
    {
        private const int ClassNotRegistered = unchecked((int)0x80040154);

        /// <summary>
        /// Throws on every construction, even where the Jet engine is installed, unlike DAO's
        /// class, which then creates the engine.
        /// </summary>
        public PrivDBEngineClass()
        {
            throw new COMException("Retrieving the COM class factory for component {00000101-0000-0010-8000-00AA006D2EA4} failed due to " +
                "the following error: 80040154 Class not registered.", ClassNotRegistered);
        }

        public string SystemDB { get; set; }
        public string DefaultUser { get; set; }
        public string DefaultPassword { get; set; }
        /// <summary>
        /// Gives null in this stub, whereas DAO's engine returns its Workspaces collection.
        /// </summary>
        public Workspaces Workspaces { get { return null; } }

        public Database OpenDatabase(string name, object options, object readOnly, object connect)
        {
            // Gives null for any arguments in this stub, whereas DAO opens the named database or
            // throws.
            return null;
        }
    }

    public interface Database
    {
        TableDefs TableDefs { get; }
        QueryDefs QueryDefs { get; }
        Relations Relations { get; }
        void Close();
    }

    public interface TableDef
    {
        string Name { get; }
        int Attributes { get; }
        Properties Properties { get; }
        int RecordCount { get; }
        string ValidationRule { get; }
        Fields Fields { get; }
        Indexes Indexes { get; }
    }

    public interface Field
    {
        string Name { get; }
        short Type { get; }
        int Attributes { get; }
        object DefaultValue { get; }
        int Size { get; }
        Properties Properties { get; }
        bool Required { get; }
        string SourceTable { get; }
        string SourceField { get; }
        string ForeignName { get; }
        string ValidationRule { get; }
    }

    public interface Index
    {
        string Name { get; }
        bool Unique { get; }
        bool Clustered { get; }
        bool Primary { get; }
        object Fields { get; }
    }

    public interface Relation
    {
        Fields Fields { get; }
        string ForeignTable { get; }
        string Table { get; }
    }

    public interface QueryDef
    {
        string Name { get; }
        short Type { get; }
        Parameters Parameters { get; }
        Properties Properties { get; }
        string SQL { get; }
        Fields Fields { get; }
    }

    public interface Parameter
    {
        string Name { get; }
        short Type { get; }
        short Direction { get; }
        Properties Properties { get; }
    }

    public interface Property
    {
        object Value { get; }
    }

    public interface Properties : IEnumerable
    {
        Property this[object item] { get; }
        short Count { get; }
    }

    public interface Fields : IEnumerable
    {
        Field this[object item] { get; }
        short Count { get; }
    }

    public interface IndexFields : IEnumerable
    {
    }

    public interface Indexes : IEnumerable
    {
    }

    public interface Relations : IEnumerable
    {
    }

    public interface QueryDefs : IEnumerable
    {
    }

    public interface TableDefs : IEnumerable
    {
    }

    public interface Parameters : IEnumerable
    {
        short Count { get; }
    }

    public interface Workspace
    {
        Database OpenDatabase(string name, object options, object readOnly, object connect);
    }

    public interface Workspaces : IEnumerable
    {
        Workspace this[object item] { get; }
    }

    public enum DataTypeEnum
    {
        dbBoolean = 1, dbByte = 2, dbInteger = 3, dbLong = 4, dbCurrency = 5, dbSingle = 6, dbDouble = 7,
        dbDate = 8, dbBinary = 9, dbText = 10, dbLongBinary = 11, dbMemo = 12, dbGUID = 15, dbBigInt = 16,
        dbVarBinary = 17, dbChar = 18, dbNumeric = 19, dbDecimal = 20, dbFloat = 21, dbTime = 22, dbTimeStamp = 23,
    }

    public enum FieldAttributeEnum
    {
        dbAutoIncrField = 16, dbHyperlinkField = 32768,
    }

    public enum ParameterDirectionEnum
    {
        dbParamInput = 1, dbParamOutput = 2, dbParamInputOutput = 3, dbParamReturnValue = 4,
    }

    public enum QueryDefTypeEnum
    {
        dbQSelect = 0,
    }

    public enum TableDefAttributeEnum
    {
        dbSystemObject = -2147483646,
    }
}
