/*
 * Builds an HTML Help 1 (.chm) file in a scratch folder. Publish makes a unique temporary folder
 * and hands PublishPages the folder, the start page name, the help template and a delegate that
 * runs HtmlOutput's Publish. WriteProject then writes the .hhp project, the .hhc contents and the
 * .hhk index from the DocBook, Compile runs the external compiler in that folder, and the .chm is
 * copied to the output folder. The scratch folder is deleted whether or not any step throws.
 * Contents and index entries link to pages named from each topic's xml:id, so those names must
 * match the pages the HTML step writes.
 */
namespace Jaltetor.TechWriter.Common
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Net;
    using System.Text;
    using System.Xml;

    /// <summary>
    /// Makes an HTML Help 1 file (.chm) from the build's DocBook: HtmlOutput's pages on the help template, the
    /// project (.hhp), its contents (.hhc) and index (.hhk), compiled by the HTML Help compiler that the setting
    /// HelpCompiler names (hhc.exe on Windows, chmcmd on Linux).
    /// </summary>
    public class Help1Output : HtmlOutput
    {
        public Help1Output()
        {
            this.OutputType = Common.OutputType.Help1;
        }

        public Help1Output(string name, string fileName) : this()
        {
            if (name == null)
                throw new ArgumentNullException("name");
            if (fileName == null)
                throw new ArgumentNullException("fileName");

            this.Name = name;
            // Whatever extension the given name has is replaced, so "Guide.xml" becomes
            // "Guide.chm" and "Guide" alone also becomes "Guide.chm".
            this.FileName = Path.GetFileNameWithoutExtension(fileName) + ".chm";
        }

        public override void Publish(TechWriterLicense license, ISettings settings, string input, SortedDictionary<string, string> textMap, string imageFolder)
        {
            if (license == null)
                throw new ArgumentNullException("license");

            if (!IsFileNameValid(this.FileName))
                throw new ApplicationException("The output file name contains invalid characters.");

            // This base name is shared by the start page, the .hhp, the .hhc, the .hhk and the
            // compiled .chm, all inside the scratch folder.
            string name = Path.GetFileNameWithoutExtension(FileName);
            // GetTempFileName creates an empty file under a fresh unique name. Deleting that file
            // and making a directory at the same path gives this build a folder of its own.
            string helpFolder = Path.GetTempFileName();
            File.Delete(helpFolder);
            Directory.CreateDirectory(helpFolder);
            try
            {
                // The order matters: WriteProject lists every file already in the folder, so the
                // pages must exist first, and Compile needs the .hhp that WriteProject writes.
                PublishPages(helpFolder, name + ".html", "HelpTemplate.html", delegate { base.Publish(license, settings, input, textMap, imageFolder); });
                WriteProject(helpFolder, name, input, textMap);
                Compile(helpFolder, name);
                // The overwrite flag replaces a .chm left by an earlier build.
                File.Copy(Path.Combine(helpFolder, name + ".chm"), Path.Combine(OutputFolder, FileName), true);
            }
            finally
            {
                // The delete is recursive, so the pages, the project files and the compiled .chm
                // all go, also after a failed compile.
                Directory.Delete(helpFolder, true);
            }
        }

        /// <summary>
        /// Writes the help project, its contents and its index for the pages in <paramref name="folder"/>;
        /// the pages are named as GenerateHtml.xslt names them.
        /// </summary>
        private void WriteProject(string folder, string name, string input, SortedDictionary<string, string> textMap)
        {
            XmlDocument book = new XmlDocument();
            book.Load(input);
            XmlNamespaceManager ns = new XmlNamespaceManager(book.NameTable);
            ns.AddNamespace("d", "http://docbook.org/ns/docbook");
            // The union yields the first match in document order, so a preface title wins over a
            // part title. With neither, the help title falls back to the base name.
            XmlNode title = book.SelectSingleNode("d:book/d:preface/d:title | d:book/d:part/d:title", ns);

            StringBuilder project = new StringBuilder();
            project.Append("[OPTIONS]\r\nCompatibility=1.1 or later\r\n");
            project.Append("Compiled file=" + name + ".chm\r\n");
            project.Append("Contents file=" + name + ".hhc\r\n");
            project.Append("Index file=" + name + ".hhk\r\n");
            project.Append("Default topic=" + name + ".html\r\n");
            project.Append("Display compile progress=No\r\nFull-text search=Yes\r\nLanguage=0x409 English (United States)\r\n");
            project.Append("Title=" + (title == null ? name : title.InnerText) + "\r\n\r\n[FILES]\r\n");
            // Each path is made relative by dropping the folder and its separator: folder "/tmp/x"
            // and file "/tmp/x/img/a.png" give "img/a.png". The .hhp, .hhc and .hhk are written
            // after this loop, so they are not in the list.
            foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                project.Append(file.Substring(folder.Length + 1) + "\r\n");
            File.WriteAllText(Path.Combine(folder, name + ".hhp"), project.ToString());

            StringBuilder contents = new StringBuilder();
            contents.Append("<HTML><HEAD></HEAD><BODY>\r\n<UL>\r\n");
            // The first entry leads to the start page. When a text map is given, it must hold the
            // key "ReferenceOverview" or the indexer throws.
            AppendEntry(contents, textMap == null ? "Overview" : textMap["ReferenceOverview"], name + ".html");
            // Only top-level parts start here; AppendTopics recurses into their references and
            // entries.
            foreach (XmlNode part in book.SelectNodes("d:book/d:part", ns))
                AppendTopics(contents, part, name, ns);
            contents.Append("</UL>\r\n</BODY></HTML>\r\n");
            File.WriteAllText(Path.Combine(folder, name + ".hhc"), contents.ToString());

            List<XmlNode> topics = new List<XmlNode>();
            // Unlike the nested contents, the index is one flat list of every part, reference and
            // entry at any depth.
            foreach (XmlNode topic in book.SelectNodes("//d:part | //d:reference | //d:refentry", ns))
                topics.Add(topic);
            // Titles are compared ordinally, ignoring case. A topic with no title sorts as an
            // empty string, so it comes first.
            topics.Sort(delegate(XmlNode a, XmlNode b) { return String.Compare(TopicTitle(a, ns), TopicTitle(b, ns), StringComparison.OrdinalIgnoreCase); });
            StringBuilder index = new StringBuilder();
            index.Append("<HTML><HEAD></HEAD><BODY>\r\n<UL>\r\n");
            foreach (XmlNode topic in topics)
                AppendEntry(index, TopicTitle(topic, ns), Page(topic, name));
            index.Append("</UL>\r\n</BODY></HTML>\r\n");
            File.WriteAllText(Path.Combine(folder, name + ".hhk"), index.ToString());
        }

        /// <summary>
        /// Writes a topic's entry, then its references and entries as a nested list under it. It
        /// recurses to any depth, so the .hhc mirrors the DocBook tree.
        /// </summary>
        private static void AppendTopics(StringBuilder contents, XmlNode topic, string name, XmlNamespaceManager ns)
        {
            AppendEntry(contents, TopicTitle(topic, ns), Page(topic, name));
            XmlNodeList children = topic.SelectNodes("d:reference | d:refentry", ns);
            if (children.Count > 0)
            {
                contents.Append("<UL>\r\n");
                foreach (XmlNode child in children)
                    AppendTopics(contents, child, name, ns);
                contents.Append("</UL>\r\n");
            }
        }

        private static void AppendEntry(StringBuilder list, string title, string page)
        {
            // Both values are HTML-encoded, so a quote or ampersand in a title cannot end the
            // attribute value early.
            list.Append("<LI><OBJECT type=\"text/sitemap\"><param name=\"Name\" value=\"" + WebUtility.HtmlEncode(title) +
                "\"><param name=\"Local\" value=\"" + WebUtility.HtmlEncode(page) + "\"></OBJECT>\r\n");
        }

        private static string TopicTitle(XmlNode topic, XmlNamespaceManager ns)
        {
            // Entries are titled by refnamediv/refname, and parts and references by their title.
            // With neither, the title is empty.
            XmlNode title = topic.SelectSingleNode("d:refnamediv/d:refname | d:title", ns);
            return title == null ? string.Empty : title.InnerText;
        }

        private static string Page(XmlNode topic, string name)
        {
            // Every listed topic needs an xml:id: without one the indexer returns null and reading
            // Value throws. An entry with id "T1" in book "Guide" links to "Guide_T1.html".
            return name + "_" + topic.Attributes["xml:id"].Value + ".html";
        }

        /// <summary>
        /// Runs the HTML Help compiler on the project in <paramref name="folder"/>.
        /// </summary>
        private static void Compile(string folder, string name)
        {
            string compiler = Properties.Settings.Default.HelpCompiler;
            // The project name is quoted so a name with spaces reaches the compiler as one
            // argument. Setting the working directory makes that relative name resolve in the
            // scratch folder.
            ProcessStartInfo info = new ProcessStartInfo(compiler, "\"" + name + ".hhp\"");
            info.WorkingDirectory = folder;
            // Redirecting the output streams requires UseShellExecute to be false.
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            info.CreateNoWindow = true;

            string messages;
            try
            {
                using (Process process = Process.Start(info))
                {
                    // Standard error is drained in the background while standard output is read.
                    // This way the compiler cannot stall writing to a full error pipe while this
                    // thread waits on the other one.
                    System.Threading.Tasks.Task<string> errors = process.StandardError.ReadToEndAsync();
                    messages = process.StandardOutput.ReadToEnd() + errors.Result;
                    process.WaitForExit();
                }
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                throw new ApplicationException("TechWriter could not run the HTML Help compiler \"" + compiler + "\": " + e.Message +
                    "\n\nInstall it or set HelpCompiler in TechWriter's settings to its path.");
            }

            // Success is judged by the .chm existing, not by the exit code. On failure, the
            // compiler's collected messages go into the exception.
            if (!File.Exists(Path.Combine(folder, name + ".chm")))
                throw new ApplicationException("The HTML Help compiler \"" + compiler + "\" made no help file:\n\n" + messages);
        }
    }
}
