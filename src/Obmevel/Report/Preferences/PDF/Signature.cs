/*
 * Carries the data for signing a PDF: an X.509 certificate plus reason, location and contact text.
 * There is no constructor, so every field starts null until a caller sets it, and the setters
 * accept any value, null included.
 */
using System.Security.Cryptography.X509Certificates;

namespace Obmevel.Report.Preferences.PDF
{
    internal class Signature : ISignature
    {
        private X509Certificate2 _certificate;
        private string _reason;
        private string _location;
        private string _contactInfo;

        public X509Certificate2 Certificate
        {
            get { return _certificate; }
            set { _certificate = value; }
        }
        public string Reason
        {
            get { return _reason; }
            set { _reason = value; }
        }
        public string Location
        {
            get { return _location; }
            set { _location = value; }
        }
        public string ContactInfo
        {
            get { return _contactInfo; }
            set { _contactInfo = value; }
        }
    }
}
