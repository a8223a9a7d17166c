/*
 * Stores the PDF owner and user password strings; both stay null until set, and the setters accept
 * any value unchecked.
 */
namespace Obmevel.Report.Preferences.PDF
{
    internal class Password : IPassword
    {
        #region Private fields

        // parameters provider
        private string _owner;
        private string _user;

        #endregion

        #region Properties

        public string Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }

        public string User
        {
            get { return _user; }
            set { _user = value; }
        }

        #endregion
    }
}
