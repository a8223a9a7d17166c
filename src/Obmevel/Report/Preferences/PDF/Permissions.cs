/*
 * Holds four PDF permission flags (add, copy, modify and print) as plain read/write bools, and
 * reports through Restricted whether any of them is off.
 */
namespace Obmevel.Report.Preferences.PDF
{
    internal class Permissions : IPermissions
    {
        private bool _add;
        private bool _copy;
        private bool _modify;
        private bool _print;

        /// <summary>
        /// Every flag starts true, so a new instance is not Restricted.
        /// </summary>
        public Permissions()
        {
            _add = true;
            _copy = true;
            _modify = true;
            _print = true;
        }

        public bool Add
        {
            get { return _add; }
            set { _add = value; }
        }

        public bool Copy
        {
            get { return _copy; }
            set { _copy = value; }
        }

        public bool Modify
        {
            get { return _modify; }
            set { _modify = value; }
        }

        public bool Print
        {
            get { return _print; }
            set { _print = value; }
        }

        /// <summary>
        /// Returns true as soon as any one flag is false. All four true gives false; setting only
        /// Print to false gives true.
        /// </summary>
        public bool Restricted()
        {
            return (_add && _copy && _modify && _print ? false : true);
        }
    }
}
