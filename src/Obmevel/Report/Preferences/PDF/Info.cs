/*
 * Holds PDF document-information options: which author kind to record, defaulting to
 * AuthorType.Author, and whether to show the creator, which stays false until set.
 */
namespace Obmevel.Report.Preferences.PDF
{
    internal class Info : IInfo
    {
        #region Private fields

        // parameters provider
        private AuthorType _authorType;
        private bool _showCreator;

        #endregion

        #region Construction

        public Info()
        {
            _authorType = AuthorType.Author;
        }

        #endregion

        #region Properties

        public AuthorType AuthorType
        {
            get { return _authorType; }
            set { _authorType = value; }
        }

        public bool ShowCreator
        {
            get { return _showCreator; }
            set { _showCreator = value; }
        }

        #endregion
    }
}
