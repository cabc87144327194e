using System;
using System.Collections.Generic;
using System.Reflection;
using Mivotor.Chromeleon.Common.UserManagement.AccessControl;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;

namespace Mivotor.Chromeleon.Data.DataTransfer
{
    // Mapper for CustomRawDataItems
    internal class CustomRawItemTransferMapper : ItemTransferMapper
    {
        /// <summary>
        /// Creates an instance of a CustomRawItemTransferMapper object
        /// </summary>
        public CustomRawItemTransferMapper() : base(ItemTypeId.RawItem)
        { }

        ///<summary>
        /// Creates an instance of the class that can be used to transfer file data between channels
        ///</summary>
        /// <param name="item">The item the data belongs to</param>
        /// <param name="versionInfo">The version info that corresponds to the data</param>
        /// <param name="fullData">Whether the complete data should be contained</param>
        /// <returns>An instance of the class</returns>
        public override VersionTransferData CreateVersionTransferData(IDataItem item, IDataItemVersionInfo versionInfo,
            bool fullData)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // The item must be a DataItem; otherwise dataItem is null and BaseData throws when
            // fullData is true.
            var dataItem = item as DataItem;
            // The base class creates the object through CreateEmptyVersionTransferData, so the
            // result is a CustomRawItemTransferData and the "as" cast does not yield null.
            var result = base.CreateVersionTransferData(item, versionInfo, fullData) as CustomRawItemTransferData;

            if (fullData)
            {
                var baseData = dataItem.BaseData;

                var fileId = string.Empty;
                byte[] rawFileHash = null;

                // Items without raw data are sent with an empty file id and a null hash, not left
                // unset.
                if (HasRawData(item))
                {
                    // HasRawData is taken to mean the item implements IRawDataItem; if it does
                    // not, the cast gives null and the next line throws.
                    IRawDataItem rawDataItem = item as IRawDataItem;
                    fileId = rawDataItem.FileId;
                    rawFileHash = rawDataItem.RawFileHash;
                }

                result.RawFileId = fileId;
                result.RawFileHash = rawFileHash;
            }

            return result;
        }

        /// <summary>
        /// Becomes overridden by derived classes to instantiate the correct type
        /// </summary>
        protected override VersionTransferData CreateEmptyVersionTransferData()
        {
            return new CustomRawItemTransferData();
        }

        /// <summary>
        /// Gets whether the type has raw data
        /// </summary>
        protected override bool TypeHasRawData
        {
            // Always true, so every item of this type is treated as carrying a raw data file.
            get { return true; }
        }
    }

    // Mapper specialized for data presentation layouts
    internal class DataPresentationTransferMapper : ItemTransferMapper
    {
        /// <summary>
        /// Creates a new mapper instance
        /// </summary>
        public DataPresentationTransferMapper() : base(ItemTypeId.DataPresentation)
        {
        }

        public override VersionTransferData CreateVersionTransferData(IDataItem item, IDataItemVersionInfo versionInfo,
            bool fullData)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // The base data must be a DataPresentationLayoutData when fullData is set; otherwise
            // data is null and reading BlobData throws.
            var realItem = item as DataItem;
            var result =
                base.CreateVersionTransferData(item, versionInfo, fullData) as DataPresentationLayoutTransferData;

            if (fullData)
            {
                DataPresentationLayoutData data = realItem.BaseData as DataPresentationLayoutData;
                result.BlobData = data.BlobData;
            }

            return result;
        }

        protected override VersionTransferData CreateEmptyVersionTransferData()
        {
            return new DataPresentationLayoutTransferData();
        }

        /// <summary>
        /// Reads the type version without loading the item's data, so mapping without full data
        /// does not force a load.
        /// </summary>
        protected override Version SafeGetTypeVersion(DataItem item)
        {
            return GetTypeVersionWhenDataNotLoaded(item);
        }
    }

    /// <summary>
    /// Dictionaries keyed by object Id, which keeps each referenced transaction, identity and role
    /// at most once.
    /// </summary>
    internal class TransactionsIdentitiesRoles
    {
        public IDictionary<Guid, TransactionLogData> Transactions;

        public IDictionary<Guid, IdentityData> Identities;

        public IDictionary<Guid, RoleData> Roles;

        /// <summary>
        /// All three dictionaries start empty, never null, so callers can read or merge them
        /// without checks.
        /// </summary>
        public TransactionsIdentitiesRoles()
        {
            Transactions = new Dictionary<Guid, TransactionLogData>();
            Identities = new Dictionary<Guid, IdentityData>();
            Roles = new Dictionary<Guid, RoleData>();
        }


        /// <summary>
        /// Merges another set into this one by Id. An entry with an Id already present is replaced
        /// by the one from other, so merging the same set twice is harmless.
        /// </summary>
        public void Add(TransactionsIdentitiesRoles other)
        {
            foreach (var transaction in other.Transactions.Values)
            {
                Transactions[transaction.Id] = transaction;
            }

            foreach (var identity in other.Identities.Values)
            {
                Identities[identity.Id] = identity;
            }

            foreach (var role in other.Roles.Values)
            {
                Roles[role.Id] = role;
            }
        }
    }

    /// <summary>
    /// A helper class to create the correct mapper for a given item type.
    /// </summary>
    internal class DataTransferMapping
    {
        // Namespace of all classes defined here
        private const string ExternalTypesNamespace = "Mivotor.Chromeleon.Data.DataTransfer";

        // Constant taken from ChromatogramTransferMapper otherwise we cannot avoid a circular dependency
        private const string ChromatogramTypeName = "ChromatogramTransferMapper";

        // Constant taken from InjectionQueryTransferMapper otherwise we cannot avoid a circular dependency
        private const string InjectionQueryTypeName = "InjectionQueryTransferMapper";

        // Constant taken from ProcessingMethodTransferMapper otherwise we cannot avoid a circular dependency
        private const string ProcessingMethodTypeName = "ProcessingMethodTransferMapper";

        // Constant taken from ProcedureTransferMapper otherwise we cannot avoid a circular dependency
        private const string ProcedureTypeName = "ProcedureTransferMapper";

        // Constant taken from ProcedureSampleTransferMapper otherwise we cannot avoid a circular dependency
        private const string ProcedureSampleTypeName = "ProcedureSampleTransferMapper";

        // Constant taken from SequenceDefinitionTransferMapper otherwise we cannot avoid a circular dependency
        private const string SequenceDefinitionTypeName = "SequenceDefinitionTransferMapper";

        // Constant taken from SequenceLayoutTransferMapper otherwise we cannot avoid a circular dependency
        private const string SequenceLayoutTypeName = "SequenceLayoutTransferMapper";

        /// <summary>
        /// Creates a DataTransferMapping object.
        /// The mappers dictionary is filled in accordance to the item types supported on a channel.
        /// </summary>
        public DataTransferMapping()
        {
            // Every mapper is created once, when this object is built, and is shared by all later
            // calls. A reflection failure for any one entry makes the whole constructor throw. The
            // dictionary initializer also throws ArgumentException if the same ItemTypeId is
            // listed twice.
            ItemMappers = new Dictionary<ItemTypeId, ItemTransferMapper>
            {
                {ItemTypeId.SubFolder, new SubFolderTransferMapper()},
                {ItemTypeId.DataVault, new DataVaultTransferMapper()},
                {ItemTypeId.Sequence, new SequenceTransferMapper()},
                {ItemTypeId.InjectionSpec, new InjectionTransferMapper()},
                {ItemTypeId.ProcessingMethod, InvokeMapperFromAssembly(ItemTypeId.ProcessingMethod, ProcessingMethodTypeName)},
                {ItemTypeId.InstrumentMethod, new InstrumentMethodTransferMapper()},
                {ItemTypeId.ReportDefinition, new ReportDefinitionTransferMapper()},
                {ItemTypeId.SpectralLibrary, new SpectralLibraryTransferMapper()},
                {ItemTypeId.LibrarySpectrum, new LibrarySpectrumTransferMapper()},
                {ItemTypeId.Signal, new SignalTransferMapper()},
                {ItemTypeId.Chromatogram, InvokeMapperFromAssembly(ItemTypeId.Chromatogram, ChromatogramTypeName)},
                {ItemTypeId.ReferenceSpectrum, new ReferenceSpectrumTransferMapper()},
                {ItemTypeId.Procedure, InvokeMapperFromAssembly(ItemTypeId.Procedure, ProcedureTypeName)},
                {ItemTypeId.SequenceDefinition, InvokeMapperFromAssembly(ItemTypeId.SequenceDefinition, SequenceDefinitionTypeName) },
                {ItemTypeId.SequenceLayout, InvokeMapperFromAssembly(ItemTypeId.SequenceLayout, SequenceLayoutTypeName)},
                {ItemTypeId.AssociatedInjection, new AssociatedFileTransferMapper() },
                {ItemTypeId.ProcedureSample, InvokeMapperFromAssembly(ItemTypeId.ProcedureSample, ProcedureSampleTypeName) },
                {ItemTypeId.DataPresentation, new DataPresentationTransferMapper() },
                {ItemTypeId.SpectralField, new SpectralFieldTransferMapper() },
                {ItemTypeId.AuditTrail, new AuditTrailTransferMapper() },
                {ItemTypeId.InjectionQuery, InvokeMapperFromAssembly(ItemTypeId.InjectionQuery, InjectionQueryTypeName) },
                {ItemTypeId.ElectronicReport, new ElectronicReportTransferMapper() },
                {ItemTypeId.ElectronicInjectionReport, new ElectronicInjectionReportTransferMapper() },
                {ItemTypeId.MSRawItem, new MSRawItemTransferMapper() },
                {ItemTypeId.RawItem, new CustomRawItemTransferMapper() }
            };

            AuditTrailMapper = new ObjectAuditTrailDataMapper();

            TransactionMapper = new TransactionLogTransferMapper();
            IdentityMapper = new IdentityDataMapper();
            RoleMapper = new RoleDataMapper();
        }

        /// <summary>
        /// Creates an instance of the class that can be used to transfer item data between channels.
        /// </summary>
        /// <param name="item">The corresponding item</param>
        /// <param name="fullData">Whether the complete data should be contained</param>
        /// <returns>An instance of the class</returns>
        public ItemTransferData CreateItemTransferData(IDataItem item, bool fullData)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // The item's runtime type must be registered in ItemTypeCollection.KnownTypes; the
            // indexer throws for an unregistered type before any mapper is looked up.
            var currentItemType = ItemTypeCollection.KnownTypes[item.GetType()].ItemTypeId;

            var itemMapper = GetItemMapper(currentItemType);
            return itemMapper.CreateItemTransferData(item, fullData);
        }

        /// <summary>
        /// Creates an instance of the class that can be used to transfer version data between channels.
        /// </summary>
        /// <param name="item">The corresponding item</param>
        /// <param name="versionInfo">The version info that corresponds to the data</param>
        /// <param name="fullData">Whether the complete data should be contained</param>
        /// <returns>An instance of the class</returns>
        public VersionTransferData CreateVersionTransferData(IDataItem item, IDataItemVersionInfo versionInfo,
            bool fullData)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            var currentItemType = ItemTypeCollection.KnownTypes[item.GetType()].ItemTypeId;

            var itemMapper = GetItemMapper(currentItemType);
            return itemMapper.CreateVersionTransferData(item, versionInfo, fullData);
        }

        /// <summary>
        /// Creates an instance of the class that can be used to transfer version data between channels.
        /// </summary>
        /// <param name="item">The corresponding item</param>
        /// <param name="versionInfo">The version info that corresponds to the data</param>
        /// <param name="pureLogicalVersion">Whether version is 'pure logical', that is whether it will represent distinct physical representation in average or higher versions</param>
        /// <returns>An instance of the class</returns>
        public LogicalVersionTransferData CreateLogicalVersionTransferData(IDataItem item,
            IDataItemVersionInfo versionInfo, bool pureLogicalVersion)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            var currentItemType = ItemTypeCollection.KnownTypes[item.GetType()].ItemTypeId;

            var itemMapper = GetItemMapper(currentItemType);
            return itemMapper.CreateLogicalVersionTransferData(item, versionInfo, pureLogicalVersion);
        }

        /// <summary>
        /// Gets a list of <see cref="SimpleItemTransferData"/> objects that contain basic information about the simple children
        /// of the passed item.
        /// </summary>
        /// <param name="item">An item</param>
        /// <returns>The list</returns>
        public IList<SimpleItemTransferData> CreateSimpleChildrenTransferData(IDataItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            var currentItemType = ItemTypeCollection.KnownTypes[item.GetType()].ItemTypeId;

            var itemMapper = GetItemMapper(currentItemType);
            return itemMapper.CreateSimpleChildrenTransferData(item);
        }

        /// <summary>
        /// Returns the shared audit trails of the specified item. 
        /// </summary>
        public IList<SharedAuditTrailTransferData> CreateAuditTrailTransferData(IDataItem item)
        {
            // Each entry is cast with "as"; an entry that is not an ItemAuditTrailEntry is passed
            // on as null to SharedItemAuditTrailEntry. An empty audit trail gives an empty list.
            // The item is not null-checked here.
            var auditTrail = new List<SharedAuditTrailTransferData>();

            foreach (var itemEntry in item.ItemAuditTrail)
            {
                var itemAuditTrailEntry = itemEntry as ItemAuditTrailEntry;
                var auiEntry = new SharedItemAuditTrailEntry(item, itemAuditTrailEntry);
                var trailData = AuditTrailMapper.ObjectToTransfer(auiEntry);

                auditTrail.Add(trailData);
            }

            return auditTrail;
        }

        /// <summary>
        /// Returns the transactions and identities referenced by the audit trail of the passed item's current state. The returned dictionaries
        /// are indexed by the IDs of the referenced objects.
        /// </summary>
        /// <param name="item">An item</param>
        /// <param name="includeAuditTrail">Whether the audit trail's transaction should also be contained</param>
        /// <returns>A <see cref="TransactionsIdentitiesRoles" /> instance that indexes transactions and identities by their IDs</returns>
        public TransactionsIdentitiesRoles GetReferencedTransactionsIdentitiesRoles(IDataItem item,
            bool includeAuditTrail)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // The item must be a DataItem; any other IDataItem gives null and fails with
            // NullReferenceException on the next line.
            var realItem = item as DataItem;
            var transactions = realItem.GetReferencedTransactions(includeAuditTrail);
            var identities = realItem.GetAdditionalReferencedIdentities();
            var roles = realItem.GetReferencedRoles();

            return MapTransactionsIdentitiesRoles(transactions, identities, roles);
        }

        /// <summary>
        /// Returns the transactions and identities referenced by the audit trail of the passed item's current state. The returned dictionaries
        /// are indexed by the IDs of the referenced objects.
        /// </summary>
        /// <param name="item">An item</param>
        /// <returns>A <see cref="TransactionsIdentitiesRoles" /> instance that indexes transactions and identities by their IDs</returns>
        public TransactionsIdentitiesRoles GetReferencedVersionedTransactionsIdentitiesRoles(IDataItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            var realItem = item as DataItem;
            var transactions = realItem.GetReferencedVersionedTransactions();
            var identities = realItem.GetAdditionalReferencedVersionedIdentities();

            return MapTransactionsIdentitiesRoles(transactions, identities, null);
        }

        /// <summary>
        /// Gets the transaction and identities referenced by the items version info.
        /// </summary>
        /// <param name="info">A version info instance</param>
        /// <returns>A <see cref="TransactionsIdentitiesRoles" /> instance that indexes transactions and identities by their IDs</returns>
        public TransactionsIdentitiesRoles GetReferencedTransactionsIdentities(IDataItemVersionInfo info)
        {
            // Only the log entries that are set are collected, so a version that was never
            // invalidated yields only its creation transaction and that transaction's user.
            var transactions = new List<ITransactionLogEntry>();

            if (info.CreationLogEntry != null)
            {
                transactions.Add(info.CreationLogEntry);
            }

            if (info.InvalidationLogEntry != null)
            {
                transactions.Add(info.InvalidationLogEntry);
            }

            if (info.PhysicalInvalidationLogEntry != null)
            {
                transactions.Add(info.PhysicalInvalidationLogEntry);
            }

            if (info.LogicalInvalidationLogEntry != null)
            {
                transactions.Add(info.LogicalInvalidationLogEntry);
            }

            // No additional identities or roles are given, so Identities holds just the users of
            // these transactions and Roles stays empty.
            return MapTransactionsIdentitiesRoles(transactions, null, null);
        }

        private TransactionsIdentitiesRoles MapTransactionsIdentitiesRoles(IEnumerable<ITransactionLogEntry> transactions,
            IEnumerable<IIdentity> identities, IEnumerable<IRole> roles)
        {
            var result = new TransactionsIdentitiesRoles();
            
            // Each transaction also brings in its user's identity. Entries are keyed by Id with
            // the indexer, so duplicates overwrite each other instead of throwing, and the last
            // one mapped wins. The transactions argument must not be null; only identities and
            // roles may be.
            foreach (var transaction in transactions)
            {
                var transactionData = this.TransactionMapper.ObjectToTransfer(transaction);
                result.Transactions[transactionData.Id] = transactionData;
                var identityData = this.IdentityMapper.ObjectToTransfer(transaction.User);
                result.Identities[identityData.Id] = identityData;
            }

            // Null stands for "nothing extra". The versioned and version-info callers pass null
            // for roles or identities, so the matching dictionary stays empty or holds only the
            // transaction users.
            if (identities != null)
            {
                foreach (var identity in identities)
                {
                    var identityData = this.IdentityMapper.ObjectToTransfer(identity);
                    result.Identities[identityData.Id] = identityData;
                }
            }

            if (roles != null)
            {
                foreach (var role in roles)
                {
                    var roleData = this.RoleMapper.ObjectToTransfer(role);
                    result.Roles[roleData.Id] = roleData;
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the correct transfer mapper for a certain item type.
        /// </summary>
        /// <param name="itemType">The type of the corresponding item</param>
        /// <returns>An instance of an appropriate transfer mapper</returns>
        private ItemTransferMapper GetItemMapper(ItemTypeId itemType)
        {
            ItemTransferMapper result;
            // Item types without an entry in ItemMappers are rejected with
            // InvalidOperationException, not mapped by a default mapper.
            if (ItemMappers.TryGetValue(itemType, out result))
            {
                return result;
            }

            throw new InvalidOperationException("Someone forgot to specify a mapper for this item type.");
        }

        private IDictionary<ItemTypeId, ItemTransferMapper> ItemMappers { get; set; }

        private ObjectAuditTrailDataMapper AuditTrailMapper { get; set; }

        private TransactionLogTransferMapper TransactionMapper { get; set; }

        private IdentityDataMapper IdentityMapper { get; set; }

        private RoleDataMapper RoleMapper { get; set; }

        // To avoid circular dependencies, we do not reference some assemblies directly. Instead, we use Reflection.
        // This affects all classes for which the binary is defined in a different location than this assembly.
        private ItemTransferMapper InvokeMapperFromAssembly(ItemTypeId itemType, string typeName)
        {
            // The mapper's class lives in the same assembly as the item class registered for this
            // type, so the item type's assembly is searched rather than this one. A type missing
            // from KnownTypes throws KeyNotFoundException here, while the mappers dictionary is
            // still being built.
            var itemAssembly = ItemTypeCollection.KnownTypes[itemType].ClassType.Assembly;
            var mapperName = ExternalTypesNamespace + "." + typeName;

            // The name is namespace plus the class name constant, for example
            // "Mivotor.Chromeleon.Data.DataTransfer.ChromatogramTransferMapper". Assembly.GetType
            // returns null when no such type exists, and GetConstructor then throws
            // NullReferenceException outside the try block.
            var mapperType = itemAssembly.GetType(mapperName);
            // Non-public constructors are included because the mappers are internal classes. Only
            // a parameterless instance constructor matches; if none exists, constructor is null
            // and the Invoke call below fails.
            var constructor = mapperType.GetConstructor(BindingFlags.Instance | BindingFlags.Public |
                                                        BindingFlags.NonPublic, null,
                Type.EmptyTypes, null);

            try
            {
                // The cast succeeds only if the reflected type derives from ItemTransferMapper;
                // otherwise InvalidCastException is caught and rewrapped below.
                return (ItemTransferMapper) constructor.Invoke(null);
            }
            catch (Exception e)
            {
                // Only the inner exception of the caught one is kept as the cause. For a
                // TargetInvocationException from Invoke, that is the exception thrown by the
                // mapper's constructor. For other exceptions, such as an invalid cast,
                // InnerException is usually null, so the cause is lost.
                throw new TargetInvocationException(
                    string.Format(System.Globalization.CultureInfo.CurrentCulture, 
                    ErrorMessages.CannotCreateAdapter, 
                    mapperType),
                    e.InnerException);
            }
        } 
    }

    /// <summary>
    /// Mapper class for items that take a certain lock level.
    /// </summary>
    internal abstract class LockableItemTransferMapper : ItemTransferMapper
    {
        #region Operations

        protected LockableItemTransferMapper(ItemTypeId itemType) : base(itemType)
        {
        }

        /// <summary>
        /// Creates an instance of the class that can be used to transfer item data between channels.
        /// </summary>
        /// <param name="item">The corresponding item</param>
        /// <param name="fullData">Whether the complete data should be contained</param>
        /// <returns>An instance of the class</returns>
        public override ItemTransferData CreateItemTransferData(IDataItem item, bool fullData)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            var dataItem = item as DataItem;
            // Lockable items must have LockableItemData as base data; the lock state is copied
            // only for full data.
            var baseData = dataItem.BaseData as LockableItemData;

            var result = base.CreateItemTransferData(item, fullData) as LockableItemTransferData;

            if (fullData)
            {
                result.Locked = baseData.Locked;
            }

            return result;
        }

        #endregion

        #region OtherProtectedMethods

        protected override ItemTransferData CreateEmptyItemTransferData()
        {
            return new LockableItemTransferData();
        }

        #endregion
    }

    /// <summary>
    /// Mapper class for securable items that also take a certain lock level.
    /// </summary>
    internal abstract class SecurableItemTransferMapper : LockableItemTransferMapper
    {
        #region Operations

        protected SecurableItemTransferMapper(ItemTypeId itemType) : base(itemType)
        {
            // One access control mapper per mapper instance, reused for every item that instance
            // maps.
            AccessControlMapper = new AccessControlTransferMapper();
        }

        /// <summary>
        /// Creates an instance of the class that can be used to transfer item data between channels.
        /// </summary>
        /// <param name="item">The corresponding item</param>
        /// <param name="fullData">Whether the complete data should be contained</param>
        /// <returns>An instance of the class</returns>
        public override ItemTransferData CreateItemTransferData(IDataItem item, bool fullData)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            var securableItem = item as ISecurableItem;

            // Derived mappers must create a FolderTransferData or a subtype, because the access
            // control list is read from that type.
            var result = base.CreateItemTransferData(item, fullData) as FolderTransferData;

            if (fullData)
            {
                // Each access control entry is mapped on its own and added to the list the result
                // already owns, so the result's list must be non-null after creation.
                foreach (var entry in securableItem.AccessControlList)
                {
                    var entryData = AccessControlMapper.ObjectToTransfer(entry);

                    result.AccessControlList.Add(entryData);
                }
            }

            return result;
        }

        #endregion

        #region Properties

        private AccessControlTransferMapper AccessControlMapper { get; set; }

        #endregion
    }

    // The mapper for the data vault object
    internal class DataVaultTransferMapper : SecurableItemTransferMapper
    {
        /// <summary>
        /// Creates a DataVault transfer mapper instance
        /// </summary>
        public DataVaultTransferMapper() : base(ItemTypeId.DataVault)
        { }

        protected override VersionTransferData CreateEmptyVersionTransferData()
        {
            return new VersionTransferData();
        }

        public override ItemTransferData CreateItemTransferData(IDataItem item, bool fullData)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            var dataItem = item as DataItem;
            var dataSource = item as IDataSource;

            var baseData = dataItem.BaseData as DataSourceData;
            // The settings must be Chromeleon7DataVaultSettingsAndConfiguration; any other
            // settings type gives null and fails when fullData is true.
            var configuration = baseData.Settings as Chromeleon7DataVaultSettingsAndConfiguration;

            var result = base.CreateItemTransferData(item, fullData) as DataVaultTransferData;

            if (fullData)
            {
                result.Properties.FileRootPath = configuration.FileRootPath;
                result.Properties.AuditTrailEnabled = configuration.ItemAuditTrailEnabled;
                result.Properties.VersioningEnabled = configuration.VersioningEnabled;

                // The transferred SaveCommentRequired flag is taken from PrivilegedActionsEnabled,
                // so both always carry the same value.
                result.Properties.SaveCommentRequired = configuration.PrivilegedActionsEnabled;
                // The schema version comes from the item as an IDataSource, not from its settings.
                result.Properties.SchemaVersion = dataSource.PresentSchemaVersion;
            }

            return result;
        }

        protected override ItemTransferData CreateEmptyItemTransferData()
        {
            return new DataVaultTransferData();
        }

        protected override Guid GetParentIdForDatabase(IDataItem item)
        {
            // Data vaults are written with an empty parent id, so the receiving database treats
            // them as roots.
            return Guid.Empty;
        }
        protected override bool HasFields
        {
            get { return true; }
        }

        protected override IEnumerable<KeyValuePair<String, IFieldCollection>> GetFieldCollections(object data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            var baseData = data as DataSourceData;
            if (baseData == null)
            {
                throw new ArgumentException(string.Format(System.Globalization.CultureInfo.CurrentCulture, 
                    ErrorMessages.UnexpectedParameterType,
                    typeof(DataSourceData)));
            }

            // The only field collection given is the global custom fields, under this fixed key,
            // which the receiving side must use too.
            yield return new KeyValuePair<string, IFieldCollection>("DataSource.GlobalCustomFieldCollection", baseData.GlobalCustomFields);
        }
    }

    // Mapper specialized for electronic injection reports
    internal class ElectronicInjectionReportTransferMapper : ItemTransferMapper
    {
        /// <summary>
        /// Creates a new mapper instance
        /// </summary>
        public ElectronicInjectionReportTransferMapper() : base(ItemTypeId.ElectronicInjectionReport)
        {
        }

        public override VersionTransferData CreateVersionTransferData(IDataItem item, IDataItemVersionInfo versionInfo,
            bool fullData)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // The item must be an ElectronicInjectionReport for full data; otherwise the cast
            // gives null and reading Data throws.
            var electronicInjectionReport = item as ElectronicInjectionReport;
            var result = base.CreateVersionTransferData(item, versionInfo, fullData) as ElectronicInjectionReportTransferData;

            if (fullData)
            {
                ElectronicInjectionReportData data = electronicInjectionReport.Data;

                result.XmlData = data.XmlData;
                result.CompressedSpreadsheet = data.CompressedSpreadsheet;
                // The injection is referenced only by a relative id, so the injection data itself
                // is not carried in this record.
                result.RelativeInjectionId = data.RelativeInjectionId;
            }

            return result;
        }

        protected override VersionTransferData CreateEmptyVersionTransferData()
        {
            return new ElectronicInjectionReportTransferData();
        }
    }
}
