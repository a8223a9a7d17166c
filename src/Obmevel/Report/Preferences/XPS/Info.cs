/*
 * Holds one XPS info setting, the creator type, which starts as CreatorType.Creator and can be
 * reassigned freely.
 */
namespace Obmevel.Report.Preferences.XPS
{
    internal class Info : IInfo
    {
        private CreatorType _creatorType;

        public Info()
        {
            _creatorType = CreatorType.Creator;
        }

        public CreatorType CreatorType
        {
            get { return _creatorType; }
            set { _creatorType = value; }
        }
    }
}
