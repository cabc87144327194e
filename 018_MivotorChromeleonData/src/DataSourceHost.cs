using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.Exceptions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.ServiceModel;
using System.Transactions;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// A datasource host represents a datasource server computer.
    /// </summary>
    /// <remarks> </remarks>
    public class DataSourceHost : ParentItem<DataSourceHostData>, IDataSourceHost
    {
        /// <summary>
        /// Alias names of this server, exposed read-only through AlternativeNames and filled in
        /// place through AlternativeNameList.
        /// </summary>
        private readonly List<string> m_AlternativeNames = new List<string>();

        /// <summary>
        /// Created lazily by DataSourceHostAdapter and then reused for the lifetime of this item.
        /// </summary>
        private IDataSourceHostAdapter m_ParentAdapter;

        /// <summary>
        /// Constructor (should not be used)
        /// </summary>
        /// <remarks> </remarks>
        public DataSourceHost()
            : base(string.Empty)
        {
            // Hosts only come into being through the cache constructor, so a public parameterless
            // construction always fails.
            throw new InvalidOperationException("Cannot create datasource hosts.");
        }

        internal DataSourceHost(ItemCache cache, Guid id, Guid copiedId, long versionTransactionNumber, string name, IParentItem parent, int relativeId, ParentChildRelationType relationType)
            : base(cache, id, copiedId, versionTransactionNumber, name, parent, relativeId, relationType)
        {
        }

        /// <summary>
        /// Stored type version meaning "not yet known"; CurrentTypeVersion reloads the version from
        /// the adapter when it sees this value.
        /// </summary>
        internal static readonly Version TypeVersionUnknown = new Version(1, 0, 0, 0);

        /// <summary>The scheme of data item URLs: chrom://host/vault/folder/item.</summary>
        internal const string UrlSchema = "chrom";

        /// <summary>
        /// The query field of a URL that names the transaction number of an item's older version
        /// (chrom://host?transaction=42); URLs of current versions have no query.
        /// </summary>
        internal const string UriQueryTransactionNumberField = "transaction";
        internal static readonly Version TypeVersionWithPublishedDataVaultInfo = new Version(7, 1, 0, 734);
        internal static readonly Version TypeVersionWithReconfigureDataVault = new Version(7, 1, 0, 741);
        internal static readonly Version TypeVersionWithRawDataHash = new Version(7, 1, 0, 807);
        internal static readonly Version TypeVersionWithUnavailability = new Version(7, 2, 0, 2330);
        internal static readonly Version TypeVersion73 = new Version(7, 3, 0, 0);
        internal static readonly Version TypeVersionWithServiceSettings = new Version(7, 3, 0, 2);
        internal static readonly Version TypeVersionWithServiceSettings72SR1 = new Version(7, 2, 1, 6000);

        /// <summary>
        /// Hostss cannot be renamed.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// Always thrown because hosts cannot be renamed.
        /// </exception>
        /// <remarks> </remarks>
        public override string Name
        {
            set => throw new InvalidOperationException("Cannot rename hosts.");
        }

        /// <summary>
        /// A host url
        /// </summary>
        /// <remarks> </remarks>
        public override Uri Url
        {
            get
            {
                var builder = new UriBuilder(UrlSchema, Name);
                // The transaction number goes into the query only for a non-current version, so
                // the URL of the current host is just scheme plus name.
                if (VersionTransactionNumber != CurrentVersionTransactionNumber)
                {
                    builder.Query = String.Format(CultureInfo.InvariantCulture, "{0}={1}", UriQueryTransactionNumberField, VersionTransactionNumber);
                }
                return builder.Uri;
            }
        }

        /// <summary>
        /// The data item's type version
        /// </summary>
        /// <remarks> </remarks>
        public override Version CurrentTypeVersion
        {
            get
            {
                Version typeVersion = Data.StoredTypeVersion;
                // A reference comparison would never match a loaded Version, but Version overrides
                // ==, so this is a value comparison against 1.0.0.0.
                if (typeVersion == TypeVersionUnknown)
                {
                    DataSourceHostAdapter.LoadVersion(this);
                    typeVersion = Data.StoredTypeVersion;
                }
                return typeVersion;
            }
        }

        /// <summary>
        /// Dummy setter: Hosts cannot be moved
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// Always thrown because hosts cannot be moved.
        /// </exception>
        /// <remarks> </remarks>
        public override IParentItem Parent
        {
            set { throw new InvalidOperationException("A host cannot be moved."); }
        }

        /// <summary>
        /// Null because this is a host
        /// </summary>
        /// <remarks> </remarks>
        public override IDataSource DataSource
        {
            get { return null; }
        }

        /// <summary>
        /// Null because this is a host
        /// </summary>
        /// <remarks> </remarks>
        public override IDataSourceHost Host
        {
            get { return null; }
        }

        /// <summary>
        /// Datasource hosts cannot be deleted
        /// </summary>
        /// <remarks> </remarks>
        public override void Delete()
        {
            throw new InvalidOperationException("A datasource host cannot be deleted.");
        }

        /// <summary>
        /// Dummy implementation, as hosts are never part of versions as such
        /// </summary>
        /// <value></value>
        /// <remarks> </remarks>
        public override bool HasVersioningAncestor => false;

        /// <summary>
        /// see <see cref="DataItem.UpdateFrom(DataItem)"/>
        /// </summary>
        /// <remarks> </remarks>
        public override void UpdateFrom(IDataItem item)
        {
            throw new NotSupportedException();
        }

        /// <remarks> </remarks>
        public override IRedirectInfo RedirectInfo => RedirectInfoStub.Instance;

        /// <summary>
        /// The item's list of datasources
        /// </summary>
        /// <remarks> </remarks>
        public IDataSourceList DataSources => Children.DataSources;

        /// <summary>
        /// The item's list of alias names used by the server.
        /// </summary>
        /// <remarks> </remarks>
        public IEnumerable<string> AlternativeNames => m_AlternativeNames;

        /// <summary>
        /// Is this the localhost?
        /// </summary>
        /// <remarks> </remarks>
        public bool IsLocalHost
        {
            get
            {
                // Equality with the cache's "localhost" host decides this, so a host reached under
                // another name counts as local only if the cache resolves it to the same item.
                var localHost = ItemCache.GetHost("localhost");
                return Equals(localHost);
            }
        }

        /// <summary>
        /// Gets the service settings used by the data vault.
        /// </summary>
        public DataVaultServiceSettings Settings => Data.Settings;

        /// <summary>
        /// Updates the service settings used by the data vault.
        /// </summary>
        /// <param name="settings">The service settings.</param>
        public void UpdateSettings(DataVaultServiceSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            // Checked after the null check, so a null argument reports ArgumentNullException even
            // on a server that lacks support.
            if (!SupportsServiceSettings)
            {
                throw new NotSupportedException();
            }

            // The server is updated first; the local copy changes only if that call returns
            // without throwing, so a failure leaves Settings unchanged.
            DataSourceHostAdapter.UpdateSettings(settings);
            Data.Settings = settings;
        }

        /// <summary>
        /// Indicates if the settings can be updated with <see cref="UpdateSettings(DataVaultServiceSettings)"/>.
        /// </summary>
        public bool SupportsServiceSettings
        {
            get
            {
                return (CurrentTypeVersion >= TypeVersionWithServiceSettings
                        || (CurrentTypeVersion < TypeVersion73 && CurrentTypeVersion >= TypeVersionWithServiceSettings72SR1));
            }
        }

        /// <summary>
        /// Gets the org unit that this data vault belongs to (might be empty in case of a legacy data vault).
        /// </summary>
        public string OrgUnit => Data.OrgUnit;

        /// <summary>
        /// Creates a data vault
        /// </summary>
        /// <param name="name">Name of the data vault</param>
        /// <param name="connectionParameters">parameters which describe how the vault can be accessed</param>
        /// <param name="settings">settings of the new data vault</param>
        /// <returns>The newly created data vault</returns>
        public IDataSource CreateDataSource(string name, DataVaultConnectionParameters connectionParameters, DataVaultSettings settings)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            if (connectionParameters == null)
            {
                throw new ArgumentNullException(nameof(connectionParameters));
            }

            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            var chromeleon7Settings = settings as Chromeleon7DataVaultSettingsAndConfiguration;
            if (chromeleon7Settings == null)
            {
                // Should always be a Chromeleon7DataVaultSettingsAndConfiguration
                throw new ArgumentException();
            }

            var oldConnectionParameters = connectionParameters as Chromeleon7DataVaultConnectionParameters;
            if (oldConnectionParameters == null)
            {
                throw new ArgumentException();
            }

            // Names starting with "unittest" in any letter case are kept for unit-test
            // connections; every other user level is rejected with them.
            if (oldConnectionParameters.UserLevel != DataSourceUserLevel.Unittest)
            {
                if (name.StartsWith("unittest", StringComparison.OrdinalIgnoreCase))
                {
                    throw new ArgumentException(ErrorMessages.ReservedDataVaultName);
                }
            }

            // Creation must run outside any ambient transaction, because schema creation and
            // adapter registration happen in separate steps.
            if (Transaction.Current != null)
            {
                throw new InvalidOperationException(ErrorMessages.DataSourceOperationsMustNotHaveTransaction);
            }

            DataSource dataSource;
            // Create database schema
            using (var scope = new CacheTransactionScope(CacheTransactionScopeLockingOption.None))
            {
                // The schema is created inside its own cache scope and committed before the host
                // adapter is told about the new vault.
                dataSource = new DataSource(name, this, oldConnectionParameters, chromeleon7Settings);
                dataSource.CreateSchema();
                scope.Complete();
            }

            // We need the info because the complete DataItem is not in the cache
            var dataSourceInfo = new DataItemInfo(dataSource.Id, dataSource.CopiedId, ItemTypeId.DataSource,
                dataSource.Name, dataSource.Parent.Id, dataSource.RelativeIdInternal);
            // The vault is registered with the host only after its schema exists; if this throws,
            // the schema created above stays in place.
            DataSourceHostAdapter.CreateDataSource(dataSourceInfo, connectionParameters);

            // Create the data vault's recycle bin. Since it is not vital for the data vault to have one,
            // we simply ignore any error (e. g. probably because we don't have sufficient permissions).
            try
            {
                // Any exception from creating the recycle bin is swallowed on purpose, so the
                // vault is returned without a recycle bin.
                dataSource.CreateRecycleBin();
            }
            catch
            {
            }

            return dataSource;
        }

        /// <summary>
        /// Mounts an existng datasource on the host without updating any pointers to the host on the datasource.
        /// </summary>
        /// <param name="connectionParameters">How to connect to the data vault</param>
        /// <param name="dontSetMountInfo">If true, the DataVault's mount info will not be set.</param>
        /// <returns>The new data vault</returns>
        public IDataSource MountDataSource(DataVaultConnectionParameters connectionParameters, bool dontSetMountInfo = false)
        {
            if (connectionParameters == null)
            {
                throw new ArgumentNullException(nameof(connectionParameters));
            }

            // Both an ambient transaction and a transaction on this item block mounting.
            if (Transaction.Current != null || Transaction != null)
            {
                throw new InvalidOperationException(ErrorMessages.DataSourceOperationsMustNotHaveTransaction);
            }

            if (ItemCache.Current == null)
            {
                throw new InvalidOperationException("ItemCache.Current");
            }

            // Only Chromeleon 7 connection parameters can be mounted; any other kind is treated as
            // a legacy vault.
            if (!(connectionParameters is Chromeleon7DataVaultConnectionParameters))
            {
                throw new ArgumentException(ErrorMessages.CannotMountOrUnmountLegacyDataVault);
            }

            var dataSourceHostAdapter = DataSourceHostAdapter;
            var dataSourceInfo = dataSourceHostAdapter.GetDataSourceInfo(connectionParameters);
            if (dataSourceInfo == null)
            {
                throw new DatabaseSchemaException(ErrorMessages.SchemaNotFound);
            }

            // A vault whose name or id is already mounted is rejected, which keeps both unique on
            // this host.
            if (DataSources.ContainsKey(dataSourceInfo.Name))
            {
                throw new InvalidOperationException(String.Format(CultureInfo.CurrentCulture,
                    ErrorMessages.DataSourceNameAlreadyMounted, dataSourceInfo.Name));
            }

            foreach (IDataSource mounted in DataSources)
            {
                if (mounted.Id == dataSourceInfo.Id)
                {
                    throw new InvalidOperationException(String.Format(CultureInfo.CurrentCulture,
                        ErrorMessages.DataSourceIdAlreadyMounted, dataSourceInfo.Id));
                }
            }

            // The relative ids already used by all children are collected so the generator can
            // choose one that does not clash with them.
            var existingRelativeIds = new List<int>();
            foreach (DataItem child in Children)
            {
                existingRelativeIds.Add(child.RelativeIdInternal);
            }

            //also set the relative id and parent id on the determined name
            dataSourceInfo.RelativeId = RelativeIdGenerator.CreateRelativeId(dataSourceInfo.Id, existingRelativeIds, ItemTypeId.DataSource);
            dataSourceInfo.ParentId = Id;

            var alternativeNameInfo = new DataItemInfo(dataSourceInfo.Id, dataSourceInfo.CopiedId, dataSourceInfo.TypeId, dataSourceInfo.Name);
            // The adapter receives only id, copied id, type and name; the relative id and parent
            // id set above stay local.
            dataSourceHostAdapter.MountDataSource(alternativeNameInfo, connectionParameters);
            var dataSource = (DataSource)ItemCache.Current.GetItem(dataSourceInfo.Id,
                    dataSourceInfo.CopiedId,
                    CurrentVersionTransactionNumber,
                    dataSourceInfo.Name,
                    this,
                    typeof(IDataSource),
                    dataSourceInfo.RelativeId,
                    ParentChildRelationType.Child);

            // Parent, name and relative id are set on the cached item directly, in case the cache
            // returned an entry created earlier with other values.
            dataSource.ParentInternal = this;
            dataSource.NameInternal = dataSourceInfo.Name;
            dataSource.RelativeIdInternal = dataSourceInfo.RelativeId;
            // Cached data is dropped so that it is reloaded through the newly mounted connection.
            dataSource.DisposeData();

            ItemList relativeIds = ((ChildCollection)Children).GetList(typeof(IDataSource), ParentChildRelationType.Child);
            // Appended at the end of the child list so that DataSources shows the vault without
            // reloading the children.
            relativeIds.InsertInternal(relativeIds.Count, dataSource);

            // If called from CreateMountedDataVaultInfo, the DataVault is not yet complete (could be read-only).
            // It is fine to not record the mount information in such a case because the CreateMountedDataVaultInfo
            // will do it.
            if (!dontSetMountInfo)
            {
                // And finally record that we've mounted it!
                try
                {
                    // RequiresNew keeps this write out of any caller transaction;
                    // TimeSpan.MaxValue lifts the scope timeout.
                    using (TransactionScope scope = new TransactionScope(TransactionScopeOption.RequiresNew, TimeSpan.MaxValue))
                    {
                        // Writing the mount info may fail, for example without owner permissions;
                        // the failure is only logged and the mounted vault is still returned.
                        dataSource.SetMountingDataVaultServer(Name, Id, false);
                        scope.Complete();
                    }
                }
                catch
                {
                    // Ignore this failure if we cannot record it. Primarily if we don't have Owner permissions, this will fail.
                    DataItem.Log.WarnFormat(CultureInfo.CurrentCulture, ErrorMessages.CantSetMountInfo, dataSource.Name);
                }
            }

            return dataSource;
        }

        /// <summary>
        /// Gets the information for a data vault
        /// </summary>
        /// <param name="connectionParameters">How to connect to the data vault</param>
        /// <returns>The data vault info (id, name) or null if no data vault could be found with the given connection parameters</returns>
        public IDataVaultInfo GetDataSourceInfo(DataVaultConnectionParameters connectionParameters)
        {
            if (connectionParameters == null)
            {
                throw new ArgumentNullException(nameof(connectionParameters));
            }
            return DataSourceHostAdapter.GetDataSourceInfo(connectionParameters);
        }

        /// <summary>
        /// Encrypts a connection string (only Windows-specific implementation available).
        /// </summary>
        /// <param name="connectionString">The connection string that should be encrypted.</param>
        /// <param name="encryption">Encryption type that shall be used.</param>
        /// <returns>The encrypted connection string (or an empty string if the encrypton failed).</returns>
        public string EncryptConnectionString(string connectionString, ConnectionStringEncryption encryption)
        {
            return ConnectionStringManager.EncryptConnectionString(connectionString, encryption);
        }

        #region internal members

        /// <summary>
        /// Gets the vault adapter
        /// </summary>
        /// <value>The vault adapter.</value>
        /// <remarks>The adapter is created on first access.</remarks>
        internal IDataSourceHostAdapter DataSourceHostAdapter
        {
            get
            {
                if (m_ParentAdapter == null)
                {
                    // Assumes the parent is a RootItem; any other parent makes rootItem null and
                    // the next access throws NullReferenceException.
                    var rootItem = (Parent as RootItem);
                    var dataSourceHostInfo = new DataItemInfo(Id, CopiedId, ItemTypeId.DataVaultServer, Name, Parent.Id, RelativeIdInternal);
                    //the parentAdapter is not directly available via DataSourceHostAdapter because
                    //there is rarely a host:
                    //if you are connected to the server or user access service, the RootItem will never have a Host pointing to it.
                    m_ParentAdapter = rootItem.ParentAdapter.CreateChildAdapter(dataSourceHostInfo) as IDataSourceHostAdapter;
                }
                Debug.Assert(m_ParentAdapter != null);
                return m_ParentAdapter;
            }
        }

        internal IList<string> AlternativeNameList => m_AlternativeNames;

        internal DataVaultConnectionParameters GetConnectionParameters(IDataSource dataVault, bool skipDiscovery)
        {
            return DataSourceHostAdapter.GetConnectionParameters(Id, dataVault.Id, dataVault.Name, skipDiscovery);
        }

        #endregion

        #region private members

        internal override string Path => String.Empty;

        internal override Uri OldUrl => Url;
        internal override string OldPath => Path;
        internal override DataSource DataSourceInternal => null;

        protected override bool IsPersistent => true;

        internal override IConnectionAdapter ConnectionAdapter => DataSourceHostAdapter;

        //see DataItem's property
        internal override bool HadVersioningAncestor => false;

        /// <summary>
        /// A host has no version history, so the list always holds exactly one entry.
        /// </summary>
        protected override IList<IDataItemVersionInfo> LoadRawVersionInfoList()
        {
            //there is exactly one version: the current one
            var versionInfo = new DataItemVersionInfo(1);
            var list = new List<IDataItemVersionInfo>() { versionInfo };
            return list;
        }

        // See the explanation in DataItem.
        protected override bool ForwardChildItemChangedEvents => false;

        protected override DataSourceHostData NewData()
        {
            return new DataSourceHostData(this);
        }

        /// <summary>
        /// Reloads the item's children.
        /// </summary>
        /// <param name="forceDispose">If true, dispose all children before reloading.</param>
        /// <remarks>Forwards the call to the data item</remarks>
        /// <remarks> </remarks>
        protected override void ReloadChildrenImplementation(bool forceDispose)
        {
            // Only clients reconfigure, and only for legacy vaults, before the children are
            // dropped; on the server the children are just disposed and reloaded.
            if (!ItemCache.IsServer)
            {
                Reconfigure(true);
            }
            DisposeChildCollection();
        }

        internal override DataItem CopyItemNoVersions(IParentItem parent,
                                          string name,
                                          Predicate<IDataItem> copyChild,
                                          CopyProgressCallback progressCallback,
                                          DataItem.CopyAborted copyAborted)
        {
            // We don't really support copying a data vault server, and the minimum version (2.0)
            // says we must return false, but the operation must not be simply a no-op.
            throw new NotSupportedException();
        }

        // We don't really support copying a data vault server, and the minimum version (2.0)
        // says we must return false, but the operation must not be simply a no-op.
        protected override IDataItem CopyVersion(Guid id, IParentItem parent, string name, IDataItemVersionInfo versionInfo)
        {
            throw new NotSupportedException("Copying a data vault server is not supported.");
        }

        protected override IDataItem CopyVersion(long versionTransactionNumber, IParentItem parent)
        {
            throw new NotSupportedException("Copying a data vault server is not supported.");
        }

        // There is no sequence info at the host level
        // so always return null. A null sequence can't be enabled/disabled either.
        protected override ISequence SequenceInternal => null;

        internal override ISequence OldSequence => null;

        internal override void CreateChildCollection(IEnumerable<DataItemInfo> childInfos)
        {
            // ChromDirectOLE and others still create duplicate for multi-host scenario. Remove any duplicate.
            var infosToAdd = new List<DataItemInfo>();
            foreach (DataItemInfo childInfo in childInfos)
            {
                // A vault id already cached under a different parent is logged and left out, so
                // each vault id appears under one host only.
                var duplicateItem = Cache.GetCachedItem(childInfo.Id, CurrentVersionTransactionNumber);
                // An item already cached under this same host is kept, so reloading this host does
                // not drop its own children.
                if (duplicateItem != null && duplicateItem.Parent.Id != Id)
                {
                    DataItem.Log.ErrorFormat(CultureInfo.CurrentCulture,
                        "Duplicate data vault id: Server ID=\"{5}\" DataVault Id=\"{0}\" DataVault=\"{1}\" CurrentHost=\"{2}\" Other Server ID=\"{6}\" OtherVault=\"{3}\" OtherHost=\"{4}\"",
                        childInfo.Id, childInfo.Name, Name, duplicateItem.Name, duplicateItem.Parent.Name, Id, duplicateItem.Parent.Id);
                }
                else
                {
                    infosToAdd.Add(childInfo);
                }
            }

            base.CreateChildCollection(infosToAdd);
        }

        private void Reconfigure(bool legacyOnly)
        {
            DataSourceHostAdapter.Reconfigure(legacyOnly);
        }
        #endregion
    }
}
