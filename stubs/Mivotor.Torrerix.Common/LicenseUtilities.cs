// Stand-in for the platform's licence management. No licence server exists here, so it issues no
// licence certificate: every request is refused.
using System.Security;
using System.Security.Cryptography.X509Certificates;

namespace Mivotor.Torrerix.Common.LicenseManagement
{
    public static class LicenseUtilities
    {
        private const string Refusal = "No licence server is reachable: the licence certificate is refused.";

        public static X509Certificate2 Certificate
        {
            get { throw new SecurityException(Refusal); }
        }

        public static X509Certificate2 CompatibilityCertificate
        {
            get { throw new SecurityException(Refusal); }
        }
    }
}
