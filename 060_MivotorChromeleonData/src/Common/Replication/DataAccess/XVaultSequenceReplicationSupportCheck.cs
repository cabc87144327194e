using System;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;

namespace Mivotor.Chromeleon.Data.Common.Replication.DataAccess
{
    /// <summary>
    /// Base class for XVault sequence replication support check classes.
    /// </summary>
    public abstract class XVaultSequenceReplicationSupportCheckBase : ISequenceReplicationSupportCheck
    {
        /// <summary>
        /// Will be calculated on first access
        /// </summary>
        private bool? m_IsEnabled;

        /// <summary>
        /// Indicates whether XVault sequence replication is enabled or not. This is calculated only once.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                // Calculate first time.
                if (!m_IsEnabled.HasValue)
                {
                    bool isEnabled = CheckIfSequenceReplicationIsEnabled();
                    m_IsEnabled = isEnabled;
                }
                // The result is cached on first read, so later changes to the package or the
                // database are not reflected.
                return m_IsEnabled.HasValue && m_IsEnabled.Value;
            }
        }

        /// <summary>
        /// Checks the replication enabled flag.
        /// </summary>
        /// <returns>True if the sequence replication is enabled.</returns>
        protected abstract bool CheckIfSequenceReplicationIsEnabled();

        /// <summary>
        /// The XVault data base access component.
        /// </summary>
        protected IDataBaseAccess XVaultDataBaseAccess { get; set; }

        /// <summary>
        /// Checks whether the sequence replication should take place depending on the replication infos.
        /// </summary>
        /// <param name="xVaultItemId">Id of the item in the XVault.</param>
        /// <returns>True if the sequence replication should take place for the item.</returns>
        protected bool CheckIfSequenceReplicationIsEnabled(Guid xVaultItemId)
        {
            // Replication applies only when a redirect info exists and both of its item ids are
            // set.
            return IsReplicationSupportedByRedirectInfo(xVaultItemId);
        }

        /// <summary>
        /// Checks whether the sequence replication should take place depending solely on the existence of a replication info.
        /// </summary>
        /// <param name="xVaultItemId">Id of the item in the XVault.</param>
        /// <returns>True if the sequence replication should take place for the item.</returns>
        private bool IsReplicationSupportedByRedirectInfo(Guid xVaultItemId)
        {
            if (Guid.Empty == xVaultItemId)
            {
                return false;
            }

            IRedirectInfo redirectInfo = XVaultDataBaseAccess.GetRedirectInfo(xVaultItemId);
            // Either id being empty means the link is incomplete, so replication is treated as
            // unsupported.
            return redirectInfo != null &&
                   Guid.Empty != redirectInfo.OriginalItemId &&
                   Guid.Empty != redirectInfo.RedirectedItemId;
        }
    }

    /// <summary>
    /// Checks whether XVault sequence replication is enabled for the transaction package.
    /// </summary>
    public class XVaultSequenceReplicationSupportCheck : XVaultSequenceReplicationSupportCheckBase
    {
        private readonly TransactionPackage m_Txp;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="txp">The transaction package.</param>
        /// <param name="xVaultDataBaseAccess">The XVault data base access component.</param>
        public XVaultSequenceReplicationSupportCheck(TransactionPackage txp, IDataBaseAccess xVaultDataBaseAccess)
        {
            this.m_Txp = txp;
            this.XVaultDataBaseAccess = xVaultDataBaseAccess;
        }

        /// <summary>
        /// Checks the replication enabled flag.
        /// </summary>
        /// <returns>True if the sequence replication is enabled.</returns>
        protected override bool CheckIfSequenceReplicationIsEnabled()
        {
            // A missing package or missing database access counts as disabled rather than as an
            // error.
            if (null == m_Txp ||
                null == XVaultDataBaseAccess)
            {
                return false;
            }

            // The XVault item id and its redirect info are checked by
            // CheckIfSequenceReplicationIsEnabled(Guid).
            return CheckIfSequenceReplicationIsEnabled(m_Txp.XVaultSequenceItemId);
        }
    }
}
