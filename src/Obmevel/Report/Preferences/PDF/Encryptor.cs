/*
 * Holds the encryption settings for PDF output: a cipher that starts as Cipher.Default and can be
 * replaced, plus one password object and one permissions object created with the encryptor. Those
 * two are exposed read-only, so callers change them through their own members rather than
 * replacing them.
 */
namespace Obmevel.Report.Preferences.PDF
{
    internal class Encryptor : IEncryptor
    {
        #region Private fields

        // parameters provider
        private Cipher _cipher;
        private IPassword _password;
        private IPermissions _permissions;

        #endregion

        #region Construction

        public Encryptor()
        {
            _cipher = Cipher.Default;
            _password = new Password();
            _permissions = new Permissions();
        }

        #endregion

        #region Properties

        public Cipher Cipher
        {
            get { return _cipher; }
            set { _cipher = value; }
        }

        public IPassword Password
        {
            get { return _password; }
        }

        public IPermissions Permissions
        {
            get { return _permissions; }
        }

        #endregion
    }
}
