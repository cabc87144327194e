/*
 * Supplies transport security parameters for the service named
 * InternalWcfHostNames.TxpExectionService: that fixed host name, the given address as text, and a
 * scheme check that accepts only Uri.UriSchemeNetTcp.
 */
using System;

using Mivotor.Chromeleon.Common.WcfHosts;
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.Data.Common.Replication
{
    [ExcludeFromCodeCoverage]
    sealed class TxpExecutionServiceTransportSecurityInput : ITransportSecurityStrategyParameters
    {
        private readonly Uri m_ServiceAddress;

        public TxpExecutionServiceTransportSecurityInput(Uri serviceAddress)
        {
            m_ServiceAddress = serviceAddress;
        }

        public InternalWcfHostNames InternalWcfHostName
        {
            get { return InternalWcfHostNames.TxpExectionService; }
        }

        public string OriginalAddress
        {
            // The constructor does not check the address, so a null Uri fails here with
            // NullReferenceException.
            get { return m_ServiceAddress.ToString(); }
        }

        public bool IsSupportedScheme(string scheme)
        {
            return (scheme == Uri.UriSchemeNetTcp);
        }
    }
}
