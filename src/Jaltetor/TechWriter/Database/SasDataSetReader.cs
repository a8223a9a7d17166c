using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.IO;
using System.Runtime.InteropServices;

namespace Jaltetor.TechWriter.Database
{
    // Reads the metadata of a folder of SAS data sets (*.sas7bdat) for SasSource through ReadStat
    // (Debian's libreadstat1): a data set is a table, its label the table's description; its variables
    // are the columns (character or numeric, storage width, format, label as description).
    internal static class SasDataSetReader
    {
        /// <summary>
        /// Loaded by this file name at the first call into the library, so the soname must match
        /// the installed package.
        /// </summary>
        const string ReadStat = "libreadstat.so.1";

        /// <summary>
        /// Both callbacks are called by C code, so they must use the C calling convention. A
        /// nonzero return from them stops the parse.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate int MetadataHandler(IntPtr metadata, IntPtr context);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate int VariableHandler(int index, IntPtr variable, IntPtr valueLabels, IntPtr context);

        [DllImport(ReadStat)] static extern IntPtr readstat_parser_init();
        [DllImport(ReadStat)] static extern void readstat_parser_free(IntPtr parser);
        [DllImport(ReadStat)] static extern int readstat_set_metadata_handler(IntPtr parser, MetadataHandler handler);
        [DllImport(ReadStat)] static extern int readstat_set_variable_handler(IntPtr parser, VariableHandler handler);
        [DllImport(ReadStat)] static extern int readstat_parse_sas7bdat(IntPtr parser, string path, IntPtr context);
        [DllImport(ReadStat)] static extern IntPtr readstat_error_message(int error);
        [DllImport(ReadStat)] static extern int readstat_get_row_count(IntPtr metadata);
        [DllImport(ReadStat)] static extern IntPtr readstat_get_file_label(IntPtr metadata);
        [DllImport(ReadStat)] static extern IntPtr readstat_variable_get_name(IntPtr variable);
        [DllImport(ReadStat)] static extern IntPtr readstat_variable_get_label(IntPtr variable);
        [DllImport(ReadStat)] static extern IntPtr readstat_variable_get_format(IntPtr variable);
        [DllImport(ReadStat)] static extern int readstat_variable_get_type_class(IntPtr variable);
        [DllImport(ReadStat)] static extern IntPtr readstat_variable_get_storage_width(IntPtr variable);

        public static List<DatabaseTable> FindTables(DatabaseSource source, string folder)
        {
            string[] files = Directory.GetFiles(folder, "*.sas7bdat");
            if (files.Length == 0)
                throw new FileNotFoundException("No SAS data sets (*.sas7bdat) in " + folder + ".");
            // Sorted so that the order of the tables does not depend on the order the file system
            // lists them in.
            Array.Sort(files, StringComparer.OrdinalIgnoreCase);

            List<DatabaseTable> tables = new List<DatabaseTable>();
            foreach (string file in files)
            {
                DatabaseTable table = new DatabaseTable(Path.GetFileNameWithoutExtension(file));
                string label = null;
                // Both handlers run during readstat_parse_sas7bdat and fill this iteration's table
                // and label.
                MetadataHandler onMetadata = delegate(IntPtr metadata, IntPtr context)
                {
                    table.RecordCount = readstat_get_row_count(metadata);
                    label = Text(readstat_get_file_label(metadata));
                    return 0;
                };
                VariableHandler onVariable = delegate(int index, IntPtr variable, IntPtr valueLabels, IntPtr context)
                {
                    DatabaseColumn column = new DatabaseColumn(Text(readstat_variable_get_name(variable)));
                    column.Nullable = true;
                    // The storage width is a size_t, marshalled as IntPtr and widened here to a
                    // long.
                    column.Size = readstat_variable_get_storage_width(variable).ToInt64();
                    string format = Text(readstat_variable_get_format(variable));
                    // Type class 0 is ReadStat's string class. Every other class is taken as
                    // numeric.
                    if (readstat_variable_get_type_class(variable) == 0)
                    {
                        column.NativeType = "char";
                        column.DataType = OleDbType.Char;
                    }
                    else
                    {
                        column.NativeType = "num";
                        column.DataType = NumericType(format);
                    }
                    // The raw format, e.g. "DATE9.", is kept as the other type.
                    column.OtherType = format;
                    source.ParseComments(Text(readstat_variable_get_label(variable)), column);
                    table.Columns.Add(column);
                    return 0;
                };

                IntPtr parser = readstat_parser_init();
                try
                {
                    readstat_set_metadata_handler(parser, onMetadata);
                    readstat_set_variable_handler(parser, onVariable);
                    // The context is unused because the handlers capture what they need.
                    int error = readstat_parse_sas7bdat(parser, file, IntPtr.Zero);
                    if (error != 0)
                        throw new IOException(Path.GetFileName(file) + ": " + Text(readstat_error_message(error)));
                }
                finally
                {
                    // The parser is freed even when parsing throws. KeepAlive stops the delegates
                    // from being collected while native code still holds their function pointers.
                    readstat_parser_free(parser);
                    GC.KeepAlive(onMetadata);
                    GC.KeepAlive(onVariable);
                }

                // The label is parsed after the parse, because the metadata handler sets it during
                // the parse.
                source.ParseComments(label, table);
                tables.Add(table);
            }
            return tables;
        }

        // SAS keeps dates and times as numbers; their format tells them apart.
        static OleDbType NumericType(string format)
        {
            // Strips the trailing width and dot, e.g. "DATETIME20." becomes "DATETIME" and
            // "DATE9." becomes "DATE". A plain "8.2" or a null format becomes "" and so maps to
            // Double. DATETIME is tested before DATE because DATE is a prefix of it.
            string name = (format ?? "").TrimEnd('.', '0', '1', '2', '3', '4', '5', '6', '7', '8', '9').ToUpperInvariant();
            if (name.StartsWith("DATETIME") || name.StartsWith("E8601DT"))
                return OleDbType.DBTimeStamp;
            if (name.StartsWith("TIME") || name.StartsWith("HHMM"))
                return OleDbType.DBTime;
            if (name.StartsWith("DATE") || name.StartsWith("DDMMYY") || name.StartsWith("MMDDYY") ||
                    name.StartsWith("YYMMDD") || name.StartsWith("E8601DA"))
                return OleDbType.DBDate;
            return OleDbType.Double;
        }

        /// <summary>
        /// Reads a NUL-terminated UTF-8 string. A null pointer and an empty string both give null,
        /// so blank labels and formats read as absent.
        /// </summary>
        static string Text(IntPtr utf8)
        {
            if (utf8 == IntPtr.Zero)
                return null;
            int length = 0;
            while (Marshal.ReadByte(utf8, length) != 0)
                ++length;
            if (length == 0)
                return null;
            byte[] bytes = new byte[length];
            Marshal.Copy(utf8, bytes, 0, length);
            return System.Text.Encoding.UTF8.GetString(bytes);
        }
    }
}
