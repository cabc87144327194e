/*
 * Reads one data source of the version 6 data system through its COM SDK and turns its objects
 * into this program's data items. The constructor registers the source's own location and one
 * mapper per item type: built-in mappers first, then any found by reflection in assemblies that
 * reference this one. Each read calls Connect, which starts the SDK once, and hands the item to
 * the mapper picked by the item's runtime type. Item ids are turned back into SDK locations
 * through ObjLocationGuidMapping. Every write, transaction and raw file call throws
 * NotSupportedException, and Dispose raises DataSourceDisconnected at most once.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using CM6SDKLib;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.UserManagement.AccessControl;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.RawFileService;
using Mivotor.Chromeleon.Data.Server;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.Interfaces;
using Mivotor.Chromeleon.Data.Replication;
using Mivotor.Chromeleon.RawData;
using BrimerelFisher.CommonCore.Data.Business;
using ExtractScanOptions = Mivotor.Chromeleon.Data.Interfaces.ExtractScanOptions;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess
{
    /// <summary>
    /// Access to one data source of the version 6 data system (a legacy data vault) through its
    /// SDK. The source is read-only: items are mapped by the mappers of their type, and every
    /// write is refused.
    /// </summary>
    internal class Chromeleon6ConnectionAdapter : BaseDataSourceConnectionAdapter, IDataSourceAdapter
    {
        private readonly LegacyDataVaultConnectionParameters m_ConnectionParameters;
        private readonly DataItemInfo m_DataSourceInfo;
        /// <summary>
        /// Maps item ids to SDK object locations. ItemExists, CheckFileExists and GetOnlineStatus
        /// look locations up here, and an id with no registered location counts as not existing.
        /// </summary>
        private readonly ObjLocationGuidMapping m_ObjLocationGuidMapping = new ObjLocationGuidMapping();
        /// <summary>
        /// One mapper per item type, keyed by the mapper's DataItemType. Dictionary.Add throws on a
        /// second mapper for the same type, which is why the reflection search checks the key
        /// first.
        /// </summary>
        private readonly Dictionary<Type, BaseChromeleon6Mapper> m_ItemAdapters = new Dictionary<Type, BaseChromeleon6Mapper>();

        /// <summary>The item type that the objects of each SDK kind become.</summary>
        private static readonly Dictionary<CmDirType, Type> s_ItemTypeOfDirType = new Dictionary<CmDirType, Type>
        {
            { CmDirType.cmDirType_DSN, typeof(IDataSource) },
            { CmDirType.cmDirType_DIR, typeof(ISubFolder) },
            { CmDirType.cmDirType_SEQ, typeof(ISequence) },
            { CmDirType.cmDirType_SMP, typeof(IInjection) },
            { CmDirType.cmDirType_RAW, typeof(ISignal) },
            { CmDirType.cmDirType_CHM, typeof(IChromatogram) },
            { CmDirType.cmDirType_D3D, typeof(ISpectralField) },
            { CmDirType.cmDirType_A3D, typeof(ISpectralField) },
            { CmDirType.cmDirType_SLG, typeof(IAuditTrail) },
            { CmDirType.cmDirType_SOR, typeof(IElectronicReport) },
            { CmDirType.cmDirType_RDF, typeof(IReportDefinition) },
            { CmDirType.cmDirType_PGM, typeof(IInstrumentMethod) },
            { CmDirType.cmDirType_QNT, typeof(IProcessingMethod) },
            { CmDirType.cmDirType_LIB, typeof(ISpectraLibrary) },
            { CmDirType.cmDirType_XRW, typeof(IMSRawItem) },
        };

        private DataVaultSettings m_Settings;
        private Version m_PresentSchemaVersion;
        /// <summary>
        /// Set by Connect and cleared by Dispose; the reading calls go through Connect, so the SDK
        /// is only started on first use.
        /// </summary>
        private bool m_Connected;

        public event EventHandler<EventArgs> DataSourceConnected;

        public event EventHandler<EventArgs> DataSourceDisconnected;

        public Chromeleon6ConnectionAdapter(IParentAdapter parentAdapter, DataItemInfo item,
            LegacyDataVaultConnectionParameters connectionParameters, DataSourceServiceClient dataSourceService)
            : base(parentAdapter.Cache, dataSourceService)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }
            if (connectionParameters == null)
            {
                throw new ArgumentNullException(nameof(connectionParameters));
            }

            // Both fields must be set before the root location is registered, because Name reads
            // them to build that location.
            m_ConnectionParameters = connectionParameters;
            m_DataSourceInfo = item;

            // The data source item is the root every other location is reached from.
            m_ObjLocationGuidMapping.RegisterObjLocation(item.Id, new DirectObjLocation(Chromeleon6Moniker.TypePrefix_Datasource + "::\\" + Name));

            // The built-in mappers are added before the reflection search, so for an item type
            // that both provide, the built-in mapper is kept.
            AddMapper(new Mapping.DataSourceMapper(this));
            AddMapper(new Mapping.SubFolderMapper(this));
            AddMapper(new Mapping.SequenceMapper(this));
            AddMapper(new Mapping.InjectionMapper(this));
            AddMapper(new Mapping.SignalMapper(this));
            AddMapper(new Mapping.SpectralFieldMapper(this));
            AddMapper(new Mapping.AuditTrailMapper(this));
            AddMapper(new Mapping.ElectronicReportMapper(this));
            AddMapper(new Mapping.ElectronicInjectionReportMapper(this));
            AddMapper(new Mapping.ReportDefinitionMapper(this));
            AddMapper(new Mapping.DataPresentationLayoutMapper(this));
            AddMapper(new Mapping.InstrumentMethodMapper(this));
            AddMapper(new Mapping.SpectraLibraryMapper(this));
            AddMapper(new Mapping.LibrarySpectrumMapper(this));
            AddMapper(new Mapping.ReferenceSpectrumMapper(this));
            AddMapper(new Mapping.MSRaw3dMapper(this));
            AddMapper(new Mapping.Cm6HistoryMapper(this));
            AddMappersOfOtherAssemblies();
        }

        /// <summary>
        /// Throws ArgumentException when a mapper for the same item type is already registered.
        /// </summary>
        private void AddMapper(BaseChromeleon6Mapper mapper)
        {
            m_ItemAdapters.Add(mapper.DataItemType, mapper);
        }

        /// <summary>
        /// Parts above this one map further item types (chromatograms, processing methods) with
        /// mappers of their own; every loaded assembly that references this one is searched for
        /// them. A mapper takes this adapter as its only constructor argument.
        /// </summary>
        private void AddMappersOfOtherAssemblies()
        {
            // Only assemblies already loaded when the adapter is built are searched; an assembly
            // loaded later adds no mappers to this adapter.
            var ownAssembly = typeof(Chromeleon6ConnectionAdapter).Assembly;
            var ownName = ownAssembly.GetName().Name;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // Skips this assembly itself, dynamic assemblies, and any assembly whose
                // references do not name this one by its simple name.
                if (assembly == ownAssembly || assembly.IsDynamic ||
                    !assembly.GetReferencedAssemblies().Any(a => a.Name == ownName))
                {
                    continue;
                }

                foreach (var type in assembly.GetTypes())
                {
                    // Only concrete classes deriving from BaseChromeleon6Mapper that have a public
                    // or non-public instance constructor taking exactly this adapter type are
                    // used; other types are passed over silently.
                    if (type.IsClass && !type.IsAbstract && type.IsSubclassOf(typeof(BaseChromeleon6Mapper)))
                    {
                        var constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public,
                            null, new[] { typeof(Chromeleon6ConnectionAdapter) }, null);
                        if (constructor == null)
                        {
                            continue;
                        }

                        BaseChromeleon6Mapper mapper;
                        try
                        {
                            // A constructor failure is unwrapped from TargetInvocationException
                            // and rethrown as DataAdapterException naming the type, so the
                            // adapter's own constructor fails.
                            mapper = (BaseChromeleon6Mapper)constructor.Invoke(new object[] { this });
                        }
                        catch (TargetInvocationException ex)
                        {
                            throw new DataAdapterException(String.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotCreateAdapter, type), ex.InnerException);
                        }

                        // The first mapper found for an item type wins, in the order GetAssemblies
                        // and GetTypes return them; later ones are created and dropped.
                        if (!m_ItemAdapters.ContainsKey(mapper.DataItemType))
                        {
                            AddMapper(mapper);
                        }
                    }
                }
            }
        }

        /// <summary>The name of the data source in the version 6 data system.</summary>
        public string Name
        {
            // A null or empty name in the connection parameters falls back to the item's name.
            get { return string.IsNullOrEmpty(m_ConnectionParameters.Name) ? m_DataSourceInfo.Name : m_ConnectionParameters.Name; }
        }

        internal ObjLocationGuidMapping ObjLocationGuidMapping
        {
            get { return m_ObjLocationGuidMapping; }
        }

        /// <summary>The mapper of an item type, or null when no mapper handles it.</summary>
        internal BaseChromeleon6Mapper ItemAdapter(Type dataItemType)
        {
            BaseChromeleon6Mapper mapper;
            // Exact key lookup: a mapper registered for a base interface is not found here for a
            // derived type.
            return m_ItemAdapters.TryGetValue(dataItemType, out mapper) ? mapper : null;
        }

        /// <summary>The mapper of the objects of an SDK kind, or null when that kind is not mapped.</summary>
        internal BaseChromeleon6Mapper GetItemAdapter(CmDirType dirType)
        {
            Type itemType;
            // Kinds missing from s_ItemTypeOfDirType, or whose item type has no registered mapper,
            // give null. D3D and A3D both lead to the mapper for ISpectralField.
            return s_ItemTypeOfDirType.TryGetValue(dirType, out itemType) ? ItemAdapter(itemType) : null;
        }

        /// <summary>The mapper of the most derived item type the item implements.</summary>
        private BaseChromeleon6Mapper ItemAdapter(IDataItem item)
        {
            // Picks, among the mappers whose item type the item implements, the most derived one.
            // With mappers for A and for B, where B derives from A, an item of type B matches
            // both, and B replaces A whatever the dictionary order. When two unrelated types both
            // match, the first one enumerated is kept.
            var itemType = item.GetType();
            BaseChromeleon6Mapper result = null;
            foreach (var mapper in m_ItemAdapters.Values)
            {
                if (mapper.DataItemType.IsAssignableFrom(itemType) &&
                    (result == null || result.DataItemType.IsAssignableFrom(mapper.DataItemType)))
                {
                    result = mapper;
                }
            }
            // Finding no matching mapper at all is an error, not a null result.
            if (result == null)
            {
                throw new NotSupportedException(String.Format(CultureInfo.CurrentCulture, Properties.Resources.ErrorUnsupportedItemType, itemType));
            }
            return result;
        }

        private void Connect()
        {
            // The flag is set before the event is raised, so a handler that calls back into the
            // adapter does not start the SDK again. If InitSDK throws, the flag stays false and
            // the next call tries again.
            if (!m_Connected)
            {
                SharedCmInt.InitSDK();
                m_Connected = true;
                DataSourceConnected?.Invoke(this, EventArgs.Empty);
            }
        }

        #region IConnectionAdapter

        public override IEnumerable<DataItemInfo> LoadChildren(IParentItem parentItem)
        {
            if (parentItem == null)
            {
                throw new ArgumentNullException(nameof(parentItem));
            }
            Connect();
            // The parent's runtime type, not its declared type, chooses the mapper.
            return ItemAdapter(parentItem).LoadChildren(parentItem);
        }

        public override void LoadData(IDataItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }
            Connect();
            ItemAdapter(item).LoadData(item);
        }

        public void LoadData(IDataItem item, string category)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }
            Connect();
            ItemAdapter(item).LoadData(item, category);
        }

        /// <summary>Objects of the version 6 data system keep no item audit trail; their changes are in the history.</summary>
        public override IList<IItemAuditTrailEntry> LoadItemAuditTrail(IDataItem item)
        {
            return new List<IItemAuditTrailEntry>();
        }

        public override IEnumerable<ICm6HistoryEntry> LoadCm6History(IDataItem item)
        {
            Connect();
            // The history mapper is found by the history entry type, not by the item's type, so
            // every item's history goes through the one mapper registered for ICm6HistoryEntry.
            return ((Mapping.Cm6HistoryMapper)ItemAdapter(typeof(ICm6HistoryEntry))).LoadHistory(item);
        }

        #endregion

        #region IDataSourceAdapter: reading

        public DataVaultConnectionParameters ConnectionParameters
        {
            get { return m_ConnectionParameters; }
        }

        public DataVaultSettings Settings
        {
            get { return m_Settings; }
            set { m_Settings = value; }
        }

        public Version PresentSchemaVersion
        {
            // Until a version is set, or after null is set, the present version equals
            // RecentSchemaVersion, so no schema update is ever seen as needed.
            get { return m_PresentSchemaVersion ?? RecentSchemaVersion; }
            set { m_PresentSchemaVersion = value; }
        }

        /// <summary>The version 6 data system has no schema of this program; it never needs an update.</summary>
        public Version RecentSchemaVersion
        {
            get { return SchemaVersions.RecentVersion; }
        }

        public bool CanUpdateSchema()
        {
            return false;
        }

        public bool SupportsRawFileService
        {
            get { return false; }
        }

        public bool SupportsWriting
        {
            get { return false; }
        }

        public bool CanBeDisposedOnCleanup
        {
            get { return true; }
        }

        public bool HasOpenTransaction
        {
            get { return false; }
        }

        public bool Connected
        {
            get { return m_Connected; }
        }

        /// <summary>All objects are current: the children of every version are the current children.</summary>
        public IEnumerable<DataItemInfo> LoadAllChildrenVersions(IParentItem parent)
        {
            return LoadChildren(parent);
        }

        public void LoadChildrenData(IParentItem parent, IList<IDataItem> children, ParentChildRelationType relation)
        {
            // Each child is loaded by its own mapper, in list order; an exception stops the loop
            // and leaves the later children unloaded.
            foreach (var child in children)
            {
                LoadData(child);
            }
        }

        public IDictionary<Guid, ICollection<DataItemInfo>> LoadGrandchildren(IParentItem grandparent,
            IList<IParentItem> loadingParents, ItemTypeId parentType, ParentChildRelationType parentRelation)
        {
            var result = new Dictionary<Guid, ICollection<DataItemInfo>>();
            // One LoadChildren call per parent, materialised with ToList; a parent id seen twice
            // keeps the last result.
            foreach (var parent in loadingParents)
            {
                result[parent.Id] = LoadChildren(parent).ToList();
            }
            return result;
        }

        /// <summary>The version 6 data system keeps no versions; only the current one can be loaded.</summary>
        public IDataItem LoadVersion(IDataItem originalItem, long versionTransactionNumber)
        {
            throw new NotSupportedException();
        }

        public Version LoadTypeVersion(DataItem item)
        {
            // Every item reports the present schema version, whatever its type.
            return PresentSchemaVersion;
        }

        public ValuePair<int> LoadFieldSpectra(ISpectralField field, int required)
        {
            Connect();
            // Spectral field calls connect first, then go to the mapper registered for
            // ISpectralField.
            return ((Mapping.SpectralFieldMapper)ItemAdapter(typeof(ISpectralField))).LoadFieldSpectra(field, required);
        }

        public void LoadSpectraRetentionTimes(ISpectralField field)
        {
            Connect();
            ((Mapping.SpectralFieldMapper)ItemAdapter(typeof(ISpectralField))).LoadSpectraRetentionTimes(field);
        }

        /// <summary>Objects of the version 6 data system carry no access control lists.</summary>
        public IList<IAccessControlEntry> LoadAccessControl(ISecurableItem item)
        {
            return new List<IAccessControlEntry>();
        }

        public IList<IDataItemVersionInfo> LoadVersionInfoList(IDataItem item)
        {
            return new List<IDataItemVersionInfo>();
        }

        public IDictionary<Guid, IList<IDataItemVersionInfo>> LoadChildrenVersionInfoLists(IParentItem parent)
        {
            return new Dictionary<Guid, IList<IDataItemVersionInfo>>();
        }

        public void LoadSignalData(ISignal signal, bool deserialize)
        {
            Connect();
            ((Mapping.SignalMapper)ItemAdapter(typeof(ISignal))).LoadData(signal);
        }

        public bool CheckFileExists(IMSRawItem item)
        {
            IObjLocation location;
            // Returns false when the item's id has no registered location; otherwise the SDK
            // location reports existence through a nonzero ExistFL.
            return m_ObjLocationGuidMapping.TryGetObjLocation(item.Id, out location) && location.CreateCmObjLocation().ExistFL != 0;
        }

        private Mapping.MSRaw3dMapper MSMapper
        {
            // Every MS call connects through this getter. The item passed to those calls must be
            // an MSRawItem, or the cast throws InvalidCastException.
            get
            {
                Connect();
                return (Mapping.MSRaw3dMapper)ItemAdapter(typeof(IMSRawItem));
            }
        }

        public Stream LoadMSRawData(IMSRawItem item)
        {
            return MSMapper.OpenStream((MSRawItem)item);
        }

        public MSFileHeader LoadFileHeader(IMSRawItem item)
        {
            return MSMapper.LoadFileHeader((MSRawItem)item);
        }

        public MSSignal ExtractMSSignal(IMSRawItem item, IMSSignalExtractionParameters parameters)
        {
            return MSMapper.ExtractMSSignal((MSRawItem)item, parameters);
        }

        public IEnumerable<MSSignal> ExtractMSSignals(IMSRawItem item, IEnumerable<IMSSignalExtractionParameters> parameters)
        {
            return MSMapper.ExtractMSSignals((MSRawItem)item, parameters);
        }

        public IList<IMassSpectrum> ExtractScans(IMSRawItem item, string scanFilter, ExtractScanOptions extractOption)
        {
            return MSMapper.ExtractScans((MSRawItem)item, scanFilter, extractOption);
        }

        public IMassSpectrum ExtractAverageScan(IMSRawItem item, IRange<int> scanNumberRange, string filter, MassOptions massOptions, double delayTime)
        {
            return MSMapper.ExtractAverageScan((MSRawItem)item, scanNumberRange, filter, massOptions, delayTime);
        }

        public IMassSpectrum ExtractAverageScan(IMSRawItem item, IEnumerable<int> scanNumbers, double delayTime)
        {
            return MSMapper.ExtractAverageScan((MSRawItem)item, scanNumbers, delayTime);
        }

        public IList<IMassSpectrum> ExtractScans(IMSRawItem item, IEnumerable<int> scanNumbers, ExtractScanOptions extractOption)
        {
            return MSMapper.ExtractScans((MSRawItem)item, scanNumbers, extractOption);
        }

        public IMassSpectrum ExtractNearestScan(IMSRawItem item, string scanFilter, double time, double lowerLimit, double upperLimit, ExtractScanOptions options)
        {
            return MSMapper.ExtractNearestScan((MSRawItem)item, scanFilter, time, lowerLimit, upperLimit, options);
        }

        public IStatusLog GetStatusLog(IMSRawItem item)
        {
            return MSMapper.GetStatusLog((MSRawItem)item);
        }

        public ITuneData GetTuneData(IMSRawItem item)
        {
            return MSMapper.GetTuneData((MSRawItem)item);
        }

        public IList<string> GetInstrumentMethods(IMSRawItem item)
        {
            return MSMapper.GetInstrumentMethods((MSRawItem)item);
        }

        public IList<ScanStatistics> ExtractScanStatistics(IMSRawItem item, IEnumerable<int> scanNumbers)
        {
            return MSMapper.ExtractScanStatistics((MSRawItem)item, scanNumbers);
        }

        public DataVaultInfo GetDataSourceIdentification()
        {
            Connect();
            // The machine name is that of the computer running this process.
            return new DataVaultInfo(m_DataSourceInfo.Id, Name, m_DataSourceInfo.ParentId, Environment.MachineName);
        }

        /// <summary>Objects of the version 6 data system are never changed through this program: no transaction numbers exist (0).</summary>
        public long GetLastTransactionNumber(IDataItem item)
        {
            return 0;
        }

        public IDictionary<IDataItem, long> GetLastTransactionNumbers(IList<IDataItem> items)
        {
            // Every item maps to 0; ToDictionary throws ArgumentException if the same item appears
            // twice in the list.
            return items.ToDictionary(item => item, item => 0L);
        }

        public long GetLastChildrenTransactionNumber(IDataItem parent)
        {
            return 0;
        }

        public long GetLastCommonTransactionNumber()
        {
            return 0;
        }

        public bool ItemExists(IDataItem item, bool currentVersion)
        {
            IObjLocation location;
            // An id with no registered location returns false before connecting; otherwise the SDK
            // location object is released in finally, even when ExistFL throws.
            if (!m_ObjLocationGuidMapping.TryGetObjLocation(item.Id, out location))
            {
                return false;
            }
            Connect();
            var cmLocation = location.CreateCmObjLocation();
            try
            {
                return cmLocation.ExistFL != 0;
            }
            finally
            {
                MappingHelper.SafeReleaseComObject(cmLocation);
            }
        }

        /// <summary>True while the data source is mounted in the version 6 data system.</summary>
        public bool GetOnlineStatus()
        {
            Connect();
            // The data source's own location, registered in the constructor, is asked whether it
            // exists; the COM object is released afterwards in every case.
            var location = m_ObjLocationGuidMapping.GetDirectlyReferencedCmObjLocation(m_DataSourceInfo.Id);
            try
            {
                return location.ExistFL != 0;
            }
            finally
            {
                MappingHelper.SafeReleaseComObject(location);
            }
        }

        #endregion

        #region IDataSourceAdapter: writing and raw file storage (refused: the source is read-only)

        /// <summary>
        /// Each refusal gets a fresh NotSupportedException without a message, while the transaction
        /// calls below throw with a resource message instead.
        /// </summary>
        private static NotSupportedException ReadOnly()
        {
            return new NotSupportedException();
        }

        public void UpdateSchema(ConnectionManager connectionManager)
        {
            throw ReadOnly();
        }

        public DatabaseSizeInfo GetDatabaseSizeInfo()
        {
            throw ReadOnly();
        }

        public void WriteRawDataHashToHashStream(IRawDataItem item, IHashWriter writer)
        {
            throw ReadOnly();
        }

        public byte[] GetFileData(IAssociatedFile item)
        {
            throw ReadOnly();
        }

        public void CheckWriteCompatibility(IDataItem item)
        {
            throw ReadOnly();
        }

        public string CreateRawDataFile(IRawDataItem item)
        {
            throw ReadOnly();
        }

        public void DeleteIntermediateRawFile(IRawDataItem item)
        {
            throw ReadOnly();
        }

        public void InsertRawData(IRawDataItem item, string fileId)
        {
            throw ReadOnly();
        }

        public void InsertMSRawData(IMSRawItem item, Stream data)
        {
            throw ReadOnly();
        }

        public void BeginTransaction()
        {
            throw new NotSupportedException(Properties.Resources.ErrorTransactionsNoSupported);
        }

        public void Commit()
        {
            throw new NotSupportedException(Properties.Resources.ErrorTransactionsNoSupported);
        }

        public void CommitRawFiles(Guid fileTransactionId)
        {
            throw new NotSupportedException(Properties.Resources.ErrorTransactionsNoSupported);
        }

        public void Rollback()
        {
            throw new NotSupportedException(Properties.Resources.ErrorTransactionsNoSupported);
        }

        public void RollbackRawFiles(Guid fileTransactionId)
        {
            throw new NotSupportedException(Properties.Resources.ErrorTransactionsNoSupported);
        }

        public AdapterSaveResult Save(IDictionary<DataItem, ItemTransactionOptions> savedItemsAndOptions,
            IList<SharedItemAuditTrailEntry> auditTrailEntries, Guid txnId,
            IIdentity transactionUser, string transactionComment, bool forceEnableAuditTrail,
            bool? forceEnableVersioning, IList<Guid> transientFileTransactionIds,
            ReplicationSaveOperationType replicationSaveOperationType, bool deferredReplication,
            TransactionProgressSettings progress)
        {
            throw ReadOnly();
        }

        public IRawDataStatistic GetRawDataStatistic(IDataItem dataItem, IDictionary<IDataItem, FileIdentificationExtended> fileIdentifications)
        {
            throw ReadOnly();
        }

        public string GetRawServerFolderPath()
        {
            throw ReadOnly();
        }

        public void ReserveFilePath(out string fileId, out string absolutePath)
        {
            throw ReadOnly();
        }

        public long GetAvailableRawFileDriveSpace()
        {
            throw ReadOnly();
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            // The disconnect event is raised at most once and only after a connect: the flag is
            // cleared first, and nothing is raised once the base reports the object disposed.
            // base.Dispose runs in every case.
            if (!Disposed && m_Connected)
            {
                m_Connected = false;
                DataSourceDisconnected?.Invoke(this, EventArgs.Empty);
            }
            base.Dispose(disposing);
        }
    }
}
