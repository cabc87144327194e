/*
 * Performs mount, dismount and listing operations on Chromeleon 6 data sources and records each
 * change in an audit trail. Mounting and the data source manager call run inside a change scope,
 * which snapshots the registered sources before the operation, compares them afterwards, and
 * writes one mount record per added source and one dismount record per removed source. Dismounting
 * instead checks the vault type and the privilege, dismounts, reloads the local host's children
 * and writes its record directly. Sources are identified by name together with user level.
 */
namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.DataVaultManagementClient
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Mivotor.Chromeleon.Common;
    using Mivotor.Chromeleon.Common.UserManagement.Logon;
    using Mivotor.Chromeleon.Data.Configuration.AuditTrail;

    public class Chromeleon6DataVaultManagementClient : IChromeleon6DataVaultManagementClient
    {
        private readonly IDataVaultAdminAuditTrailWriter m_AuditTrailWriter;

        public Chromeleon6DataVaultManagementClient(IDataVaultAdminAuditTrailWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            m_AuditTrailWriter = writer;
        }

        public void MountAccessDatasource(string userComment)
        {
            // The scope is created before the operation so its snapshot shows the prior state; if
            // the operation throws, Complete is never reached and nothing is written to the audit
            // trail.
            var scope = new Cm6DataSourcesChangeScope(this, m_AuditTrailWriter, () => userComment);

            Chromeleon6DataSourceUtilities.MountAccessDataSource();
            scope.Complete();
        }

        public void CallDataSourceManager(string userComment)
        {
            var scope = new Cm6DataSourcesChangeScope(this, m_AuditTrailWriter, () => userComment);

            Chromeleon6DataSourceUtilities.CallDataSourceManager();
            scope.Complete();
        }

        public IEnumerable<Cm6DataSourceInfo> GetAllDataSourceInfos()
        {
            // Shared sources come first, then private ones; a name registered at both levels
            // yields two distinct entries, because equality includes the level.
            return GetDataSourceInfos(DataSourceUserLevel.LocalShared).Concat(
                GetDataSourceInfos(DataSourceUserLevel.PrivateOnly));
        }

        public void DismountDataVault(string userComment, IDataSource dataVault)
        {
            if (dataVault == null)
            {
                throw new ArgumentNullException("dataVault");
            }

            if (dataVault.Type == Configuration.DataSourceType.Chromeleon6)
            {
                LogonData.CheckPrivilege("MountDismountDataVault");
                Chromeleon6DataSourceUtilities.DismountDataSource(dataVault.Name);

                // Refresh the "localhost" host.
                IDataSourceHost localhost = ItemCache.GetHost("localhost");
                localhost.Reload(ItemReloadOptions.RefreshChildren);
            }
            else
            {
                // Other vault types are rejected before any change is made or any record is
                // written.
                throw new ArgumentException("Must be a Chromeleon 6 data vault", "dataVault");
            }

            // Runs only after the dismount and the host reload have returned, so an exception in
            // either leaves no record.
            m_AuditTrailWriter.WriteDismountRecord(userComment, dataVault.Name, null);
        }

        private static IEnumerable<Cm6DataSourceInfo> GetDataSourceInfos(DataSourceUserLevel userLevel)
        {
            // The name list is cast to strings, and the query is lazy, re-reading registrations on
            // every enumeration; the change scope calls ToList to freeze each snapshot.
            return Chromeleon6DataSourceUtilities.GetNamesOfRegisteredDataSources(userLevel).Cast<string>()
                .Select(name => new Cm6DataSourceInfo { Name = name, UserLevel = userLevel });
        }
    }

    public class Cm6DataSourceInfo
    {
        public string Name { get; set; }

        public DataSourceUserLevel UserLevel { get; set; }

        public override bool Equals(object obj)
        {
            Cm6DataSourceInfo info = obj as Cm6DataSourceInfo;
            // Names are compared case-sensitively under the current culture, and the user level
            // must also match.
            return info != null
                   && (info.Name.Equals(this.Name, StringComparison.CurrentCulture)
                       && info.UserLevel == this.UserLevel);
        }

        public override int GetHashCode()
        {
            return this.Name.GetHashCode() ^ (int)this.UserLevel;
        }
    }

    internal class Cm6DataSourcesChangeScope
    {
        private readonly IChromeleon6DataVaultManagementClient m_ManagementClient;

        private readonly IDataVaultAdminAuditTrailWriter m_AuditTrailWriter;

        private readonly Func<string> m_GetConfirmationCommentFunc;

        private readonly IList<Cm6DataSourceInfo> m_OldDataSources;

        private IList<Cm6DataSourceInfo> m_NewDataSources;

        public Cm6DataSourcesChangeScope(
            IChromeleon6DataVaultManagementClient managementClient,
            IDataVaultAdminAuditTrailWriter auditTrailWriter,
            Func<string> getConfirmationCommentFunc)
        {
            m_ManagementClient = managementClient;
            m_AuditTrailWriter = auditTrailWriter;
            m_GetConfirmationCommentFunc = getConfirmationCommentFunc;
            // Materialised now so the list holds the state before the wrapped operation runs.
            m_OldDataSources = managementClient.GetAllDataSourceInfos().ToList();
        }

        public void Complete()
        {
            // Must be called after the operation; GetAddedDataSources and GetRemovedDataSources
            // read m_NewDataSources, which stays null until this point.
            m_NewDataSources = m_ManagementClient.GetAllDataSourceInfos().ToList();

            var addedDataSources = GetAddedDataSources();
            var removedDataSources = GetRemovedDataSources();

            if (addedDataSources.Any() || removedDataSources.Any())
            {
                // in this case user confirmation is due, hence calling the getConfirmation is justified.
                var confirmationComment = m_GetConfirmationCommentFunc();

                // With old {A shared} and new {A shared, B private}, this writes one mount record
                // for B and the removal loop writes nothing.
                foreach (Cm6DataSourceInfo dataSource in this.GetAddedDataSources())
                {
                    m_AuditTrailWriter.WriteChromeleon6MountRecord(confirmationComment, dataSource.Name);
                }

                foreach (Cm6DataSourceInfo dataSource in this.GetRemovedDataSources())
                {
                    m_AuditTrailWriter.WriteDismountRecord(confirmationComment, dataSource.Name, null);
                }
            }
        }

        public IEnumerable<Cm6DataSourceInfo> GetAddedDataSources()
        {
            // Contains uses Cm6DataSourceInfo.Equals, so a source whose user level changed is
            // reported as both added and removed.
            return m_NewDataSources.Where(ds => !m_OldDataSources.Contains(ds));
        }

        public IEnumerable<Cm6DataSourceInfo> GetRemovedDataSources()
        {
            return m_OldDataSources.Where(ds => !m_NewDataSources.Contains(ds));
        }
    }
}
