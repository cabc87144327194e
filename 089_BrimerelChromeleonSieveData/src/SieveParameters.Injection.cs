using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Mivotor.Chromeleon.Data;

namespace Brimerel.Chromeleon.SieveData
{
    /// <summary>
    /// The injections the parameters are used with: the one they are handed out for and the
    /// reference injection, resolved through the injection provider; and the key that tells
    /// which parameters stored results were made with. Written from 020's callers.
    /// </summary>
    public partial class SieveParameters
    {
        /// <summary>
        /// The injection the parameters were handed out for; not part of the stored parameters.
        /// </summary>
        public IInjection TargetInjection { get; set; }

        /// <summary>
        /// Resolves <see cref="ReferenceInjection"/>; not part of the stored parameters.
        /// </summary>
        public IInjectionProvider InjectionProvider { get; set; }

        /// <summary>
        /// The reference injection, found through <see cref="InjectionProvider"/>; null while no
        /// reference is chosen, no provider is set or the provider does not find it.
        /// </summary>
        public IInjection ReferenceInjection
        {
            get
            {
                if (InjectionProvider == null || m_ReferenceDataVaultUri == null || m_ReferenceInjectionId == Guid.Empty)
                {
                    return null;
                }
                return InjectionProvider.GetInjection(m_ReferenceDataVaultUri, m_ReferenceInjectionId);
            }
        }

        /// <summary>
        /// Takes the stored parameters of <paramref name="other"/> (raising PropertyChanged for
        /// each that changes).
        /// </summary>
        public void Replace(SieveParameters other)
        {
            if (other == null)
            {
                throw new ArgumentNullException(nameof(other));
            }
            ReferenceDataVaultUri = other.ReferenceDataVaultUri;
            ReferenceInjectionId = other.ReferenceInjectionId;
            CopySettings(other);
        }

        /// <summary>
        /// A key of the stored parameters: equal parameters give equal keys, so results carrying
        /// the key of the current parameters are known to be made with them.
        /// </summary>
        public string CreateSignatureKey()
        {
            string text = string.Format(CultureInfo.InvariantCulture, "{0}|{1:N}",
                m_ReferenceDataVaultUri != null ? m_ReferenceDataVaultUri.OriginalString : string.Empty, m_ReferenceInjectionId);
            using (var sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text));
                return BitConverter.ToString(hash).Replace("-", string.Empty);
            }
        }
    }
}
