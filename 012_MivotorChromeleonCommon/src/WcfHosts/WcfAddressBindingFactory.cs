/*
 * Maps an internal WCF host name to its certificate-free binding creator, the one
 * NoTransportSecurityStrategy hands to TransportSecurityContext. Four host names have such a
 * creator; the two Txp services and any other value throw.
 */
using System;
using Mivotor.Chromeleon.Common.WcfHosts.Binding.Creators;

namespace Mivotor.Chromeleon.Common.WcfHosts
{
    internal static class WcfAddressBindingFactory
    {
        public static IWcfCertificateAddressBinding Create(InternalWcfHostNames wcfHostName)
        {
            switch (wcfHostName)
            {
                case InternalWcfHostNames.LegacyRawFileServer:
                    return new LegacyRawFileServerWcfAddressBinding();

                case InternalWcfHostNames.RawFileServer:
                    return new RawFileServerWcfAddressBinding();

                case InternalWcfHostNames.DataServiceService:
                    return new DataServiceWcfAddressBinding();
                    
                case InternalWcfHostNames.SchedulerService:
                   return new SchedulerWcfAddressBinding();

                // Both Txp host names fall through to one NotSupportedException, whose text names
                // the requested host.
                case InternalWcfHostNames.TxpExectionService:
                case InternalWcfHostNames.TxpCreationService:
                    throw new NotSupportedException(string.Format("Transport Security without certificate is not supported for '{0}'", wcfHostName));
                    
                // Any value not listed, including undefined enum values, ends here with an
                // ArgumentOutOfRangeException that carries the value.
                default:
                    throw new ArgumentOutOfRangeException("wcfHostName", wcfHostName, null);
            }
        }
    }
}
