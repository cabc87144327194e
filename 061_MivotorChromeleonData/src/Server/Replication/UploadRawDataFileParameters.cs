/*
 * Bundles the inputs for uploading one raw data file. A redirect data vault URI, a host string, an
 * XVault file id and a raw file description are fixed at construction, while a network vault file
 * id and a transaction id stay settable afterwards.
 */
using System;
using Mivotor.Chromeleon.Data.Common.Replication;
using JetBrains.Annotations;

namespace Mivotor.Chromeleon.Data.Server.Replication
{
    public class UploadRawDataFileParameters
    {
        private readonly Uri m_RedirectHost;
        private readonly string m_NetvaultHost;
        private readonly string m_XVaultFileId;
        private readonly RawFileDescription m_XVaultRawFileDescription;

        /// <summary>
        /// No argument is checked, so a null passed here comes back unchanged from the matching
        /// getter; redirectDataVaultUri is exposed as RedirectHost.
        /// </summary>
        public UploadRawDataFileParameters(Uri redirectDataVaultUri, string netvaultHost, string xVaultFileId, RawFileDescription xVaultRawFileDescription, string networkVaultFileId, Guid transactionId)
        {
            m_RedirectHost = redirectDataVaultUri;
            m_NetvaultHost = netvaultHost;
            m_XVaultFileId = xVaultFileId;
            m_XVaultRawFileDescription = xVaultRawFileDescription;
            NetworkVaultFileId = networkVaultFileId;
            TransactionId = transactionId;
        }

        public Uri RedirectHost { get { return m_RedirectHost; } }
        public string NetvaultHost { get { return m_NetvaultHost; } }
        public RawFileDescription XVaultRawFileDescription { get { return m_XVaultRawFileDescription; } }

        /// <summary>
        /// Unlike the read-only values above, this and TransactionId can be replaced after
        /// construction.
        /// </summary>
        public string NetworkVaultFileId
        {
            get; set;
        }

        public Guid TransactionId
        {
            get; set;
        }

        public string XVaultFileId
        {
            get { return m_XVaultFileId; }
        }
    }
}
