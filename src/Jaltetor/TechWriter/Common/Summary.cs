namespace Jaltetor.TechWriter.Common
{
    /// <summary>
    /// Stands for a group of items (a topic such as "Tables") when its title and description
    /// are looked up among the annotations. (The remarks given to the constructor are not kept:
    /// remarks are looked up by the callers themselves.)
    /// </summary>
    public class Summary : IDescribable
    {
        private string mTitle;
        private DocBookFragment mDescription;
        private string mName;

        /// <summary>
        /// The remarks argument is accepted but never stored, so nothing passed in it can be read
        /// back from this object.
        /// </summary>
        public Summary(string title, DocBookFragment description, string name, DocBookFragment remarks)
        {
            mTitle = title;
            mDescription = description;
            mName = name;
        }

        public string Title
        {
            get { return mTitle; }
            set { mTitle = value; }
        }

        public DocBookFragment Description
        {
            get { return mDescription; }
            set { mDescription = value; }
        }

        public string Name
        {
            get { return mName; }
        }

        /// <summary>
        /// Always false, so a summary is never left out the way an excluded item can be.
        /// </summary>
        public bool Exclude
        {
            get { return false; }
        }

        /// <summary>
        /// MemberwiseClone is shallow: the clone shares the same DocBookFragment, so edits inside
        /// that fragment show in both, while setting Title or Description replaces the field on one
        /// copy only.
        /// </summary>
        public IDescribable Clone()
        {
            return MemberwiseClone() as IDescribable;
        }
    }
}
