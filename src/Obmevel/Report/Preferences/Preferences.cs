/*
 * Creates one PDF, one XPS and one printing preferences object in its constructor and hands each
 * out through a property without a setter. Settings are therefore changed on the returned objects.
 */
namespace Obmevel.Report.Preferences
{
    internal class Preferences : IPreferences
    {
        private PDF.IPreferences _pdf;
        private XPS.IPreferences _xps;
        private Printing.IPreferences _printing;

        public Preferences()
        {
            _pdf = new PDF.Preferences();
            _xps = new XPS.Preferences();
            _printing = new Printing.Preferences();
        }

        public PDF.IPreferences PDF
        {
            get { return _pdf; }
        }

        public XPS.IPreferences XPS
        {
            get { return _xps; }
        }

        public Printing.IPreferences Printing
        {
            get { return _printing; }
        }
    }
}
