using System.Collections.Generic;

namespace Jaltetor.TechWriter.Common
{
    /// <summary>
    /// Represents a content authoring language such as English (US).
    /// </summary>
    public class Language
    {
        private string mLanguageCode;
        private string mLanguageText;

        /// <summary>
        /// Gets the unique identifier for this language.
        /// </summary>
        public string LanguageCode
        {
            get { return mLanguageCode; }
            set { mLanguageCode = value; }
        }

        /// <summary>
        /// Gets a description of the language.
        /// </summary>
        public string LanguageText
        {
            get { return mLanguageText; }
            set { mLanguageText = value; }
        }

        /// <summary>
        /// Instantiates a new instance of a language with the
        /// given language code and description text.
        /// </summary>
        /// <param name="code">The language code for this language</param>
        /// <param name="text">The description of this language</param>
        public Language(string code, string text)
        {
            // Neither value is checked: null code or text is stored as given.
            mLanguageCode = code;
            mLanguageText = text;
        }

        /// <summary>
        /// Gets the list of known languages.
        /// </summary>
        /// <returns>The list of known languages.</returns>
        public static List<Language> GetLanguages()
        {
            // A new list is built on each call, so a caller can change it without touching other
            // callers' lists. For now it holds only English (US), with the code "en-us".
            List<Language> result = new List<Language>();
            result.Add(new Language("en-us", "English (US)"));
            return result;
        }
    }
}
