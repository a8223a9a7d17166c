namespace Jaltetor.TechWriter.Common
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Xml;
    using System.Xml.Serialization;
    using System.Xml.Xsl;

    /// <summary>
    /// A kind of document that a build makes from the project's DocBook (HTML, RTF, DocBook, …).
    /// Its stylesheets and images are resources of the program named
    /// "Jaltetor.TechWriter.Common." + the file name.
    /// </summary>
    public abstract class Output
    {
        /// <summary>
        /// OpenResource puts this before every name, so callers pass bare file names. Lookup is
        /// case-sensitive and uses the assembly that holds this class.
        /// </summary>
        private const string ResourcePrefix = "Jaltetor.TechWriter.Common.";

        private string mName;
        private string mFileName;
        private OutputType mOutputType;
        private string mOutputFolder;

        /// <summary>
        /// Gets/Sets the name the user gave the output (and names in /build:).
        /// </summary>
        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        /// <summary>
        /// Gets/Sets the name of the file written in the output folder.
        /// </summary>
        public virtual string FileName
        {
            get { return mFileName; }
            set { mFileName = value; }
        }

        [XmlIgnore]
        public OutputType OutputType
        {
            get { return mOutputType; }
            set { mOutputType = value; }
        }

        /// <summary>
        /// Gets/Sets the folder the output is written to; a build sets it from the project.
        /// </summary>
        [XmlIgnore]
        public string OutputFolder
        {
            get { return mOutputFolder; }
            set { mOutputFolder = value; }
        }

        /// <summary>
        /// Makes the output from the DocBook file <paramref name="input"/> and the images in <paramref name="imageFolder"/>.
        /// </summary>
        public abstract void Publish(TechWriterLicense license, ISettings settings, string input,
            SortedDictionary<string, string> textMap, string imageFolder);

        /// <summary>
        /// Opens the output's file with the program the system has for it.
        /// </summary>
        public virtual void LaunchViewer()
        {
            // OutputFolder and FileName must both be set; Path.Combine throws
            // ArgumentNullException if either is null.
            OpenWithViewer(Path.Combine(mOutputFolder, mFileName));
        }

        /// <summary>
        /// Opens a file with the system's viewer: the shell on Windows, xdg-open elsewhere (Mono's shell
        /// execute can't open documents there).
        /// </summary>
        protected static void OpenWithViewer(string path)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                // The quotes keep a path with spaces as one argument to xdg-open.
                ProcessStartInfo info = new ProcessStartInfo("xdg-open", "\"" + path + "\"");
                info.UseShellExecute = false;
                Process.Start(info);
            }
            else
            {
                // Here the path is handed to the shell, which opens it with the program registered
                // for its extension.
                Process.Start(path);
            }
        }

        /// <summary>
        /// Tells whether the name can name a file: not empty and without characters files can't have.
        /// </summary>
        protected bool IsFileNameValid(string fileName)
        {
            // Names that are only whitespace fail. Since only the file name is checked, a path
            // separator also counts as invalid.
            return fileName != null && fileName.Trim().Length > 0 &&
                fileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }

        /// <summary>
        /// Transforms the XML file <paramref name="inputXmlPath"/> with the stylesheet resource
        /// <paramref name="stylesheetResourceName"/> into the file <paramref name="outputPath"/>.
        /// </summary>
        protected void Transform(string inputXmlPath, string stylesheetResourceName, string outputPath, XsltArgumentList args)
        {
            // The stylesheet is loaded before the output file is created. A missing resource then
            // throws FileNotFoundException before any existing output is truncated.
            XslCompiledTransform transform = new XslCompiledTransform();
            using (Stream stylesheet = OpenResource(stylesheetResourceName))
            {
                transform.Load(new XmlTextReader(stylesheet));
            }
            using (Stream output = File.Create(outputPath))
            {
                transform.Transform(inputXmlPath, args, output);
            }
        }

        /// <summary>
        /// Writes the resource <paramref name="resourceName"/> into <paramref name="targetFolder"/> under its own name.
        /// </summary>
        public static void CopyResource(string resourceName, string targetFolder)
        {
            using (Stream resource = OpenResource(resourceName))
            using (Stream target = File.Create(Path.Combine(targetFolder, resourceName)))
            {
                resource.CopyTo(target);
            }
        }

        /// <summary>
        /// Reads the text resource <paramref name="resourceName"/>.
        /// </summary>
        public static string GetResourceText(string resourceName)
        {
            // Disposing the reader also closes the resource stream.
            using (StreamReader reader = new StreamReader(OpenResource(resourceName)))
            {
                return reader.ReadToEnd();
            }
        }

        private static Stream OpenResource(string resourceName)
        {
            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(ResourcePrefix + resourceName);
            if (stream == null)
            {
                // A missing resource fails here, with its name, rather than as a null stream
                // later.
                throw new FileNotFoundException("The program has no resource " + resourceName + ".", resourceName);
            }
            return stream;
        }
    }
}
