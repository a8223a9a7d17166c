/*
 * Contract for a documentation project's settings, extending IDescribable with paths, footer,
 * author, version, language, filter and summary options, and lists of sources, outputs and
 * annotations. Besides holding this state, an implementer writes itself to an XmlWriter or to a
 * file path, loads and upgrades itself, builds its outputs under a license, and returns language
 * text from a custom file as a sorted dictionary. IsDirty has a setter, so both implementers and
 * callers can set and clear it.
 */
using System.Collections.Generic;
using System.Xml;

namespace Jaltetor.TechWriter.Common
{
    public interface ISettings : IDescribable
    {
        string Path
        {
            get;
            set;
        }

        string Footer
        {
            get;
            set;
        }

        string Author
        {
            get;
            set;
        }

        string OutputPath
        {
            get;
            set;
        }

        double Version
        {
            get;
            set;
        }

        bool IsDirty
        {
            get;
            set;
        }

        bool OmitDocumentSummary
        {
            get;
            set;
        }

        bool MarkMissingDescriptions
        {
            get;
            set;
        }

        bool UseAdvancedFilters
        {
            get;
            set;
        }

        List<Source> Sources
        {
            get;
            set;
        }

        List<Output> Outputs
        {
            get;
            set;
        }

        List<Annotation> Annotations
        {
            get;
            set;
        }

        string Language
        {
            get;
            set;
        }

        void Serialize(XmlWriter writer);

        void Save(string path);

        void Build(TechWriterLicense license, bool view);

        bool Build(TechWriterLicense license, string outputName, bool view);

        void Load();

        void Upgrade();

        SortedDictionary<string, string> GetLanguageText(string customFile);
    }
}
