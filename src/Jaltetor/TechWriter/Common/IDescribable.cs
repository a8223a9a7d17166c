/*
 * Contract for an item that has a DocBook description and a title, exposes a read-only name and
 * exclusion state, and can clone itself.
 */
namespace Jaltetor.TechWriter.Common
{
    public interface IDescribable
    {
        DocBookFragment Description
        {
            get;
            set;
        }

        string Title
        {
            get;
            set;
        }

        string Name
        {
            get;
        }

        bool Exclude
        {
            get;
        }

        IDescribable Clone();
    }
}
