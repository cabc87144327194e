/*
 * Contract for an adapter bound to one data vault provider, adding to IConnectionAdapter its
 * connection parameters, settings and schema versions, finer-grained loading of items, children,
 * grandchildren, versions and access control, raw and MS data access, and an explicit transaction
 * and save path. It is IDisposable, and CanBeDisposedOnCleanup tells callers whether cleanup may
 * dispose it. Connection state is visible both through Connected and through the
 * DataSourceConnected and DataSourceDisconnected events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.Interfaces;
using ExtractScanOptions = Mivotor.Chromeleon.Data.Interfaces.ExtractScanOptions;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.UserManagement.AccessControl;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Data.Replication;
using Mivotor.Chromeleon.RawData;
using Mivotor.Chromeleon.Common.DataTypes;
using BrimerelFisher.CommonCore.Data.Business;
using Mivotor.Chromeleon.Data.Server;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Interface implemented by data adapters connected to a provider.
    /// </summary>
    internal interface IDataSourceAdapter : IConnectionAdapter, IDisposable
    {
        /// <summary>
        /// Gets the provider connection parameters.
        /// </summary>
        DataVaultConnectionParameters ConnectionParameters { get; }

        /// <summary>
        /// Gets the provider details.
        /// </summary>
        DataVaultSettings Settings { get; set; }

        /// <summary>
        /// Gets or sets the schema version that the loaded data adapter was created with.
        /// </summary>
        Version PresentSchemaVersion { get; set; }

        /// <summary>
        /// Gets the most recent schema version that the data adapter can support before a schema update is required.
        /// </summary>
        Version RecentSchemaVersion { get; }

        /// <summary>
        /// Takes the server ConnectionManager; whether an update can be run is reported separately
        /// by CanUpdateSchema.
        /// </summary>
        void UpdateSchema(ConnectionManager connectionManager);

        bool CanUpdateSchema();

        DatabaseSizeInfo GetDatabaseSizeInfo();

        DataSourceServiceClient DataSourceService { get; }

        bool SupportsRawFileService { get; }

        /// <summary>
        /// Overload of the inherited LoadData(IDataItem) that also takes a category string.
        /// </summary>
        void LoadData(IDataItem item, string category);

        IEnumerable<DataItemInfo> LoadAllChildrenVersions(IParentItem parent);

        void LoadChildrenData(IParentItem parent, IList<IDataItem> children, ParentChildRelationType relation);

        /// <summary>
        /// Loads two levels below the grandparent in one call; the result is keyed by Guid, and the
        /// parent type and relation describe the intermediate level passed in loadingParents.
        /// </summary>
        IDictionary<Guid, ICollection<DataItemInfo>> LoadGrandchildren(IParentItem grandparent,
            IList<IParentItem> loadingParents, ItemTypeId parentType, ParentChildRelationType parentRelation);

        /// <summary>
        /// Returns a separate IDataItem for the version identified by a transaction number rather
        /// than changing originalItem.
        /// </summary>
        IDataItem LoadVersion(IDataItem originalItem, long versionTransactionNumber);

        Version LoadTypeVersion(DataItem item);

        ValuePair<int> LoadFieldSpectra(ISpectralField field, int required);

        void LoadSpectraRetentionTimes(ISpectralField field);

        /// <summary>
        /// Writes into the caller's IHashWriter instead of returning a hash value.
        /// </summary>
        void WriteRawDataHashToHashStream(IRawDataItem item, IHashWriter writer);

        IList<IAccessControlEntry> LoadAccessControl(ISecurableItem item);

        IList<IDataItemVersionInfo> LoadVersionInfoList(IDataItem item);

        IDictionary<Guid, IList<IDataItemVersionInfo>> LoadChildrenVersionInfoLists(IParentItem parent);

        byte[] GetFileData(IAssociatedFile item);

        void CheckWriteCompatibility(IDataItem item);

        /// <summary>
        /// Returns a string, and raw data is later inserted with InsertRawData by a string file id;
        /// ReserveFilePath also returns a file id together with an absolute path.
        /// </summary>
        string CreateRawDataFile(IRawDataItem item);

        void DeleteIntermediateRawFile(IRawDataItem item);

        void LoadSignalData(ISignal signal, bool deserialize);

        void InsertRawData(IRawDataItem item, string fileId);

        void InsertMSRawData(IMSRawItem item, Stream data);

        bool CheckFileExists(IMSRawItem item);

        Stream LoadMSRawData(IMSRawItem item);

        MSFileHeader LoadFileHeader(IMSRawItem item);

        MSSignal ExtractMSSignal(IMSRawItem item, IMSSignalExtractionParameters parameters);

        IEnumerable<MSSignal> ExtractMSSignals(IMSRawItem item, IEnumerable<IMSSignalExtractionParameters> parameters);

        /// <summary>
        /// Two ExtractScans overloads: this one selects scans by a filter string, the other by
        /// explicit scan numbers; both take ExtractScanOptions.
        /// </summary>
        IList<IMassSpectrum> ExtractScans(IMSRawItem item, string scanFilter,
            ExtractScanOptions extractOption);

        /// <summary>
        /// The scan range type is written fully qualified to pick the Common.DataTypes IRange; the
        /// overload below averages an explicit list of scan numbers and takes no filter or mass
        /// options.
        /// </summary>
        IMassSpectrum ExtractAverageScan(IMSRawItem item, Mivotor.Chromeleon.Common.DataTypes.IRange<int> scanNumberRange,
            string filter, MassOptions massOptions, double delayTime);

        IMassSpectrum ExtractAverageScan(IMSRawItem item, IEnumerable<int> scanNumbers, double delayTime);

        IList<IMassSpectrum> ExtractScans(IMSRawItem item, IEnumerable<int> scanNumbers,
            ExtractScanOptions extractOption);

        IMassSpectrum ExtractNearestScan(IMSRawItem item, string scanFilter, double time, double lowerLimit,
            double upperLimit, ExtractScanOptions options);

        IStatusLog GetStatusLog(IMSRawItem item);

        ITuneData GetTuneData(IMSRawItem item);

        IList<string> GetInstrumentMethods(IMSRawItem item);

        IList<ScanStatistics> ExtractScanStatistics(IMSRawItem item, IEnumerable<int> scanNumbers);

        /// <summary>
        /// Database work is committed or rolled back through Commit and Rollback, while raw files
        /// have their own CommitRawFiles and RollbackRawFiles, each keyed by a file transaction
        /// Guid.
        /// </summary>
        void BeginTransaction();

        void Commit();

        void CommitRawFiles(Guid fileTransactionId);

        void Rollback();

        void RollbackRawFiles(Guid fileTransactionId);

        bool HasOpenTransaction { get; }

        bool SupportsWriting { get; }

        bool CanBeDisposedOnCleanup { get; }

        /// <summary>
        /// Takes the items with their per-item options, shared audit trail entries, a transaction
        /// Guid, the user and comment, and the raw file transaction ids; forceEnableVersioning is
        /// nullable, so it can also be left unset, unlike forceEnableAuditTrail.
        /// </summary>
        AdapterSaveResult Save(IDictionary<DataItem, ItemTransactionOptions> savedItemsAndOptions,
            IList<SharedItemAuditTrailEntry> auditTrailEntries, Guid txnId,
            IIdentity transactionUser, string transactionComment, bool forceEnableAuditTrail,
            bool? forceEnableVersioning, IList<Guid> transientFileTransactionIds,
            ReplicationSaveOperationType replicationSaveOperationType, bool deferredReplication,
            TransactionProgressSettings progress);

        DataVaultInfo GetDataSourceIdentification();

        long GetLastTransactionNumber(IDataItem item);

        /// <summary>
        /// Batch form of GetLastTransactionNumber, returning one number per item keyed by the item.
        /// </summary>
        IDictionary<IDataItem, long> GetLastTransactionNumbers(IList<IDataItem> items);

        bool ItemExists(IDataItem item, bool currentVersion);

        long GetLastChildrenTransactionNumber(IDataItem parent);

        long GetLastCommonTransactionNumber();

        bool Connected { get; }

        event EventHandler<EventArgs> DataSourceConnected;

        event EventHandler<EventArgs> DataSourceDisconnected;

        IRawDataStatistic GetRawDataStatistic(IDataItem dataItem,
            IDictionary<IDataItem, FileIdentificationExtended> fileIdentifications);

        string GetRawServerFolderPath();

        /// <summary>
        /// Hands back both the file id and its absolute path through out parameters.
        /// </summary>
        void ReserveFilePath(out string fileId, out string absolutePath);

        long GetAvailableRawFileDriveSpace();

        bool GetOnlineStatus();
    }
}
