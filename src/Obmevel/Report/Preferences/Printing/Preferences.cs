/*
 * Keeps the printing paper settings: size and orientation, both starting at their enum's Default
 * member, and a fit-to-margins flag that starts false. All three are plain read/write properties
 * with no validation, so any enum value can be stored.
 */
namespace Obmevel.Report.Preferences.Printing
{
    internal class Preferences : IPreferences
    {
        private PaperSize _paperSize;
        private PaperOrientation _paperOrientation;
        private bool _fitToMargins;

        public Preferences()
        {
            _paperSize = PaperSize.Default;
            _paperOrientation = PaperOrientation.Default;
            _fitToMargins = false;
        }

        public PaperSize PaperSize
        {
            get { return _paperSize; }
            set { _paperSize = value; }
        }

        public PaperOrientation PaperOrientation
        {
            get { return _paperOrientation; }
            set { _paperOrientation = value; }
        }

        public bool FitToMargins
        {
            get { return _fitToMargins; }
            set { _fitToMargins = value; }
        }
    }
}
