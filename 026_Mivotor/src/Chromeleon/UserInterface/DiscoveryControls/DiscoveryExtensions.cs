using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;


namespace Mivotor.Chromeleon.UserInterface.DiscoveryControls
{
    /// <summary>
    /// Discovery Extensions.
    /// </summary>
    public static class DiscoveryExtensions
    {

        /// <summary>
        /// Get normal data vaults.
        /// </summary>
        /// <param name="discoveryAccess">discovery Access.</param>
        /// <returns>normal data vaults.</returns>
        public static IEnumerable<ServiceInfo> DataVaults(this IDiscoveryAccess discoveryAccess)
        {
            // Normal vaults are the data vault services that are not controller vaults.
            // ControllerVaults returns the remaining ones, so each service falls in exactly one of
            // the two lists.
            return discoveryAccess.GetServices(ServiceType.DataVault).Where(item => !DataAccessDiscoveryHelper.IsControllerVault(item));
        }


        /// <summary>
        /// Get data vaults (data vaults on controller).
        /// </summary>
        /// <param name="discoveryAccess">The discovery Access.</param>
        /// <returns>Data vaults.</returns>
        public static IEnumerable<ServiceInfo> ControllerVaults(this IDiscoveryAccess discoveryAccess)
        {
            return discoveryAccess.GetServices(ServiceType.DataVault).Where(item => DataAccessDiscoveryHelper.IsControllerVault(item));
        }


        #region ControllerVault

        /// <summary>
        /// Get all Data Sources.
        /// </summary>
        private static IEnumerable<IDataSource> AllDataSources
        {
            get
            {
                List<IDataSource> dataSources = new List<IDataSource>();
                // Gathers the data sources of every host on each read, so every caller sees the
                // current ItemCache contents.
                foreach (IDataSourceHost host in ItemCache.RootItem.DataSourceHosts)
                {
                    dataSources.AddRange(host.DataSources);
                }
                return dataSources;
            }
        }


        /// <summary>
        /// Convert ServiceInfo to IDataSoruce.
        /// </summary>
        /// <param name="services">The services to be converted.</param>
        /// <returns>Result date sources.</returns>
        private static IEnumerable<IDataSource> ConvertToDataSource(IEnumerable<ServiceInfo> services)
        {
            // The service Ids are rebuilt for every data source. No caller appears in this class.
            return AllDataSources.Where(item => services.Select(service => DataAccessDiscoveryHelper.Id(service)).Contains(item.Id));
        }


        /// <summary>
        /// Convert to Id list.
        /// </summary>
        /// <param name="services">The services to be convert.</param>
        /// <returns>Guid list.</returns>
        private static List<Guid> ConvertToGuids(IEnumerable<ServiceInfo> services)
        {
            List<Guid> guids = new List<Guid>();
            Guid guid;
            foreach (ServiceInfo item in services)
            {
                guid = DataAccessDiscoveryHelper.Id(item);
                if (guid != Guid.Empty)
                {
                    guids.Add(guid);
                }
            }
            return guids;
        }


        /// <summary>
        /// When Change a data vault to controller vault.
        /// The Data vault mush meet the condition: only one data vault per host and no other data vault on the host.
        /// </summary>
        public static void ChangeToControllerVaults(IWin32Window owner, IEnumerable<ServiceInfo> services)
        {
            // Services whose Id is Guid.Empty are dropped here, so they are never checked or
            // changed.
            var newIds = ConvertToGuids(services);
            var allSources = new List<IDataSource>(AllDataSources);

            // Deferred query over the snapshot in allSources. It reads IsControllerVault when the
            // checks below run, which is before any vault is changed.
            var newHosts = from item in allSources
                           where item.IsControllerVault
                           select item.Host;

            var newVaultHosts = from item in allSources
                                where newIds.Contains(item.Id)
                                select item.Host;

            // Rejects the batch when two selected vaults share a host. Two vaults on host A plus
            // one on host B give 3 hosts but only 2 distinct, so nothing is changed.
            if (newVaultHosts.Distinct().Count() < newVaultHosts.Count())
            {
                MessageBox.Show(owner, Properties.Resources.LimitOneXVaultPerHost);
                return;
            }

            // Rejects the batch when a selected vault's host already has a controller vault. The
            // check runs before any property is set, so a rejected batch leaves every vault
            // unchanged.
            if (newHosts.Intersect(newVaultHosts).Count() > 0)
            {
                MessageBox.Show(owner, Properties.Resources.HostAlreadyHasAnXVault);
                return;
            }

            // Properties are set only after both checks pass. An empty selection passes both
            // checks and changes nothing.
            newIds.ForEach(id =>
            {
                SetControllerVaultProperty(id, true);
            });
        }


        /// <summary>
        /// When change controller vault to data vault.
        /// </summary>
        public static void ChangeToDataVaults(IWin32Window owner, IEnumerable<ServiceInfo> services)
        {
            // No is the default button, so pressing Enter keeps the vaults as controller vaults.
            // Nothing changes unless the operator answers Yes.
            if (DialogResult.Yes == MessageBox.Show(owner, Properties.Resources.RemovingXVault, Properties.Resources.Warning,
                                                      MessageBoxButtons.YesNo,
                                                      MessageBoxIcon.Exclamation,
                                                      MessageBoxDefaultButton.Button2))
            {
                var guids = ConvertToGuids(services);
                guids.ForEach(id =>
                {
                    SetControllerVaultProperty(id, false);
                });
            }
        }


        /// <summary>
        /// Set controller vault property.
        /// </summary>
        /// <param name="id">The object Id to be set.</param>
        /// <param name="isControllerVault">Is Controller Vault.</param>
        private static void SetControllerVaultProperty(Guid id, bool isControllerVault)
        {
            var dataSource = AllDataSources.FirstOrDefault(item => item.Id == id);
            // An Id with no matching data source on any host is skipped without notice.
            if (dataSource != null)
            {
                // The parameters are cloned and then written back through SetConnectionParameters,
                // so the new value takes effect only through that call. The cast yields null for
                // any other parameter type, which would fail on the next line.
                var cccvConnectionParameters = dataSource.GetConnectionParameters(true).Clone() as Chromeleon7DataVaultConnectionParameters;
                cccvConnectionParameters.IsControllerVault = isControllerVault;
                dataSource.SetConnectionParameters(cccvConnectionParameters);
            }
        }

        #endregion

    }
}
