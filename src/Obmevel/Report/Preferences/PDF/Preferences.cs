/*
 * Bundles a report's PDF settings: document info, encryption, viewer options and signature. Each
 * object is created once in the constructor and exposed through a getter with no setter, so
 * callers change settings by mutating these objects rather than replacing them.
 */
namespace Obmevel.Report.Preferences.PDF
{
    internal class Preferences: IPreferences
    {
        private IInfo _info;
        private IEncryptor _encryptor;
        private IViewer _viewer;
        private ISignature _signature;

        public Preferences()
        {
            _info = new Info();
            _encryptor = new Encryptor();
            _viewer = new Viewer();
            _signature = new Signature();
        }

        public IInfo Info
        {
            get { return _info; }
        }

        public IEncryptor Encryptor
        {
            get { return _encryptor; }
        }

        public IViewer Viewer
        {
            get { return _viewer; }
        }

        public ISignature Signature
        {
            get { return _signature; }
        }
    }
}
