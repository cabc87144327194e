/*
 * Server-side parameter set that adds a service implementation type and a server certificate
 * version to an existing ITransportSecurityStrategyParameters. Host name, original address and
 * scheme checks are forwarded to that wrapped instance.
 */
using System;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Common.WcfHosts
{
    internal sealed class ServerTransportSecurityStrategyParameters : IServerTransportSecurityStrategyParameters
    {

        #region private attributes 
        private readonly TransportSecurityCertificateVersion m_CertificateVersion;
        private readonly ITransportSecurityStrategyParameters m_TransportSecurityStrategyParameters;
        private readonly Type m_Type;
        #endregion

        public ServerTransportSecurityStrategyParameters(Type type, TransportSecurityCertificateVersion certificateVersion, ITransportSecurityStrategyParameters transportSecurityStrategyParameters)
        {
            // The type and the wrapped parameters are both required and are checked in that order,
            // so if both are null the exception names "type".
            if (null == type)
            {
                throw new ArgumentNullException("type");
            }

            if (transportSecurityStrategyParameters == null)
            {
                throw new ArgumentNullException("transportSecurityStrategyParameters");
            }

            m_Type = type;
            // The certificate version is a value type and is stored as given, without any check.
            m_CertificateVersion = certificateVersion;
            m_TransportSecurityStrategyParameters = transportSecurityStrategyParameters;
        }

        #region member
        /// <summary>
        /// Forwarded on each read, so it reflects the wrapped instance at the time of the call.
        /// </summary>
        public InternalWcfHostNames InternalWcfHostName
        {
            get
            {
                return m_TransportSecurityStrategyParameters.InternalWcfHostName;
            }
        }

        public string OriginalAddress { get 
        {
            return m_TransportSecurityStrategyParameters.OriginalAddress;
        } }

        public Type ServiceImplType { get { return m_Type; } }

        public bool IsSupportedScheme(string scheme)
        {
            return m_TransportSecurityStrategyParameters.IsSupportedScheme(scheme);
        }

        /// <summary>
        /// Comes from the constructor argument, separately from the wrapped parameters.
        /// </summary>
        public TransportSecurityCertificateVersion ServerCertVersion { get { return m_CertificateVersion; } }
        #endregion

    }
}
