/*
 * Builds a DocBook-style XML reference for one database source. It writes a part element with the
 * database's description, remarks and see-also links. Inside that part it writes one reference
 * element each for tables, views, functions and procedures, but only for a category that has items
 * and is not excluded as a whole. The list-based Map picks the DatabaseSource whose Name equals
 * Source and hands it to the DatabaseSource overload, which does all the writing in one forward
 * pass over an XmlWriter. That overload reads its switches from Settings cast to DatabaseProject
 * and kept in mProject, and every heading and label from mTextMap, so both must be in place first.
 * Private helpers write columns, parameters and triggers from the same two fields and the
 * DataTypeFormat setting, and GenerateItemId maps item types and names to prefixed id strings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Jaltetor.TechWriter.Common;
using System.ComponentModel;

namespace Jaltetor.TechWriter.Database {
    /// <since>1.0.0</since>

    public class DatabaseReferenceContent : Content {
    
        /// <summary>
        /// Name of the source to document. The list-based Map matches it exactly against
        /// Source.Name and throws InvalidOperationException while it is null.
        /// </summary>
        private string              mSource;
        /// <summary>
        /// Selects how MapColumns and MapParameters render types. Native goes through the size and
        /// precision suffix logic. CSharp, DotNet, VB and Java go through the matching
        /// DatabaseSource.AdoTo method, and any other value prints the OleDbType enum name.
        /// </summary>
        private DataTypeFormat      mDataTypeFormat;
        /// <summary>
        /// Assigned from Settings at the start of each Map(DatabaseSource, XmlWriter) call. Every
        /// helper reads the Include, Sort and MarkMissingDescriptions switches from it, and the
        /// helpers are only called from inside that method, after the assignment.
        /// </summary>
        private DatabaseProject     mProject;
        /// <summary>
        /// Localized strings looked up by keys such as TablesTitle or ErrorMissingDescription.
        /// Every heading, label and format string written to the output comes from this map, so a
        /// key it lacks makes the indexer throw KeyNotFoundException partway through a document.
        /// </summary>
        private SortedDictionary<string, string> mTextMap;

        /// <value>
        /// The localized strings for this section.
        /// </value>

        public SortedDictionary<string, string> TextMap {
            get {
                return mTextMap;
            }
            set {
                mTextMap = value;
            }
        }

        /// <since>1.0.0</since>

        public DatabaseReferenceContent(DatabaseProject project) {
            // Rejects null before project.Language is read two lines further on.
            if (project == null) {
                throw new ArgumentNullException("project");
            }

            // The project is kept as Settings and cast back to DatabaseProject by Map. The
            // language read here fixes which string set every later Map call writes, unless
            // TextMap is replaced.
            Settings = project;
            mTextMap = DatabaseSource.GetLanguageText(project.Language);
        }

        /// <since>1.0.0</since>

        public DatabaseReferenceContent() {
            // Only the display name is set here. Settings and TextMap stay unassigned, so both
            // must be filled in before Map runs. Map checks Settings for null and indexes mTextMap
            // from its first title onward.
            Name = "Database Reference";
        }

        /// <value>
        /// The name of the source for this section.
        /// </value>

        [ TypeConverter( typeof( SourceList ) ) ]

        public string Source {
            get {
                return mSource;
            }
            set {
                // The name is not checked here. A value with no matching source only fails later,
                // when the list-based Map looks it up.
                mSource = value;
            }
        }

        /// <value>
        /// The format of data types.
        /// </value>

        public DataTypeFormat DataTypeFormat {
            get {
                return mDataTypeFormat;
            }
            set {
                mDataTypeFormat = value;
            }
        }

        /// <value>
        /// Converts the object into XML.
        /// </value>

        public override void Map(List<Source> sources, XmlWriter writer) {

            // Checks sources and the Source setting before the lookup. The writer is checked by
            // the overload this method delegates to.
            if (sources == null) {
                throw new ArgumentNullException("sources");
            }

            if (mSource == null) {
                throw new InvalidOperationException("Source property must be set.");
            }

            // Keyed by Source.Name. Two sources that share a name make MakeSourceMap throw
            // ArgumentException. A Source value with no matching entry makes the indexer on the
            // next line throw KeyNotFoundException.
            Dictionary<string, Source>  sourceMap = MakeSourceMap(sources);

            // The as cast yields null when the matched source is not a DatabaseSource. The
            // overload then reports that as an ArgumentNullException for source.
            Map(sourceMap[mSource] as DatabaseSource, writer);
        }

        /// <since>2.0.0</since>

        private static Dictionary<string, Source> MakeSourceMap(List<Source> sources) {

            Dictionary<string, Source>  map;

            map = new Dictionary<string, Source>();

            // Names are added with Add rather than the indexer, so a duplicate name throws instead
            // of a later source replacing an earlier one. A null Name throws ArgumentNullException
            // from the dictionary.
            foreach (Source source in sources) {
                map.Add(source.Name, source);
            }

            return map;
        }

        /// <summary>
        /// Writes the whole part for one source, in order: the part header and intro, then for each
        /// category that qualifies a reference holding a summary table and one refentry per item
        /// not excluded. Every WriteStartElement is paired with a WriteEndElement in the same
        /// branch, so the nesting depends on the exact order of these calls. The part opened at the
        /// top stays open until the final statement, which makes each reference a child of it.
        /// </summary>
        public void Map(DatabaseSource source, XmlWriter writer) {

            if (source == null) {
                throw new ArgumentNullException("source");
            }

            if (writer == null) {
                throw new ArgumentNullException("writer");
            }

            // Settings must also be a DatabaseProject. The cast below yields null for any other
            // type, and the first switch read through mProject would then throw
            // NullReferenceException.
            if (Settings == null) {
                throw new InvalidOperationException("Settings property not set.");
            }

            // Stored in a field rather than a local because MapColumns, MapParameters and the
            // other helpers read the same switches.
            mProject = Settings as DatabaseProject;

            // Called before the annotation map is built and before any Exclude flag, ExcludeAll
            // flag or collection count is read below.
            source.ApplyFilters();

            // One lookup serves every ApplyAnnotations call in this method: for the source, for
            // each category summary and for each item.
            Dictionary<string, Annotation> annotationMap = Annotation.ListToDictionary(source.Annotations);

            // dbSource is the annotated result and supplies Title, Description and Remarks for the
            // part. The source argument is still used for Name, the ExcludeAll flags and the item
            // collections. The title argument is DatabaseTitle filled with the source name.
            DatabaseSource dbSource = source.ApplyAnnotations(source, annotationMap, string.Format(mTextMap["DatabaseTitle"], source.Name));

            writer.WriteStartElement("part");

            // Id for the whole part, built from the source name with the Sources item type.
            writer.WriteAttributeString("xml:id", GenerateId(source.Name, "Sources"));

            writer.WriteElementString("title", dbSource.Title);

            // The info and keywordset pair wraps a single keyword and is closed right away. The
            // same three-element pattern opens every reference and refentry below.
            writer.WriteStartElement("info");
            writer.WriteStartElement("keywordset");
            writer.WriteElementString("keyword", dbSource.Title);
            writer.WriteEndElement();
            writer.WriteEndElement();

            // partintro holds the database's description, remarks and see-also list. The category
            // references are written after it closes, still inside the part.
            writer.WriteStartElement("partintro");

            // The description section appears only when database comments are on and the annotated
            // description has at least one node. A null or empty fragment writes nothing at all,
            // not an empty section.
            if (mProject.IncludeDatabaseComments && dbSource.Description != null && dbSource.Description.Nodes.Count > 0) {

                writer.WriteStartElement("simplesect");
                writer.WriteAttributeString("role", "sqlHeading");

                writer.WriteElementString("title", mTextMap["DatabaseDescriptionHeading"]);

                WriteDescription(writer, dbSource.Description);
                    
                writer.WriteEndElement();
            }

            // Remarks follow the same rule under their own switch, so either, both or neither
            // section can come before the see-also list.
            if (mProject.IncludeDatabaseRemarks && dbSource.Remarks != null && dbSource.Remarks.Nodes.Count > 0) {

                writer.WriteStartElement("simplesect");
                writer.WriteAttributeString("role", "sqlHeading");

                writer.WriteElementString("title", mTextMap["DatabaseRemarksHeading"]);

                WriteDescription(writer, dbSource.Remarks);
                    
                writer.WriteEndElement();
            }            

            // The see-also section is always written. When no category qualifies, its inline
            // simplelist is empty.
            writer.WriteStartElement("simplesect");
            writer.WriteAttributeString("role", "xsdHeading");

            writer.WriteElementString("title", mTextMap["DatabaseSeeAlsoHeading"]);

            writer.WriteStartElement("simplelist");
            writer.WriteAttributeString("type", "inline");

            // Each link uses exactly the condition that guards the matching reference element
            // further down. A link is therefore written only when the reference carrying its
            // target id is written too.
            if (!source.ExcludeAllTables && source.Tables.Count > 0) {
                WriteLinkMember(writer, mTextMap["TablesTopicTitle"], GenerateIdRef(source.Name, "Tables"));
            }

            if (!source.ExcludeAllViews && source.Views.Count > 0) {
                WriteLinkMember(writer, mTextMap["ViewsTopicTitle"], GenerateIdRef(source.Name, "Views"));
            }

            if (!source.ExcludeAllFunctions && source.Functions.Count > 0) {
                WriteLinkMember(writer, mTextMap["FunctionsTopicTitle"], GenerateIdRef(source.Name, "Functions"));
            }

            if (!source.ExcludeAllProcedures && source.Procedures.Count > 0) {
                WriteLinkMember(writer, mTextMap["ProceduresTopicTitle"], GenerateIdRef(source.Name, "Procedures"));
            }

            // Closes the simplelist, the see-also simplesect and partintro, in that order. The
            // part element remains open for the references that follow.
            writer.WriteEndElement();
            writer.WriteEndElement();

            writer.WriteEndElement();

            // Tables reference: a partintro with an optional category description and a linking
            // table of the tables, then one refentry per table. An empty Summary goes through
            // ApplyAnnotations under the Tables category so the category can carry its own title
            // and description. TablesTitle filled with the source name is passed as the title.
            if (!source.ExcludeAllTables && source.Tables.Count > 0) {

                Summary summary = new Summary(null, null, string.Empty, null);

                IDescribable allDescription = source.ApplyAnnotations(summary, "Tables", annotationMap, string.Format(mTextMap["TablesTitle"], source.Name));

                writer.WriteStartElement("reference");

                writer.WriteAttributeString("xml:id", GenerateId(source.Name, "Tables"));

                writer.WriteElementString("title", allDescription.Title);

                writer.WriteStartElement("info");
                writer.WriteStartElement("keywordset");
                writer.WriteElementString("keyword", mTextMap["TablesTopicTitle"]);
                writer.WriteEndElement();
                writer.WriteEndElement();

                writer.WriteStartElement("partintro");

                // The category description, if the annotated summary has a non-empty one, comes
                // before the list. Otherwise nothing is written for it.
                if (allDescription.Description != null && allDescription.Description.Nodes.Count > 0) {

                    writer.WriteStartElement("simplesect");
                    writer.WriteAttributeString("role", "sqlHeading");

                    writer.WriteElementString("title", mTextMap["TablesTopicDescription"]);

                    WriteDescription(writer, allDescription.Description);
                    
                    writer.WriteEndElement();
                }

                writer.WriteStartElement("simplesect");
                writer.WriteAttributeString("role", "sqlHeading");

                writer.WriteElementString("title", mTextMap["TablesTopicTitle"]);

                writer.WriteStartElement("informaltable");
                writer.WriteAttributeString("class", "reference");

                // The header and every row must have the same number of cells. With table comments
                // on there are two columns at 35% and 65%, otherwise one 100% name column. The row
                // loop below tests the same switch to write either one or two cells.
                if (mProject.IncludeTableComments) {

                    WriteColumnWidthElement(writer, "35%");
                    WriteColumnWidthElement(writer, "65%");

                    writer.WriteStartElement("thead");
                    writer.WriteStartElement("tr");

                    WriteColumnHeadingElement(writer, mTextMap["TableNameHeading"]);
                    WriteColumnHeadingElement(writer, mTextMap["TableDescriptionHeading"]);

                } else {

                    WriteColumnWidthElement(writer, "100%");

                    writer.WriteStartElement("thead");
                    writer.WriteStartElement("tr");

                    WriteColumnHeadingElement(writer, mTextMap["TableNameHeading"]);
                }

                // Closes tr and thead. Both branches above opened the same two elements, so one
                // pair of closes serves either branch.
                writer.WriteEndElement();
                writer.WriteEndElement();

                writer.WriteStartElement("tbody");

                foreach (DatabaseTable table in source.Tables) {

                    // An excluded table gets no row here and no refentry below. The relationship
                    // and view tables also leave it out, so no link points at an id that was never
                    // written.
                    if (table.Exclude == false) {

                        // The row passes the table's own Title as the title argument and reads
                        // only Description from the result.
                        IDescribable description = source.ApplyAnnotations(table, "Tables", annotationMap, table.Title);

                        writer.WriteStartElement("tr");

                        if (mProject.IncludeTableComments) {

                            // The link target is the source name, a hyphen and the table name
                            // under the Tables type. The table's refentry uses the same string for
                            // its xml:id below.
                            WriteLinkCell(writer, table.Name, GenerateIdRef(source.Name + "-" + table.Name, "Tables"));

                            // When the description is missing and marking is off,
                            // WriteDescriptionCell is still called with the null or empty
                            // fragment. This keeps the second cell in the row, aligned with the
                            // two-column header.
                            if (description.Description == null || description.Description.Nodes.Count == 0) {
                                if (mProject.MarkMissingDescriptions) {
                                    WriteErrorCell(writer, mTextMap["ErrorMissingDescription"]);
                                } else {
                                    WriteDescriptionCell(writer, description.Description);
                                }
                            } else {

                                WriteDescriptionCell(writer, description.Description);
                            }

                        } else {

                            WriteLinkCell(writer, table.Name, GenerateIdRef(source.Name + "-" + table.Name, "Tables"));
                        }

                        // Closes the row. Only included tables open one.
                        writer.WriteEndElement();
                    }
                }

                // Closes tbody, informaltable, the list's simplesect and partintro, leaving the
                // reference open for the per-table refentries.
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();

                // Used to read Exclude for views named in a table's view list and for tables named
                // by relationships. A name missing from either dictionary makes its indexer throw
                // KeyNotFoundException.
                Dictionary<string, DatabaseView> viewMap = DatabaseView.ListToDictionary(source.Views);
                Dictionary<string, DatabaseTable> tableMap = DatabaseTable.ListToDictionary(source.Tables);

                // Second pass over the same tables in the same order as the summary, writing one
                // refentry for each included table.
                foreach (DatabaseTable fullTable in source.Tables) {

                    if (fullTable.Exclude == false) {

                        // The annotated result supplies Title, Description, Remarks and Columns.
                        // fullTable is read for Name, RecordCount, Relationships, Indexes, Views,
                        // Constraints, Definition and Triggers. TableTitle filled with the table
                        // name is the title argument.
                        DatabaseTable table = source.ApplyAnnotations(fullTable, annotationMap, string.Format(mTextMap["TableTitle"], fullTable.Name));

                        writer.WriteStartElement("refentry");

                        // Must equal the string the summary row links to. Source Sales and table
                        // Orders give the name Sales-Orders under Tables in both places.
                        writer.WriteAttributeString("xml:id", GenerateId(source.Name + "-" + fullTable.Name, "Tables"));

                        writer.WriteStartElement("info");
                        writer.WriteStartElement("keywordset");
                        writer.WriteElementString("keyword", fullTable.Name);
                        writer.WriteEndElement();
                        writer.WriteEndElement();

                        writer.WriteStartElement("refmeta");

                        writer.WriteElementString("refentrytitle", table.Title);

                        writer.WriteEndElement();

                        writer.WriteStartElement("refnamediv");

                        writer.WriteElementString("refname", fullTable.Name);

                        writer.WriteStartElement("refpurpose");
                        // The refpurpose carries the localized description heading as an
                        // annotations attribute. Its body is the description or an errortext
                        // marker only when table comments are on; with comments off the element is
                        // written empty.
                        writer.WriteAttributeString("annotations", mTextMap["TableDescriptionHeading"]);

                        if (mProject.IncludeTableComments) {

                            if (table.Description == null || table.Description.Nodes.Count == 0) {
                                if (mProject.MarkMissingDescriptions) {
                                    writer.WriteElementString("errortext", mTextMap["ErrorMissingDescription"]);
                                } else {
                                    WriteDescription(writer, table.Description);
                                }
                            } else {
                                WriteDescription(writer, table.Description);
                            }
                        }

                        writer.WriteEndElement();

                        writer.WriteEndElement();

                        // A count of -1 writes no record-count section. Any other value, including
                        // 0, is printed with ToString.
                        if (mProject.IncludeRecordCount && fullTable.RecordCount != -1) {

                            writer.WriteStartElement("refsection");
                            writer.WriteAttributeString("role", "sqlCounts");

                            writer.WriteElementString("title", mTextMap["TableRecordCountHeading"]);

                            writer.WriteElementString("para", fullTable.RecordCount.ToString());

                            writer.WriteEndElement();
                        }

                        // Columns come from the annotated table, so column descriptions include
                        // annotations. The Tables type makes MapColumns consult SortTableColumns,
                        // and it may reorder this list in place.
                        MapColumns(source, writer, table.Columns, fullTable.Name, "Tables", annotationMap);

                        // Relationship table with four equal 25% columns: primary table, primary
                        // column, foreign table and foreign column.
                        if (mProject.IncludeForeignKeys && fullTable.Relationships.Count > 0) {

                            writer.WriteStartElement("refsection");
                            writer.WriteAttributeString("role", "sqlRelationships");

                            writer.WriteElementString("title", mTextMap["TableRelationshipsHeading"]);

                            writer.WriteStartElement("informaltable");
                            writer.WriteAttributeString("class", "reference");

                            WriteColumnWidthElement(writer, "25%");
                            WriteColumnWidthElement(writer, "25%");
                            WriteColumnWidthElement(writer, "25%");
                            WriteColumnWidthElement(writer, "25%");

                            writer.WriteStartElement("thead");
                            writer.WriteStartElement("tr");

                            WriteColumnHeadingElement(writer, mTextMap["TablePrimaryTableHeading"]);
                            WriteColumnHeadingElement(writer, mTextMap["TablePrimaryKeyHeading"]);
                            WriteColumnHeadingElement(writer, mTextMap["TableForeignTableHeading"]);
                            WriteColumnHeadingElement(writer, mTextMap["TableForeignKeyHeading"]);

                            writer.WriteEndElement();
                            writer.WriteEndElement();

                            writer.WriteStartElement("tbody");

                            foreach(DatabaseRelationship rel in fullTable.Relationships) {

                                string  primaryTableName = rel.PrimaryTable;
                                string  foreignTableName = rel.ForeignTable;

                                // Both ends are looked up in tableMap, and the row is skipped when
                                // either table is excluded. A relationship naming a table that is
                                // not in source.Tables throws KeyNotFoundException here.
                                if (tableMap[primaryTableName].Exclude == false && tableMap[foreignTableName].Exclude == false) {

                                    writer.WriteStartElement("tr");

                                    // Whichever end is the current table is written as plain text,
                                    // and the other end links to its own refentry. On the Orders
                                    // page, a relationship from Customers to Orders shows
                                    // Customers as a link and Orders as plain text.
                                    if (primaryTableName == fullTable.Name) {
                                        WritePlainCell(writer, primaryTableName);
                                    } else {
                                        WriteLinkCell(writer, primaryTableName, GenerateIdRef(source.Name + "-" + primaryTableName, "Tables"));
                                    }

                                    WritePlainCell(writer, rel.PrimaryColumn);

                                    if (foreignTableName == fullTable.Name) {
                                        WritePlainCell(writer, foreignTableName);
                                    } else {
                                        WriteLinkCell(writer, foreignTableName, GenerateIdRef(source.Name + "-" + foreignTableName, "Tables"));
                                    }

                                    WritePlainCell(writer, rel.ForeignColumn);

                                    writer.WriteEndElement();
                                }
                            }

                            writer.WriteEndElement();
                            writer.WriteEndElement();

                            writer.WriteEndElement();
                        }

                        // Indexes are listed in their stored order with name, type label and
                        // indexed columns at 25%, 25% and 50%. No Exclude filtering applies to
                        // them.
                        if (mProject.IncludeIndexes && fullTable.Indexes.Count > 0) {

                            writer.WriteStartElement("refsection");
                            writer.WriteAttributeString("role", "sqlIndexes");

                            writer.WriteElementString("title", mTextMap["TableIndexesHeading"]);

                            writer.WriteStartElement("informaltable");
                            writer.WriteAttributeString("class", "reference");

                            WriteColumnWidthElement(writer, "25%");
                            WriteColumnWidthElement(writer, "25%");
                            WriteColumnWidthElement(writer, "50%");

                            writer.WriteStartElement("thead");
                            writer.WriteStartElement("tr");

                            WriteColumnHeadingElement(writer, mTextMap["TableIndexNameHeading"]);
                            WriteColumnHeadingElement(writer, mTextMap["TableIndexTypeHeading"]);
                            WriteColumnHeadingElement(writer, mTextMap["TableIndexColumnsHeading"]);

                            writer.WriteEndElement();
                            writer.WriteEndElement();

                            writer.WriteStartElement("tbody");

                            foreach(DatabaseIndex index in fullTable.Indexes) {

                                writer.WriteStartElement("tr");

                                WritePlainCell(writer, index.Name);

                                // The type label is the unique or non-unique text. For clustered
                                // indexes it is followed by a comma, a space and the clustered
                                // text. An index that is neither unique nor clustered shows only
                                // the non-unique text.
                                WritePlainCell(writer, (index.IsUnique ? mTextMap["TableIndexTypeUnique"] : mTextMap["TableIndexTypeNonUnique"]) + (index.IsClustered ? ", " + mTextMap["TableIndexTypeClustered"] : string.Empty));

                                System.Text.StringBuilder   columns = new System.Text.StringBuilder();

                                // The separator starts empty and becomes a comma after the first
                                // name. Columns Id and Name therefore give Id, Name with no
                                // trailing comma, and an index with no columns gives an empty
                                // cell.
                                string  separator = string.Empty;

                                foreach(string columnName in index.Columns) {
                                    columns.Append(separator);
                                    columns.Append(columnName);
                                    separator = ", ";
                                }

                                WritePlainCell(writer, columns.ToString());

                                writer.WriteEndElement();
                            }

                            writer.WriteEndElement();
                            writer.WriteEndElement();

                            writer.WriteEndElement();
                        }

                        // Views that use this table are listed only when the Views reference will
                        // be written. With ExcludeAllViews set, no view refentry exists for these
                        // links to reach.
                        if (mProject.IncludeTableViews && fullTable.Views.Count > 0 && !source.ExcludeAllViews) {

                            writer.WriteStartElement("refsection");
                            writer.WriteAttributeString("role", "sqlViews");

                            writer.WriteElementString("title", mTextMap["TableReferencingViewsHeading"]);

                            writer.WriteStartElement("informaltable");
                            writer.WriteAttributeString("class", "reference");

                            WriteColumnWidthElement(writer, "100%");

                            writer.WriteStartElement("thead");
                            writer.WriteStartElement("tr");

                            WriteColumnHeadingElement(writer, mTextMap["TableReferencingViewNameHeading"]);

                            writer.WriteEndElement();
                            writer.WriteEndElement();

                            writer.WriteStartElement("tbody");

                            foreach(string viewName in fullTable.Views) {

                                // Each name must be a key in viewMap. Individually excluded views
                                // are left out because they have no refentry.
                                if (viewMap[viewName].Exclude == false) {

                                    writer.WriteStartElement("tr");

                                    WriteLinkCell(writer, viewName, GenerateIdRef(source.Name + "-" + viewName, "Views"));

                                    writer.WriteEndElement();
                                }
                            }

                            writer.WriteEndElement();
                            writer.WriteEndElement();

                            writer.WriteEndElement();
                        }

                        // Constraints are written unfiltered, with name and check condition at 25%
                        // and 75%.
                        if (mProject.IncludeConstraints && fullTable.Constraints.Count > 0) {

                            writer.WriteStartElement("refsection");
                            writer.WriteAttributeString("role", "sqlConstraints");

                            writer.WriteElementString("title", mTextMap["TableConstraintsHeading"]);

                            writer.WriteStartElement("informaltable");
                            writer.WriteAttributeString("class", "reference");

                            WriteColumnWidthElement(writer, "25%");
                            WriteColumnWidthElement(writer, "75%");

                            writer.WriteStartElement("thead");
                            writer.WriteStartElement("tr");

                            WriteColumnHeadingElement(writer, mTextMap["TableConstraintNameHeading"]);
                            WriteColumnHeadingElement(writer, mTextMap["TableConstraintCheckHeading"]);

                            writer.WriteEndElement();
                            writer.WriteEndElement();

                            writer.WriteStartElement("tbody");

                            foreach(DatabaseConstraint constraint in fullTable.Constraints) {

                                writer.WriteStartElement("tr");

                                WritePlainCell(writer, constraint.Name);

                                WritePlainCell(writer, constraint.Condition);

                                writer.WriteEndElement();
                            }

                            writer.WriteEndElement();
                            writer.WriteEndElement();

                            writer.WriteEndElement();
                        }

                        // Remarks come from the annotated table. They need the switch and at least
                        // one node.
                        if (mProject.IncludeTableRemarks && table.Remarks != null && table.Remarks.Nodes.Count > 0) {

                            writer.WriteStartElement("refsection");
                            writer.WriteAttributeString("role", "sqlRemarks");

                            writer.WriteElementString("title", mTextMap["TableRemarksHeading"]);

                            WriteDescription(writer, table.Remarks);

                            writer.WriteEndElement();
                        }

                        // A null Definition suppresses the section even when definitions are
                        // requested. The text is written as escaped character data inside
                        // programlisting.
                        if (mProject.IncludeTableDefinitions && fullTable.Definition != null) {

                            writer.WriteStartElement("refsection");

                            writer.WriteElementString("title", mTextMap["TableDefinitionHeading"]);

                            writer.WriteElementString("programlisting", fullTable.Definition);

                            writer.WriteEndElement();
                        }

                        // Each trigger becomes its own refsection inside this table's refentry, in
                        // the order of fullTable.Triggers.
                        if (mProject.IncludeTableTriggers) {

                            foreach(DatabaseTrigger trigger in fullTable.Triggers) {

                                 WriteTrigger(writer, trigger);
                            }
                        }

                        writer.WriteEndElement();
                    }
                }

                // Closes the Tables reference, so a Views reference that follows is its sibling
                // under the part.
                writer.WriteEndElement();
            }

            // Views reference: the same layout as the tables one, under the Views type and the
            // IncludeView switches. Here the xml:id is written before the summary is annotated.
            // Either order works as long as the attribute precedes the first child element.
            if (!source.ExcludeAllViews && source.Views.Count > 0) {

                writer.WriteStartElement("reference");

                writer.WriteAttributeString("xml:id", GenerateId(source.Name, "Views"));

                Summary summary = new Summary(null, null, string.Empty, null);

                IDescribable allDescription = source.ApplyAnnotations(summary, "Views", annotationMap, string.Format(mTextMap["ViewsTitle"], source.Name));

                writer.WriteElementString("title", allDescription.Title);

                writer.WriteStartElement("info");
                writer.WriteStartElement("keywordset");
                writer.WriteElementString("keyword", mTextMap["ViewsTopicTitle"]);
                writer.WriteEndElement();
                writer.WriteEndElement();

                writer.WriteStartElement("partintro");

                if (allDescription.Description != null && allDescription.Description.Nodes.Count > 0) {

                    writer.WriteStartElement("simplesect");
                    writer.WriteAttributeString("role", "sqlHeading");

                    writer.WriteElementString("title", mTextMap["ViewsTopicDescription"]);

                    WriteDescription(writer, allDescription.Description);
                    
                    writer.WriteEndElement();
                }

                writer.WriteStartElement("simplesect");
                writer.WriteAttributeString("role", "sqlHeading");

                writer.WriteElementString("title", mTextMap["ViewsTopicTitle"]);

                writer.WriteStartElement("informaltable");
                writer.WriteAttributeString("class", "reference");

                // Same agreement between header and row cell counts as for tables, switched by
                // IncludeViewComments.
                if (mProject.IncludeViewComments) {

                    WriteColumnWidthElement(writer, "35%");
                    WriteColumnWidthElement(writer, "65%");

                    writer.WriteStartElement("thead");
                    writer.WriteStartElement("tr");

                    WriteColumnHeadingElement(writer, mTextMap["ViewNameHeading"]);
                    WriteColumnHeadingElement(writer, mTextMap["ViewDescriptionHeading"]);

                } else {

                    WriteColumnWidthElement(writer, "100%");

                    writer.WriteStartElement("thead");
                    writer.WriteStartElement("tr");

                    WriteColumnHeadingElement(writer, mTextMap["ViewNameHeading"]);
                }

                writer.WriteEndElement();
                writer.WriteEndElement();

                writer.WriteStartElement("tbody");

                // A separate table lookup is needed because the one built in the tables block is
                // scoped to that block. It does not exist when only views are documented.
                Dictionary<string, DatabaseTable>       tableMap = DatabaseTable.ListToDictionary(source.Tables);

                foreach (DatabaseView view in source.Views) {

                    if (view.Exclude == false) {

                        IDescribable description = source.ApplyAnnotations(view, "Views", annotationMap, view.Title);

                        writer.WriteStartElement("tr");

                        if (mProject.IncludeViewComments) {

                            // The link target is the source name, a hyphen and the view name under
                            // the Views type. This matches the xml:id of the view's refentry
                            // written below.
                            WriteLinkCell(writer, view.Name, GenerateIdRef(source.Name + "-" + view.Name, "Views"));

                            if (description.Description == null || description.Description.Nodes.Count == 0) {
                                if (mProject.MarkMissingDescriptions) {
                                    WriteErrorCell(writer, mTextMap["ErrorMissingDescription"]);
                                } else {
                                    WriteDescriptionCell(writer, description.Description);
                                }
                            } else {

                                WriteDescriptionCell(writer, description.Description);
                            }

                        } else {

                            WriteLinkCell(writer, view.Name, GenerateIdRef(source.Name + "-" + view.Name, "Views"));
                        }

                        writer.WriteEndElement();
                    }
                }

                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();

                foreach (DatabaseView fullView in source.Views) {

                    if (fullView.Exclude == false) {

                        // The annotated view supplies Title, Description, Remarks and Columns.
                        // fullView supplies Name, Tables, Definition and Triggers.
                        DatabaseView        view = source.ApplyAnnotations(fullView, annotationMap, string.Format(mTextMap["ViewTitle"], fullView.Name));

                        writer.WriteStartElement("refentry");

                        writer.WriteAttributeString("xml:id", GenerateId(source.Name + "-" + fullView.Name, "Views"));

                        writer.WriteStartElement("info");
                        writer.WriteStartElement("keywordset");
                        writer.WriteElementString("keyword", fullView.Name);
                        writer.WriteEndElement();
                        writer.WriteEndElement();

                        writer.WriteStartElement("refmeta");

                        writer.WriteElementString("refentrytitle", view.Title);

                        writer.WriteEndElement();

                        writer.WriteStartElement("refnamediv");

                        writer.WriteElementString("refname", fullView.Name);

                        writer.WriteStartElement("refpurpose");
                        writer.WriteAttributeString("annotations", mTextMap["ViewDescriptionHeading"]);

                        if (mProject.IncludeViewComments) {

                            if (view.Description == null || view.Description.Nodes.Count == 0) {
                                if (mProject.MarkMissingDescriptions) {
                                    writer.WriteElementString("errortext", mTextMap["ErrorMissingDescription"]);
                                } else {
                                    WriteDescription(writer, view.Description);
                                }
                            } else {
                                WriteDescription(writer, view.Description);
                            }
                        }

                        writer.WriteEndElement();

                        writer.WriteEndElement();

                        // The Views type makes MapColumns consult SortViewColumns instead of
                        // SortTableColumns.
                        MapColumns(source, writer, view.Columns, fullView.Name, "Views", annotationMap);

                        // Referenced tables are listed only when the Tables reference exists,
                        // mirroring the view list on table pages. Each name must be a key in
                        // tableMap, and excluded tables are skipped.
                        if (mProject.IncludeViewTables && fullView.Tables.Count > 0 && !source.ExcludeAllTables) {

                            writer.WriteStartElement("refsection");
                            writer.WriteAttributeString("role", "sqlTables");

                            writer.WriteElementString("title", mTextMap["ViewTablesReferencedHeading"]);

                            writer.WriteStartElement("informaltable");
                            writer.WriteAttributeString("class", "reference");

                            WriteColumnWidthElement(writer, "100%");

                            writer.WriteStartElement("thead");
                            writer.WriteStartElement("tr");

                            WriteColumnHeadingElement(writer, mTextMap["ViewTableReferencedNameHeading"]);

                            writer.WriteEndElement();
                            writer.WriteEndElement();

                            writer.WriteStartElement("tbody");

                            foreach(string tableName in fullView.Tables) {

                                if (tableMap[tableName].Exclude == false) {

                                    writer.WriteStartElement("tr");

                                    WriteLinkCell(writer, tableName, GenerateIdRef(source.Name + "-" + tableName, "Tables"));

                                    writer.WriteEndElement();
                                }
                            }

                            writer.WriteEndElement();
                            writer.WriteEndElement();

                            writer.WriteEndElement();
                        }

                        if (mProject.IncludeViewRemarks && view.Remarks != null && view.Remarks.Nodes.Count > 0) {

                            writer.WriteStartElement("refsection");
                            writer.WriteAttributeString("role", "sqlRemarks");

                            writer.WriteElementString("title", mTextMap["ViewRemarksHeading"]);

                            WriteDescription(writer, view.Remarks);

                            writer.WriteEndElement();
                        }

                        // The definition section here depends only on the switch.
                        if (mProject.IncludeViewDefinitions) {

                            writer.WriteStartElement("refsection");

                            writer.WriteElementString("title", mTextMap["ViewDefinitionHeading"]);

                            writer.WriteElementString("programlisting", fullView.Definition);

                            writer.WriteEndElement();
                        }

                        // Triggers on a view are written the same way as table triggers, one
                        // refsection each.
                        if (mProject.IncludeViewTriggers) {

                            foreach(DatabaseTrigger trigger in fullView.Triggers) {

                                 WriteTrigger(writer, trigger);
                            }
                        }

                        writer.WriteEndElement();
                    }
                }

                writer.WriteEndElement();
            }

            // Functions reference: laid out like the table and view blocks. Its description column
            // and refpurpose body follow IncludeProcedureComments, the same switch procedures use.
            // Each refentry adds parameter and return sections.
            if (!source.ExcludeAllFunctions && source.Functions.Count > 0) {

                writer.WriteStartElement("reference");

                writer.WriteAttributeString("xml:id", GenerateId(source.Name, "Functions"));

                Summary summary = new Summary(null, null, string.Empty, null);

                IDescribable allDescription = source.ApplyAnnotations(summary, "Functions", annotationMap, string.Format(mTextMap["FunctionsTitle"], source.Name));

                writer.WriteElementString("title", allDescription.Title);

                writer.WriteStartElement("info");
                writer.WriteStartElement("keywordset");
                writer.WriteElementString("keyword", mTextMap["FunctionsTopicTitle"]);
                writer.WriteEndElement();
                writer.WriteEndElement();

                writer.WriteStartElement("partintro");

                if (allDescription.Description != null && allDescription.Description.Nodes.Count > 0) {

                    writer.WriteStartElement("simplesect");
                    writer.WriteAttributeString("role", "sqlHeading");

                    writer.WriteElementString("title", mTextMap["FunctionsTopicDescription"]);

                    WriteDescription(writer, allDescription.Description);
                    
                    writer.WriteEndElement();
                }

                writer.WriteStartElement("simplesect");
                writer.WriteAttributeString("role", "sqlHeading");

                writer.WriteElementString("title", mTextMap["FunctionsTopicTitle"]);

                writer.WriteStartElement("informaltable");
                writer.WriteAttributeString("class", "reference");

                if (mProject.IncludeProcedureComments) {

                    WriteColumnWidthElement(writer, "35%");
                    WriteColumnWidthElement(writer, "65%");

                    writer.WriteStartElement("thead");
                    writer.WriteStartElement("tr");

                    WriteColumnHeadingElement(writer, mTextMap["FunctionNameHeading"]);
                    WriteColumnHeadingElement(writer, mTextMap["FunctionDescriptionHeading"]);

                } else {

                    WriteColumnWidthElement(writer, "100%");

                    writer.WriteStartElement("thead");
                    writer.WriteStartElement("tr");

                    WriteColumnHeadingElement(writer, mTextMap["FunctionNameHeading"]);
                }

                writer.WriteEndElement();
                writer.WriteEndElement();

                writer.WriteStartElement("tbody");

                // Each function is a DatabaseProcedure. The row uses the Functions type so its
                // link resolves to the refentry id written in the loop below.
                foreach (DatabaseProcedure procedure in source.Functions) {

                    if (procedure.Exclude == false) {

                        IDescribable description = source.ApplyAnnotations(procedure, "Functions", annotationMap, procedure.Title);

                        writer.WriteStartElement("tr");

                        if (mProject.IncludeProcedureComments) {

                            WriteLinkCell(writer, procedure.Name, GenerateIdRef(source.Name + "-" + procedure.Name, "Functions"));

                            if (description.Description == null || description.Description.Nodes.Count == 0) {
                                if (mProject.MarkMissingDescriptions) {
                                    WriteErrorCell(writer, mTextMap["ErrorMissingDescription"]);
                                } else {
                                    WriteDescriptionCell(writer, description.Description);
                                }
                            } else {

                                WriteDescriptionCell(writer, description.Description);
                            }

                        } else {

                            WriteLinkCell(writer, procedure.Name, GenerateIdRef(source.Name + "-" + procedure.Name, "Functions"));
                        }

                        writer.WriteEndElement();
                    }
                }

                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();

                foreach (DatabaseProcedure fullProcedure in source.Functions) {

                    if (fullProcedure.Exclude == false) {

                        // Uses the ApplyAnnotations overload with a category under Functions. The
                        // result supplies Title, Description, Remarks, Parameters and ReturnValue.
                        // fullProcedure supplies Name, the parameter count, the ReturnValue
                        // presence check and Definition.
                        DatabaseProcedure   procedure = source.ApplyAnnotations(fullProcedure, "Functions", annotationMap, string.Format(mTextMap["FunctionTitle"], fullProcedure.Name));

                        writer.WriteStartElement("refentry");

                        writer.WriteAttributeString("xml:id", GenerateId(source.Name + "-" + fullProcedure.Name, "Functions"));

                        writer.WriteStartElement("info");
                        writer.WriteStartElement("keywordset");
                        // Unlike tables and views, the keyword is the annotated title rather than
                        // the bare name.
                        writer.WriteElementString("keyword", procedure.Title);
                        writer.WriteEndElement();
                        writer.WriteEndElement();

                        writer.WriteStartElement("refmeta");

                        writer.WriteElementString("refentrytitle", procedure.Title);

                        writer.WriteEndElement();

                        writer.WriteStartElement("refnamediv");

                        writer.WriteElementString("refname", fullProcedure.Name);

                        writer.WriteStartElement("refpurpose");
                        writer.WriteAttributeString("annotations", mTextMap["FunctionDescriptionHeading"]);

                        if (mProject.IncludeProcedureComments) {

                            if (procedure.Description == null || procedure.Description.Nodes.Count == 0) {
                                if (mProject.MarkMissingDescriptions) {
                                    writer.WriteElementString("errortext", mTextMap["ErrorMissingDescription"]);
                                } else {
                                    WriteDescription(writer, procedure.Description);
                                }
                            } else {
                                WriteDescription(writer, procedure.Description);
                            }
                        }

                        writer.WriteEndElement();

                        writer.WriteEndElement();

                        // The count comes from fullProcedure, but the rows come from the annotated
                        // procedure. A function with no parameters gets a paragraph from
                        // FunctionNoParameters under the parameters heading instead of a table.
                        if (fullProcedure.Parameters.Count > 0) {
                            MapParameters(writer, procedure.Parameters, fullProcedure.Name, annotationMap);
                        } else {
                            writer.WriteStartElement("refsection");

                            writer.WriteElementString("title", mTextMap["FunctionParametersHeading"]);

                            writer.WriteElementString("para", mTextMap["FunctionNoParameters"]);

                            writer.WriteEndElement();
                        }

                        // The returns section needs at least one of the two parameter switches and
                        // a ReturnValue on fullProcedure. The value shown is read from the
                        // annotated procedure.
                        if (mProject.IncludeParameterComments || mProject.IncludeParameterType) {

                            if (fullProcedure.ReturnValue != null) {

                                DatabaseParameter   parameter = procedure.ReturnValue;

                                writer.WriteStartElement("refsection");

                                writer.WriteElementString("title", mTextMap["FunctionReturnsHeading"]);

                                DocBookFragment     fragment = null;

                                // Picks at most one body. With types on and no description, it is
                                // the FunctionTypeReturn format filled with the native type.
                                // Otherwise, with comments on and a non-null description, it is
                                // the description itself.
                                if (mProject.IncludeParameterType && (parameter.Description == null || parameter.Description.Nodes.Count == 0)) {
                                    fragment = new DocBookFragment(string.Format(mTextMap["FunctionTypeReturn"], parameter.NativeType));
                                } else if (mProject.IncludeParameterComments && parameter.Description != null) {
                                    fragment = parameter.Description;
                                }

                                if (fragment != null) {
                                    fragment.WriteContentTo(writer);
                                }

                                // With comments and marking both on, a missing description also
                                // adds errortext after any type line. A function returning int
                                // with no description and all three switches on gets the type
                                // sentence followed by the error marker.
                                if (mProject.IncludeParameterComments) {
                                    if (parameter.Description == null || parameter.Description.Nodes.Count == 0) {
                                        if (mProject.MarkMissingDescriptions) {
                                            writer.WriteElementString("errortext", mTextMap["ErrorMissingDescription"]);
                                        }
                                    }
                                }

                                writer.WriteEndElement();
                            }
                        }

                        // Remarks for functions use the procedure switch.
                        if (mProject.IncludeProcedureRemarks && procedure.Remarks != null && procedure.Remarks.Nodes.Count > 0) {

                            writer.WriteStartElement("refsection");
                            writer.WriteAttributeString("role", "sqlRemarks");

                            writer.WriteElementString("title", mTextMap["FunctionRemarksHeading"]);

                            WriteDescription(writer, procedure.Remarks);

                            writer.WriteEndElement();
                        }

                        // Like views, the definition section depends only on the switch.
                        if (mProject.IncludeProcedureDefinitions) {

                            writer.WriteStartElement("refsection");

                            writer.WriteElementString("title", mTextMap["FunctionDefinitionHeading"]);

                            writer.WriteElementString("programlisting", fullProcedure.Definition);

                            writer.WriteEndElement();
                        }

                        writer.WriteEndElement();
                    }
                }

                writer.WriteEndElement();
            }

            // Procedures reference: the functions layout without a returns section, using the
            // Procedures type for ids and the Procedure text keys.
            if (!source.ExcludeAllProcedures && source.Procedures.Count > 0) {

                writer.WriteStartElement("reference");

                writer.WriteAttributeString("xml:id", GenerateId(source.Name, "Procedures"));

                Summary summary = new Summary(null, null, string.Empty, null);

                IDescribable allDescription = source.ApplyAnnotations(summary, "Procedures", annotationMap, string.Format(mTextMap["ProceduresTitle"], source.Name));

                writer.WriteElementString("title", allDescription.Title);

                writer.WriteStartElement("info");
                writer.WriteStartElement("keywordset");
                writer.WriteElementString("keyword", mTextMap["ProceduresTopicTitle"]);
                writer.WriteEndElement();
                writer.WriteEndElement();

                writer.WriteStartElement("partintro");

                if (allDescription.Description != null && allDescription.Description.Nodes.Count > 0) {

                    writer.WriteStartElement("simplesect");
                    writer.WriteAttributeString("role", "sqlHeading");

                    writer.WriteElementString("title", mTextMap["ProceduresTopicDescription"]);

                    WriteDescription(writer, allDescription.Description);
                    
                    writer.WriteEndElement();
                }

                writer.WriteStartElement("simplesect");
                writer.WriteAttributeString("role", "sqlHeading");

                writer.WriteElementString("title", mTextMap["ProceduresTopicTitle"]);

                writer.WriteStartElement("informaltable");
                writer.WriteAttributeString("class", "reference");

                if (mProject.IncludeProcedureComments) {

                    WriteColumnWidthElement(writer, "35%");
                    WriteColumnWidthElement(writer, "65%");

                    writer.WriteStartElement("thead");
                    writer.WriteStartElement("tr");

                    WriteColumnHeadingElement(writer, mTextMap["ProcedureNameHeading"]);
                    WriteColumnHeadingElement(writer, mTextMap["ProcedureDescriptionHeading"]);

                } else {

                    WriteColumnWidthElement(writer, "100%");

                    writer.WriteStartElement("thead");
                    writer.WriteStartElement("tr");

                    WriteColumnHeadingElement(writer, mTextMap["ProcedureNameHeading"]);
                }

                writer.WriteEndElement();
                writer.WriteEndElement();

                writer.WriteStartElement("tbody");

                // Summary rows link with the Procedures type, matching the refentry ids written in
                // the next loop.
                foreach (DatabaseProcedure procedure in source.Procedures) {

                    if (procedure.Exclude == false) {

                        IDescribable description = source.ApplyAnnotations(procedure, "Procedures", annotationMap, procedure.Title);

                        writer.WriteStartElement("tr");

                        if (mProject.IncludeProcedureComments) {

                            WriteLinkCell(writer, procedure.Name, GenerateIdRef(source.Name + "-" + procedure.Name, "Procedures"));

                            if (description.Description == null || description.Description.Nodes.Count == 0) {
                                if (mProject.MarkMissingDescriptions) {
                                    WriteErrorCell(writer, mTextMap["ErrorMissingDescription"]);
                                } else {
                                    WriteDescriptionCell(writer, description.Description);
                                }
                            } else {

                                WriteDescriptionCell(writer, description.Description);
                            }

                        } else {

                            WriteLinkCell(writer, procedure.Name, GenerateIdRef(source.Name + "-" + procedure.Name, "Procedures"));
                        }

                        writer.WriteEndElement();
                    }
                }

                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();

                foreach (DatabaseProcedure fullProcedure in source.Procedures) {

                    if (fullProcedure.Exclude == false) {

                        // Same split as for functions: the annotated result for Title,
                        // Description, Remarks and Parameters, and fullProcedure for Name,
                        // parameter count and Definition.
                        DatabaseProcedure   procedure = source.ApplyAnnotations(fullProcedure, "Procedures", annotationMap, string.Format(mTextMap["ProcedureTitle"], fullProcedure.Name));

                        writer.WriteStartElement("refentry");

                        writer.WriteAttributeString("xml:id", GenerateId(source.Name + "-" + fullProcedure.Name, "Procedures"));

                        writer.WriteStartElement("info");
                        writer.WriteStartElement("keywordset");
                        writer.WriteElementString("keyword", procedure.Title);
                        writer.WriteEndElement();
                        writer.WriteEndElement();

                        writer.WriteStartElement("refmeta");

                        writer.WriteElementString("refentrytitle", procedure.Title);

                        writer.WriteEndElement();

                        writer.WriteStartElement("refnamediv");

                        writer.WriteElementString("refname", fullProcedure.Name);

                        writer.WriteStartElement("refpurpose");
                        writer.WriteAttributeString("annotations", mTextMap["ProcedureDescriptionHeading"]);

                        if (mProject.IncludeProcedureComments) {

                            if (procedure.Description == null || procedure.Description.Nodes.Count == 0) {
                                if (mProject.MarkMissingDescriptions) {
                                    writer.WriteElementString("errortext", mTextMap["ErrorMissingDescription"]);
                                } else {
                                    WriteDescription(writer, procedure.Description);
                                }
                            } else {
                                WriteDescription(writer, procedure.Description);
                            }
                        }

                        writer.WriteEndElement();

                        writer.WriteEndElement();

                        // Same parameter handling as for functions, with ProcedureNoParameters
                        // when the list is empty.
                        if (fullProcedure.Parameters.Count > 0) {
                            MapParameters(writer, procedure.Parameters, fullProcedure.Name, annotationMap);
                        } else {
                            writer.WriteStartElement("refsection");
                            writer.WriteElementString("title", mTextMap["ProcedureParametersHeading"]);
                            writer.WriteElementString("para", mTextMap["ProcedureNoParameters"]);
                            writer.WriteEndElement();
                        }

                        if (mProject.IncludeProcedureRemarks && procedure.Remarks != null && procedure.Remarks.Nodes.Count > 0) {

                            writer.WriteStartElement("refsection");
                            writer.WriteAttributeString("role", "sqlRemarks");

                            writer.WriteElementString("title", mTextMap["ProcedureRemarksHeading"]);

                            WriteDescription(writer, procedure.Remarks);

                            writer.WriteEndElement();
                        }

                        if (mProject.IncludeProcedureDefinitions) {

                            writer.WriteStartElement("refsection");

                            writer.WriteElementString("title", mTextMap["ProcedureDefinitionHeading"]);

                            writer.WriteElementString("programlisting", fullProcedure.Definition);

                            writer.WriteEndElement();
                        }

                        writer.WriteEndElement();
                    }
                }

                writer.WriteEndElement();
            }

            // Closes the part opened at the start. Every category block closes its own reference,
            // so this is the only element still open.
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes one refsection per trigger. Its title is the TriggerHeading format filled with a
        /// timing label and an event phrase, and the trigger body follows in programlisting.
        /// </summary>
        private void WriteTrigger(XmlWriter writer, DatabaseTrigger trigger) {

            writer.WriteStartElement("refsection");

            writer.WriteStartElement("title");

            string  triggerType = string.Empty;

            // A TriggerType outside the five listed cases leaves the timing label empty.
            switch(trigger.TriggerType) {
                case TriggerType.AfterRow : 
                    triggerType = mTextMap["TriggerTypeAfterRow"];
                    break;
                case TriggerType.AfterStatement : 
                    triggerType = mTextMap["TriggerTypeAfterStatement"];
                    break;
                case TriggerType.BeforeRow : 
                    triggerType = mTextMap["TriggerTypeBeforeRow"];
                    break;
                case TriggerType.BeforeStatement : 
                    triggerType = mTextMap["TriggerTypeBeforeStatement"];
                    break;
                case TriggerType.InsteadOf : 
                    triggerType = mTextMap["TriggerTypeInsteadOf"];
                    break;
            }

            string  triggerDetails = string.Empty;

            // The three variables are the first, second and third slots in event order, not fixed
            // insert, update and delete holders. Each set flag fills the next free slot, and the
            // format grows from single to double to triple. A trigger on update and delete puts
            // the update text in the first slot and the delete text in the second, and uses the
            // double format.
            string  onInsert = null;
            string  onUpdate = null;
            string  onDelete = null;
            string  format = mTextMap["TriggerTypeSingleOn"];

            if (trigger.OnInsert) {
                onInsert = mTextMap["TriggerTypeOnInsert"];
            }

            if (trigger.OnUpdate) {

                if (onInsert == null) {
                    onInsert = mTextMap["TriggerTypeOnUpdate"];
                } else {
                    onUpdate = mTextMap["TriggerTypeOnUpdate"];
                    format = mTextMap["TriggerTypeDoubleOn"];
                }
            }

            if (trigger.OnDelete) {

                if (onInsert == null) {
                    onInsert = mTextMap["TriggerTypeOnDelete"];
                } else if (onUpdate == null) {
                    onUpdate = mTextMap["TriggerTypeOnDelete"];
                    format = mTextMap["TriggerTypeDoubleOn"];
                } else {
                    onDelete = mTextMap["TriggerTypeOnDelete"];
                    format = mTextMap["TriggerTypeTripleOn"];
                }
            }

            // Unused slots are null, which string.Format renders as empty text. With no event flag
            // set, the single format is filled with nothing.
            triggerDetails = string.Format(format, onInsert, onUpdate, onDelete);

            writer.WriteString(string.Format(mTextMap["TriggerHeading"], triggerType, triggerDetails));

            writer.WriteEndElement();

            // The definition is written as escaped text inside programlisting, after the title
            // closes.
            writer.WriteElementString("programlisting", trigger.Definition);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the columns refsection for a table or view. parentType must be Tables or Views to
        /// pick a sort switch; other values leave the list unsorted.
        /// </summary>
        private void MapColumns(DatabaseSource source, XmlWriter writer, List<DatabaseColumn> columns, string parentName, string parentType, Dictionary<string, Annotation> annotationMap) {

            if ((parentType == "Tables" && mProject.SortTableColumns)
             || (parentType == "Views" && mProject.SortViewColumns)) {

                // List.Sort with no comparer uses the columns' default comparison and throws
                // InvalidOperationException if none exists. It reorders the list passed in.
                columns.Sort();
            }

            // These are relative weights, not percentages. Each enabled column adds its weight to
            // totalSize, and each width is its weight times 100 divided by that total in integer
            // division, so the widths can add up to a little under 100.
            int colWidth = 25;
            int typeWidth = 25;
            int descWidth = 50;
            int nulWidth = 20;
            int defWidth = 20;

            // The name column always counts. With every column on, totalSize is 25+25+50+20+20 =
            // 140, giving 17% name, 17% type, 14% nullability, 14% default and 35% description,
            // 97% in all. With names only it is 25, one 100% column.
            int totalSize = colWidth;

            if (mProject.IncludeColumnDataType) {
                totalSize += typeWidth;
            }

            if (mProject.IncludeColumnComments) {
                totalSize += descWidth;
            }

            if (mProject.IncludeColumnNullability) {
                totalSize += nulWidth;
            }

            if (mProject.IncludeColumnDefault) {
                totalSize += defWidth;
            }

            writer.WriteStartElement("refsection");
            writer.WriteAttributeString("role", "sqlColumns");

            writer.WriteElementString("title", mTextMap["ColumnTopicTitle"]);

            writer.WriteStartElement("informaltable");
            writer.WriteAttributeString("class", "reference");

            // Width elements go out in display order: name, type, nullability, default,
            // description. This differs from the order the weights were summed. The headings and
            // cells below use the same display order and must stay in step with it.
            WriteColumnWidthElement(writer, (Convert.ToInt32(colWidth * 100 / totalSize)) + "%");
            
            if (mProject.IncludeColumnDataType) {
                WriteColumnWidthElement(writer, (Convert.ToInt32(typeWidth * 100 / totalSize)) + "%");
            }

            if (mProject.IncludeColumnNullability) {
                WriteColumnWidthElement(writer, (Convert.ToInt32(nulWidth * 100 / totalSize)) + "%");
            }

            if (mProject.IncludeColumnDefault) {
                WriteColumnWidthElement(writer, (Convert.ToInt32(defWidth * 100 / totalSize)) + "%");
            }

            if (mProject.IncludeColumnComments) {
                WriteColumnWidthElement(writer, (Convert.ToInt32(descWidth * 100 / totalSize)) + "%");
            }

            writer.WriteStartElement("thead");
            writer.WriteStartElement("tr");

            WriteColumnHeadingElement(writer, mTextMap["ColumnNameHeading"]);

            if (mProject.IncludeColumnDataType) {
                WriteColumnHeadingElement(writer, mTextMap["ColumnTypeHeading"]);
            }

            if (mProject.IncludeColumnNullability) {
                WriteColumnHeadingElement(writer, mTextMap["ColumnRequiredHeading"]);
            }

            if (mProject.IncludeColumnDefault) {
                WriteColumnHeadingElement(writer, mTextMap["ColumnDefaultHeading"]);
            }

            if (mProject.IncludeColumnComments) {
                WriteColumnHeadingElement(writer, mTextMap["ColumnDescriptionHeading"]);
            }

            writer.WriteEndElement();
            writer.WriteEndElement();

            writer.WriteStartElement("tbody");

            foreach(DatabaseColumn column in columns) {

                writer.WriteStartElement("tr");

                writer.WriteStartElement("td");

                // Primary-key columns mark the name cell with the keyIcon class. The cell is
                // written directly rather than through WritePlainCell because it needs the class
                // and width attributes.
                if (column.PrimaryKey) {
                    writer.WriteAttributeString("class", "keyIcon");
                }

                // Every row repeats the name column's computed percentage as a width attribute.
                writer.WriteAttributeString("width", (Convert.ToInt32(colWidth * 100 / totalSize)) + "%");
                    
                writer.WriteString(column.Name);

                writer.WriteEndElement();

                if (mProject.IncludeColumnDataType) {

                    // Native types go through FormatColumnType for size and precision suffixes.
                    // The language formats map the OleDbType through DatabaseSource, and an
                    // unlisted format prints the enum name.
                    switch(mDataTypeFormat) {
                        case DataTypeFormat.Native : 
                            {
                                string  formattedType = FormatColumnType(column);
                                WritePlainCell(writer, formattedType);
                            }
                            break;
                        case DataTypeFormat.CSharp : 
                            WritePlainCell(writer, DatabaseSource.AdoToCSharp(column.DataType));
                            break;
                        case DataTypeFormat.DotNet : 
                            WritePlainCell(writer, DatabaseSource.AdoToDotNet(column.DataType));
                            break;
                        case DataTypeFormat.VB : 
                            WritePlainCell(writer, DatabaseSource.AdoToVB(column.DataType));
                            break;
                        case DataTypeFormat.Java : 
                            WritePlainCell(writer, DatabaseSource.AdoToJava(column.DataType));
                            break;
                        default: 
                            WritePlainCell(writer, column.DataType.ToString());
                            break;
                    }

                }

                if (mProject.IncludeColumnNullability) {
                    // The heading asks whether a value is required. A nullable column therefore
                    // shows the ColumnRequiredFalse text, and a non-nullable one shows
                    // ColumnRequiredTrue.
                    WritePlainCell(writer, column.Nullable ? mTextMap["ColumnRequiredFalse"] : mTextMap["ColumnRequiredTrue"]);
                }

                if (mProject.IncludeColumnDefault) {
                    WritePlainCell(writer, column.DefaultValue);
                }

                if (mProject.IncludeColumnComments) {

                    // Same rule as in the summary tables: an error cell when marking is on,
                    // otherwise a description cell, so the row stays as wide as the header.
                    if (column.Description == null || column.Description.Nodes.Count == 0) {
                        if (mProject.MarkMissingDescriptions) {
                            WriteErrorCell(writer, mTextMap["ErrorMissingDescription"]);
                        } else {
                            WriteDescriptionCell(writer, column.Description);
                        }
                    } else {

                        WriteDescriptionCell(writer, column.Description);
                    }
                }

                writer.WriteEndElement();
            }

            writer.WriteEndElement();
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        /// <summary>
        /// Builds a native type label by appending length, precision or scale to NativeType, then
        /// OtherType after a space. It reads only the column passed in.
        /// </summary>
        public static string FormatColumnType(DatabaseColumn column) {

            string  formattedType = column.NativeType;

            switch(column.DataType) {

                case OleDbType.Char : 
                case OleDbType.WChar : 
                case OleDbType.VarChar : 
                case OleDbType.VarWChar : 
                case OleDbType.VarBinary : 
                    // Size -1 gives a max suffix, so nvarchar with Size -1 becomes nvarchar(max)
                    // and with Size 50 becomes nvarchar(50). Size 0 or any other negative adds no
                    // suffix.
                    if (column.Size == -1) {
                        formattedType += "(max)";
                    } else if (column.Size > 0) {
                        formattedType += "(" + column.Size + ")";
                    }
                    break;

                case OleDbType.Decimal : 
                case OleDbType.Numeric : 
                    // A specified, positive precision takes priority over Size. Precision 10 and
                    // scale 2 give decimal(10,2), while scale 0 or unspecified gives decimal(10).
                    // Without a usable precision, a specified positive Size gives decimal(n).
                    if (column.PrecisionSpecified && column.Precision > 0) {
                        formattedType += "(" + column.Precision;
                        if (column.ScaleSpecified && column.Scale > 0) {
                            formattedType += "," + column.Scale;
                        }
                        formattedType += ")";
                    } else if (column.SizeSpecified && column.Size > 0) {
                        formattedType += "(" + column.Size + ")";
                    } 
                    break;

                // Long text types get no suffix, the same result as any type the switch does not
                // list.
                case OleDbType.LongVarChar : 
                case OleDbType.LongVarWChar : 
                    break;
            }

            // A non-null OtherType is appended after a single space. The char literal concatenates
            // as text.
            if (column.OtherType != null) {
                return formattedType + ' ' + column.OtherType;
            }

            return formattedType;
        }

        /// <summary>
        /// Writes the parameters refsection for a function or procedure, laid out like MapColumns
        /// with weights of 35 for name, 20 for type, 20 for direction and 45 for description.
        /// </summary>
        private void MapParameters(XmlWriter writer, List<DatabaseParameter> parms, string procName, Dictionary<string, Annotation> annotationMap) {

            int paramWidth = 35;
            int typeWidth = 20;
            int descWidth = 45;
            int dirWidth = 20;

            // With all three optional columns on, totalSize is 120, giving 29% name, 16% type, 16%
            // direction and 37% description. With only names it is 35, one 100% column.
            int totalSize = paramWidth;

            if (mProject.IncludeParameterType) {
                totalSize += typeWidth;
            }

            if (mProject.IncludeParameterComments) {
                totalSize += descWidth;
            }

            if (mProject.IncludeParameterDirection) {
                totalSize += dirWidth;
            }

            writer.WriteStartElement("refsection");
            writer.WriteAttributeString("role", "sqlParameters");

            writer.WriteElementString("title", mTextMap["ParameterTopicTitle"]);

            writer.WriteStartElement("informaltable");
            writer.WriteAttributeString("class", "reference");

            // Width elements, headings and cells all run name, type, direction, description, and
            // must stay in that order together.
            WriteColumnWidthElement(writer, (Convert.ToInt32(paramWidth * 100 / totalSize)) + "%");
            
            if (mProject.IncludeParameterType) {
                WriteColumnWidthElement(writer, (Convert.ToInt32(typeWidth * 100 / totalSize)) + "%");
            }
            if (mProject.IncludeParameterDirection) {
                WriteColumnWidthElement(writer, (Convert.ToInt32(dirWidth * 100 / totalSize)) + "%");
            }
            if (mProject.IncludeParameterComments) {
                WriteColumnWidthElement(writer, (Convert.ToInt32(descWidth * 100 / totalSize)) + "%");
            }

            writer.WriteStartElement("thead");
            writer.WriteStartElement("tr");

            WriteColumnHeadingElement(writer, mTextMap["ParameterNameHeading"]);

            if (mProject.IncludeParameterType) {
                WriteColumnHeadingElement(writer, mTextMap["ParameterTypeHeading"]);
            }

            if (mProject.IncludeParameterDirection) {
                WriteColumnHeadingElement(writer, mTextMap["ParameterDirectionHeading"]);
            }

            if (mProject.IncludeParameterComments) {

                WriteColumnHeadingElement(writer, mTextMap["ParameterDescriptionHeading"]);
            }

            writer.WriteEndElement();
            writer.WriteEndElement();

            writer.WriteStartElement("tbody");

            foreach(DatabaseParameter parameter in parms) {

                // Parameters with the ReturnValue direction get no row here. For functions, Map
                // writes them in the Returns section instead.
                if (parameter.Direction != ParameterDirection.ReturnValue) {

                    writer.WriteStartElement("tr");

                    writer.WriteStartElement("td");

                    writer.WriteAttributeString("width", (Convert.ToInt32(paramWidth * 100 / totalSize)) + "%");

                    writer.WriteString(parameter.Name);

                    writer.WriteEndElement();

                    if (mProject.IncludeParameterType) {

                        switch(mDataTypeFormat) {
                            case DataTypeFormat.Native : {

                                    // In native format, only the listed string and binary types
                                    // with a positive Size get a (size) suffix. varchar with Size
                                    // 20 becomes varchar(20), while a decimal shows just its
                                    // native name.
                                    string  typeName = parameter.NativeType;

                                    if (parameter.Size > 0) {
                                        switch(parameter.DataType) {
                                            case OleDbType.Char : 
                                            case OleDbType.WChar : 
                                            case OleDbType.VarChar : 
                                            case OleDbType.VarWChar : 
                                            case OleDbType.VarBinary : 
                                                typeName += "(" + parameter.Size + ")";
                                                break;
                                        }
                                    }

                                    WritePlainCell(writer, typeName);
                                    break;
                                }
                            case DataTypeFormat.CSharp : 
                                WritePlainCell(writer, DatabaseSource.AdoToCSharp(parameter.DataType));
                                break;
                            case DataTypeFormat.DotNet : 
                                WritePlainCell(writer, DatabaseSource.AdoToDotNet(parameter.DataType));
                                break;
                            case DataTypeFormat.VB : 
                                WritePlainCell(writer, DatabaseSource.AdoToVB(parameter.DataType));
                                break;
                            case DataTypeFormat.Java : 
                                WritePlainCell(writer, DatabaseSource.AdoToJava(parameter.DataType));
                                break;
                            default: 
                                WritePlainCell(writer, parameter.DataType.ToString());
                                break;
                        }

                    }

                    if (mProject.IncludeParameterDirection) {
                        // Direction text comes from FormatDirection, which falls back to the enum
                        // name.
                        WritePlainCell(writer, FormatDirection(parameter.Direction));
                    }

                    if (mProject.IncludeParameterComments) {

                        if (parameter.Description == null || parameter.Description.Nodes.Count == 0) {
                            if (mProject.MarkMissingDescriptions) {
                                WriteErrorCell(writer, mTextMap["ErrorMissingDescription"]);
                            } else {
                                WriteDescriptionCell(writer, parameter.Description);
                            }
                        } else {

                            WriteDescriptionCell(writer, parameter.Description);
                        }
                    }

                    writer.WriteEndElement();
                }
            }

            writer.WriteEndElement();
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        /// <summary>
        /// Maps the four ParameterDirection values to localized text. Any other value returns the
        /// enum member's name from ToString.
        /// </summary>
        private string FormatDirection(ParameterDirection direction) {

            switch(direction) {
                case ParameterDirection.InputOutput :
                    return mTextMap["ParameterDirectionInputOutput"];
                case ParameterDirection.ReturnValue :
                    return mTextMap["ParameterDirectionReturnValue"];
                case ParameterDirection.Input :
                    return mTextMap["ParameterDirectionInput"];
                case ParameterDirection.Output :
                    return mTextMap["ParameterDirectionOutput"];
            }

            return direction.ToString();
        }

        /// <summary>
        /// Builds an id from a two-letter prefix for the item type, a hyphen and the item name.
        /// Slash, backslash, question mark, colon, square brackets, space and hash in the name are
        /// replaced with underscores.
        /// </summary>
        public override string GenerateItemId(string itemName, string itemType) {

            if (itemName == null) {
                throw new ArgumentNullException("itemName");
            }

            if (itemType == null) {
                throw new ArgumentNullException("itemType");
            }

            string  prefix = null;

            // Only these six type strings are accepted, matched case-sensitively. Anything else
            // throws InvalidOperationException.
            switch(itemType) {
                case "Tables" : 
                    prefix = "TB";
                    break;
                case "Views" : 
                    prefix = "VW";
                    break;
                case "Functions" : 
                    prefix = "FN";
                    break;
                case "Procedures" : 
                    prefix = "PR";
                    break;
                case "Parameters" : 
                    prefix = "PA";
                    break;
                case "Sources" : 
                    prefix = "DB";
                    break;
                default : 
                    throw new InvalidOperationException("Unknown item type: " + itemType);
            }

            // Name Sales-[dbo].[Order Details] with type Tables becomes
            // TB-Sales-_dbo_._Order_Details_. Dots and hyphens are kept unchanged.
            return prefix + "-" + itemName.Replace('/', '_').Replace('\\', '_').Replace('?', '_').Replace(':', '_').Replace(']', '_').Replace('[', '_').Replace(' ', '_').Replace('#', '_');
        }
    }
}
