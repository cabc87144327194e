/*
 * Accepts a certificate only when its thumbprint equals that of one of the certificates given to
 * the constructor; a null certificate or no match throws SecurityTokenValidationException.
 */
using System;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Mivotor.Common.Utilities.Properties;

namespace Mivotor.Common.Utilities
{
    /// <summary>
    /// Accepts only the certificates it was given (compared by thumbprint).
    /// </summary>
    public class CustomCertificateValidator : X509CertificateValidator
    {
        readonly X509Certificate2[] m_Certificates;

        public CustomCertificateValidator(X509Certificate2[] certificates)
        {
            m_Certificates = certificates;
        }

        public override void Validate(X509Certificate2 certificate)
        {
            // Null entries in the list are skipped; thumbprints are compared as strings with ==,
            // so their case must match.
            if (certificate == null || !m_Certificates.Any(c => c != null && c.Thumbprint == certificate.Thumbprint))
            {
                throw new SecurityTokenValidationException(Resources.CertificateValidationException);
            }
        }
    }
}
