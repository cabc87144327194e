using System;
using Mivotor.Chromeleon.Common.Properties;

namespace Mivotor.Chromeleon.Common.WcfHosts
{
    /// <summary>
    /// Will be thrown if a data vault server is requested that cannot be mapped to a chromeleon domain
    /// </summary>
    class DataVaultServerNotKnownInChromeleonDomainException : Exception
    {
        /// <summary>
        /// Name of the data vault server we couldn't found.
        /// </summary>
        private string m_UnknownDataVaultServerName;

        #region implementation
        private readonly string m_Message;

        /// <summary>
        /// The host name is stored as given and also formatted into the message, so null or empty
        /// names are not rejected.
        /// </summary>
        public DataVaultServerNotKnownInChromeleonDomainException(string hostName)
        {
            this.UnknownDataVaultServerName = hostName;
            // The message is built once from the resource template with the host name as its only
            // argument.
            this.m_Message = String.Format(Resources.ERROR_UnknownDataVaultServerClientConnection, hostName);
        }

        public override string Message
        {
            get { return m_Message; }
        }

        public string UnknownDataVaultServerName
        {
            get
            {
                return m_UnknownDataVaultServerName;
            }
            set
            {
                m_UnknownDataVaultServerName = value;
            }
        } 
        #endregion
    }
}
