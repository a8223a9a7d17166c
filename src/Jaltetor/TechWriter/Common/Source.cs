using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Jaltetor.TechWriter.Common
{
    /// <summary>
    /// A source of documentation (a database, for this edition): its cached items, the user's
    /// annotations and filters over them, and the calls that browse its items.
    /// </summary>
    public abstract class Source : IDescribable
    {
        /// <summary>
        /// The item type of the source itself in annotations and ids.
        /// </summary>
        public const string SourceItems = "Sources";

        private string mName;
        private DocBookFragment mDescription;
        private DocBookFragment mRemarks;
        /// <summary>
        /// A source counts as offline until it is reached.
        /// </summary>
        private string mStatus = "Offline";
        private CommentModel mCommentModel;
        /// <summary>
        /// Annotations and Filters have only getters. The lists are created here and filled in
        /// place, also by XmlSerializer.
        /// </summary>
        private List<Annotation> mAnnotations = new List<Annotation>();
        private List<Filter> mFilters = new List<Filter>();

        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        public abstract string Title
        {
            get;
            set;
        }

        public virtual DocBookFragment Description
        {
            get { return mDescription; }
            set { mDescription = value; }
        }

        public DocBookFragment Remarks
        {
            get { return mRemarks; }
            set { mRemarks = value; }
        }

        /// <summary>
        /// Gets and sets whether the source was reached ("Connected") or not ("Offline").
        /// </summary>
        [XmlIgnore]
        public string Status
        {
            get { return mStatus; }
            set { mStatus = value; }
        }

        public CommentModel CommentModel
        {
            get { return mCommentModel; }
            set { mCommentModel = value; }
        }

        /// <summary>
        /// Each annotation is written as its own "Annotation" element directly inside the source
        /// element, with no wrapping list element.
        /// </summary>
        [XmlElement(ElementName = "Annotation")]
        public List<Annotation> Annotations
        {
            get { return mAnnotations; }
        }

        public List<Filter> Filters
        {
            get { return mFilters; }
        }

        /// <summary>
        /// A source is never left out of the documentation as a whole.
        /// </summary>
        [XmlIgnore]
        public bool Exclude
        {
            get { return false; }
        }

        public abstract string SourceType
        {
            get;
        }

        public abstract string SourceFamily
        {
            get;
        }

        /// <summary>
        /// Gets where the source is read from (server, file or folder), for display.
        /// </summary>
        public abstract string Location
        {
            get;
        }

        /// <summary>
        /// Reads the items of the source anew from the source itself.
        /// </summary>
        public abstract void Load(ISettings settings);

        public abstract void ApplyFilters();

        public abstract void WriteAnnotationsToXml(ISettings project, XmlWriter writer, CommentModel model);

        public abstract void MinimizeAnnotations();

        public abstract List<Annotation> GetMismatchedAnnotations();

        public abstract List<Source> GetDependencies();

        public abstract List<IDescribable> GetPreviewItems();

        public abstract List<string> GetTopLevelItemTypes();

        public abstract string GetItemTypeLabel(string itemType);

        public abstract string GetTypeOfItem(IDescribable item);

        public abstract List<IDescribable> GetTopLevelItems(string itemType);

        public abstract string GetSubItemType(string itemType);

        public abstract List<IDescribable> GetSubItems(IDescribable item, string itemType);

        public IDescribable Clone()
        {
            // The copy is shallow: it shares the annotation and filter lists with the original.
            return MemberwiseClone() as IDescribable;
        }

        /// <summary>
        /// Returns a copy of the item whose title and description are those of its annotations,
        /// where it has them; else the default title and the item's own description.
        /// </summary>
        public IDescribable ApplyAnnotations(IDescribable item, string itemType,
            Dictionary<string, Annotation> annotations, string defaultTitle)
        {
            IDescribable result = item.Clone();
            result.Title = Annotation.GetText(annotations,
                new Annotation(itemType, item.Name, AnnotationType.Title), defaultTitle);
            result.Description = Annotation.GetXml(annotations,
                new Annotation(itemType, item.Name, AnnotationType.Description), item.Description);
            return result;
        }

        /// <summary>
        /// Tells whether two texts say the same, an absent text being an empty one.
        /// </summary>
        public bool IsTextEqual(string first, string second)
        {
            // Surrounding white space is ignored: "  a " equals "a", and null equals "".
            return (first ?? string.Empty).Trim() == (second ?? string.Empty).Trim();
        }

        /// <summary>
        /// Tells whether two DocBook fragments hold the same XML (the same elements, attributes and text in the
        /// same namespaces, whatever prefixes name them), an absent fragment being an empty one.
        /// </summary>
        public bool IsXmlEqual(DocBookFragment first, DocBookFragment second)
        {
            return XNode.DeepEquals(GetXml(first), GetXml(second));
        }

        private static XElement GetXml(DocBookFragment fragment)
        {
            string xml = string.Empty;
            if (fragment != null)
            {
                foreach (XmlNode node in fragment.Nodes)
                {
                    xml += node.OuterXml;
                }
            }
            // Wrapping in one root lets a fragment with several top-level nodes parse. A null
            // fragment gives an empty root.
            XElement element = XElement.Parse("<fragment>" + xml + "</fragment>");
            // Namespace declarations are removed so that where xmlns attributes sit doesn't count.
            // Element and attribute names keep their namespaces.
            element.DescendantsAndSelf().Attributes().Where(a => a.IsNamespaceDeclaration).Remove();
            return element;
        }

        public static Dictionary<string, Source> ListToDictionary(List<Source> sources)
        {
            Dictionary<string, Source> result = new Dictionary<string, Source>();
            foreach (Source source in sources)
            {
                // Names must be unique and not null, else Add throws.
                result.Add(source.Name, source);
            }
            return result;
        }
    }
}
