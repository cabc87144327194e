using System;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using Mivotor.Chromeleon.Data.Server;

namespace Mivotor.Chromeleon.Data.Replication
{
    /// <summary>
    ///     Class that holds all the replication specific parameters.
    /// </summary>
    internal sealed class ReplicationParameters
    {
        #region Data

        /// <summary>
        /// Every value is set once in the constructor and can be null; no argument is checked.
        /// </summary>
        private readonly IRedirectInfo m_RedirectInfo;
        private readonly SaveCommand m_Command;
        private readonly ItemIdCopyIdPathMap m_ItemIdCopyIdPathMap;
        private readonly Uri m_XVaultSequenceUrl;
        private readonly string m_DataClientHostName;
        /// <summary>
        /// True only when redirect info has a non-empty item id and the original sequence URI maps
        /// to a data vault URL.
        /// </summary>
        private readonly bool m_ReplicationSupportedOnOriginalDataVault;
        /// <summary>
        /// Holds the constructor's netVaultSequenceUri, which the creator fills from
        /// OriginalSequenceUri.
        /// </summary>
        private readonly Uri m_NetVaultSequenceUri;

        #endregion

        /// <summary>
        ///     Initializes a new instance of the <see cref="ReplicationParameters" /> class.
        /// </summary>
        /// <param name="redirectInfo"> Information that redirects to the appropriate sequence item in the XVault. </param>
        /// <param name="xVaultSequenceUrl"> <see cref="Uri" />. </param>
        /// <param name="netVaultSequenceUri"> <see cref="Uri" />. </param>
        /// <param name="command"> Save command parameters. </param>
        /// <param name="itemIdCopyIdPathMap"> Paths and item IDs for the replication transaction. </param>
        /// <param name="dataClientHostName"> Host name of the data client. </param>
        /// <param name="replicationSupportedOnOriginalDataVault"> Indicates whether the original data vault supports the replication. </param>
        public ReplicationParameters(IRedirectInfo redirectInfo, Uri xVaultSequenceUrl, Uri netVaultSequenceUri, SaveCommand command,
            ItemIdCopyIdPathMap itemIdCopyIdPathMap, string dataClientHostName, bool replicationSupportedOnOriginalDataVault)
        {
            m_RedirectInfo = redirectInfo;
            m_Command = command;
            m_ItemIdCopyIdPathMap = itemIdCopyIdPathMap;
            m_DataClientHostName = dataClientHostName;
            m_ReplicationSupportedOnOriginalDataVault = replicationSupportedOnOriginalDataVault;
            m_NetVaultSequenceUri = netVaultSequenceUri;
            m_XVaultSequenceUrl = xVaultSequenceUrl;
        }

        /// <summary>
        ///     Gets information that redirects to the appropriate sequence item in the XVault.
        /// </summary>
        public IRedirectInfo RedirectInfo
        {
            get { return m_RedirectInfo; }
        }

        /// <summary>
        ///     Gets the save command parameters.
        /// </summary>
        public SaveCommand Command
        {
            get { return m_Command; }
        }

        /// <summary>
        ///     Gets the paths and item IDs of the replicated sequence.
        /// </summary>
        public ItemIdCopyIdPathMap ItemIdCopyIdPathMap
        {
            get { return m_ItemIdCopyIdPathMap; }
        }

        /// <summary>
        ///     Gets the <see cref="Uri" />.
        /// </summary>
        public Uri XVaultSequenceUri
        {
            get { return m_XVaultSequenceUrl; }
        }

        /// <summary>
        ///     Gets the <see cref="Uri" />.
        /// </summary>
        public Uri NetVaultSequenceUri
        {
            get { return m_NetVaultSequenceUri; }
        }

        /// <summary>
        ///     Gets the host name of the data client.
        /// </summary>
        public string DataClientHost
        {
            get { return m_DataClientHostName; }
        }

        /// <summary>
        ///     Gets whether the original data vault supports the replication.
        /// </summary>
        public bool ReplicationSupportedOnOriginalDataVault
        {
            get { return m_ReplicationSupportedOnOriginalDataVault; }
        }
    }
}
