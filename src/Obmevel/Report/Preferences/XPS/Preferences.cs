/*
 * Wraps one XPS info object, created in the constructor and exposed without a setter.
 */
namespace Obmevel.Report.Preferences.XPS
{
    internal class Preferences : IPreferences
    {
        private IInfo _info;

        public Preferences()
        {
            _info = new Info();
        }

        public IInfo Info
        {
            get { return _info; }
        }
    }
}
