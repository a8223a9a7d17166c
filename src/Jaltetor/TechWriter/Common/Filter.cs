using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace Jaltetor.TechWriter.Common
{
    /// <summary>
    /// Includes or excludes the items of one type whose names match a pattern
    /// ("*" any run of characters, "?" one character; letter case does not matter).
    /// </summary>
    public class Filter
    {
        private FilterType mFilterType;
        private string mPattern;
        private string mItemType;

        public FilterType FilterType
        {
            get { return mFilterType; }
            set { mFilterType = value; }
        }

        public string Pattern
        {
            get { return mPattern; }
            set { mPattern = value; }
        }

        public string ItemType
        {
            get { return mItemType; }
            set { mItemType = value; }
        }

        /// <summary>
        /// Gets the pattern as a regular expression over the upper-cased item name.
        /// </summary>
        [XmlIgnore]
        public string RegularExpressionPattern
        {
            get
            {
                // Example: the pattern "get?ame*" gives "^GET.AME.*$". Escape turns "*" and "?"
                // into "\*" and "\?", and the replacements turn these back into wildcards, while
                // every other regex character stays literal. The item name must be upper-cased
                // before it is matched. A null Pattern throws here.
                return "^" + Regex.Escape(mPattern.ToUpper()).Replace("\\*", ".*").Replace("\\?", ".") + "$";
            }
        }
    }
}
