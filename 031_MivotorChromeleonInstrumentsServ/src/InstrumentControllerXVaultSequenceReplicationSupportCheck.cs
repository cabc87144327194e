namespace Mivotor.Chromeleon.Instruments.Server
{
    using System;
    using Mivotor.Chromeleon.Data.Common;
    using Mivotor.Chromeleon.Data.Common.Replication.DataAccess;
    using Mivotor.Chromeleon.Data.Server.Replication;
    using Mivotor.Chromeleon.Instruments.Server.Properties;

    /// <summary>
    /// Used as a helper to determine if the xvault supports ReplicationMode.
    /// </summary>
    internal sealed class InstrumentControllerXVaultSequenceReplicationSupportCheck : XVaultSequenceReplicationSupportCheckBase
    {
        private readonly Uri m_ControllerVaultItem;

        /// <summary>
        /// Initializes a new instance of the <see cref="InstrumentControllerXVaultSequenceReplicationSupportCheck"/> class.
        /// </summary>
        /// <param name="controllerVaultItem">the xvault item url</param>
        public InstrumentControllerXVaultSequenceReplicationSupportCheck(Uri controllerVaultItem)
        {
            m_ControllerVaultItem = controllerVaultItem;
        }

        /// <summary>
        /// Determines if the XvAULT supports ReplicationMode.
        /// </summary>
        /// <returns>True if the xvault supports ReplicationMode, otherwise false.</returns>
        protected override bool CheckIfSequenceReplicationIsEnabled()
        {
            try
            {

                // The database access is stored on the base class, so the check that follows uses
                // this vault.
                XVaultDataBaseAccess =
                    new DataBaseAccess(m_ControllerVaultItem.GetDataVaultUrl(), new DataVaultServiceFacadeFactory());

                var id = XVaultDataBaseAccess.GetId(m_ControllerVaultItem);

                return Guid.Empty != id && CheckIfSequenceReplicationIsEnabled(id);
            }
            catch (Exception ex)
            {
                // Any failure, lookup errors included, is wrapped with one verification message so
                // callers handle a single exception type.
                throw new InstrumentServerException(Resources.Error_Verification_if_replication_is_supported, ex);
            }
        }
    }
}
