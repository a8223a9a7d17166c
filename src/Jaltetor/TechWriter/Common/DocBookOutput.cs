namespace Jaltetor.TechWriter.Common
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;

    /// <summary>
    /// Writes the build's DocBook document itself.
    /// </summary>
    public class DocBookOutput : Output
    {
        private const string DocBook = "http://docbook.org/ns/docbook";

        public DocBookOutput()
        {
            this.OutputType = Common.OutputType.DocBook;
        }

        /// <summary>
        /// Writes the DocBook file <paramref name="input"/> to the output's file in the output folder; a trial
        /// licence adds the trial notice to the book's info.
        /// </summary>
        public override void Publish(TechWriterLicense license, ISettings settings, string input,
            SortedDictionary<string, string> textMap, string imageFolder)
        {
            if (license == null)
                throw new ArgumentNullException("license");

            if (settings == null)
                throw new ArgumentNullException("settings");

            if (input == null)
                throw new ArgumentNullException("input");

            if (!IsFileNameValid(this.FileName))
                throw new ApplicationException("The output file name contains invalid characters.");

            XmlDocument book = new XmlDocument();
            // A missing or malformed input throws here, before any output file is touched.
            book.Load(input);

            // A beta licence gets the same notice as a trial licence.
            if ((license.LicenseType == LicenseType.Trial) || (license.LicenseType == LicenseType.Beta))
            {
                // the trial notice, as a legal notice in the book's info
                XmlElement info = book.DocumentElement["info", DocBook];
                // An existing info element is reused; a missing one is prepended, because DocBook
                // wants info before the book's other content.
                if (info == null)
                    info = (XmlElement)book.DocumentElement.PrependChild(book.CreateElement("info", DocBook));
                XmlElement notice = book.CreateElement("legalnotice", DocBook);
                notice.AppendChild(book.CreateElement("para", DocBook)).InnerText = "This document was created with the trial version of TechWriter.  " +
                    "This notice is removed once a valid license is purchased.  Visit www.vendor.example for purchase options.";
                // The notice goes after anything that info already holds.
                info.AppendChild(notice);
            }

            XmlWriterSettings writerSettings = new XmlWriterSettings();
            writerSettings.Indent = true;
            // Create replaces any file of the same name in the output folder.
            using (XmlWriter writer = XmlWriter.Create(Path.Combine(OutputFolder, FileName), writerSettings))
            {
                book.Save(writer);
            }
        }
    }
}
