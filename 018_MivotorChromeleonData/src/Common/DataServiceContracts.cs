using System;
using System.Collections.Generic;
using System.Data;
using System.ServiceModel;

namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>
    /// The contract every data service offers: browsing children and loading item data.
    /// </summary>
    [ServiceContract(Namespace = "http://www.vendor.example/namespaces/chromeleon")]
    public interface IDataService
    {
        [OperationContract]
        ICollection<DataItemInfo> GetChildren(Guid parentId);

        [OperationContract]
        DataSet LoadData(Guid id, ItemTypeId itemTypeId);
    }

    /// <summary>
    /// The service of one data vault: data, locking and lock administration, and publishing the
    /// vault's discovery information.
    /// </summary>
    [ServiceContract(Namespace = "http://www.vendor.example/namespaces/chromeleon")]
    public interface IDataSourceService : IDataService, ILockingService, ILockingAdminService
    {
        [OperationContract]
        void PublishDiscoveryInfo();
    }

    /// <summary>
    /// The service of a data vault server: its identity, mounting and configuring its data vaults,
    /// and their unavailability schedules.
    /// </summary>
    [ServiceContract(Namespace = "http://www.vendor.example/namespaces/chromeleon")]
    public interface IDataServerService : IDataService
    {
        [OperationContract]
        DataItemInfo GetServerIdentification();

        [OperationContract]
        void MountDataSource(DataItemInfo info, DataSet configurationDataSet);

        [OperationContract]
        void UnmountDataSource(Guid id);

        [OperationContract]
        void ReconfigureDataSource(DataItemInfo info, DataSet configurationDataSet);

        [OperationContract]
        void Reconfigure();

        [OperationContract]
        void UpdateSettings(DataSet dataSet);

        [OperationContract]
        void SetUnavailability(DataItemInfo info, DataSet unavailabilityDataSet);

        [OperationContract]
        DataSet GetUnavailability(DataItemInfo info);
    }
}
