/*
 * Common base for a data vault's WCF service. LoadData returns the vault's own configuration, read
 * from a host that must implement IDataVaultServiceHost and serialized to a DataSet.
 * PublishDiscoveryInfo registers the host's discovery publisher when called. The locking
 * operations are declared abstract here and implemented by DataSourceService.
 */
using System;
using System.Data;
using System.Globalization;
using System.ServiceModel;
using System.Xml.Serialization;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Commands;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Server
{
    // IncludeExceptionDetailInFaults has to be "true" in order to deliver
    // meaningful exceptions to the client
    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    internal abstract class DataSourceServiceBase : DataService, IDataSourceService
    {
        #region Constructors

        protected DataSourceServiceBase()
        {
        }

        protected DataSourceServiceBase(IDataServerServiceCompatibleServiceHost compatibleServiceHost)
            : base(compatibleServiceHost)
        {
        }
        #endregion // Constructors
        /// <summary>
        /// Not cached: each access casts the host again and reads its current Configuration.
        /// </summary>
        private DataVaultConfiguration Configuration
        {
            get
            {
                IDataVaultServiceHost host = CompatibleServiceHost as IDataVaultServiceHost;
                return host.Configuration;
            }
        }
        #region IDataSourceService members

        /// <summary>
        /// Request DataInfo for node.
        /// </summary>
        /// <param name="id">the id of the related DataItemInfo</param>
        public override DataSet LoadData(Guid id, ItemTypeId itemTypeId)
        {
            s_Log.DebugFormat("[{0}] LoadData TxpItemId=\"{1}\" Type=\"{2}\"", InstanceId, id, itemTypeId);

            // Only this vault's own id, with type DataVault, is accepted; DataVaultServer is
            // rejected here, the reverse of the server node's check.
            if (id != CompatibleServiceHost.DataItemInfo.Id)
            {
                throw new ArgumentException(ErrorMessages.UnknownItemId, "id");
            }

            if (itemTypeId != ItemTypeId.DataVault)
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.InvalidItemType, itemTypeId));
            }

            // Serializes the whole configuration with the shared converter, the same converter
            // type the server uses with FromDataSet when mounting a vault.
            var dataSet = ConfigurationConverter.ToDataSet(Configuration);
            return dataSet;
        }

        /// <summary>
        /// Because its too early in the data server mount dataservice process, 
        /// the locking service has to call pubish after.
        /// </summary>
        public void PublishDiscoveryInfo()
        {
            // Locking on the host object serializes publish calls from all service instances that
            // share the host; when no publisher exists, the call does nothing.
            lock (CompatibleServiceHost)
            {
                var publisher = CompatibleServiceHost.GetPublisher();
                if (publisher != null)
                {
                    publisher.Register(true);
                }
            }
        }
        #endregion
        /// <summary>
        /// Returns a static instance shared by all subclasses and calls.
        /// </summary>
        private static DataVaultConfigurationConverter ConfigurationConverter
        {
            get { return s_ConfigurationConverter; }
        }

        #region ILockingService members

        /// <summary>
        /// The contract methods take and return XmlSerializationAdapter wrappers, and
        /// DataSourceService provides the handling for each of them.
        /// </summary>
        public abstract XmlSerializationAdapter<AcquireLocksResult> AcquireLocks(XmlSerializationAdapter<AcquireLocksCommand> command);

        public abstract XmlSerializationAdapter<ReleaseLocksResult> ReleaseLocks(XmlSerializationAdapter<ReleaseLocksCommand> command);

        public abstract XmlSerializationAdapter<HeartBeatResult> DoHeartBeat(XmlSerializationAdapter<HeartBeatCommand> command);

        public abstract void LogOffClient(XmlSerializationAdapter<LogOffCommand> command);

        public abstract XmlSerializationAdapter<BulkResult> ExecuteCommandBulk(XmlSerializationAdapter<BulkCommand> commands);

        #endregion ILockingService members

        #region ILockingAdminService members

        public abstract XmlSerializationAdapter<RevokeLocksResult> RevokeLocks(XmlSerializationAdapter<RevokeLocksCommand> command);

        public abstract XmlSerializationAdapter<GetInfoResult> GetInfo(XmlSerializationAdapter<GetInfoCommand> command);

        #endregion ILockingAdminService members

        private static readonly DataVaultConfigurationConverter s_ConfigurationConverter =
            new DataVaultConfigurationConverter();
        /// <summary>
        /// Separate logger for this base type; DataSourceService keeps its own.
        /// </summary>
        private static readonly log4net.ILog s_Log = log4net.LogManager.GetLogger(LogNames.ShortName(typeof(DataSourceServiceBase)));
    }
}
