/*
 * Holds the settings of a database reference project: its sources, outputs and annotations, plus
 * many include and sort flags, all stored as XML through XmlSerializer. Open reads a file and
 * moves the output and language paths from the folder recorded in Path to the folder the file was
 * actually opened from. Save applies the same move before writing and then clears the dirty flag.
 * Build writes a DocBook book into a temporary folder, using DatabaseReferenceContent with this
 * project, and hands that XML and its images to each selected Output to publish. The temporary
 * folder is deleted afterwards.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;

using Jaltetor.TechWriter.Common;

namespace Jaltetor.TechWriter.Database
{
    /// <summary>
    /// The public read-write properties make up the saved XML; those marked XmlIgnore are left out
    /// of it.
    /// </summary>
    [Serializable]
	public class DatabaseProject : ISettings, IDescribable
	{
        /// <summary>
        /// Set to 9.0 by the constructor, but it is a plain serialized property, so a loaded file
        /// replaces it with whatever value it holds.
        /// </summary>
        private double mVersion;

		private string mFooter;
		private string mAuthor;

		/// <summary>
		/// Full path of the project file last opened or saved; its directory is the old root that
		/// Open and Save use to move OutputPath.
		/// </summary>
		private string mPath;
        /// <summary>
        /// Folder handed to every published Output as its OutputFolder in Build.
        /// </summary>
        private string mOutputPath;

        private List<Source> mSources;
		private List<Output> mOutputs;
        
        private bool mIncludeTableComments;
        private bool mIncludeTableRemarks;
        private bool mIncludeViewComments;
        private bool mIncludeViewRemarks;
        private bool mIncludeProcedureComments;
        private bool mIncludeProcedureRemarks;
        private bool mIncludeParameterComments;
        private bool mIncludeForeignKeys;
        private bool mIncludeIndexes;
        private bool mIncludeConstraints;
        private bool mIncludeTableTriggers;
        private bool mIncludeViewTriggers;

        private bool mIncludeColumnComments;
        private bool mIncludeViewDefinitions;
        private bool mIncludeTableDefinitions;
        private bool mIncludeProcedureDefinitions;

        /// <summary>
        /// Build turns this list into a dictionary to look up the project title and description
        /// annotations.
        /// </summary>
        private List<Annotation> mAnnotations;
        private bool mIncludeColumnDataType;
        private bool mIncludeColumnNullability;
        private bool mIncludeColumnDefault;

        private bool mIncludeParameterDirection;
        private bool mIncludeParameterType;
        private bool mIncludeViewTables;
        private bool mIncludeTableViews;
        private bool mIncludeRecordCount;
        private bool mIncludeDatabaseComments;
        private bool mIncludeDatabaseRemarks;
        private bool mSortTableColumns;
        private bool mSortViewColumns;

        // Document summary
        private bool mOmitDocumentSummary;
        private bool mMarkMissingDescriptions;

        /// <summary>
        /// Not saved to XML; Save resets it to false once the file is written.
        /// </summary>
        private bool mIsDirty;        
        private bool mUseAdvancedFilters;

        /// <summary>
        /// Compared by prefix against the old project folder in Open, so it can hold a path that
        /// moves with the project file.
        /// </summary>
        private string mLanguage;

		/// <summary>
		/// XmlSerializer creates the object through this constructor before it sets properties, so
		/// these defaults stay for any flag a loaded file leaves out. Flags not set here, such as
		/// IncludeTableDefinitions, the sort flags and the database comment flags, start as false.
		/// </summary>
		public DatabaseProject()
		{
            mVersion = 9.0;
			mSources = new List<Source>();
			mOutputs = new List<Output>();
            mAnnotations = new List<Annotation>();

			mIncludeTableComments = true;
			mIncludeTableRemarks = true;
			mIncludeViewComments = true;
			mIncludeViewRemarks = true;
			mIncludeProcedureComments = true;
			mIncludeProcedureRemarks = true;
			mIncludeParameterComments = false;
			mIncludeForeignKeys = true;
			mIncludeIndexes = true;
			mIncludeConstraints = true;
			mIncludeTableTriggers = false;
			mIncludeViewTriggers = false;
            mIncludeColumnComments = true;
			mIncludeViewDefinitions = true;
            mIncludeProcedureDefinitions = false;

			mIncludeColumnDataType = true;
			mIncludeColumnNullability = false;
			mIncludeColumnDefault = false;

			mIncludeParameterDirection = true;
			mIncludeParameterType = true;
			mIncludeViewTables = true;
			mIncludeTableViews = true;

			mIncludeRecordCount = true;
		}

        public double Version
        {
            get {  return mVersion; }
            set { mVersion = value; }
        }

        public bool UseAdvancedFilters
        {
            get { return mUseAdvancedFilters; }
            set { mUseAdvancedFilters = value; }
        }

        [XmlIgnore]
        public bool IsDirty
        {
            get { return mIsDirty; }
            set { mIsDirty = value;}
        }

		public bool OmitDocumentSummary
		{
			get { return mOmitDocumentSummary; }
			set { mOmitDocumentSummary = value; }
		}

		public bool MarkMissingDescriptions
		{
			get { return mMarkMissingDescriptions; }
			set { mMarkMissingDescriptions = value; }
		}

		public bool IncludeViewTables
		{
			get { return mIncludeViewTables; }
			set { mIncludeViewTables = value; }
		}

		public bool IncludeTableViews
		{
			get { return mIncludeTableViews; }
			set { mIncludeTableViews = value; }
		}

        public bool IncludeTableDefinitions
        {
            get { return mIncludeTableDefinitions; }
            set { mIncludeTableDefinitions = value; }
        }

		public bool IncludeParameterType
		{
			get { return mIncludeParameterType; }
			set { mIncludeParameterType = value; }
		}

		public bool IncludeParameterDirection
		{
			get { return mIncludeParameterDirection; }
			set { mIncludeParameterDirection = value; }
		}

        public bool IncludeViewComments
        {
            get { return mIncludeViewComments; }
            set { mIncludeViewComments = value; }
        }

		public bool IncludeViewRemarks
		{
			get { return mIncludeViewRemarks; }
			set { mIncludeViewRemarks = value; }
		}

		public bool IncludeRecordCount
		{
			get { return mIncludeRecordCount; }
			set { mIncludeRecordCount = value; }
		}

		public bool SortTableColumns
		{
			get { return mSortTableColumns; }
			set { mSortTableColumns = value; }
		}

		public bool SortViewColumns
		{
			get { return mSortViewColumns; }
			set { mSortViewColumns = value; }
		}

		public bool IncludeDatabaseComments
		{
			get { return mIncludeDatabaseComments; }
			set { mIncludeDatabaseComments = value; }
		}

		public bool IncludeDatabaseRemarks
		{
			get { return mIncludeDatabaseRemarks; }
			set { mIncludeDatabaseRemarks = value; }
		}

        /*** IDescribable left overs ***/
        [XmlIgnore]
        public string Title
        {
            // With exactly one source the title comes from that source. Otherwise it comes from
            // the project file name, so Path "C:\x\Sales.xml" with two sources gives "Sales
            // Database Reference". If no path is set and there is not exactly one source, the
            // title is null.
            get
            {
                if (mSources.Count == 1)
                    return mSources[0].Name + " Database Reference";
                else if (Name != null) 
                    return Name + " Database Reference";
                else
                    return null;
            }
            // Assignments are discarded; the title is always computed from the sources and the
            // path.
            set
            { }
        }

        [XmlIgnore]
        public DocBookFragment Description
        {
            // Returns a new fragment on each call; Build writes it as the preface description when
            // no description annotation replaces it.
            get { return new DocBookFragment("This document contains database references for the following databases."); }
            set
            { }
        }

        [XmlIgnore]
        public bool Exclude
        {
            // The project itself is never excluded.
            get { return false; }
        }
        /*** end left overs ***/

		public bool IncludeProcedureComments
        {
            get { return mIncludeProcedureComments; }
            set { mIncludeProcedureComments = value; }
        }

		public bool IncludeProcedureRemarks
        {
            get { return mIncludeProcedureRemarks; }
            set { mIncludeProcedureRemarks = value; }
        }

        public bool IncludeParameterComments
        {
            get { return mIncludeParameterComments; }
            set { mIncludeParameterComments = value; }
        }

        public bool IncludeProcedureDefinitions
        {
            get { return mIncludeProcedureDefinitions; }
            set { mIncludeProcedureDefinitions = value; }
        }

		public bool IncludeViewDefinitions
        {
            get { return mIncludeViewDefinitions; }
            set { mIncludeViewDefinitions = value; }
        }

		public bool IncludeTableComments
		{
			get { return mIncludeTableComments; }
			set { mIncludeTableComments = value; }
		}

		public bool IncludeTableRemarks
		{
			get { return mIncludeTableRemarks; }
			set { mIncludeTableRemarks = value; }
		}

		public bool IncludeForeignKeys
		{
			get { return mIncludeForeignKeys; }
			set { mIncludeForeignKeys = value; }
		}

		public bool IncludeIndexes
		{
			get { return mIncludeIndexes; }
			set { mIncludeIndexes = value; }
		}

		public bool IncludeConstraints
		{
			get { return mIncludeConstraints; }
			set { mIncludeConstraints = value; }
		}

		public bool IncludeTableTriggers
		{
			get { return mIncludeTableTriggers; }
			set { mIncludeTableTriggers = value; }
		}

		public bool IncludeViewTriggers
		{
			get { return mIncludeViewTriggers; }
			set { mIncludeViewTriggers = value; }
		}

		public bool IncludeColumnComments
        {
            get { return mIncludeColumnComments; }
            set { mIncludeColumnComments = value; }
        }

		public bool IncludeColumnDataType
		{
			get { return mIncludeColumnDataType; }
			set { mIncludeColumnDataType = value; }
		}

		public bool IncludeColumnNullability
		{
			get { return mIncludeColumnNullability; }
			set { mIncludeColumnNullability = value; }
		}

		public bool IncludeColumnDefault
		{
			get { return mIncludeColumnDefault; }
			set { mIncludeColumnDefault = value; }
		}

        [XmlIgnore]
        [Browsable(false)]
        public string Name
        {
            get
            {
				// Null until a path is set; "C:\proj\Inventory.xml" gives "Inventory".
				if (mPath == null)
					return null;

				return System.IO.Path.GetFileNameWithoutExtension(mPath);
            }
        }

        [Browsable(false)]
        public string Path
        {
            get { return mPath; }
            set { mPath = value; }
        }

        public string OutputPath
        {
            get { return mOutputPath; }
            set { mOutputPath = value; }
        }

		public string Footer
        {
            get { return mFooter; }
            set { mFooter = value; }
        }

		public string Author
        {
            get { return mAuthor; }
            set { mAuthor = value; }
		}

		/// <summary>
		/// XmlSerializer can only write and read the Source subclasses listed here; a source of any
		/// other subclass makes serialization fail.
		/// </summary>
		[Browsable(false)]
        [XmlArrayItem(typeof(OracleSource))]
        [XmlArrayItem(typeof(SasSource))]
        [XmlArrayItem(typeof(AccessSource))]
        [XmlArrayItem(typeof(SqlServerSource))]
        public List<Source> Sources
        {
            get { return mSources; }
            set { mSources = value; }
		}

		/// <summary>
		/// Outputs follow the same rule: only the listed Output subclasses can be stored.
		/// </summary>
		[Browsable(false)]
		[XmlArrayItem(typeof(HtmlOutput))]
        [XmlArrayItem(typeof(DocBookOutput))]
        [XmlArrayItem(typeof(Help1Output))]
        [XmlArrayItem(typeof(PdfOutput))]
        [XmlArrayItem(typeof(WebOutput))]
        [XmlArrayItem(typeof(RtfOutput))]
		public List<Output> Outputs
		{
			get { return mOutputs; }
			set { mOutputs = value; }
		}

		/// <summary>
		/// Written as repeated Annotation elements directly under the project, with no wrapping
		/// list element.
		/// </summary>
		[XmlElement(typeof(Jaltetor.TechWriter.Common.Annotation), ElementName = "Annotation")]
		public List<Annotation> Annotations
		{
			get { return mAnnotations; }
			set { mAnnotations = value; }
		}

		public string Language
		{
			get { return mLanguage; }
			set { mLanguage = value; }
		}

		/// <summary>
		/// Returns null instead of a label while the project has no path.
		/// </summary>
		public override string ToString()
        {
            if (Name != null) {
                return "Project '" + Name + "'";
			}
			return null;
		}

		public void Load()
		{
		}

		/// <summary>
		/// The serializer is built from the runtime type, so a derived project is written with its
		/// own members.
		/// </summary>
		public void Serialize(XmlWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}

            XmlSerializer serializer = new XmlSerializer(this.GetType());
            serializer.Serialize(writer, this);
		}

		/// <summary>
		/// Any failure during deserialization returns null instead of throwing, so callers such as
		/// Open must test for null.
		/// </summary>
		public static DatabaseProject Deserialize(TextReader reader)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}

			try
			{
                XmlSerializer serializer = new XmlSerializer(typeof(DatabaseProject));
                return (DatabaseProject)serializer.Deserialize(reader);
			}
            catch (Exception )
            {
                return null;
			}
		}

        public void Upgrade()
        {
        }

		/// <summary>
		/// A missing or unreadable file still throws from the StreamReader constructor. The finally
		/// block closes the reader even when deserialization or the path handling fails.
		/// </summary>
		public static DatabaseProject Open(string path)
		{
			StreamReader reader = null;

			try
			{
				reader = new StreamReader(path);
				DatabaseProject project = DatabaseProject.Deserialize(reader);
				reader.Close();

                if (project != null)
                {
                    // newRoot is the folder the file is opened from now; oldRoot is the folder of
                    // the path saved inside the file, and it is null when no path was saved.
                    string newRoot = System.IO.Path.GetDirectoryName(path);
                    string oldRoot = System.IO.Path.GetDirectoryName(project.Path);

                    // With no saved path or no output path, output defaults to the project file's
                    // own folder.
                    if (project.Path == null 
						|| project.OutputPath == null 
						|| project.OutputPath.Trim().Length == 0)
                    {
                        // We used to always put the output folder in the same folder as the XML, 
                        // so use that as a default
                        project.OutputPath = newRoot;
                    }
                    else
                    {
                        // Adjust the output path for a new version of the file
                        if (project.OutputPath.StartsWith(oldRoot))
                            project.OutputPath = newRoot + project.OutputPath.Substring(oldRoot.Length);
                    }

                    // Language finalization
                    if (project.Language != null && oldRoot != null)
                    {
                        // Example: with saved Path "C:\old\p.xml", the value "C:\old\lang.txt"
                        // becomes "D:\new\lang.txt" when the file is opened as "D:\new\p.xml";
                        // OutputPath is moved in the same way above.
                        if (project.Language.StartsWith(oldRoot))
                            project.Language = newRoot + project.Language.Substring(oldRoot.Length);
                    }

                    // Path is set last, so the moves above compare against the old stored path,
                    // and the next Save uses the new one as its old root.
                    project.Path = path;
                }

				return project;
			}
			finally
			{
				if (reader != null)
					reader.Close();
			}
		}

		/// <summary>
		/// Example: with mPath "C:\a\p.xml" and mOutputPath "C:\a\docs", Save("E:\b\p.xml") changes
		/// the output path to "E:\b\docs". An output path outside the old folder is kept as it is.
		/// </summary>
		public void Save(string path)
		{
            string newRoot = System.IO.Path.GetDirectoryName(path);
            string oldRoot = System.IO.Path.GetDirectoryName(mPath);

            if (mOutputPath == null || mOutputPath.Trim().Length == 0)
            {
                // Currently no Output Path and no old path.
                // This should never happen, but if it does, 
                // default to the location of the project file
                mOutputPath = newRoot;
            }
            else if (oldRoot != null)
            {
                // We are moving an existing file. 
                // Need to check and see if we have an output path
                // that is relative to the file location
                if (mOutputPath.StartsWith(oldRoot))
                    mOutputPath = newRoot + mOutputPath.Substring(oldRoot.Length);
            }

            // Updated before serializing, so the written file records its own location, which Open
            // later reads as the old root.
            mPath = path;

			XmlWriterSettings settings = new XmlWriterSettings();
			// Entitize writes line breaks as character references, so line breaks in values keep
			// their exact form when the file is read back.
			settings.NewLineHandling = NewLineHandling.Entitize;
			XmlWriter writer = XmlWriter.Create(path, settings);
			Serialize(writer);
			writer.Close();

            // Cleared only after the write completes, so a failed write leaves the project dirty.
            mIsDirty = false;
		}

		/// <summary>
		/// Passes a null output name, so every output is published and the result of the inner
		/// Build is not used.
		/// </summary>
		public void Build(TechWriterLicense license, bool view)
        {
            // Don't include banner for Database Reference projects
            Build(license, null, view);
		}

        /// <summary>
        /// Returns true only when outputName is given and an output with that name
        /// (case-insensitive) was published. It returns false when all outputs were published or
        /// none matched.
        /// </summary>
        public bool Build(TechWriterLicense license, string outputName, bool view)
        {
            if (license == null)
            {
                throw new ArgumentNullException("license");
            }

            string tempRoot = null;
            XmlTextWriter output = null;

            try
            {
                DatabaseReferenceContent content = new DatabaseReferenceContent(this);

                Annotation projectAnnotation = new Annotation("Sources", String.Empty, AnnotationType.Title);
                Dictionary<string, Annotation> annotations = Annotation.ListToDictionary(this.Annotations);
                string title = Annotation.GetText(annotations, projectAnnotation, String.Format(content.TextMap["ReferenceTitle"], this.Name));
                projectAnnotation.AnnotationType = AnnotationType.Description;
                // GetTempFileName creates an empty file with a unique name; deleting it frees that
                // name for a work directory.
                tempRoot = System.IO.Path.GetTempFileName();
                File.Delete(tempRoot);

                // Create temporary work spaces
                Directory.CreateDirectory(tempRoot);
                // Each output reads images from this folder during Publish.
                string imagesPath = tempRoot + "\\images";
                Directory.CreateDirectory(imagesPath);

                // Copy images to temp path
                if (license.LicenseType == LicenseType.Trial
                    || license.LicenseType == LicenseType.Beta)
                {
                    // Only trial and beta licenses get the watermark image.
                    Output.CopyResource("watermark.png", imagesPath);
                }
                Output.CopyResource("PrimaryKeyPrint.gif", imagesPath);
                Output.CopyResource("PrimaryKeyScreen.gif", imagesPath);

                // Generate output.xml

                output = new XmlTextWriter(tempRoot + "\\output.xml", Encoding.UTF8);
                // The root is a DocBook book element; titleabbrev carries the project footer.
                output.WriteStartElement("book");
                output.WriteAttributeString("xmlns", "http://docbook.org/ns/docbook");
                output.WriteElementString("titleabbrev", this.Footer);

                // Document Title Info
                output.WriteStartElement("info");
                // The editor entries are written empty; the keyword set holds the computed title.
                output.WriteStartElement("editor");
                output.WriteElementString("personname", "");
                output.WriteElementString("email", "");
                output.WriteEndElement();
                output.WriteStartElement("keywordset");
                output.WriteElementString("keyword", title);
                output.WriteEndElement();
                output.WriteEndElement();

                // Intro
                if (!this.OmitDocumentSummary)
                {
                    // The preface, with its database table, is written only when the summary is
                    // not omitted.
                    output.WriteStartElement("preface");
                    DocBookFragment description = Annotation.GetXml(annotations, projectAnnotation, this.Description);
                    output.WriteElementString("title", title);
                    // When no description is available, the description section is skipped and
                    // only the database list follows.
                    if (description != null)
                    {
                        output.WriteStartElement("simplesect");
                        output.WriteAttributeString("role", "sqlDatabases");
                        output.WriteElementString(
                            "title", content.TextMap["DatabasesTopicDescription"]);
                        content.WriteDescription(output, description);
                        output.WriteEndElement();
                    }

                    output.WriteStartElement("simplesect");
                    output.WriteAttributeString("role", "sqlDatabases");
                    output.WriteElementString(
                        "title", content.TextMap["DatabasesTopicTitle"]);
                    output.WriteStartElement("informaltable");
                    output.WriteAttributeString("class", "reference");
                    // With comments there are two columns, 25% for the name and 75% for the
                    // description; without them one column takes 100%. The header and row cells
                    // below follow the same flag, so both counts match.
                    if (this.IncludeDatabaseComments)
                    {
                        Content.WriteColumnWidthElement(output, "25%");
                        Content.WriteColumnWidthElement(output, "75%");
                    }
                    else
                    {
                        Content.WriteColumnWidthElement(output, "100%");
                    }

                    output.WriteStartElement("thead");
                    output.WriteStartElement("tr");
                    Content.WriteColumnHeadingElement(output, content.TextMap["DatabaseNameHeading"]);

                    if (this.IncludeDatabaseComments)
                    {
                        Content.WriteColumnHeadingElement(output, content.TextMap["DatabaseDescriptionHeading"]);
                    }
                    // Closes the header row; the next line closes thead.
                    output.WriteEndElement();

                    output.WriteEndElement();

                    output.WriteStartElement("tbody");

                    foreach (Source db in this.Sources)
                    {
                        Dictionary<string, Annotation> dbAnnotations = Annotation.ListToDictionary(db.Annotations);
                        // The source's own annotations, keyed under "Sources", may replace its
                        // description; the original title serves as the fallback.
                        IDescribable annotatedSource = db.ApplyAnnotations(db, "Sources", dbAnnotations, db.Title);

                        output.WriteStartElement("tr");
                        // The name links to the id that GenerateIdRef builds from the source name
                        // and "Sources".
                        Content.WriteLinkCell(output, db.Name, content.GenerateIdRef(db.Name, "Sources"));

                        if (this.IncludeDatabaseComments)
                        {
                            content.WriteDescriptionCell(output, annotatedSource.Description);
                        }

                        output.WriteEndElement();
                    }

                    // Close out section
                    output.WriteEndElement();
                    // Together with the line above, this closes tbody and informaltable; the next
                    // line closes the simplesect.
                    output.WriteEndElement();

                    output.WriteEndElement();

                    // Close out preface
                    output.WriteEndElement();
                }

                // Loop through databases to build references
                foreach (Source db in this.Sources)
                {
                    // One content object serves every source, so its title, name and source are
                    // set again before each Map call on the shared writer.
                    content.Title = String.Format(content.TextMap["ReferenceTitle"], db.Name);
                    content.Name = db.Name;
                    content.Source = db.Name;
                    content.DataTypeFormat = DataTypeFormat.Native;
                    content.Map(this.Sources, output);
                }
                // Runs once, after every source has been written.
                content.VerifyReferences();


                // Closes the book element. Closing the writer here makes the file complete on disk
                // before any output reads it.
                output.WriteEndElement();
                output.Close();


                // Create outputs

                for (int i = 0; i < this.mOutputs.Count; i++)
                {
                    Output o = this.mOutputs[i];

                    // A null name selects every output; otherwise names are compared ignoring
                    // case.
                    if (outputName == null || o.Name.Equals(outputName, StringComparison.OrdinalIgnoreCase))
                    {
                        // The project output folder is assigned on each build, so a value stored
                        // in the Output is overwritten.
                        o.OutputFolder = this.mOutputPath;
                        o.Publish(
                            license,
                            this,
                            tempRoot + "\\output.xml",
                            content.TextMap,
                            tempRoot + "\\images");

                        if (view) o.LaunchViewer();
                        // With a named output, the build stops after the first match.
                        if (outputName != null) return true;
                    }
                }

                return false;
            }
            finally
            {
                // The temporary folder is deleted recursively even after a failure, so outputs can
                // use its files only while Publish runs.
                if (output != null)
                    output.Close();

                // Cleanup temp directory
                if (tempRoot != null)
                    Directory.Delete(tempRoot, true);
            }

        }

        public IDescribable Clone()
        {
            // MemberwiseClone makes a shallow copy: the clone shares the same Sources, Outputs and
            // Annotations lists.
            return this.MemberwiseClone() as IDescribable;
        }

        public SortedDictionary<string, string> GetLanguageText(string customFile)
        {
            // Delegates to DatabaseSource, so projects and sources read language text from the
            // same place.
            return DatabaseSource.GetLanguageText(customFile);
        }
    }
}
