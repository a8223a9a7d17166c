namespace Jaltetor.TechWriter.Common
{
    /// <summary>
    /// Says what this copy of TechWriter is licensed as. This copy carries no licence key,
    /// so it is a trial copy: its builds carry the watermark and the trial notices.
    /// </summary>
    public class TechWriterLicense
    {
        /// <summary>
        /// Nothing in this class changes this field, so LicenseType is always Trial.
        /// </summary>
        private LicenseType mLicenseType = LicenseType.Trial;

        public LicenseType LicenseType
        {
            get { return mLicenseType; }
        }
    }
}
