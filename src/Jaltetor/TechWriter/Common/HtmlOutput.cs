namespace Jaltetor.TechWriter.Common
{
    #region Using Directives

    using System;
    using System.IO;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Xml.Xsl;
    using System.Collections.Generic;

    #endregion

    /// <summary>
    /// A Build Template for outputing HTML.
    /// </summary>
    public class HtmlOutput : Output
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HtmlOutput"/> class.
        /// </summary>
        /// <param name="name">The name of the build template.</param>
        /// <param name="fileName">The name of the output file.</param>
        /// <exception cref="ArgumentException"><para>The <paramref name="name"/> is <see langword="null"/>.</para><para>- or -</para><para>The <paramref name="fileName"/> is <see langword="null"/>.</para></exception>
        public HtmlOutput(string name, string fileName) : this()
        {
            if (name == null)
                throw new ArgumentNullException("name");
            if (fileName == null)
                throw new ArgumentNullException("fileName");

            this.Name = name;
            this.FileName = Path.GetFileNameWithoutExtension(fileName) + ".html";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HtmlOutput"/> class.
        /// </summary>
        public HtmlOutput()
        {
            this.OutputType = Common.OutputType.Html;
            TocLevels = 1;
            IncludeLinks = true;
        }

        /// <summary>
        /// Gets/Sets whether links should be or not.
        /// </summary>
        public bool IncludeLinks
        {
            get { return mIncludeLinks; }
            set { mIncludeLinks = value; }
        }
        private bool mIncludeLinks;

        /// <summary>
        /// Gets/Sets the TOC levels.
        /// </summary>
        public int TocLevels
        {
            get { return mTocLevels; }
            set { mTocLevels = value; }
        }
        private int mTocLevels;

        /// <summary>
        /// Gets/Sets the template file.
        /// </summary>
        public string Template
        {
            get { return mTemplate; }
            set { mTemplate = value; }
        }
        private string mTemplate;

        /// <summary>
        /// Gets/Sets the file name.
        /// </summary>
        public override string FileName
        {
            get
            {
                return base.FileName;
            }
            set
            {
                base.FileName = value;
            }
        }


        /// <summary>
        /// Runs the generator.
        /// </summary>
        /// <param name="license">TechWriter license key.
        /// </param>
        /// <param name="settings">Settings object for this output.
        /// </param>
        /// <param name="input">Validated XML input file name.
        /// </param>
        /// <param name="imageFolder">The image folder.
        /// </param>
        /// <param name="textMap">The map of localized strings for '__' replacement
        /// </param>
        public override void Publish(TechWriterLicense license, Jaltetor.TechWriter.Common.ISettings settings, string input, System.Collections.Generic.SortedDictionary<string, string> textMap, string imageFolder)
        {
            // verify inputs
            if (license == null)
                throw new ArgumentNullException("license");

            if (settings == null)
                throw new ArgumentNullException("settings");

            if (input == null)
                throw new ArgumentNullException("input");

            if (!IsFileNameValid(this.FileName))
                throw new ApplicationException("The output file name contains invalid characters.");

            // create a temp folder for using as our XSL intermediate result
            string tempFolder = null;
            StreamReader sr = null;
            TextWriter outputFile = null;

            StringBuilder sb = new StringBuilder();

            string template;

            if ((this.mTemplate == null) || (this.mTemplate.Length == 0))
            {
                template = Output.GetResourceText("HtmlTemplate.html");
            }
            else
            {
                template = File.ReadAllText(mTemplate);
            }

            // This regex takes apart each page buffer built below. The buffer is
            // "<files>folder</files>", then the table-of-contents text holding <toc>…</toc>, then
            // one whole HTML page. Match.Result puts the named groups tw_files, tw_toc, tw_title
            // and tw_body into the template wherever it refers to them as ${name}. A buffer that
            // does not match makes Result throw. Singleline lets "." span lines.
            Regex outputTemplate = new Regex("<files>(?<tw_files>.*)</files><toc>(?<tw_toc>.*)</toc>(.*?)<html>(.*?)<head>(.*?)<title>(?<tw_title>.*)</title>(.*?)</head>(.*?)<body[^>]*>(?<tw_body>.*)</body>.*?</html>", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

            // imageFolder must name an existing folder; its files are copied to every build.
            string[] imageFiles = Directory.GetFiles(imageFolder);

            try
            {
                // copy any of the standard resource files that we need to copy to the output folder

                string outputDirectory = OutputFolder+"\\"+Path.GetFileNameWithoutExtension(this.FileName)+"_files";
                // The support folder sits beside the output and is named after it: "guide.html"
                // gives "guide_files".
                Directory.CreateDirectory(outputDirectory);

                CopyResource("TopTab.gif", outputDirectory);
                CopyResource("BottomTab.gif", outputDirectory);

                // The screen images are copied only when the image folder holds the matching
                // marker image.
                if (File.Exists(imageFolder + "\\PrimaryKeyScreen.gif"))
                {
                    CopyResource("PrimaryKeyScreen.gif", outputDirectory);
                }
                if (File.Exists(imageFolder + "\\AllScreen.gif"))
                {
                    CopyResource("AllScreen.gif", outputDirectory);
                    CopyResource("ChoiceScreen.gif", outputDirectory);
                    CopyResource("SequenceScreen.gif", outputDirectory);
                }


                foreach (string imageFile in imageFiles)
                {
                    string destImageFile = outputDirectory+"\\"+Path.GetFileName(imageFile);

                    // File.Copy does not overwrite, so an old copy, or a bundled resource with the
                    // same name, is deleted first.
                    if (File.Exists(destImageFile))
                    {
                        File.Delete(destImageFile);
                    }

                    File.Copy(imageFile, destImageFile);
                }

                tempFolder = Path.GetTempFileName();
                File.Delete(tempFolder);
                Directory.CreateDirectory(tempFolder);

                // generate the master XML output file, transforming it with the required stylesheet
                {
                    XsltArgumentList args = new XsltArgumentList();

                    #region Add TechPublisher License information to DocBook output container
                    // A beta licence counts as a trial licence for the stylesheet.
                    args.AddParam("license", "", ((license.LicenseType == LicenseType.Trial) || (license.LicenseType == LicenseType.Beta)) ? "trial" : "full");
                    args.AddParam("default", "", Path.GetFileName(this.FileName));
                    args.AddParam("enableLinks", "", mIncludeLinks);
                    args.AddParam("maxlevels", "", TocLevels);

                    // When textMap is given, it must hold all three keys, or the indexer throws.
                    if (textMap != null)
                    {
                        args.AddParam("tocText", "", textMap["ReferenceTableOfContents"]);
                        args.AddParam("indexText", "", textMap["ReferenceIndex"]);
                        args.AddParam("overviewText", "", textMap["ReferenceOverview"]);
                    }

                    #endregion

                    // Only the folder's name is passed, so pages refer to images relative to their
                    // own location.
                    args.AddParam("imageFolder", "", Path.GetFileName(outputDirectory));
                    Transform(input, "GenerateHtml.xslt", tempFolder + "\\techwriter.html", args);

                    sr = new StreamReader(tempFolder + "\\techwriter.html");

                    string line = sr.ReadLine();

                    StringWriter toc = new StringWriter();

                    // The transform writes all pages into one file. Each page starts on a line
                    // beginning with a marker <DIV class="snip">file name</DIV>. Lines gather in
                    // sb until the next marker, and then the finished page is written.
                    while (line != null)
                    {
                        // determine where the actual HTML starts, and where the TOC is.
                        // The DocBook transform will output a magic string that we can look
                        // for in the process
                        if (line.Trim().StartsWith("<DIV class=\"snip\">"))
                        {
                            // The chunk named "techwriter.toc" is kept in memory. Prefixed with
                            // the <files> element, it becomes the start of every later page's
                            // buffer, so each page gets the folder name and the table of contents.
                            if (outputFile == toc)
                            {
                                toc.Write("<files>");
                                toc.Write(Path.GetFileName(outputDirectory));
                                toc.Write("</files>");
                                toc.Write(sb.ToString().Trim());

                                sb.Length = 0;
                                sb.Append(toc.ToString());
                            }
                            else if (outputFile != null)
                            {
                                string result = outputTemplate.Match(sb.ToString()).Result(template);

                                outputFile.Write(result);
                                outputFile.Close();

                                sb.Length = 0;
                                sb.Append(toc.ToString());
                            }

                            // Example: <DIV class="snip">p2.html</DIV><h1> gives the file name
                            // "p2.html", and "<h1>" stays on the line as the page's first content.
                            // The 6 is the length of "</DIV>".
                            int openAngle = line.IndexOf('>') + 1;
                            int closeAngle = line.IndexOf("</DIV>");
                            string fileName = line.Substring(openAngle, closeAngle - openAngle);
                            line = line.Substring(closeAngle + 6);

                            string fullPath = OutputFolder + "\\" + fileName;

                            if (fileName == "techwriter.toc")
                            {
                                outputFile = toc;
                            }
                            else
                            {
                                // StreamWriter replaces any existing page of that name.
                                outputFile = new StreamWriter(fullPath);
                            }

                        }

                        sb.Append(line);
                        sb.Append("\r\n");
                        line = sr.ReadLine();
                    }

                    // The last page has no marker after it, so it is finished here and closed in
                    // finally.
                    string result2 = outputTemplate.Match(sb.ToString()).Result(template);

                    outputFile.Write(result2);
                }
            }
            catch (IOException ex)
            {
                throw new ApplicationException("TechWriter was unable to create the HTML output due to the following system error:\n\n" + ex.Message + "\n\nThis problem is usually caused by having the page opened by an HTML editor. Please close your HTML editor and try the build again.");
            }
            finally
            {
                // This closes the last page, or whatever page was open when an error struck.
                if (outputFile != null)
                    outputFile.Close();

                if (sr != null)
                    sr.Close();

                // The intermediate folder is removed even on failure. The _files folder and any
                // pages already written stay.
                if (tempFolder != null)
                    Directory.Delete(tempFolder, true);
            }
        }

        /// <summary>
        /// Runs <paramref name="publish"/> (a call of this class's Publish) with the pages written into
        /// <paramref name="folder"/>, the first named <paramref name="fileName"/>, on the page template resource
        /// <paramref name="templateResource"/> where no template file is set, and no table of contents beside them.
        /// </summary>
        protected void PublishPages(string folder, string fileName, string templateResource, Action publish)
        {
            // The four properties are saved here and restored in finally, so the object keeps its
            // own settings even when publish throws.
            string outputFolder = OutputFolder;
            string name = FileName;
            string template = Template;
            int tocLevels = TocLevels;
            string templateFile = Path.GetTempFileName();
            try
            {
                // Publish reads a template only from a file path, so the template resource is
                // written to a temporary file.
                File.WriteAllText(templateFile, GetResourceText(templateResource));
                OutputFolder = folder;
                FileName = fileName;
                // A template the user has set is kept; the resource is used only when none is set.
                if (String.IsNullOrEmpty(template))
                    Template = templateFile;
                // Zero TOC levels is passed to the stylesheet as maxlevels.
                TocLevels = 0;

                publish();
            }
            finally
            {
                OutputFolder = outputFolder;
                FileName = name;
                Template = template;
                TocLevels = tocLevels;
                File.Delete(templateFile);
            }
        }
    }
}
