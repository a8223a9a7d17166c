/*
 * Stores five independent bool viewer options, named after hiding the toolbar, menu bar and window
 * UI and after fitting and centring the window. With no constructor and no logic, every option
 * starts false and only changes when a caller sets it.
 */
namespace Obmevel.Report.Preferences.PDF
{
    internal class Viewer : IViewer
    {
        private bool _hideToolbar;
        private bool _hideMenubar;
        private bool _hideWindowUI;
        private bool _fitWindow;
        private bool _centerWindow;

        public bool HideToolbar
        {
            get { return _hideToolbar; }
            set { _hideToolbar = value; }
        }

        public bool HideMenubar
        {
            get { return _hideMenubar; }
            set { _hideMenubar = value; }
        }

        public bool HideWindowUI
        {
            get { return _hideWindowUI; }
            set { _hideWindowUI = value; }
        }

        public bool FitWindow
        {
            get { return _fitWindow; }
            set { _fitWindow = value; }
        }

        public bool CenterWindow
        {
            get { return _centerWindow; }
            set { _centerWindow = value; }
        }
    }
}
