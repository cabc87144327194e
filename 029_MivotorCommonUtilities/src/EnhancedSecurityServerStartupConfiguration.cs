/*
 * Returns true when every flag set in certificateVersion is also set in certificateVersionList,
 * e.g. a list of A|B allows A but not A|C.
 */
using System.ServiceModel.Description;

namespace Mivotor.Common.Utilities
{
    public class EnhancedSecurityServerStartupConfiguration
    {
        public static bool IsAllowedCertificateVersion(TransportSecurityCertificateVersion certificateVersionList, TransportSecurityCertificateVersion certificateVersion)
        {
            return (certificateVersionList & certificateVersion) == certificateVersion;
        }
    }
}
