namespace Jaltetor.TechWriter.Common
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// Writes the build's DocBook document itself.
    /// </summary>
    public class DocBookOutput : Output
    {
        public DocBookOutput()
        {
            this.OutputType = Common.OutputType.DocBook;
        }

        /// <summary>
        /// Copies the DocBook file <paramref name="input"/> to the output's file in the output folder.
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

            File.Copy(input, Path.Combine(OutputFolder, FileName), true);
        }
    }
}
