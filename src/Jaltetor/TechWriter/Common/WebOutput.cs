namespace Jaltetor.TechWriter.Common
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// Makes a web site from the build's DocBook: a folder named after the output whose pages (index.html the
    /// overview, then a table of contents, an index and one page per database, list and item) each carry a bar
    /// of links to the overview, the contents and the index. The pages are HtmlOutput's, on the web template.
    /// </summary>
    public class WebOutput : HtmlOutput
    {
        public WebOutput()
        {
            this.OutputType = Common.OutputType.Web;
        }

        public WebOutput(string name, string fileName) : this()
        {
            if (name == null)
                throw new ArgumentNullException("name");
            if (fileName == null)
                throw new ArgumentNullException("fileName");

            this.Name = name;
            // Only the base name is kept, because it names a folder, not a file: "site.html"
            // becomes "site".
            this.FileName = Path.GetFileNameWithoutExtension(fileName);
        }

        /// <summary>
        /// Writes the site into the folder <see cref="Output.FileName"/> of the output folder.
        /// </summary>
        public override void Publish(TechWriterLicense license, ISettings settings, string input, SortedDictionary<string, string> textMap, string imageFolder)
        {
            if (license == null)
                throw new ArgumentNullException("license");

            // Checked before any folder is made, so a bad name leaves nothing on disk.
            if (!IsFileNameValid(this.FileName))
                throw new ApplicationException("The output file name contains invalid characters.");

            string folder = Path.Combine(OutputFolder, FileName);
            // The folder must exist before any page is written; CreateDirectory does nothing if it
            // is already there.
            Directory.CreateDirectory(folder);
            // The base publish is passed as a delegate, so PublishPages decides when it runs.
            PublishPages(folder, "index.html", "WebTemplate.html", delegate { base.Publish(license, settings, input, textMap, imageFolder); });
        }

        /// <summary>
        /// Opens the site's first page.
        /// </summary>
        public override void LaunchViewer()
        {
            // This path must match the folder and first page that Publish writes.
            OpenWithViewer(Path.Combine(Path.Combine(OutputFolder, FileName), "index.html"));
        }
    }
}
