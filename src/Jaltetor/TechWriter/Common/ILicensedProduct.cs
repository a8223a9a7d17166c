/*
 * Contract a product implements for licensing: read-only access to its application settings and to
 * its product, bundle, store and publisher codes and keys.
 */
using System.Configuration;

namespace Jaltetor.TechWriter.Common
{
    public interface ILicensedProduct
    {
        ApplicationSettingsBase Settings
        {
            get;
        }

        string ProductCode
        {
            get;
        }

        string BundleCode
        {
            get;
        }

        string BundleKey
        {
            get;
        }

        string StoreCode
        {
            get;
        }

        string PublisherKey
        {
            get;
        }
    }
}
