/*
 * An abstract base for documenting one database as a Source: it holds the tables, views,
 * procedures and functions that a subclass reads from the server, and it serialises those lists as
 * XML elements. ApplyFilters sets each item's Exclude flag from the Filters list. The
 * ApplyAnnotations overloads build annotated copies of items, and WriteAnnotationsToXml writes
 * those copies out grouped by category. MinimizeAnnotations and GetMismatchedAnnotations compare
 * the Annotations list against maps built from the current lists, so the lists must already be
 * loaded when these methods run. ParseComments and FormatComments convert between raw comment text
 * and CommentBlock parts, and the static Ado* methods map OleDbType values to type names in
 * several languages.
 */
using System;
using System.Collections.Generic;
using System.Data.OracleClient;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Data.OleDb;
using System.Xml.Serialization;
using Jaltetor.TechWriter.Common;

namespace Jaltetor.TechWriter.Database
{
  /// <summary>
  /// Subclasses provide ConnectionString and WriteAnnotationsToScript and fill the four item lists.
  /// Everything else here works only on the lists already held in memory.
  /// </summary>
  public abstract class DatabaseSource : Source
  {
    /// <summary>
    /// These item-type keys appear in Annotation.ItemType and ParentType, Filter.ItemType and the
    /// XML "type" attributes. The switch statements below match on these exact strings, so renaming
    /// one breaks any annotations and filters saved under the old text.
    /// </summary>
    public const string TableItems = "Tables";
    public const string ColumnItems = "Columns";
    public const string ViewItems = "Views";
    public const string FunctionItems = "Functions";
    public const string ProcedureItems = "Procedures";
    public const string ParameterItems = "Parameters";

    private DatabaseType mDatabaseType;
    private string mUserName;
    private string mPassword;
    private string mSchema;
    private List<DatabaseTable> mTables;
    private List<DatabaseView> mViews;
    private List<DatabaseProcedure> mProcedures;
    private List<DatabaseProcedure> mFunctions;
    /// <summary>
    /// These are summary flags that ApplyFilters recomputes from the Filters list. Each one ends
    /// true when no item of its category is left included, and that includes a category with no
    /// items at all.
    /// </summary>
    private bool mExcludeAllTables;
    private bool mExcludeAllViews;
    private bool mExcludeAllProcedures;
    private bool mExcludeAllFunctions;
    private string mWarning;
    private DocBookFragment mDescription;
    private string mTitle;

    /// <summary>
    /// Each subclass builds this from its own settings, such as UserName, Password and Schema.
    /// </summary>
    public abstract string ConnectionString { get; }

    public abstract void WriteAnnotationsToScript(StreamWriter writer,
        CommentModel commentModel);

    /// <summary>
    /// Warning and the four ExcludeAll flags carry XmlIgnore, so they are not saved with the
    /// source. The flags are rebuilt by the next ApplyFilters call.
    /// </summary>
    [XmlIgnore]
    public string Warning
    {
      get{return this.mWarning;}
      set{this.mWarning = value;}
    }

    [XmlIgnore]
    public bool ExcludeAllViews
    {
      get{return this.mExcludeAllViews;}
      set{this.mExcludeAllViews = value;}
    }

    [XmlIgnore]
    public bool ExcludeAllTables
    {
      get{return this.mExcludeAllTables;}
      set{this.mExcludeAllTables = value;}
    }

    [XmlIgnore]
    public bool ExcludeAllProcedures
    {
      get{return this.mExcludeAllProcedures;}
      set{this.mExcludeAllProcedures = value;}
    }

    [XmlIgnore]
    public bool ExcludeAllFunctions
    {
      get{return this.mExcludeAllFunctions;}
      set{this.mExcludeAllFunctions = value;}
    }
    
    /// <summary>
    /// Reading this compares CommentModel with JavaDoc. Writing true switches CommentModel to
    /// JavaDoc, while writing false leaves CommentModel as it was, so this setter can never switch
    /// away from JavaDoc.
    /// </summary>
    public bool EnableJavaDocParsing
    {
      get{return this.CommentModel == CommentModel.JavaDoc;}
      set
      {
        if (value) this.CommentModel = CommentModel.JavaDoc;
      }
    }

    /// <summary>
    /// XmlElement with a fixed ElementName writes each list as repeated sibling elements, one per
    /// item, rather than inside a wrapper element.
    /// </summary>
    [XmlElement(typeof(DatabaseTable), ElementName = "Table")]
    public List<DatabaseTable> Tables
    {
      get{return this.mTables;}
      set{this.mTables = value;}
    }

    [XmlElement(typeof(DatabaseView), ElementName = "View")]
    public List<DatabaseView> Views
    {
      get{return this.mViews;}
      set{this.mViews = value;}
    }

    /// <summary>
    /// Procedures and Functions share the element type DatabaseProcedure. Only the element names
    /// "Procedure" and "Function" keep them apart when the XML is read back.
    /// </summary>
    [XmlElement(typeof(DatabaseProcedure), ElementName = "Procedure")]
    public List<DatabaseProcedure> Procedures
    {
      get{return this.mProcedures;}
      set{this.mProcedures = value;}
    }

    [XmlElement(typeof(DatabaseProcedure), ElementName = "Function")]
    public List<DatabaseProcedure> Functions
    {
      get{return this.mFunctions;}
      set{this.mFunctions = value;}
    }

    public DatabaseType DatabaseType
    {
      get{return this.mDatabaseType;}
      set{this.mDatabaseType = value;}
    }

    /// <summary>
    /// The Description and Category attributes group these two properties under "Security" in a
    /// property grid.
    /// </summary>
    [Description("User name")]
    [Category("Security")]
    public string UserName
    {
      get{return this.mUserName;}
      set{this.mUserName = value;}
    }

    [Description("Password")]
    [Category("Security")]
    public string Password
    {
      get{return this.mPassword;}
      set{this.mPassword = value;}
    }

    public string Schema
    {
      get{return this.mSchema;}
      set{this.mSchema = value;}
    }
    
    /// <summary>
    /// When no title has been set, the title is built from Name. For example, Name "HR" gives "HR
    /// Database". Setting the title to null brings this default back.
    /// </summary>
    public override string Title
    {
      get
      {
        if (this.mTitle == null)
        {
          return this.Name + " Database";
        }
        else
        {
          return this.mTitle;
        }
      }
      set{this.mTitle = value;}
    }
    
    public override string SourceType
    {
      get
      {
        return this.DatabaseType.ToString();
      }
    }

    public override string SourceFamily
    {
      get
      {
        return "Database";
      }
    }

    /// <summary>
    /// The constructor already assigns an empty fragment, so this default text is only built after
    /// the Description setter has been given null.
    /// </summary>
    public override DocBookFragment Description
    {
      get
      {
        if (this.mDescription == null)
        {
          this.mDescription = new DocBookFragment("This database reference " +
              "documents the " + this.Name + " database.");
        }
        
        return this.mDescription;
      }
      set{this.mDescription = value;}
    }
    
    /// <summary>
    /// Starting every list empty lets the foreach loops and the ListToDictionary calls below run on
    /// a new source without null checks.
    /// </summary>
    public DatabaseSource()
    {
      this.mTables = new List<DatabaseTable>();
      this.mViews = new List<DatabaseView>();
      this.mProcedures = new List<DatabaseProcedure>();
      this.mFunctions = new List<DatabaseProcedure>();
      this.mDescription = new DocBookFragment();
    }

    /// <summary>
    /// Loads the default text table embedded in this assembly, then passes it with customFile to
    /// Content.LoadCustomTextMap and returns that result. WriteAnnotationsToXml reads the title
    /// formats from it by key.
    /// </summary>
    public static SortedDictionary<string, string> GetLanguageText(
        string customFile)
    {
      System.Reflection.Assembly assembly =
          System.Reflection.Assembly.GetExecutingAssembly();

      Stream stream = null;

      try
      {
        // The resource name must match the namespace-qualified name of the embedded file.
        // GetManifestResourceStream returns null when no resource of that name exists.
        stream = assembly.GetManifestResourceStream(
            "Jaltetor.TechWriter.Database.DefaultLanguageText.xml");
        SortedDictionary<string, string> textMap = Content.LoadTextMap(stream);
        return Content.LoadCustomTextMap(textMap, customFile);
      }
      finally
      {
        // The finally block closes the stream even when loading the map throws. The null check
        // covers a missing resource.
        if (stream != null) stream.Close();
      }
    }

    /// <summary>
    /// Writes one Source element. Inside it comes an Annotation for the whole source, then, for
    /// tables, views, procedures and functions in that order, one category-level Annotation
    /// followed by one Annotation for each item that has a description after annotations are
    /// applied. The writer is flushed at the end.
    /// </summary>
    public override void WriteAnnotationsToXml(ISettings project,
        XmlWriter writer, CommentModel commentModel)
    {
      SortedDictionary<string, string> languageText =
          GetLanguageText(project.Language);

      // The map is built once and passed to every ApplyAnnotations call below.
      Dictionary<string, Annotation> annotationMap =
          Annotation.ListToDictionary(this.Annotations);

      // This placeholder stands in for the whole source, so the base ApplyAnnotations can apply
      // any source-level title and description annotations to it.
      Summary summary = new Summary(string.Empty, null, this.Name, null);
      CommentBlock comments = new CommentBlock();
      IDescribable annotatedItem = null;
      
      writer.WriteStartElement("Source");
      writer.WriteAttributeString("name", this.Name);

      writer.WriteStartElement("Annotation");
      writer.WriteAttributeString("type", SourceItems);
      // The default title comes from the "DatabaseTitle" format with Name put in as argument 0.
      // Any key missing from languageText makes the SortedDictionary indexer throw
      // KeyNotFoundException.
      annotatedItem = base.ApplyAnnotations(summary,
          SourceItems, annotationMap, 
          string.Format(languageText["DatabaseTitle"], this.Name));
      writer.WriteAttributeString("title", annotatedItem.Title);
      comments.Summary = annotatedItem.Description;
      comments.FormatToXml(commentModel, false, writer);
      writer.WriteEndElement();
      
      // Do tables.
      
      summary = new Summary(string.Empty, null, string.Empty, null);

      // This category-level Annotation has no name attribute. Its title and description come from
      // annotations stored under the Tables item type, applied to a summary that has an empty
      // name.
      writer.WriteStartElement("Annotation");
      writer.WriteAttributeString("type", TableItems);
      annotatedItem = base.ApplyAnnotations(summary, TableItems, annotationMap,
          string.Format(languageText["TablesTitle"], this.Name));
      writer.WriteAttributeString("title", annotatedItem.Title);
      comments.Summary = annotatedItem.Description;
      comments.FormatToXml(commentModel, false, writer);
      writer.WriteEndElement();

      foreach (DatabaseTable sourceTable in this.Tables)
      {
        // The table overload also applies remarks and per-column description annotations, so
        // FormatCommentsToXml receives the annotated columns.
        DatabaseTable annotatedTable = this.ApplyAnnotations(sourceTable, 
            annotationMap, string.Format(languageText["TableTitle"], 
            sourceTable.Name));
        // A table whose annotated Description is null gets no Annotation element at all. A
        // non-null but empty fragment is still written.
        if (annotatedTable.Description != null)
        {
          writer.WriteStartElement("Annotation");
          writer.WriteAttributeString("type", TableItems);
          writer.WriteAttributeString("name", annotatedTable.Name);
          writer.WriteAttributeString("title", annotatedTable.Title);
          this.FormatCommentsToXml(annotatedTable, commentModel, false, 
              writer);
          writer.WriteEndElement();
        }
      }

      // Do Views.
      
      writer.WriteStartElement("Annotation");
      writer.WriteAttributeString("type", ViewItems);
      annotatedItem = base.ApplyAnnotations(summary, ViewItems, annotationMap,
          string.Format(languageText["ViewsTitle"], this.Name));
      writer.WriteAttributeString("title", annotatedItem.Title);
      comments.Summary = annotatedItem.Description;
      comments.FormatToXml(commentModel, false, writer);
      writer.WriteEndElement();

      // Views follow the same pattern as tables and reuse the empty-named summary built for the
      // tables category.
      foreach (DatabaseView sourceView in this.Views)
      {
        DatabaseView annotatedView = this.ApplyAnnotations(sourceView, 
            annotationMap, string.Format(languageText["ViewTitle"],
            sourceView.Name));

        if (annotatedView.Description != null)
        {
          writer.WriteStartElement("Annotation");
          writer.WriteAttributeString("type", ViewItems);
          writer.WriteAttributeString("name", annotatedView.Name);
          writer.WriteAttributeString("title", annotatedView.Title);
          this.FormatCommentsToXml(annotatedView, commentModel, false, 
              writer);
          writer.WriteEndElement();
        }
      }
        
      // Do Procedures.

      writer.WriteStartElement("Annotation");
      writer.WriteAttributeString("type", ProcedureItems);
      annotatedItem = base.ApplyAnnotations(summary, ProcedureItems, 
          annotationMap, string.Format(languageText["ProceduresTitle"],
          this.Name));
      writer.WriteAttributeString("title", annotatedItem.Title);
      comments.Summary = annotatedItem.Description;
      comments.FormatToXml(commentModel, false, writer);
      writer.WriteEndElement();
      
      foreach (DatabaseProcedure sourceProcedure in this.Procedures)
      {
        // The procedure overload is given the item type, so the same DatabaseProcedure class can
        // be keyed under either Procedures or Functions.
        DatabaseProcedure annotatedProcedure = this.ApplyAnnotations(
            sourceProcedure, ProcedureItems, annotationMap,
            string.Format(languageText["ProcedureTitle"], 
            sourceProcedure.Name));
        if (annotatedProcedure.Description != null)
        {
          writer.WriteStartElement("Annotation");
          writer.WriteAttributeString("type", ProcedureItems);
          writer.WriteAttributeString("name", annotatedProcedure.Name);
          writer.WriteAttributeString("title", annotatedProcedure.Title);
          this.FormatCommentsToXml(annotatedProcedure, commentModel, false, 
              writer);
          writer.WriteEndElement();
        }
      }

      // Do Functions.
      
      writer.WriteStartElement("Annotation");
      writer.WriteAttributeString("type", FunctionItems);
      annotatedItem = base.ApplyAnnotations(summary, FunctionItems, 
          annotationMap, string.Format(languageText["FunctionsTitle"],
          this.Name));
      writer.WriteAttributeString("title", annotatedItem.Title);
      comments.Summary = annotatedItem.Description;
      comments.FormatToXml(commentModel, false, writer);
      writer.WriteEndElement();
      
      // Functions come last and are keyed under FunctionItems. That keying lets the procedure
      // overload look up function-specific annotations.
      foreach (DatabaseProcedure sourceFunction in this.Functions)
      {
        DatabaseProcedure annotatedFunction = this.ApplyAnnotations(
            sourceFunction, FunctionItems, annotationMap, 
            string.Format(languageText["FunctionTitle"], sourceFunction.Name));
        if (annotatedFunction.Description != null)
        {
          writer.WriteStartElement("Annotation");
          writer.WriteAttributeString("type", FunctionItems);
          writer.WriteAttributeString("name", annotatedFunction.Name);
          writer.WriteAttributeString("title", annotatedFunction.Title);
          this.FormatCommentsToXml(annotatedFunction, commentModel, false, 
              writer);
          writer.WriteEndElement();
        }
      }

      // This closes the Source element opened at the top of the method. Every per-category element
      // opened in between is already closed.
      writer.WriteEndElement();
      writer.Flush();
    }

    /// <summary>
    /// A database source depends on no other source, so this always returns an empty list.
    /// </summary>
    public override List<Source> GetDependencies()
    {
      return new List<Source>();
    }

    /// <summary>
    /// Only tables are offered for preview. The result is a new list, so changes to it do not touch
    /// Tables.
    /// </summary>
    public override List<IDescribable> GetPreviewItems() 
    {
      return new List<IDescribable>(this.Tables.ToArray());
    }
    
    /// <summary>
    /// Removes every annotation that adds nothing to the item's current values, and every
    /// annotation of a type the item does not support. An annotation whose target is missing from
    /// the current lists is kept, so GetMismatchedAnnotations can still report it.
    /// </summary>
    public override void MinimizeAnnotations()
    {
      Dictionary<string, DatabaseTable> tableMap =
          DatabaseTable.ListToDictionary(this.Tables);
      Dictionary<string, DatabaseView> viewMap =
          DatabaseView.ListToDictionary(this.Views);
      Dictionary<string, DatabaseProcedure> procedureMap =
          DatabaseProcedure.ListToDictionary(this.Procedures);
      Dictionary<string, DatabaseProcedure> functionMap =
          DatabaseProcedure.ListToDictionary(this.Functions);

      // The loop walks backwards because RemoveAt shifts later entries down. With three
      // annotations, removing index 2 and then visiting 1 and 0 leaves every index valid, whereas
      // a forward walk would skip the entry that slides into a removed slot.
      for (int i = this.Annotations.Count - 1; i >= 0; i--)
      {
        Annotation annotation = this.Annotations[i];
        string itemType = annotation.ItemType;

        switch (itemType)
        {
          // SourceItems comes from the base class. Only annotations naming this source are
          // checked, and any type other than title, description or remarks is dropped.
          case SourceItems:
            if (annotation.ItemName == this.Name)
            {
              switch (annotation.AnnotationType)
              {
                case AnnotationType.Title:
                  // The comparisons use the source items' own values, not annotated copies, so an
                  // annotation that repeats what the database already says counts as redundant.
                  if (this.IsTextEqual(annotation.Text, this.Title))
                  {
                    this.Annotations.RemoveAt(i);
                  }
                  break;

                case AnnotationType.Description:
                  if (this.IsXmlEqual(annotation.Xml, this.Description))
                  {
                    this.Annotations.RemoveAt(i);
                  }
                  break;

                case AnnotationType.Remarks:
                  if (this.IsXmlEqual(annotation.Xml, this.Remarks))
                  {
                    this.Annotations.RemoveAt(i);
                  }
                  break;

                default:
                  this.Annotations.RemoveAt(i);
                  break;
              }
            }
            break;
            
          // A named table annotation is checked against the table of that name. An unnamed one is
          // a category-level annotation for the Tables heading.
          case TableItems:
            if (annotation.ItemName != null && annotation.ItemName.Length > 0)
            {
              if (tableMap.ContainsKey(annotation.ItemName))
              {
                DatabaseTable sourceTable = tableMap[annotation.ItemName];

                switch (annotation.AnnotationType)
                {
                  case AnnotationType.Title:
                    if (this.IsTextEqual(annotation.Text, 
                        sourceTable.Title))
                    {
                      this.Annotations.RemoveAt(i);
                    }
                    break;
                  
                  case AnnotationType.Description:
                    if (this.IsXmlEqual(annotation.Xml,
                        sourceTable.Description))
                    {
                      this.Annotations.RemoveAt(i);
                    }
                    break;
                    
                  case AnnotationType.Remarks:
                    if (this.IsXmlEqual(annotation.Xml,
                        sourceTable.Remarks))
                    {
                      this.Annotations.RemoveAt(i);
                    }
                    break;
                    
                  default:
                    this.Annotations.RemoveAt(i);
                    break;
                }
              }
            }
            else
            {
              // For a category-level annotation, only a description survives, and only when
              // IsXmlEqual reports that it differs from null. Titles and all other types are
              // removed here.
              if (annotation.AnnotationType == AnnotationType.Description)
              {
                if (this.IsXmlEqual(annotation.Xml, null))
                {
                  this.Annotations.RemoveAt(i);
                }
              }
              else
              {
                this.Annotations.RemoveAt(i);
              }
            }
            break;
            
          // Column annotations are resolved through their parent, ParentType and ParentName,
          // because column names are only unique within one table or view. A column annotation
          // whose ParentType is neither Tables nor Views is left untouched.
          case ColumnItems:
            if (annotation.ParentType == TableItems)
            {
              if (tableMap.ContainsKey(annotation.ParentName))
              {
                DatabaseTable sourceTable = tableMap[annotation.ParentName];
                Dictionary<string, DatabaseColumn> columnMap =
                    DatabaseColumn.ListToDictionary(sourceTable.Columns);
                if (columnMap.ContainsKey(annotation.ItemName))
                {
                  DatabaseColumn sourceColumn = columnMap[annotation.ItemName];
                  // Columns support only description annotations, so any other type under a known
                  // column is removed without comparison.
                  if (annotation.AnnotationType == AnnotationType.Description)
                  {
                    if (this.IsXmlEqual(annotation.Xml,
                        sourceColumn.Description))
                    {
                      this.Annotations.RemoveAt(i);
                    }
                  }
                  else
                  {
                    this.Annotations.RemoveAt(i);
                  }
                }
              }
            }
            else if (annotation.ParentType == ViewItems)
            {
              if (viewMap.ContainsKey(annotation.ParentName))
              {
                DatabaseView sourceView = viewMap[annotation.ParentName];
                Dictionary<string, DatabaseColumn> columnMap =
                    DatabaseColumn.ListToDictionary(sourceView.Columns);
                if (columnMap.ContainsKey(annotation.ItemName))
                {
                  DatabaseColumn sourceColumn = columnMap[annotation.ItemName];
                  if (annotation.AnnotationType == AnnotationType.Description)
                  {
                    if (this.IsXmlEqual(annotation.Xml, 
                        sourceColumn.Description))
                    {
                      this.Annotations.RemoveAt(i);
                    }
                  }
                  else
                  {
                    this.Annotations.RemoveAt(i);
                  }
                }
              }
            }
            break;

          case ViewItems:
            if (annotation.ItemName != null && annotation.ItemName.Length > 0)
            {
              if (viewMap.ContainsKey(annotation.ItemName))
              {
                DatabaseView sourceView = viewMap[annotation.ItemName];

                switch (annotation.AnnotationType)
                {
                  case AnnotationType.Title:
                    if (this.IsTextEqual(annotation.Text, 
                        sourceView.Title))
                    {
                      this.Annotations.RemoveAt(i);
                    }
                    break;
                  
                  case AnnotationType.Description:
                    if (this.IsXmlEqual(annotation.Xml,
                        sourceView.Description))
                    {
                      this.Annotations.RemoveAt(i);
                    }
                    break;
                    
                  case AnnotationType.Remarks:
                    if (this.IsXmlEqual(annotation.Xml,
                        sourceView.Remarks))
                    {
                      this.Annotations.RemoveAt(i);
                    }
                    break;

                  default:
                    this.Annotations.RemoveAt(i);
                    break;
                }
              }
            }
            else
            {
              if (annotation.AnnotationType == AnnotationType.Description)
              {
                if (this.IsXmlEqual(annotation.Xml, null))
                {
                  this.Annotations.RemoveAt(i);
                }
              }
              else
              {
                this.Annotations.RemoveAt(i);
              }
            }
            break;
            
          // Functions and procedures use the same rules as tables and views, but look names up in
          // their own maps, because a procedure and a function may share a name.
          case FunctionItems:
            if (annotation.ItemName != null && annotation.ItemName.Length > 0)
            {
              if (functionMap.ContainsKey(annotation.ItemName))
              {
                DatabaseProcedure sourceFunction = functionMap[annotation.ItemName];

                switch (annotation.AnnotationType)
                {
                  case AnnotationType.Title:
                    if (this.IsTextEqual(annotation.Text, 
                        sourceFunction.Title))
                    {
                      this.Annotations.RemoveAt(i);
                    }
                    break;
                  
                  case AnnotationType.Description:
                    if (this.IsXmlEqual(annotation.Xml,
                        sourceFunction.Description))
                    {
                      this.Annotations.RemoveAt(i);
                    }
                    break;
                    
                  case AnnotationType.Remarks:
                    if (this.IsXmlEqual(annotation.Xml,
                        sourceFunction.Remarks))
                    {
                      this.Annotations.RemoveAt(i);
                    }
                    break;

                  default:
                    this.Annotations.RemoveAt(i);
                    break;
                }
              }
            }
            else
            {
              if (annotation.AnnotationType == AnnotationType.Description)
              {
                if (this.IsXmlEqual(annotation.Xml, null))
                {
                  this.Annotations.RemoveAt(i);
                }
              }
              else
              {
                this.Annotations.RemoveAt(i);
              }
            }
            break;
            
          case ProcedureItems:
            if (annotation.ItemName != null && annotation.ItemName.Length > 0)
            {
              if (procedureMap.ContainsKey(annotation.ItemName))
              {
                DatabaseProcedure sourceProcedure = procedureMap[annotation.ItemName];

                switch (annotation.AnnotationType)
                {
                  case AnnotationType.Title:
                    if (this.IsTextEqual(annotation.Text, 
                        sourceProcedure.Title))
                    {
                      this.Annotations.RemoveAt(i);
                    }
                    break;
                  
                  case AnnotationType.Description:
                    if (this.IsXmlEqual(annotation.Xml,
                        sourceProcedure.Description))
                    {
                      this.Annotations.RemoveAt(i);
                    }
                    break;
                    
                  case AnnotationType.Remarks:
                    if (this.IsXmlEqual(annotation.Xml,
                        sourceProcedure.Remarks))
                    {
                      this.Annotations.RemoveAt(i);
                    }
                    break;

                  default:
                    this.Annotations.RemoveAt(i);
                    break;
                }
              }
            }
            else
            {
              if (annotation.AnnotationType == AnnotationType.Description)
              {
                if (this.IsXmlEqual(annotation.Xml, null))
                {
                  this.Annotations.RemoveAt(i);
                }
              }
              else
              {
                this.Annotations.RemoveAt(i);
              }
            }
            break;

          // A parameter's parent is tried first in the procedure map and then in the function map,
          // so when a name exists in both, the procedure's parameters win.
          case ParameterItems: 
            if (procedureMap.ContainsKey(annotation.ParentName))
            {
              DatabaseProcedure sourceProcedure = procedureMap[
                  annotation.ParentName];
              Dictionary<string, DatabaseParameter> parameterMap =
                  DatabaseParameter.ListToDictionary(sourceProcedure
                  .Parameters);
              if (parameterMap.ContainsKey(annotation.ItemName))
              {
                DatabaseParameter sourceParameter = parameterMap[
                    annotation.ItemName];
                if (annotation.AnnotationType == AnnotationType.Description)
                {
                  if (this.IsXmlEqual(annotation.Xml, 
                      sourceParameter.Description))
                  {
                    this.Annotations.RemoveAt(i);
                  }
                }
                else
                {
                  this.Annotations.RemoveAt(i);
                }
              }
            }
            else if (functionMap.ContainsKey(annotation.ParentName))
            {
              DatabaseProcedure sourceFunction = functionMap[
                  annotation.ParentName];
              Dictionary<string, DatabaseParameter> parameterMap =
                  DatabaseParameter.ListToDictionary(sourceFunction.Parameters);
              if (parameterMap.ContainsKey(annotation.ItemName))
              {
                DatabaseParameter sourceParameter = parameterMap[
                    annotation.ItemName];
                if (annotation.AnnotationType == AnnotationType.Description)
                {
                  if (this.IsXmlEqual(annotation.Xml, 
                      sourceParameter.Description))
                  {
                    this.Annotations.RemoveAt(i);
                  }
                }
                else
                {
                  this.Annotations.RemoveAt(i);
                }
              }
            }
            break;
        }
      }
    }

    /// <summary>
    /// Returns the annotations whose target no longer exists in the loaded lists, such as a table
    /// that has been renamed or dropped. It builds a new list and leaves Annotations unchanged.
    /// </summary>
    public override List<Annotation> GetMismatchedAnnotations()
    {
      Dictionary<string, DatabaseTable> tableMap =
          DatabaseTable.ListToDictionary(this.Tables);
      Dictionary<string, DatabaseView> viewMap =
          DatabaseView.ListToDictionary(this.Views);
      Dictionary<string, DatabaseProcedure> procedureMap =
          DatabaseProcedure.ListToDictionary(this.Procedures);
      Dictionary<string, DatabaseProcedure> functionMap =
          DatabaseProcedure.ListToDictionary(this.Functions);

      List<Annotation> list = new List<Annotation>();
      
      foreach (Annotation annotation in this.Annotations)
      {
        // Annotations with a null or empty ItemName are skipped, so category-level annotations and
        // the empty-named return-value annotations are never reported. No case handles SourceItems
        // either.
        if (annotation.ItemName != null && annotation.ItemName.Length > 0)
        {
          string itemType = annotation.ItemType;

          switch (itemType)
          {
            case TableItems:
              if (!tableMap.ContainsKey(annotation.ItemName))
              {
                list.Add(annotation);
              }
              break;

            // A column annotation is reported when its parent table or view is gone, or when the
            // parent exists but has no column of that name.
            case ColumnItems:
              if (annotation.ParentType == TableItems)
              {
                if (tableMap.ContainsKey(annotation.ParentName))
                {
                  DatabaseTable sourceTable = tableMap[annotation.ParentName];
                  Dictionary<string, DatabaseColumn> columnMap =
                      DatabaseColumn.ListToDictionary(sourceTable.Columns);
                  if (!columnMap.ContainsKey(annotation.ItemName))
                  {
                    list.Add(annotation);
                  }
                }
                else
                {
                  list.Add(annotation);
                }
              }
              else if (annotation.ParentType == ViewItems)
              {
                if (viewMap.ContainsKey(annotation.ParentName))
                {
                  DatabaseView sourceView = viewMap[annotation.ParentName];
                  Dictionary<string, DatabaseColumn> columnMap =
                      DatabaseColumn.ListToDictionary(sourceView.Columns);
                  if (!columnMap.ContainsKey(annotation.ItemName))
                  {
                    list.Add(annotation);
                  }
                }
                else
                {
                  list.Add(annotation);
                }
              }
              break;

            case ViewItems:
              if (!viewMap.ContainsKey(annotation.ItemName))
              {
                list.Add(annotation);
              }
              break;

            case FunctionItems:
              if (!functionMap.ContainsKey(annotation.ItemName))
              {
                list.Add(annotation);
              }
              break;

            case ProcedureItems:
              if (!procedureMap.ContainsKey(annotation.ItemName))
              {
                list.Add(annotation);
              }
              break;

            case ParameterItems:
              if (procedureMap.ContainsKey(annotation.ParentName))
              {
                DatabaseProcedure procedure = procedureMap[
                    annotation.ParentName];
                Dictionary<string, DatabaseParameter> parameterMap =
                    DatabaseParameter.ListToDictionary(procedure.Parameters);
                if (!parameterMap.ContainsKey(annotation.ItemName))
                {
                  list.Add(annotation);
                }
              }
              else if (functionMap.ContainsKey(annotation.ParentName))
              {
                DatabaseProcedure function = functionMap[annotation.ParentName];
                Dictionary<string, DatabaseParameter> parameterMap =
                    DatabaseParameter.ListToDictionary(function.Parameters);
                if (!parameterMap.ContainsKey(annotation.ItemName))
                {
                  list.Add(annotation);
                }
              }
              else
              {
                // A parameter annotation whose parent is in neither the procedure map nor the
                // function map is reported as mismatched.
                list.Add(annotation);
              }
              break;
          }
        }
      }
      return list;
    }

    /// <summary>
    /// Empty categories are left out. The order Tables, Views, Functions, Procedures is the order
    /// in which callers receive the types.
    /// </summary>
    public override List<string> GetTopLevelItemTypes()
    {
      List<string> list = new List<string>();
      
      if (this.Tables.Count > 0)
      {
        list.Add(TableItems);
      }
      
      if (this.Views.Count > 0)
      {
        list.Add(ViewItems);
      }
      
      if (this.Functions.Count > 0)
      {
        list.Add(FunctionItems);
      }
      
      if (this.Procedures.Count > 0)
      {
        list.Add(ProcedureItems);
      }
      
      return list;
    }
    
    /// <summary>
    /// Only the four top-level types have labels. Passing ColumnItems, ParameterItems or
    /// SourceItems throws ArgumentException.
    /// </summary>
    public override string GetItemTypeLabel(string itemType)
    {
      switch (itemType)
      {
        case TableItems:
          return "Table";
        case ViewItems:
          return "View";
        case FunctionItems:
          return "Function";
        case ProcedureItems:
          return "Procedure";
        default:
          throw new ArgumentException("Invalid item type", "itemType");
      }
    }

    /// <summary>
    /// The checks run in sequence. A DatabaseProcedure is sorted by ProcedureType: Function maps to
    /// Functions, and any other value maps to Procedures. An object of none of the five types
    /// throws ArgumentException.
    /// </summary>
    public override string GetTypeOfItem(IDescribable item)
    {
      DatabaseTable table = item as DatabaseTable;
      if (table != null)
      {
        return TableItems;
      }

      DatabaseView view = item as DatabaseView;
      if (view != null)
      {
        return ViewItems;
      }

      DatabaseProcedure procedure = item as DatabaseProcedure;
      if (procedure != null)
      {
        if (procedure.ProcedureType != ProcedureType.Function)
        {
          return ProcedureItems;
        }
        else
        {
          return FunctionItems;
        }
      }

      DatabaseColumn column = item as DatabaseColumn;
      if (column != null)
      {
        return ColumnItems;
      }

      DatabaseParameter parameter = item as DatabaseParameter;
      if (parameter != null)
      {
        return ParameterItems;
      }

      throw new ArgumentException("Invalid item", "item");
    }

    /// <summary>
    /// Each result is a new list copied from the source list, so callers can sort or trim it
    /// without changing this source.
    /// </summary>
    public override List<IDescribable> GetTopLevelItems(string itemType)
    {
      switch (itemType)
      {
        case TableItems:
          return new List<IDescribable>(this.Tables.ToArray());
        case ViewItems:
          return new List<IDescribable>(this.Views.ToArray());
        case FunctionItems:
          return new List<IDescribable>(this.Functions.ToArray());
        case ProcedureItems:
          return new List<IDescribable>(this.Procedures.ToArray());
        default:
          throw new ArgumentException("Invalid item type", 
              "itemType");
      }
    }

    /// <summary>
    /// Tables and views both have columns, while procedures and functions both have parameters.
    /// This pairing matches the ParentType values that MinimizeAnnotations expects.
    /// </summary>
    public override string GetSubItemType(string itemType)
    {
      switch (itemType)
      {
        case TableItems:
          return ColumnItems;
        case ViewItems:
          return ColumnItems;
        case ProcedureItems:
        case FunctionItems:
          return ParameterItems;
        default:
          throw new ArgumentException("Invalid item type", "itemType");
      }
    }

    /// <summary>
    /// itemType must match the runtime type of item. Passing a DatabaseView with TableItems, for
    /// example, fails the cast with InvalidCastException.
    /// </summary>
    public override List<IDescribable> GetSubItems(IDescribable item, 
        string itemType)
    {
      switch (itemType)
      {
        case TableItems:
          return new List<IDescribable>(((DatabaseTable)item).Columns.ToArray());
        case ViewItems:
          return new List<IDescribable>(((DatabaseView)item).Columns.ToArray());
        case ProcedureItems:
        case FunctionItems:
          return new List<IDescribable>(
              ((DatabaseProcedure)item).Parameters.ToArray());
        default:
          throw new ArgumentException("Invalid item type", 
              "itemType");
      }
    }
    
    /// <summary>
    /// Each category is handled in three passes. First every item's Exclude is set from the
    /// category's exclude-all state. Then every filter matching the item's upper-cased name is
    /// applied in list order. Finally the category flag is set true if no item was left included.
    /// </summary>
    public override void ApplyFilters()
    {
      // Resetting the flags first keeps results from an earlier run from carrying over when
      // filters have been removed.
      this.mExcludeAllTables = false;
      this.mExcludeAllViews = false;
      this.mExcludeAllProcedures = false;
      this.mExcludeAllFunctions = false;
      
      foreach (Filter filter in this.Filters)
      {
        // Only an Exclude filter whose Pattern is exactly "*" sets a category's exclude-all flag.
        // The same filter still takes part in the regex pass below, like any other filter of its
        // item type.
        if (filter.FilterType == FilterType.Exclude && 
            filter.Pattern == "*") switch (filter.ItemType)
        {
          case TableItems:
            this.mExcludeAllTables = true;
            break;

          case ViewItems:
            this.mExcludeAllViews = true;
            break;

          case ProcedureItems:
            this.mExcludeAllProcedures = true;
            break;

          case FunctionItems:
            this.mExcludeAllFunctions = true;
            break;
        }
      }
      
      foreach (DatabaseTable table in this.mTables)
      {
        table.Exclude = this.mExcludeAllTables;
      }

      // Filters run in list order, and each match overwrites the previous decision, so the last
      // matching filter wins. For example, with Exclude "*" followed by an Include filter matching
      // "CUSTOMER", the table CUSTOMER ends included and the Tables flag is cleared again.
      foreach (DatabaseTable table in this.mTables)
      {
        foreach (Filter filter in this.Filters)
        {
          // The name is upper-cased before matching, so RegularExpressionPattern must match
          // upper-case text. A pattern written in lower case matches only if it is
          // case-insensitive.
          if (filter.ItemType == TableItems && 
              Regex.IsMatch(table.Name.ToUpper(), 
              filter.RegularExpressionPattern))
          {
            table.Exclude = filter.FilterType == FilterType.Exclude;
            if (!table.Exclude) this.mExcludeAllTables = false;
          }
        }
      }

      // This pass catches categories where the filters left nothing included. An empty Tables list
      // also ends with the flag set true, because no included table is found.
      if (!this.mExcludeAllTables)
      {
        bool foundUnexcludedTable = false;
        foreach (DatabaseTable table in this.mTables)
        {
          if (!table.Exclude)
          {
            foundUnexcludedTable = true;
            break;
          }
        }
        
        if (!foundUnexcludedTable)
        {
          this.mExcludeAllTables = true;
        }
      }

      // Views, procedures and functions repeat the table logic, each against its own list and its
      // own flag.
      foreach (DatabaseView view in this.mViews)
      {
        view.Exclude = this.mExcludeAllViews;
      }

      foreach (DatabaseView view in this.mViews)
      {
        foreach (Filter filter in this.Filters)
        {
          if (filter.ItemType == ViewItems && 
              Regex.IsMatch(view.Name.ToUpper(), 
              filter.RegularExpressionPattern))
          {
            view.Exclude = filter.FilterType == FilterType.Exclude;
            if (!view.Exclude) this.mExcludeAllViews = false;
          }
        }
      }

      if (!this.mExcludeAllViews)
      {
        bool foundUnexcludedView = false;
        foreach (DatabaseView view in this.mViews)
        {
          if (!view.Exclude)
          {
            foundUnexcludedView = true;
            break;
          }
        }
        
        if (!foundUnexcludedView)
        {
          this.mExcludeAllViews = true;
        }
      }

      foreach (DatabaseProcedure procedure in this.mProcedures)
      {
        procedure.Exclude = this.mExcludeAllProcedures;
      }

      foreach (DatabaseProcedure procedure in this.mProcedures)
      {
        foreach (Filter filter in this.Filters)
        {
          if (filter.ItemType == ProcedureItems && 
              Regex.IsMatch(procedure.Name.ToUpper(), 
              filter.RegularExpressionPattern))
          {
            procedure.Exclude = filter.FilterType == FilterType.Exclude;
            if (!procedure.Exclude) this.mExcludeAllProcedures = false;
          }
        }
      }

      if (!this.mExcludeAllProcedures)
      {
        bool foundUnexcludedProcedure = false;
        foreach (DatabaseProcedure procedure in this.mProcedures)
        {
          if (!procedure.Exclude)
          {
            foundUnexcludedProcedure = true;
            break;
          }
        }
        
        if (!foundUnexcludedProcedure)
        {
          this.mExcludeAllProcedures = true;
        }
      }

      foreach (DatabaseProcedure function in this.mFunctions)
      {
        function.Exclude = this.mExcludeAllFunctions;
      }

      foreach (DatabaseProcedure function in this.mFunctions)
      {
        foreach (Filter filter in this.Filters)
        {
          if (filter.ItemType == FunctionItems && 
              Regex.IsMatch(function.Name.ToUpper(), 
              filter.RegularExpressionPattern))
          {
            function.Exclude = filter.FilterType == FilterType.Exclude;
            if (!function.Exclude) this.mExcludeAllFunctions = false;
          }
        }
      }

      if (!this.mExcludeAllFunctions)
      {
        bool foundUnexcludedFunction = false;
        foreach (DatabaseProcedure function in this.mFunctions)
        {
          if (!function.Exclude)
          {
            foundUnexcludedFunction = true;
            break;
          }
        }
        
        if (!foundUnexcludedFunction)
        {
          this.mExcludeAllFunctions = true;
        }
      }
    }

    /// <summary>
    /// Types with a C# keyword or a common name are mapped here. Others fall through to
    /// AdoToDotNet. For example, OleDbType.Guid has no case here, so it returns "System.Guid".
    /// </summary>
    public static string AdoToCSharp(OleDbType type)
    {
      switch (type)
      {
        case OleDbType.BigInt:
          return "long";
        case OleDbType.Binary:
          return "byte[]";
        case OleDbType.Boolean:
          return "bool";
        case OleDbType.BSTR:
          return "string";
        case OleDbType.Char:
          return "string";
        case OleDbType.Currency:
          return "decimal";
        case OleDbType.Date:
          return "System.DateTime";
        case OleDbType.DBDate:
          return "System.DateTime";
        case OleDbType.DBTime:
          return "System.DateTime";
        case OleDbType.DBTimeStamp:
          return "System.DateTime";
        case OleDbType.Decimal:
          return "decimal";
        case OleDbType.Double:
          return "double";
        case OleDbType.Filetime:
          return "System.DateTime";
        case OleDbType.IDispatch:
          return "object";
        case OleDbType.Integer:
          return "int";
        case OleDbType.IUnknown:
          return "object";
        case OleDbType.LongVarBinary:
          return "byte[]";
        case OleDbType.LongVarChar:
          return "string";
        case OleDbType.LongVarWChar:
          return "string";
        case OleDbType.Numeric:
          return "decimal";
        case OleDbType.PropVariant:
          return "object";
        case OleDbType.Single:
          return "float";
        case OleDbType.SmallInt:
          return "short";
        case OleDbType.TinyInt:
          return "sbyte";
        case OleDbType.UnsignedBigInt:
          return "ulong";
        case OleDbType.UnsignedInt:
          return "uint";
        case OleDbType.UnsignedSmallInt:
          return "ushort";
        case OleDbType.UnsignedTinyInt:
          return "byte";
        case OleDbType.VarBinary:
          return "byte[]";
        case OleDbType.VarChar:
          return "string";
        case OleDbType.Variant:
          return "object";
        case OleDbType.VarNumeric:
          return "decimal";
        case OleDbType.VarWChar:
          return "string";
        case OleDbType.WChar:
          return "string";
        default:
          return AdoToDotNet(type);
      }
    }

    /// <summary>
    /// This switch covers every named OleDbType member, including Empty, Error and Guid, so unlike
    /// the C# and Java methods it has no AdoToDotNet fallback.
    /// </summary>
    public static string AdoToVB(OleDbType type)
    {
      switch (type)
      {
        case OleDbType.BigInt:
          return "Long";
        case OleDbType.Binary:
          return "Byte()";
        case OleDbType.Boolean:
          return "Boolean";
        case OleDbType.BSTR:
          return "String";
        case OleDbType.Char:
          return "String";
        case OleDbType.Currency:
          return "Decimal";
        case OleDbType.Date:
          return "Date";
        case OleDbType.DBDate:
          return "Date";
        case OleDbType.DBTime:
          return "Date";
        case OleDbType.DBTimeStamp:
          return "Date";
        case OleDbType.Decimal:
          return "Decimal";
        case OleDbType.Double:
          return "Double";
        case OleDbType.Empty:
          return "System.DBNull";
        case OleDbType.Error:
          return "System.Exception";
        case OleDbType.Filetime:
          return "Date";
        case OleDbType.Guid:
          return "System.Guid";
        case OleDbType.IDispatch:
          return "Object";
        case OleDbType.Integer:
          return "Integer";
        case OleDbType.IUnknown:
          return "Object";
        case OleDbType.LongVarBinary:
          return "Byte()";
        case OleDbType.LongVarChar:
          return "String";
        case OleDbType.LongVarWChar:
          return "String";
        case OleDbType.Numeric:
          return "Decimal";
        case OleDbType.PropVariant:
          return "Object";
        case OleDbType.Single:
          return "Single";
        case OleDbType.SmallInt:
          return "System.Int16";
        case OleDbType.TinyInt:
          return "System.SByte";
        case OleDbType.UnsignedBigInt:
          return "System.UInt64";
        case OleDbType.UnsignedInt:
          return "System.UInt32";
        case OleDbType.UnsignedSmallInt:
          return "System.UInt16";
        case OleDbType.UnsignedTinyInt:
          return "Byte";
        case OleDbType.VarBinary:
          return "Byte()";
        case OleDbType.VarChar:
          return "String";
        case OleDbType.Variant:
          return "Object";
        case OleDbType.VarNumeric:
          return "Decimal";
        case OleDbType.VarWChar:
          return "String";
        case OleDbType.WChar:
          return "String";
        // The default is reached only for a value outside the named members, and returns that
        // value as text.
        default:
          return type.ToString();
      }
    }

    /// <summary>
    /// Unsigned types map to the signed Java name of the same width. For example, UnsignedInt gives
    /// "int" and UnsignedBigInt gives "long". Empty, Error and Guid fall through to AdoToDotNet.
    /// </summary>
    public static string AdoToJava(OleDbType type)
    {
      switch (type)
      {
        case OleDbType.BigInt:
          return "long";
        case OleDbType.Binary:
          return "byte[]";
        case OleDbType.Boolean:
          return "boolean";
        case OleDbType.BSTR:
          return "string";
        case OleDbType.Char:
          return "string";
        case OleDbType.Currency:
          return "java.math.BigDecimal";
        case OleDbType.Date:
          return "java.sql.Date";
        case OleDbType.DBDate:
          return "java.sql.Date";
        case OleDbType.DBTime:
          return "java.sql.Time";
        case OleDbType.DBTimeStamp:
          return "java.sql.Timestamp";
        case OleDbType.Decimal:
          return "java.math.BigDecimal";
        case OleDbType.Double:
          return "double";
        case OleDbType.Filetime:
          return "java.sql.Date";
        case OleDbType.IDispatch:
          return "object";
        case OleDbType.Integer:
          return "int";
        case OleDbType.IUnknown:
          return "object";
        case OleDbType.LongVarBinary:
          return "byte[]";
        case OleDbType.LongVarChar:
          return "string";
        case OleDbType.LongVarWChar:
          return "string";
        case OleDbType.Numeric:
          return "java.math.BigDecimal";
        case OleDbType.PropVariant:
          return "object";
        case OleDbType.Single:
          return "float";
        case OleDbType.SmallInt:
          return "short";
        case OleDbType.TinyInt:
          return "sbyte";
        case OleDbType.UnsignedBigInt:
          return "long";
        case OleDbType.UnsignedInt:
          return "int";
        case OleDbType.UnsignedSmallInt:
          return "short";
        case OleDbType.UnsignedTinyInt:
          return "byte";
        case OleDbType.VarBinary:
          return "byte[]";
        case OleDbType.VarChar:
          return "string";
        case OleDbType.Variant:
          return "object";
        case OleDbType.VarNumeric:
          return "java.math.BigDecimal";
        case OleDbType.VarWChar:
          return "string";
        case OleDbType.WChar:
          return "string";
        default:
          return AdoToDotNet(type);
      }
    }

    /// <summary>
    /// Returns full CLR type names for every named member. The C# and Java methods fall back to it.
    /// </summary>
    public static string AdoToDotNet(OleDbType type)
    {
      switch (type)
      {
        case OleDbType.BigInt:
          return "System.Int64";
        case OleDbType.Binary:
          return "System.Byte[]";
        case OleDbType.Boolean:
          return "System.Boolean";
        case OleDbType.BSTR:
          return "System.String";
        case OleDbType.Char:
          return "System.String";
        case OleDbType.Currency:
          return "System.Decimal";
        case OleDbType.Date:
          return "System.DateTime";
        case OleDbType.DBDate:
          return "System.DateTime";
        case OleDbType.DBTime:
          return "System.DateTime";
        case OleDbType.DBTimeStamp:
          return "System.DateTime";
        case OleDbType.Decimal:
          return "System.Decimal";
        case OleDbType.Double:
          return "System.Double";
        case OleDbType.Empty:
          return "System.DBNull";
        case OleDbType.Error:
          return "System.Exception";
        case OleDbType.Filetime:
          return "System.DateTime";
        case OleDbType.Guid:
          return "System.Guid";
        case OleDbType.IDispatch:
          return "System.Object";
        case OleDbType.Integer:
          return "System.Int32";
        case OleDbType.IUnknown:
          return "System.Object";
        case OleDbType.LongVarBinary:
          return "System.Byte[]";
        case OleDbType.LongVarChar:
          return "System.String";
        case OleDbType.LongVarWChar:
          return "System.String";
        case OleDbType.Numeric:
          return "System.Decimal";
        case OleDbType.PropVariant:
          return "System.Object";
        case OleDbType.Single:
          return "System.Single";
        case OleDbType.SmallInt:
          return "System.Int16";
        case OleDbType.TinyInt:
          return "System.SByte";
        case OleDbType.UnsignedBigInt:
          return "System.UInt64";
        case OleDbType.UnsignedInt:
          return "System.UInt32";
        case OleDbType.UnsignedSmallInt:
          return "System.UInt16";
        case OleDbType.UnsignedTinyInt:
          return "System.Byte";
        case OleDbType.VarBinary:
          return "System.Byte[]";
        case OleDbType.VarChar:
          return "System.String";
        case OleDbType.Variant:
          return "System.Object";
        case OleDbType.VarNumeric:
          return "System.Decimal";
        case OleDbType.VarWChar:
          return "System.String";
        case OleDbType.WChar:
          return "System.String";
        default:
          return type.ToString();
      }
    }

    /// <summary>
    /// Returns the one table among view.Tables that has a column named baseColumn, or null when
    /// none or more than one has it. For example, with a view over ORDERS and CUSTOMERS that both
    /// have ID, matches reaches 2 and the result is null.
    /// </summary>
    protected string FindBaseTable(string baseColumn, DatabaseView view, 
        Dictionary<string, DatabaseTable> tableMap)
    {
      int matches = 0;
      string baseTable = null;
      
      foreach (string tableName in view.Tables)
      {
        // Every name in view.Tables must be a key of tableMap, because the indexer throws
        // KeyNotFoundException for a missing key. The name test uses ==, so it is case-sensitive.
        foreach (DatabaseColumn column in tableMap[tableName].Columns)
        {
          if (column.Name == baseColumn)
          {
            baseTable = tableName;
            matches++;
            // Breaking after the first match counts each table at most once, so matches equals the
            // number of tables holding the column.
            break;
          }
        }
      }

      if (matches == 1)
      {
        return baseTable;
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// Returns null here. Subclasses that can list schemas override it.
    /// </summary>
    public virtual List<string> GetSchemas()
    {
      return null;
    }

    /// <summary>
    /// Returns a new table carrying annotated title, description and remarks, plus cloned columns
    /// with annotated descriptions. The columns of the original item are never modified.
    /// </summary>
    public DatabaseTable ApplyAnnotations(DatabaseTable item, 
        Dictionary<string, Annotation> annotationMap, string defaultTitle)
    {
      Annotation annotation = null;
      DatabaseTable newItem = base.ApplyAnnotations(item, TableItems, annotationMap, 
          defaultTitle) as DatabaseTable;
      
      // The remarks lookup key is built from the item type, the table name and the Remarks
      // annotation type.
      annotation = new Annotation(TableItems, item.Name,
          AnnotationType.Remarks);
      newItem.Remarks = Annotation.GetXml(annotationMap, annotation, item.Remarks);
      
      // A fresh column list replaces whatever the base copy carried, so the source table's list is
      // not shared with the copy or changed by it.
      newItem.Columns = new List<DatabaseColumn>();
      foreach (DatabaseColumn sourceColumn in item.Columns)
      {
        DatabaseColumn newColumn = sourceColumn.Clone() as DatabaseColumn;
        // Each column's key includes its parent table's name, so the same column name in two
        // tables keeps separate annotations.
        annotation = new Annotation(ColumnItems, newColumn.Name,
            TableItems, newItem.Name, AnnotationType.Description);
        newColumn.Description = Annotation.GetXml(annotationMap, 
            annotation, sourceColumn.Description);
        newItem.Columns.Add(newColumn);
      }
      return newItem;
    }

    /// <summary>
    /// This follows the table overload, with one addition: a view column with no description after
    /// annotation takes the annotated description of its base table column, if one can be found.
    /// </summary>
    public DatabaseView ApplyAnnotations(DatabaseView item, 
        Dictionary<string, Annotation> annotationMap, string defaultTitle)
    {
      Annotation annotation = null;
      DatabaseView newItem = base.ApplyAnnotations(item, ViewItems, annotationMap, 
          defaultTitle) as DatabaseView;

      annotation = new Annotation(ViewItems, item.Name,
          AnnotationType.Remarks);
      newItem.Remarks = Annotation.GetXml(annotationMap, annotation, item.Remarks);

      newItem.Columns = new List<DatabaseColumn>();
      foreach (DatabaseColumn sourceColumn in item.Columns)
      {
        DatabaseColumn newColumn = sourceColumn.Clone() as DatabaseColumn;
        annotation = new Annotation(ColumnItems, newColumn.Name,
            ViewItems, newItem.Name, AnnotationType.Description);
        newColumn.Description = Annotation.GetXml(annotationMap, annotation,
            sourceColumn.Description);
        // The fallback runs both when Description is null and when it is an empty fragment with no
        // nodes. For example, a view column with BaseTable CUSTOMER and BaseColumn NAME and no
        // text of its own shows the text annotated for CUSTOMER.NAME, or else that column's source
        // description.
        if (newColumn.Description == null || 
            newColumn.Description.Nodes.Count == 0)
        {
          if (newColumn.BaseColumn != null && newColumn.BaseColumn.Length > 0)
          {
            // The table map is rebuilt for each column that needs the fallback, from the current
            // Tables list.
            Dictionary<string, DatabaseTable> tableMap =
                DatabaseTable.ListToDictionary(this.Tables);
            if (tableMap.ContainsKey(newColumn.BaseTable))
            {
              DatabaseTable table = tableMap[newColumn.BaseTable];
              Dictionary<string, DatabaseColumn> columnMap =
                  DatabaseColumn.ListToDictionary(table.Columns);

              if (columnMap.ContainsKey(newColumn.BaseColumn))
              {
                DatabaseColumn baseColumn = columnMap[newColumn.BaseColumn];

                annotation = new Annotation(ColumnItems, baseColumn.Name,
                    TableItems, table.Name, AnnotationType.Description);
                newColumn.Description = Annotation.GetXml(annotationMap,
                    annotation, baseColumn.Description);
              }
            }
          }
        }
        newItem.Columns.Add(newColumn);
      }
      return newItem;
    }

    /// <summary>
    /// itemType is Procedures or Functions and becomes the ItemType and ParentType of every lookup
    /// key. The same DatabaseProcedure class can therefore carry separate annotations under each
    /// category.
    /// </summary>
    public DatabaseProcedure ApplyAnnotations(DatabaseProcedure item, 
        string itemType, Dictionary<string, Annotation> annotationMap, 
        string defaultTitle)
    {
      Annotation annotation = null;
      DatabaseProcedure newItem = base.ApplyAnnotations(item, itemType, 
          annotationMap, defaultTitle) as DatabaseProcedure;

      annotation = new Annotation(itemType, item.Name,
          AnnotationType.Remarks);
      newItem.Remarks = Annotation.GetXml(annotationMap, annotation, 
          item.Remarks);

      // Parameters are cloned one by one, and each clone's description is looked up under this
      // procedure's name, so annotations stay scoped to their owner.
      newItem.Parameters = new List<DatabaseParameter>();
      foreach (DatabaseParameter sourceParameter in item.Parameters)
      {
        DatabaseParameter newParameter = sourceParameter.Clone()
            as DatabaseParameter;
        annotation = new Annotation(ParameterItems, newParameter.Name,
            itemType, newItem.Name, AnnotationType.Description);
        newParameter.Description = Annotation.GetXml(annotationMap, 
            annotation, sourceParameter.Description);
        newItem.Parameters.Add(newParameter);
      }

      if (newItem.ReturnValue != null)
      {
        newItem.ReturnValue = item.ReturnValue.Clone() as DatabaseParameter;
        // The return value is keyed as a parameter with an empty name. Because
        // GetMismatchedAnnotations skips empty item names, this annotation is never reported as
        // mismatched.
        annotation = new Annotation(ParameterItems, string.Empty,
            itemType, newItem.Name, AnnotationType.Description);
        newItem.ReturnValue.Description = Annotation.GetXml(annotationMap, 
            annotation, item.ReturnValue.Description);
      }

      return newItem;
    }

    /// <summary>
    /// Only title, description and remarks are applied to a whole source. Its item lists are
    /// handled by the overloads above.
    /// </summary>
    public DatabaseSource ApplyAnnotations(DatabaseSource item, 
        Dictionary<string, Annotation> annotationMap, string defaultTitle)
    {
      Annotation annotation = null;
      DatabaseSource newItem = base.ApplyAnnotations(item, SourceItems, 
          annotationMap, defaultTitle) as DatabaseSource;
      annotation = new Annotation(SourceItems, item.Name,
          AnnotationType.Remarks);
      newItem.Remarks = Annotation.GetXml(annotationMap, annotation, item.Remarks);
      return newItem;
    }
    
    /// <summary>
    /// A null comments string leaves the table unchanged. Otherwise the summary and remarks from
    /// the parse replace the current values, even when they are null.
    /// </summary>
    public virtual void ParseComments(string comments, DatabaseTable item)
    {
      if (comments != null)
      {
        CommentBlock commentBlock = CommentBlock.Parse(comments,
            this.CommentModel);
        item.Description = commentBlock.Summary;
        item.Remarks = commentBlock.Remarks;
      }
    }

    /// <summary>
    /// Columns keep only the summary. Any remarks in the parsed text are dropped.
    /// </summary>
    public virtual void ParseComments(string comments, DatabaseColumn column)
    {
      if (comments != null)
      {
        CommentBlock commentBlock = CommentBlock.Parse(comments,
            this.CommentModel);
        column.Description = commentBlock.Summary;
      }
    }

    public virtual void ParseComments(string comments,
        DatabaseParameter parameter)
    {
      if (comments != null)
      {
        CommentBlock commentBlock = CommentBlock.Parse(comments,
            this.CommentModel);
        parameter.Description = commentBlock.Summary;
      }
    }

    /// <summary>
    /// Returns null for a column with no description, or with an empty description fragment, so
    /// callers can tell when there is nothing to write.
    /// </summary>
    public string FormatComments(DatabaseColumn column, CommentModel model,
        bool summaryOnly)
    {
      if (column.Description == null || column.Description.Nodes.Count == 0)
      {
        return null;
      }

      CommentBlock commentBlock = new CommentBlock();
      commentBlock.Summary = column.Description;
      return commentBlock.Format(model, summaryOnly);
    }

    /// <summary>
    /// Unlike the view and XML versions, this text form never includes column descriptions. With
    /// summaryOnly set, remarks are also left out.
    /// </summary>
    public string FormatComments(DatabaseTable item, CommentModel model,
        bool summaryOnly)
    {
      CommentBlock commentBlock = new CommentBlock();
      commentBlock.Summary = item.Description;

      if (!summaryOnly)
      {
        commentBlock.Remarks = item.Remarks; 
      }
      
      return commentBlock.Format(model, summaryOnly);
    }

    public void FormatCommentsToXml(DatabaseTable item, CommentModel model,
        bool summaryOnly, XmlWriter writer)
    {
      CommentBlock commentBlock = new CommentBlock();
      commentBlock.Summary = item.Description;

      if (!summaryOnly)
      {
        commentBlock.Remarks = item.Remarks;
        foreach (DatabaseColumn column in item.Columns)
        {
          // Every column is added, including those whose Description is null, so the output lists
          // all columns, not only documented ones.
          commentBlock.Columns.Add(column.Name, column.Description);
        }
      }
      
      commentBlock.FormatToXml(model, summaryOnly, writer);
    }

    /// <summary>
    /// A null comments string leaves the view unchanged. Otherwise it takes the parsed summary and
    /// remarks, like the table overload.
    /// </summary>
    public virtual void ParseComments(string comments, DatabaseView item)
    {
      if (comments != null)
      {
        CommentBlock commentBlock = CommentBlock.Parse(comments,
            this.CommentModel);
        item.Description = commentBlock.Summary;
        item.Remarks = commentBlock.Remarks;
      }
    }

    /// <summary>
    /// Column descriptions are added only when summaryOnly is false, together with the remarks.
    /// </summary>
    public virtual string FormatComments(DatabaseView item, CommentModel model,
        bool summaryOnly)
    {
      CommentBlock commentBlock = new CommentBlock();
      commentBlock.Summary = item.Description;

      if (!summaryOnly)
      {
        commentBlock.Remarks = item.Remarks;
        foreach (DatabaseColumn column in item.Columns)
        {
          commentBlock.Columns.Add(column.Name, column.Description);
        }
      }
      
      return commentBlock.Format(model, summaryOnly);
    }

    public virtual void FormatCommentsToXml(DatabaseView item, CommentModel model,
        bool summaryOnly, XmlWriter writer)
    {
      CommentBlock commentBlock = new CommentBlock();
      commentBlock.Summary = item.Description;

      if (!summaryOnly)
      {
        commentBlock.Remarks = item.Remarks;
        foreach (DatabaseColumn column in item.Columns)
        {
          commentBlock.Columns.Add(column.Name, column.Description);
        }
      }
      
      commentBlock.FormatToXml(model, summaryOnly, writer);
    }

    /// <summary>
    /// Parameter descriptions are matched by exact name against the parsed parameter entries. A
    /// parameter with no matching entry keeps its current description.
    /// </summary>
    public virtual void ParseComments(string comments, 
        DatabaseProcedure procedure)
    {
      if (comments != null)
      {
        CommentBlock commentBlock = CommentBlock.Parse(comments, 
            this.CommentModel);
        procedure.Description = commentBlock.Summary;
        procedure.Remarks = commentBlock.Remarks;
        
        foreach (DatabaseParameter parameter in procedure.Parameters)
        {
          string name = parameter.Name;
          if (commentBlock.Parameters.ContainsKey(name))
          {
            parameter.Description = commentBlock.Parameters[name];
          }
        }

        // The return value always takes the parsed Returns when it exists, even when that is null.
        if (procedure.ReturnValue != null)
        {
          procedure.ReturnValue.Description = commentBlock.Returns;
        }
      }
    }

    /// <summary>
    /// A parameter whose Direction is ReturnValue fills Returns instead of the parameter list.
    /// Parameters without a description are skipped.
    /// </summary>
    public virtual string FormatComments(DatabaseProcedure item, 
        CommentModel model, bool summaryOnly)
    {
      CommentBlock commentBlock = new CommentBlock();
      commentBlock.Summary = item.Description;

      if (!summaryOnly)
      {
        commentBlock.Remarks = item.Remarks;
        foreach (DatabaseParameter parameter in item.Parameters)
        {
          if (parameter.Description != null)
          {
            if (parameter.Direction == System.Data.ParameterDirection.ReturnValue)
            {
              commentBlock.Returns = parameter.Description;
            }
            else
            {
              commentBlock.Parameters.Add(parameter.Name, parameter.Description);
            }
          }
        }
      }
      
      return commentBlock.Format(model, summaryOnly);
    }

    /// <summary>
    /// Unlike FormatComments, this adds every parameter, described or not, and fills Returns from
    /// ReturnValue even when summaryOnly is true.
    /// </summary>
    public virtual void FormatCommentsToXml(DatabaseProcedure item, 
        CommentModel model, bool summaryOnly, XmlWriter writer)
    {
      CommentBlock commentBlock = new CommentBlock();
      commentBlock.Summary = item.Description;

      if (!(summaryOnly))
      {
        commentBlock.Remarks = item.Remarks;
        foreach (DatabaseParameter parameter in item.Parameters)
        {
          commentBlock.Parameters.Add(parameter.Name, parameter.Description);
        }
      }
      if (item.ReturnValue != null)
      {
        commentBlock.Returns = item.ReturnValue.Description;
      }
      // A function always passes a non-null Returns to FormatToXml. When neither ReturnValue nor
      // its description supplies one, an empty fragment is used.
      if (commentBlock.Returns == null && 
          item.ProcedureType == ProcedureType.Function)
      {
        commentBlock.Returns = new DocBookFragment();
      }

      commentBlock.FormatToXml(model, summaryOnly, writer);
    }
  }
}
