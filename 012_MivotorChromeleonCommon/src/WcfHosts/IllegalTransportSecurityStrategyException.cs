/*
 * Exception whose message is built once, from a resource format string, using the certificate
 * version, the strategy parameters' original address and the caller's text. The Message override
 * returns that stored text.
 */
using System;
using Mivotor.Chromeleon.Common.Properties;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Common.WcfHosts
{
    internal sealed class IllegalTransportSecurityStrategyException : Exception
    {
        #region private attributes
        private readonly string m_Message; 
        #endregion

        public IllegalTransportSecurityStrategyException(TransportSecurityCertificateVersion transportSecurityCertificateVersion, ITransportSecurityStrategyParameters strategyParameters, string message)
        {
            // strategyParameters must not be null, because its OriginalAddress is read here.
            m_Message = string.Format(Resources.Error_General_Transport_Security_Message, transportSecurityCertificateVersion, strategyParameters.OriginalAddress, message);
        }

        public override string Message
        {
            get
            {
                return this.m_Message;
            }
        }
    }
}
