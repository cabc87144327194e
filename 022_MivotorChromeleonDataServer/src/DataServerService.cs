/*
 * Serves the data server's own node over WCF. Each operation logs the call with InstanceId, checks
 * its arguments where needed, and passes the work to CompatibleServiceHost.Controller, which holds
 * the mounted data vaults. DataSets are converted at this boundary: incoming CONFIGURATION and
 * PROPERTIES tables become configuration or settings objects through two shared static converters,
 * and outgoing settings and unavailability schedules are packed into new DataSets. ServiceHost<T>
 * is a thin WCF host that always hosts type T.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.ServiceModel;
using System.Xml.Serialization;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.Interfaces.Configuration;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Server
{
    // IncludeExceptionDetailInFaults has to be "true" in order to deliver
    // meaningful exceptions to the client
    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    internal class DataServerService : DataService, IDataServerService
    {
        #region Constructor

        public DataServerService()
        {
        }

        /// <summary>
        /// Binds the service to an explicit host, whose DataItemInfo, Controller and
        /// DiscoveryAccess every operation below reads.
        /// </summary>
        public DataServerService(IDataServerServiceCompatibleServiceHost compatibleServiceHost)
            : base(compatibleServiceHost)
        {
        }

        #endregion

        #region IDataServerService

        /// <summary>
        /// Returns all DataItems provided by this DataSource. 
        /// </summary>
        /// <param name="parentId">the id of the parent object</param>
        /// <returns>An IDataItemInfo object for each item provided</returns>
        public override ICollection<DataItemInfo> GetChildren(Guid parentId)
        {
            Log.DebugFormat("[{0}] GetChildren ParentId=\"{1}\"", InstanceId, parentId);

            // Only the server's own node has children here, so any other parent id throws instead
            // of returning an empty collection.
            if (parentId != CompatibleServiceHost.DataItemInfo.Id)
            {
                throw new ArgumentException(ErrorMessages.UnknownItemId, "parentId");
            }
            // The server's children are the data sources the controller reports.
            return CompatibleServiceHost.Controller.DataSourceInfos;
        }

        /// <summary>
        /// Request DataInfo for node.
        /// </summary>
        /// <param name="id">the id of the related DataItemInfo</param>
        public override DataSet LoadData(Guid id, ItemTypeId itemTypeId)
        {
            Log.DebugFormat("[{0}] LoadData TxpItemId=\"{1}\" Type=\"{2}\"", InstanceId, id, itemTypeId);

            // Two checks guard this call: the id must be this server's node and the type must be
            // DataVaultServer; a DataVault request for this id fails on the second check.
            if (id != CompatibleServiceHost.DataItemInfo.Id)
            {
                throw new ArgumentException(ErrorMessages.UnknownItemId, "id");
            }

            if (itemTypeId != ItemTypeId.DataVaultServer)
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.InvalidItemType, itemTypeId));
            }

            // add versions
            var dataLayerVersion = Brimerel.Chromeleon.ProductInfo.DataLayerVersion;
            // retrieve runtime settings using the Controller's GetConfiguration method
            var configuration = CompatibleServiceHost.Controller.GetConfiguration();
            // Only LoadBalancingEnabled is carried from the runtime configuration into the
            // settings that the client sees.
            var serviceConfiguration = new DataVaultServiceSettings(configuration.LoadBalancingEnabled);
            var defaultOrgUnit = CompatibleServiceHost.DiscoveryAccess.Source.DefaultOrgUnit;
            // One table combines three inputs: the data-layer version, the service settings and
            // the discovery source's default org unit.
            var serviceConfigurationTable = ServiceConfigurationConverter.ToDataTable(dataLayerVersion, serviceConfiguration, defaultOrgUnit);
            // The collection initializer adds the single table to the new DataSet's Tables.
            var serviceConfigurationDataSet = new DataSet {Tables = {serviceConfigurationTable} };
            return serviceConfigurationDataSet;
        }

        /// <summary>
        /// Request Server identification.
        /// </summary>
        public DataItemInfo GetServerIdentification()
        {
            Log.DebugFormat("[{0}] GetServerIdentification", InstanceId);

            // The as cast yields null when the host's item info is not a DataItemInfo, and that
            // null is returned rather than an exception.
            return CompatibleServiceHost.DataItemInfo as DataItemInfo;
        }

        /// <summary>
        /// Mounts a data source at the server tier.
        /// </summary>
        /// <param name="info">data item info of the new data source</param>
        /// <param name="configurationDataSet">configuration dataset</param>
        public void MountDataSource(DataItemInfo info, DataSet configurationDataSet)
        {
            Log.DebugFormat("[{0}] MountDataSource Name=\"{1}\" Id={2}", InstanceId, info.Name, info.Id);

            // A dataset without a CONFIGURATION table fails here, before any conversion or
            // controller call, so nothing is mounted.
            if (!configurationDataSet.Tables.Contains("CONFIGURATION"))
            {
                throw new ArgumentException();
            }

            // Converts the whole dataset, not just the checked table, into a data vault
            // configuration for the controller.
            var configuration = ConfigurationConverter.FromDataSet(configurationDataSet);

            CompatibleServiceHost.Controller.MountDataVault(info, configuration);
        }

        public void UnmountDataSource(Guid id)
        {
            Log.DebugFormat("[{0}] UnmountDataSource TxpItemId=\"{1}\"", InstanceId, id);

            // The id goes to the controller unchecked; whatever the controller does with an
            // unknown id is what the client sees.
            CompatibleServiceHost.Controller.DismountDataVault(id);
        }

        public void ReconfigureDataSource(DataItemInfo info, DataSet configurationDataSet)
        {
            Log.DebugFormat("[{0}] ReconfigureDataSource Name=\"{1}\" Id={2}", InstanceId, info.Name, info.Id);

            // Same precondition as MountDataSource: no CONFIGURATION table means no controller
            // call.
            if (!configurationDataSet.Tables.Contains("CONFIGURATION"))
            {
                throw new ArgumentException();
            }

            var configuration = ConfigurationConverter.FromDataSet(configurationDataSet);

            CompatibleServiceHost.Controller.ReconfigureDataVault(info, configuration);

            // Logged only after the controller returns, so a missing completion line in the log
            // means the reconfiguration threw.
            Log.DebugFormat("[{0}] ReconfigureDataSource completed. Name=\"{1}\"", InstanceId, info.Name);
        }

        public void Reconfigure()
        {
            Log.DebugFormat("[{0}] Reconfigure", InstanceId);

            // Takes no arguments; the controller re-reads whatever it needs on its own.
            CompatibleServiceHost.Controller.Reconfigure();
        }

        /// <summary>
        /// Update the settings of an already mounted DataVault.
        /// Valid setting properties are: 
        /// - LoadBalancingEnabled
        /// </summary>
        public void UpdateSettings(DataSet dataSet)
        {
            Log.DebugFormat("[{0}] UpdateSettings", InstanceId);

            // A dataset without a PROPERTIES table is rejected before the controller is touched.
            if (!dataSet.Tables.Contains("PROPERTIES"))
            {
                throw new ArgumentException();
            }

            var propertiesTable = dataSet.Tables["PROPERTIES"];
            // The converter turns the table into the same settings type that LoadData builds from
            // the runtime configuration.
            var dataVaultServiceSettings = ServiceConfigurationConverter.GetSettingsFromDataTable(propertiesTable);

            CompatibleServiceHost.Controller.UpdateSettings(dataVaultServiceSettings);
        }

        /// <summary>
        /// Both properties return static instances, so every service instance and call uses the
        /// same two converters.
        /// </summary>
        private static DataVaultConfigurationConverter ConfigurationConverter
        {
            get { return s_ConfigurationConverter; }
        }

        private static DataVaultServiceConfigurationConverter ServiceConfigurationConverter
        {
            get { return s_ServiceConfigurationConverter; }
        }

        #endregion IDataServerService

        #region IDataService members

        public void SetUnavailability(DataItemInfo info, DataSet unavailabilityDataSet)
        {
            Log.DebugFormat("[{0}] SetUnavailability Name=\"{1}\" Id={2}", InstanceId, info.Name, info.Id);

            var tables = unavailabilityDataSet.Tables;
            DataTable dataTable = null;
            // The UNAVAILABILITY table is optional; when it is absent, FromDataTable is called
            // with null.
            if (tables.Contains("UNAVAILABILITY"))
            {
                dataTable = unavailabilityDataSet.Tables["UNAVAILABILITY"];
            }

            var schedule = Mivotor.Chromeleon.Common.DataVaultUnavailability.UnavailabilitySchedule.FromDataTable(dataTable);
            // The schedule is tagged with the item's id so the controller can tell which vault it
            // belongs to.
            var unavailability = new Mivotor.Chromeleon.Data.Interfaces.Configuration.DataVaultUnavailability { Id = info.Id, Schedule = schedule };

            CompatibleServiceHost.Controller.SetUnavailability(unavailability);
        }

        public DataSet GetUnavailability(DataItemInfo info)
        {
            Log.DebugFormat("[{0}] GetUnavailability Name=\"{1}\" Id={2}", InstanceId, info.Name, info.Id);

            // Looked up by the id alone; the name in info only appears in the log line.
            var dataVaultUnavailability = CompatibleServiceHost.Controller.GetUnavailability(info.Id);

            var dataSet = new DataSet();
            // The returned DataSet holds exactly one table, the schedule converted by ToDataTable.
            var datatable = dataVaultUnavailability.Schedule.ToDataTable();
            dataSet.Tables.Add(datatable);

            return dataSet;
        }

        #endregion

        /// <summary>
        /// Created once when the type is first used and shared across all instances and calls.
        /// </summary>
        private static readonly DataVaultConfigurationConverter s_ConfigurationConverter =
            new DataVaultConfigurationConverter();

        private static readonly DataVaultServiceConfigurationConverter s_ServiceConfigurationConverter =
            new DataVaultServiceConfigurationConverter();
    }

    /// <summary>
    /// Fixes the WCF service type to T, so callers only choose the base addresses.
    /// </summary>
    public class ServiceHost<T> : System.ServiceModel.ServiceHost
    {

        #region Constructors
        /// <summary>
        /// Do not use. Only used for WCF SvcUtil.exe proxy generation purpose.
        /// </summary>
        public ServiceHost()
            : base(typeof(T), new Uri[] { })
        {
        }

        /// <summary>
        /// params lets callers pass any number of base addresses, including none.
        /// </summary>
        public ServiceHost(params Uri[] baseAddresses)
            : base(typeof(T), baseAddresses)
        {
        }

        #endregion


    }
}
