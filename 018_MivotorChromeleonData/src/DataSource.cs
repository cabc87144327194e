#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Transactions;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.DataVaultUnavailability;
using Mivotor.Chromeleon.Common.UserManagement.AccessControl;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.Interfaces;
using Mivotor.Chromeleon.Data.Locking;
using Mivotor.Chromeleon.Data.Server;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Common.Serialization.Implementation;

#endregion

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// DataSource
    /// This class provides a database connection
    /// </summary>
    public class DataSource : Folder<DataSourceData>, IDataSource, ISupportDataBaseQuery, ICustomFormulaSource, IManageableDataSource, IDataSourceDiscoveryUpdateTriggerable
    {
        #region Privates

        internal const string ConfiguredSettingsProperty = "ConfiguredSettings";

        /// <summary>
        /// The standard data source name for local access.
        /// </summary>
        public const string StandardDataSourceName = "ChromeleonLocal";

        private IDataSourceAdapter m_DataSourceAdapter;
        private long m_LastDataSourceTransactionNumber = -1L;
        private DataVaultConnectionParameters m_ConnectionParameters;
        private readonly DataSourceType m_Type;
        private bool? m_IsControllerVault;
        private bool? m_IsMultiUserVault;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor uses by the application to create an instance In the data base.
        /// </summary>
        /// <exception cref="ArgumentNullException"><c>name</c>,<c>parent</c>,<c>connectionParameters</c>or<c>settings</c> is <see langword = "null" /> reference</exception>
        internal DataSource(string name, IDataSourceHost parent, Chromeleon7DataVaultConnectionParameters connectionParameters, Chromeleon7DataVaultSettingsAndConfiguration settings)
            : base(name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            if (connectionParameters == null)
            {
                throw new ArgumentNullException("connectionParameters");
            }

            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            CreateData();

            // A clone is kept so that the caller's object can't change this data source's
            // parameters. Edits to the clone are refused by ConnectionParametersPropertyChanged.
            m_ConnectionParameters = (DataVaultConnectionParameters)connectionParameters.Clone();
            m_ConnectionParameters.PropertyChanged += ConnectionParametersPropertyChanged;

            if (m_ConnectionParameters is LegacyDataVaultConnectionParameters)
            {
                m_Type = DataSourceType.Legacy;
            }
            else if (m_ConnectionParameters is Chromeleon7DataVaultConnectionParameters)
            {
                m_Type = DataSourceType.Chromeleon7DataVault;
            }

            Data.Settings = (DataVaultSettings)settings.Clone();

            // Move the node to the user supplied parent.
            MoveToInternal(-1, parent, ParentChildRelationType.DefaultXmlChild);

            var dataSourceHost = parent as DataSourceHost;
            var adapter = dataSourceHost.DataSourceHostAdapter;
            var info = new DataItemInfo(Id, CopiedId, ItemTypeId.DataSource, Name, Parent.Id, RelativeIdInternal);
            m_DataSourceAdapter = adapter.CreateChildAdapter(info, connectionParameters) as IDataSourceAdapter;
            if (m_DataSourceAdapter == null)
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.InvalidDataSourceAdapter, connectionParameters.ConnectionAdapter));
            }

            if (m_DataSourceAdapter.Connected)
            {
                InitializeLastTransactionNumber();
            }

            m_DataSourceAdapter.DataSourceConnected += DataSourceConnected;

            // A newly created vault is taken to be at the newest schema the adapter supports, so
            // no upgrade is offered right after creation.
            m_DataSourceAdapter.PresentSchemaVersion = m_DataSourceAdapter.RecentSchemaVersion;
            // The adapter gets its own clone of the configured settings.
            // GetUpdateAuditTrailEntryDescription compares ConfiguredSettings with
            // EffectiveSettings, and shared instances would hide every difference.
            m_DataSourceAdapter.Settings = ConfiguredSettings.Clone() as DataVaultSettings;

            InitDataAfterLoadOrCreate();
        }

        /// <summary>
        /// Constructor for deserialization stuff only
        /// </summary>
        internal DataSource(ItemCache cache, Guid id, Guid copiedId, long versionTransactionNumber, string name, IParentItem parent, int relativeId, ParentChildRelationType relationType)
            : base(cache, id, copiedId, versionTransactionNumber, name, parent, relativeId % 100000, relationType)
        {
            // The deserialization constructor gets the type folded into relativeId: values of
            // 100000 and above mark a legacy vault, and the base receives only the remainder.
            // Example: 100007 is a legacy vault with relative id 7, while 7 is a Chromeleon 7
            // vault with relative id 7.
            if (relativeId >= 100000)
            {
                m_Type = DataSourceType.Legacy;
            }
            else
            {
                m_Type = DataSourceType.Chromeleon7DataVault;
            }
        }

        #endregion

        #region IDataItem

        /// <inheritdoc/>
        public override string Name
        {
            get
            {
                RecentlyAccessed = true;
                return NameInternal;
            }
            set
            {
                // The name is fixed at creation. Renaming isn't supported.
                throw new NotSupportedException("Renaming a datasource is not supported.");
            }
        }

        /// <inheritdoc/>
        [ForwardNestedChangedEvents(false)]
        public override IParentItem Parent
        {
            get
            {
                RecentlyAccessed = true;
                return ParentInternal;
            }
            set
            {
                throw new InvalidOperationException("A datasource cannot be moved.");
            }
        }

        /// <inheritdoc/>
        [ForwardNestedChangedEvents(false)]
        public override IDataSourceHost Host
        {
            get
            {
                // This cast assumes that a data source is always a child of a data source host.
                return (IDataSourceHost)Parent; // DataSources must only be created in DataSourceHost s
            }
        }

        /// <inheritdoc/>
        public override void Delete()
        {
            throw new InvalidOperationException(ErrorMessages.CannotDeleteDataSource);
        }

        /// <inheritdoc/>
        public override void UpdateFrom(IDataItem item)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IExtensibleDataItem

        /// <inheritdoc/>
        public override Version MinimumTypeVersion
        {
            get
            {
                if (Type == DataSourceType.Chromeleon7DataVault)
                {
                    return SchemaVersions.Version70Final;
                }
                if (Type == DataSourceType.Legacy)
                {
                    // Legacy vaults accept items only at the schema version they currently have.
                    return PresentSchemaVersion;
                }
                throw new NotSupportedException();
            }
        }

        /// <inheritdoc/>
        public override Version CurrentTypeVersion
        {
            get { return PresentSchemaVersion; }
        }

        #endregion

        #region IDataSource

        /// <inheritdoc/>
        public override IRedirectInfo RedirectInfo
        {
            get
            {
                return RedirectInfoStub.Instance;
            }
        }

        /// <summary>
        /// Provides the configured connection parameters of the data source. These are the configured connection parameters and
        /// not those the data source is currently connected to. Because remote parameters are preferred the user must change the
        /// these configured parameters if settings like remote access are changed. The user must also be powerful enough to change the parameters.
        /// </summary>
        /// <remarks>
        /// The current connection parameters can be obtained with <see cref="GetConnectionParameters"/> which also performs a data source discovery.
        /// Accessing this property will never perform a server discovery (see remarks for details).
        /// </remarks>
        /// <value>The connection parameters.</value>
        /// <exception cref="ObjectDisposedException">The data vault has been disposed.</exception>
        /// <remarks>
        /// This property returns the last known connection parameters and will not perform a data source discovery. The parameters can be outdated if access
        /// settings changed since last data source access (remote vs. local) and/or the locations have changed. To update the connection parameters a data
        /// source discovery must have been performed before accessing this property. This might happen if the method <see cref="GetConnectionParameters"/>
        /// is called explicitly or if accessing data via a query or a listing.
        /// </remarks>
        [ForwardNestedChangedEvents(false)]
        public DataVaultConnectionParameters ConnectionParameters
        {
            get
            {
                CheckIfOutdated();
                if (m_ConnectionParameters == null)
                {
                    m_ConnectionParameters = (DataVaultConnectionParameters)DataSourceAdapter.ConnectionParameters.Clone();
                    m_ConnectionParameters.PropertyChanged += ConnectionParametersPropertyChanged;
                }

                return m_ConnectionParameters;
            }
        }

        /// <summary>
        /// Provides the connection parameters of the data source. These are the configured connection parameters and not those
        /// the data source is currently connected to. Because remote parameters are preferred the user must change the these configured
        /// parameters if settings like remote access are changed. The user must also be powerful enough to change the parameters.
        /// <para>
        /// If the parameter skipDiscovery is true, then the DataSources will not do a discovery. Instead they will look at their internal state to see if we know anything.
        /// If the internal state is cleared (triggered by User Configuration), then the default information is instead returned.
        /// </para>
        /// </summary>
        /// <param name="skipDiscovery">If true, then <see cref="GetConnectionParameters"/> returns the state held by the system,
        /// and does not trigger a discovery using the currently configured connection parameters. The default state is used if no Discovery which was performed before.</param>
        /// <returns></returns>
        public DataVaultConnectionParameters GetConnectionParameters(bool skipDiscovery = false)
        {
            var dataSourceHost = Host as DataSourceHost;
            return dataSourceHost.GetConnectionParameters(this, skipDiscovery);
        }

        /// <summary>
        /// Returns the configured settings
        /// </summary>
        public DataVaultSettings ConfiguredSettings
        {
            get
            {
                return Data.Settings;
            }
        }

        /// <summary>
        /// Returns the effective settings which are provided by the data source server and which are usually used for presentation
        /// and access to the selected data stream. The configured settings if <see cref="ConfiguredSettings"/> and the provided
        /// settings can differ if the server can only provide a subset of the configuration.
        /// </summary>
        [ForwardNestedChangedEvents(false)]
        public DataVaultSettings EffectiveSettings
        {
            get
            {
                return DataSourceAdapter.Settings;
            }
        }
        /// <summary>
        /// The data source type.
        /// </summary>
        /// <exception cref="ObjectDisposedException">The data source has been disposed.</exception>
        public DataSourceType Type
        {
            get { return m_Type; }
        }

        /// <summary>
        /// Flags a data source for remote access. Only true for file access and the user is powerful enough.
        /// </summary>
        public bool IsRemoteAccess
        {
            get
            {
                // Remote access needs a Chromeleon 7 vault, file write access, and
                // RemoteConnections enabled in the parameters.
                return Type == DataSourceType.Chromeleon7DataVault && UserLevel == DataSourceUserLevel.FileWriteAccess && ConnectionParameters is Chromeleon7DataVaultConnectionParameters && ((Chromeleon7DataVaultConnectionParameters)ConnectionParameters).RemoteConnections;
            }
        }

        /// <summary>
        /// The data source's database server product name.
        /// </summary>
        /// <exception cref="ObjectDisposedException">The data source has been disposed.</exception>
        public string DatabaseProductName
        {
            get
            {
                return Data.DatabaseProductName;
            }
        }

        /// <summary>
        /// The data source's database server version in its native format.
        /// </summary>
        /// <exception cref="ObjectDisposedException">The data source has been disposed.</exception>
        public string DatabaseProductVersion
        {
            get
            {
                return Data.DatabaseProductVersion;
            }
        }

        /// <summary>
        /// Provides a snapshot of information about the size of the database. This is only supported by data source which use a database management system.
        /// </summary>
        /// <exception cref="NotSupportedException">If the data source does not use (or does not provide information about) a database management system</exception>
        /// <exception cref="CommunicationFailedException">If the communication with the server fails</exception>
        public DatabaseSizeInfo GetDatabaseSizeInfo()
        {
            return DataSourceAdapter.GetDatabaseSizeInfo();
        }

        /// <summary>
        /// Provides the path of the vault, if it is located locally or on SMB share.
        /// </summary>
        /// <returns>The root directory on disk where injections are stored physically in the file system.</returns>
        /// <exception cref="NotSupportedException">If fileaccess is disabled or data vault is an external protocol one for example</exception>
        /// <exception cref="CommunicationFailedException">If the communication with the server fails</exception>
        /// <exception cref="DriveNotFoundException">The server states a drive his raw file folders are located.
        /// But the service does not see any drive at any position in the local file system.</exception>
        public string GetRawServerFolderPath()
        {
            return DataSourceAdapter.GetRawServerFolderPath();
        }

        /// <summary>
        /// Provides the space left on the drive, given in the path of <see cref="DataSource.GetRawServerFolderPath"/>
        /// </summary>
        /// <returns>Space left in bytes.</returns>
        /// <exception cref="NotSupportedException">If fileaccess is disabled or path is not supported</exception>
        /// <exception cref="CommunicationFailedException">If the communication with the server fails</exception>
        /// <exception cref="DriveNotFoundException">The server states a drive his raw file folders are located.
        /// But the service does not see any drive at any position in the local file system.</exception>
        public long GetAvailableRawFileDriveSpace()
        {
            return DataSourceAdapter.GetAvailableRawFileDriveSpace();
        }

        /// <summary>
        /// A flag which indicates whether item auditrails are enabled for that data source.
        /// </summary>
        /// <exception cref="ObjectDisposedException">The data source has been disposed.</exception>
        public bool ItemAuditTrailEnabled
        {
            get
            {
                // Settings that aren't Chromeleon 7 settings, for example legacy ones, report this
                // flag as false.
                var settings = EffectiveSettings as Chromeleon7DataVaultSettings;
                if (settings == null)
                {
                    return false;
                }
                return settings.ItemAuditTrailEnabled;
            }
        }

        /// <summary>
        /// A flag which indicates whether versioning is enabled for that data source.
        /// </summary>
        /// <exception cref="ObjectDisposedException">The data source has been disposed.</exception>
        public bool VersioningEnabled
        {
            get
            {
                var settings = EffectiveSettings as Chromeleon7DataVaultSettings;
                if (settings == null)
                {
                    return false;
                }
                return settings.VersioningEnabled;
            }
        }

        /// <summary>
        /// The schema version number.
        /// </summary>
        /// <value>The schema version number.</value>
        /// <exception cref="ObjectDisposedException">The data source has been disposed.</exception>
        public Version PresentSchemaVersion
        {
            get
            {
                return DataSourceAdapter.PresentSchemaVersion;
            }
        }

        /// <summary>
        /// The recent supported schema version.
        /// </summary>
        /// <value>The recent schema version.</value>
        /// <exception cref="ObjectDisposedException">The data source has been disposed.</exception>
        public Version RecentSchemaVersion
        {
            get
            {
                return DataSourceAdapter.RecentSchemaVersion;
            }
        }

        /// <summary>
        /// Returns whether the schema can be updated.
        /// </summary>
        public bool CanUpdateSchema()
        {
            return DataSourceAdapter.CanUpdateSchema();
        }

        /// <summary>
        /// All the information about custom fields for this data source. This
        /// information includes all the field names, their types, as well as
        /// supporting information about the fields such as the set of enumeration
        /// values and their display format.
        /// </summary>
        /// <exception cref="ObjectDisposedException">The data source has been disposed.</exception>
        public ICustomFieldCollection GlobalCustomFields
        {
            get
            {
                return Data.GlobalCustomFields;
            }
        }

        /// <summary>
        /// The user level of the current data source or legacy data vault connection.
        /// </summary>
        /// <value>The user level of data source or legacy data vault connection.</value>
        /// <exception cref="ObjectDisposedException">The data source has been disposed.</exception>
        public DataSourceUserLevel UserLevel
        {
            get { return ConnectionParameters.UserLevel; }
        }

        /// <summary>
        /// Unmounts the current data source and removes the mounting information from the host root folder.
        /// </summary>
        /// <param name="keepMountInfo">Whether to keep the mount info with the datasource</param>
        /// <exception cref="ObjectDisposedException">The data source has been disposed.</exception>
        /// <exception cref="InvalidOperationException">Transaction is set. Use TransactionScope in order to implicitly set the transaction. <c>Parent</c> is not set</exception>
        /// <exception cref="ConnectionErrorException">The connection to the localhost does not succeed. The service might be down or not installed.</exception>
        /// <exception cref="ArgumentException">The data source is of type 'Legacy'.</exception>
        /// <exception cref="MountInfoException">The Mounting Information cannot be cleared and persisted.</exception>
        public void Unmount(bool keepMountInfo = false)
        {
            if (Parent == null)
            {
                throw new InvalidOperationException("Parent");
            }

            if (Type != DataSourceType.Chromeleon7DataVault)
            {
                throw new ArgumentException(ErrorMessages.CannotMountOrUnmountLegacyDataVault);
            }

            // Unmounting acts on the server outside the item transaction model. An ambient
            // transaction, or a transaction on this item or its parent, would leave the local tree
            // and the server out of step.
            if (Transaction.Current != null || Transaction != null || Parent.Transaction != null)
            {
                throw new InvalidOperationException(ErrorMessages.DataSourceOperationsMustNotHaveTransaction);
            }

            // A pending transaction on any loaded child blocks the operation as well, since the
            // children are detached along with this node.
            foreach (var dataItem in ((IParentItemInternal)this).GetLoadedChildrenRecursively())
            {
                if (dataItem.Transaction != null)
                {
                    throw new InvalidOperationException(ErrorMessages.DataSourceOperationsMustNotHaveTransaction);
                }
            }

            MountInfoException mountInfoException = null;

            // Clearing the mount info runs in its own new transaction and must not stop the
            // unmount. Its failure is held back and rethrown only after the data source has been
            // fully detached.
            if (!keepMountInfo)
            {
                try
                {
                    using (var tx = new TransactionScope(TransactionScopeOption.RequiresNew, TimeSpan.MaxValue))
                    {
                        // Remove it from mount info in the root
                        SetMountingDataVaultServer(string.Empty, Guid.Empty);
                        tx.Complete();
                    }
                }
                catch (Exception exception)
                {
                    mountInfoException = new MountInfoException(ErrorMessages.RemoveMountInfoFailed, exception, Parent.Name, Parent.Id);
                }
            }

            var dataStore = Parent as DataSourceHost;
            var adapter = dataStore.DataSourceHostAdapter;

            var info = new DataItemInfo(Id, CopiedId, ItemTypeId.DataSource, Name, Parent.Id, RelativeIdInternal);
            adapter.UnmountDataSource(info);

            var childCollections = (ChildCollection)Parent.Children;

            var list = childCollections.GetList(GetType(), ParentChildRelationType.DefaultXmlChild);

            // The index is read before removal so that the ItemDeleted notification can report
            // where the item was.
            var oldIndex = list.IndexOf(this);

            childCollections.RemoveInternal(this);
            // The parent link is cleared after the child-collection removal. After this point
            // Parent is null, and the host adapter was captured earlier for that reason.
            ParentInternal = null;

            list.OnListChanged(new ListChangedEventArgs(ListChangedType.ItemDeleted, oldIndex));

            // Free the adapter
            FreeAdapter();

            if (mountInfoException != null)
            {
                throw mountInfoException;
            }
        }

        /// <summary>
        /// Sets the connection parameters of a datasource. This will dismount the datasource
        /// and then remount with the new parameters. Make sure to properly configure
        /// the connection parameters before calling this (e.g. request a long life token).
        /// </summary>
        /// <param name="connectionParameters">The updated connections paramaters.</param>
        /// <exception cref="ObjectDisposedException">The data source has been disposed.</exception>
        /// <exception cref="InvalidOperationException">Transaction is set. Use TransactionScope in order to implicitly set the transaction.<c>Parent</c> is not set</exception>
        /// <exception cref="ConnectionErrorException">The connection to the localhost does not succeed. The service might be down or not installed.</exception>
        /// <exception cref="ArgumentException">The data source is of type 'Legacy'.</exception>
        public void SetConnectionParameters(DataVaultConnectionParameters connectionParameters)
        {
            if (connectionParameters == null)
            {
                throw new ArgumentNullException("connectionParameters");
            }

            if (Parent == null)
            {
                throw new InvalidOperationException("Parent");
            }

            if (Type != DataSourceType.Chromeleon7DataVault)
            {
                throw new ArgumentException(ErrorMessages.CannotChangeConnParamLegacyDataVault);
            }

            if (Transaction.Current != null || Transaction != null || Parent.Transaction != null)
            {
                throw new InvalidOperationException(ErrorMessages.DataSourceOperationsMustNotHaveTransaction);
            }

            if (!(connectionParameters is Chromeleon7DataVaultConnectionParameters chromeleon7DataVaultConnectionParameters))
            {
                throw new ArgumentException();
            }

            // The user level can't be changed through reconfiguration, because it decides what the
            // client may do, for example IsRemoteAccess.
            if (connectionParameters.UserLevel != ConnectionParameters.UserLevel)
            {
                throw new InvalidOperationException(ErrorMessages.CannotChangeDataVaultUserLevel);
            }

            // At most one controller vault is allowed per host. This data source is left out of
            // the check so that it can be reconfigured while staying a controller vault.
            if (chromeleon7DataVaultConnectionParameters.IsControllerVault && Host.DataSources.Any<IDataSource>(dataSource => dataSource.Id != Id && dataSource.IsControllerVault))
            {
                throw new InvalidOperationException(ErrorMessages.MoreThanOneControllerVault);
            }

            foreach (var dataItem in ((IParentItemInternal)this).GetLoadedChildrenRecursively())
            {
                if (dataItem.Transaction != null)
                {
                    throw new InvalidOperationException(ErrorMessages.DataSourceOperationsMustNotHaveTransaction);
                }
            }

            var dataStore = Parent as DataSourceHost;
            var adapter = dataStore.DataSourceHostAdapter;

            var info = new DataItemInfo(Id, CopiedId, ItemTypeId.DataSource, Name, Parent.Id, RelativeIdInternal);

            // Older hosts have no reconfigure call, so the vault is unmounted and mounted again
            // with the new parameters. If mounting fails, the vault stays unmounted.
            if (dataStore.CurrentTypeVersion >= DataSourceHost.TypeVersionWithReconfigureDataVault)
            {
                adapter.ReconfigureDataSource(info, connectionParameters);
            }
            else
            {
                // Unmount and remount it with the new connection parameters
                adapter.UnmountDataSource(info);

                adapter.MountDataSource(info, connectionParameters);
            }

            // The cache is replaced with a clone without subscribing
            // ConnectionParametersPropertyChanged. Edits to this clone are therefore not caught,
            // unlike clones made in the constructor or the getter.
            m_ConnectionParameters = connectionParameters.Clone() as DataVaultConnectionParameters;
            m_IsControllerVault = null;
        }

        /// <summary>
        /// Determines if this DataSource is a controller vault.
        /// </summary>
        public bool IsControllerVault
        {
            get
            {
                // The result is computed once and cached until DisposeDataForReload or
                // SetConnectionParameters resets it. The
                // host is asked only when no parameters are cached and the cache isn't in setup.
                // Otherwise, or when the host call fails, the flag comes from the connection
                // parameters.
                if (!m_IsControllerVault.HasValue)
                {
                    bool success = false;
                    bool status = false;

                    if (m_ConnectionParameters == null && !Cache.IsSetupInternal)
                    {
                        var dataStore = Parent as DataSourceHost;
                        status = dataStore.DataSourceHostAdapter.TryGetIsControllerVault(this, out success);
                    }

                    if (!status)
                    {
                        if (ConnectionParameters is Chromeleon7DataVaultConnectionParameters chromeleon7DataVaultConnectionParameters)
                        {
                            success = chromeleon7DataVaultConnectionParameters.IsControllerVault;
                        }
                    }

                    // If neither source gives an answer, false is cached.
                    m_IsControllerVault = success;
                }

                return m_IsControllerVault.Value;
            }
        }

        /// <summary>
        /// Determines if this DataSource is multi-user vault. Includes both controller user vaults and regular multi-user vaults.
        /// </summary>
        public bool IsMultiUserVault
        {
            get
            {
                if (!m_IsMultiUserVault.HasValue)
                {
                    // This value is computed once and never reset, unlike m_IsControllerVault.
                    m_IsMultiUserVault = IDataSourceExtensions.IsMultiUserVault(this);
                }

                return m_IsMultiUserVault.GetValueOrDefault();
            }
        }

        /// <summary>
        /// Determines if this data source is load-balanced
        /// </summary>
        public bool IsLoadBalanced
        {
            get
            {
                var connectionParameters = ConnectionParameters as Chromeleon7DataVaultConnectionParameters;

                // A data source counts as load-balanced only with two or more file servers. One
                // server, or non-Chromeleon 7 parameters, give false.
                return connectionParameters != null && connectionParameters.FileServers.Count > 1;
            }
        }

        /// <summary>
        /// Returns the organisation unit of the data source.
        /// </summary>
        /// <remarks>
        /// For Chromeleon 7 data sources this returns the organisation unit of the connection parameters, otherwise an empty string is returned.
        /// </remarks>
        public string OrgUnit
        {
            get
            {
                var connectionParameters = ConnectionParameters as Chromeleon7DataVaultConnectionParameters;
                return connectionParameters != null ? connectionParameters.OrgUnit : string.Empty;
            }
        }

        /// <summary>
        /// Reserves a file path for mass spectrometry files of this data source.
        /// </summary>
        /// <param name="fileId">The returned unique id which can be used for file info, file deletion etc.</param>
        /// <param name="absolutePath">The returned absolute path where to store the files.</param>
        public void ReserveMSFilePath(out string fileId, out string absolutePath)
        {
            var adapter = DataSourceAdapter;
            adapter.ReserveFilePath(out fileId, out absolutePath);
        }

        #endregion

        #region IFolder

        /// <inheritdoc/>
        public IProcedureList Procedures
        {
            get { return Children.Procedures; }
        }

        #endregion

        #region Privates

        /// <summary>
        /// Determines if the connection to the remote server has been established.
        /// </summary>
        public bool Connected
        {
            get
            {
                return m_DataSourceAdapter != null && m_DataSourceAdapter.Connected;
            }
        }

        /// <summary>
        /// This method will set the downtime settings for this particular DataSourceInstance
        /// </summary>
        /// <param name="unavailability">The effective unavailability, including any set holidays and workshifts</param>
        /// <exception cref="ObjectDisposedException">The data source has been disposed.</exception>
        /// <exception cref="ConnectionErrorException">The connection failed.</exception>
        public void SetUnavailability(UnavailabilitySchedule unavailability)
        {
            // In order to set the correct unavailability schedule, we need to know the ID of everything, and which parent we are in.
            var info = new DataItemInfo(Id, CopiedId, ItemTypeId.DataSource, Name, Parent.Id, RelativeIdInternal);

            // Reach out to the appropriate host to create the correct adapter
            var dataStore = Parent as DataSourceHost;
            var dataSourceHostAdapter = dataStore.DataSourceHostAdapter;

            // Downtime schedules need a host at TypeVersionWithUnavailability or later. Older
            // hosts get ActionNotSupportedException.
            if (dataStore.CurrentTypeVersion >= DataSourceHost.TypeVersionWithUnavailability)
            {
                // The item is marked changed before the server call so that the audit entry added
                // afterwards is filed under the DataVaultSetting category.
                SetChanged(ItemPropertyCategories.DataVaultSetting);
                dataSourceHostAdapter.SetUnavailability(info, ConnectionParameters, unavailability);
                AddAuditTrailEntry(ItemOperation.Update, Resources.DowntimeSettingsChanged);
            }
            else
            {
                throw new ActionNotSupportedException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotGetUnvailabilityOfThisVersionOfServer, dataStore.CurrentTypeVersion, DataSourceHost.TypeVersionWithUnavailability));
            }
        }


        /// <summary>
        /// This method will get the downtime settings for this DataSource
        /// </summary>
        /// <returns>The unavailability schedule</returns>
        /// <exception cref="ObjectDisposedException">The data source has been disposed.</exception>
        /// <exception cref="ConnectionErrorException">The connection to the localhost does not succeed. The service might be down or not installed.</exception>
        public UnavailabilitySchedule GetUnavailability()
        {
            // In order to get the correct unavailability schedule, we need to know the ID of everything, and which parent we are in.
            var info = new DataItemInfo(Id, CopiedId, ItemTypeId.DataSource, Name, Parent.Id, RelativeIdInternal);

            // Reach out to the appropriate host to create the correct adapter
            var dataStore = Parent as DataSourceHost;
            var dataSourceHostAdapter = dataStore.DataSourceHostAdapter;

            if (dataStore.CurrentTypeVersion >= DataSourceHost.TypeVersionWithUnavailability)
            {
                return dataSourceHostAdapter.GetUnavailability(info, ConnectionParameters);
            }
            throw new ActionNotSupportedException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.CannotGetUnvailabilityOfThisVersionOfServer, dataStore.CurrentTypeVersion, DataSourceHost.TypeVersionWithUnavailability));
        }

        /// <summary>
        /// Determines if the Data Source - and the underlying Database - is currently considered online.
        /// </summary>
        /// <returns>True for yes, False for no.</returns>
        public bool GetOnlineStatus()
        {
            return DataSourceAdapter.GetOnlineStatus();
        }

        /// <summary>
        /// Gets or sets a value indicating whether this data source item is locked.
        /// </summary>
        /// <value>
        /// <c>true</c> if locked, otherwise <c>false</c>.
        /// </value>
        /// <exception cref="ObjectDisposedException">The data source has been disposed.</exception>
        public override bool Locked
        {
            get
            {
                return base.Locked;
            }
            set
            {
                SetChanged(ItemPropertyCategories.Locked);
                Data.Locked = value;
                OnPropertyChanged("Locked");
            }
        }


        void IManageableDataSource.UpdateSchema(ConnectionManager connectionManager)
        {
            // Anyone in an access group, or holding the CreateDataVault privilege, may update the
            // schema.
            if (!AccessCheck.HasAccess(this) && !LogonData.HasPrivilege("CreateDataVault"))
            {
                throw new NotInAnyAccessGroupException();
            }

            if (Transaction.Current != null || Transaction != null || Parent.Transaction != null)
            {
                throw new InvalidOperationException(ErrorMessages.DataSourceOperationsMustNotHaveTransaction);
            }

            var connectionParameters = ConnectionParameters as Chromeleon7DataVaultConnectionParameters;
            if (connectionParameters == null)
            {
                throw new InvalidOperationException();
            }

            // Schema updates are refused when a schema name is configured. Oracle providers get
            // their own message.
            if (!string.IsNullOrEmpty(connectionParameters.SchemaName))
            {
                string message;
                if (connectionParameters.AdoProvider == "Oracle.ManagedDataAccess.Client" || connectionParameters.AdoProvider == "Oracle.DataAccess.Client")
                {
                    message = ErrorMessages.SchemaUpdateWithSchemaNameNotSupportedOnOracle;
                }
                else
                {
                    message = ErrorMessages.SchemaUpdateWithSchemaNameNotSupported;
                }

                throw new InvalidOperationException(message);
            }

            // The version is read before and after the update for the audit-trail comment.
            // Example: upgrading from 7.2 to 7.3 writes both numbers into DatabaseSchemaUpdated.
            var fromVersion = PresentSchemaVersion;
            DataSourceAdapter.UpdateSchema(connectionManager);

            var toVersion = PresentSchemaVersion;

            // Publish changed DataVaultInfo after schema update.
            DataSourceAdapter.DataSourceService.PublishDiscoveryInfo();

            // The update changes the server's transaction counter, so the local numbers are read
            // again before the transaction below.
            InitializeLastTransactionNumber();

            // Locked updates the transaction time stamp which triggers a query and guarantees that all data (including QC status) is up to date
            // before the connection is closed
            using (var ts = new TransactionScope(TransactionScopeOption.Required, TimeSpan.MaxValue))
            {
                var message = string.Format(CultureInfo.CurrentCulture, Mivotor.Chromeleon.Data.Properties.Resources.DatabaseSchemaUpdated, fromVersion, toVersion);
                // Assigning Locked to itself changes nothing, but it marks the item changed. That
                // produces a committed transaction which carries the schema-update comment.
                Locked = Locked;
                TransactionHelper.SetTransactionComment(Transaction.Current, message);
                ts.Complete();
            }
        }


        string IManageableDataSource.GetSafeConnectionString()
        {
            if (!(DataSourceAdapter is DbConnectionAdapter connectionAdapter))
            {
                throw new InvalidOperationException();
            }

            return connectionAdapter.GetSafeConnectionString();
        }


        /// <summary>
        /// The data source adapter.
        /// </summary>
        /// <exception cref="ObjectDisposedException">The data source has been disposed.</exception>
        internal IDataSourceAdapter DataSourceAdapter
        {
            get
            {
                RecentlyAccessed = true;
                // The adapter is created on first use and recreated after FreeAdapter. The
                // connected handler is attached each time, and FreeAdapter detaches it.
                if (m_DataSourceAdapter == null)
                {
                    var parent = Parent as DataSourceHost;
                    var adapter = parent.DataSourceHostAdapter;

                    var info = new DataItemInfo(Id, CopiedId, ItemTypeId.DataSource, Name, Parent.Id, RelativeIdInternal);
                    m_DataSourceAdapter = adapter.CreateChildAdapter(info) as IDataSourceAdapter;
                    if (m_DataSourceAdapter == null)
                    {
                        throw new InvalidOperationException();
                    }

                    // Transaction numbers can only be read from a connected adapter. If it isn't
                    // connected yet, DataSourceConnected initializes them later.
                    if (m_DataSourceAdapter.Connected)
                    {
                        InitializeLastTransactionNumber();
                    }

                    m_DataSourceAdapter.DataSourceConnected += DataSourceConnected;
                }

                return m_DataSourceAdapter;
            }
        }

        /// <summary>
        /// Determines whether the data source adapter has been created.
        /// </summary>
        internal bool DataSourceAdapterExists
        {
            get
            {
                return m_DataSourceAdapter != null;
            }
        }

        /// <summary>
        /// Gets or sets the last transaction number of the data source that was performed within
        /// the current application (lokal or remote).
        /// </summary>
        internal long LastDataSourceTransactionNumber
        {
            get { return m_LastDataSourceTransactionNumber; }
            set { m_LastDataSourceTransactionNumber = value; }
        }

        internal void FreeAdapter()
        {
            if (m_DataSourceAdapter != null)
            {
                // The handler is detached before the cache frees the adapter, so a late connect
                // event can't reach this freed data source.
                m_DataSourceAdapter.DataSourceConnected -= DataSourceConnected;

                Cache.FreeAdapter(Id);
                m_DataSourceAdapter = null;
            }
        }

        /// <summary>
        /// Creates the schema of an empty database.
        /// </summary>
        internal void CreateSchema()
        {
            // This expects the adapter to be a DbConnectionAdapter that already exists. Nothing
            // here creates it.
            var connectionAdapter = m_DataSourceAdapter as DbConnectionAdapter;
            connectionAdapter.CreateSchema();
        }

        /// <summary>
        /// Gets the mounting data vault info
        /// </summary>
        internal DataVaultMountInfo MountingDataVaultServer
        {
            get
            {
                return Data.ExtensibleDataSourceData.MountInfo;
            }
        }

        /// <summary>
        /// Sets the mounting data vault info.
        /// </summary>
        internal void SetMountingDataVaultServer(string name, Guid id, bool silentUpdate = false)
        {
            // With a silent update the change is filed under MountInfoForParentFolder, not
            // MountInfo, so GetUpdateAuditTrailEntryDescription writes no mount or dismount
            // message.
            ItemPropertyCategories propertyCategories = silentUpdate ? ItemPropertyCategories.MountInfoForParentFolder : ItemPropertyCategories.MountInfo;
            SetChanged(propertyCategories);
            var mountInformation = new DataVaultMountInfo(name, id);
            Data.ExtensibleDataSourceData.MountInfo = mountInformation;
            OnPropertyChanged("MountingDataVaultServer");
        }

        #endregion

        #region DataItem Overrides

        /// <inheritdoc/>
        protected override DataSourceData NewData()
        {
            return new DataSourceData(this);
        }

        /// <inheritdoc/>
        protected override void CreateData()
        {
            Data = NewData();
            InitDataAfterNew();
        }

        /// <inheritdoc/>
        protected override bool CanPreFetchData
        {
            get { return false; }
        }

        /// <inheritdoc/>
        protected override void InitDataAfterLoadOrCreate()
        {
            base.InitDataAfterLoadOrCreate();
            RegisterComplexPropertyEvents();
        }

        /// <inheritdoc/>
        internal override void DisposeData()
        {
            base.DisposeData();
            FreeAdapter();

            if (m_ConnectionParameters != null)
            {
                m_ConnectionParameters.PropertyChanged -= ConnectionParametersPropertyChanged;
            }
            m_ConnectionParameters = null;
        }

        /// <inheritdoc/>
        internal override void DisposeDataForReload()
        {
            // Unlike DisposeData, a reload keeps the adapter and its connection, and only resets
            // the cached parameters and the controller flag.
            base.DisposeData();

            if (m_ConnectionParameters != null)
            {
                m_ConnectionParameters.PropertyChanged -= ConnectionParametersPropertyChanged;
            }

            m_ConnectionParameters = null;

            m_IsControllerVault = null;
        }

        protected override void ReloadImplementation(ItemReloadOptions options)
        {
            base.ReloadImplementation(options);

            // A reload clears any communication error recorded by the locking component for this
            // item.
            LockingComponent.ResetCommunicationError(this);
        }

        /// <inheritdoc/>
        protected override void LoadChildren()
        {
            // Reading Data makes sure the item data is loaded before the children are.
            var t = Data;
            base.LoadChildren();
        }

        /// <inheritdoc/>
        internal override IConnectionAdapter ConnectionAdapter
        {
            get { return DataSourceAdapter; }
        }

        /// <summary>
        /// The data vault's URL: its name below its host's (chrom://host/vault); an older version
        /// keeps the host's transaction query. Null while the vault has no host.
        /// </summary>
        public override Uri Url
        {
            get
            {
                Uri hostUrl = Parent == null ? null : Parent.Url;
                if (hostUrl == null)
                {
                    return null;
                }

                var builder = new UriBuilder(hostUrl);
                builder.Path = builder.Path.TrimEnd('/') + "/" + Path;
                return builder.Uri;
            }
        }

        /// <inheritdoc/>
        internal override string Path
        {
            get { return EscapedName; }
        }

        /// <inheritdoc/>
        internal override Uri OldUrl
        {
            get
            {
                IParentItem parent;
                if (OldParentIsValid)
                {
                    parent = OldParent;
                }
                else
                {
                    // no move - so old and new parents are the same
                    // to avoid loading old parent if data is not loaded, we use the current parent
                    parent = Parent;
                }

                // With no parent, the old URL is built under the cache's root item.
                if (parent == null)
                {
                    return new Uri(ItemCache.RootItem.Url, OldEscapedName);
                }

                return new Uri((parent as DataItem).OldUrl, OldEscapedName);
            }
        }

        /// <inheritdoc/>
        internal override string OldPath
        {
            get { return OldEscapedName; }
        }

        /// <summary>The name the data source had when it was loaded or last saved, escaped for a URL.</summary>
        private string OldEscapedName
        {
            get { return Uri.EscapeDataString(OldName); }
        }

        /// <inheritdoc/>
        internal override DataSource DataSourceInternal
        {
            get { return this; }
        }

        /// <inheritdoc/>
        protected override void CheckSetChangedAccess()
        {
            if (!AccessCheck.HasAccess(this) && !LogonData.HasPrivilege("CreateDataVault"))
            {
                throw new NotInAnyAccessGroupException();
            }
        }

        /// <summary>
        /// Gets a value indicating whether the item is locked.
        /// </summary>
        /// <value>
        /// <c>true</c> if locked, otherwise <c>false</c>.
        /// </value>
        protected override bool GetLocked()
        {
            return Data.Locked;
        }

        /// <inheritdoc/>
        protected override bool IsPersistent
        {
            get
            {
                return true;
            }
        }

        /// <inheritdoc/>
        internal override void CommitStatus()
        {
            // Discovery info is published only when access control changed and the host supports
            // published vault info.
            if (AccessControlChanged && Parent != null && Parent.CurrentTypeVersion >= DataSourceHost.TypeVersionWithPublishedDataVaultInfo)
            {
                DataSourceAdapter.DataSourceService.PublishDiscoveryInfo();
            }

            base.CommitStatus();
        }

        /// <summary>
        /// Does additional work to commit a data source, which includes events for distributed discovery.
        /// 
        /// This is required due to how the CommitDataItem function works. If we have a custom formula, we are changing properties
        /// of Procedures and SequenceDefinitions (of an unloaded parent). But the only thing which is saved is the DataSources, and their
        /// Children. Therefore, instead of looking for the Procedures, we need to look to our DataItem Children - which are loaded - for any
        /// handling of the distributed discovery event.
        /// </summary>
        /// <param name="items">The data item which has changed so far.</param>
        internal void CommitDataSourceStatus(IEnumerable<DataItem> items)
        {
            bool distributedDiscoveryRequired = false;
            foreach (var item in items)
            {
                // A procedure counts if it is now under a data source or was before, so that moves
                // both into and out of a data source trigger discovery. A sequence definition
                // counts only when it sits directly under a procedure inside a data source.
                if (item is IProcedure && (item.Parent is IDataSource || (item.OldParentIsValid && item.OldParent is IDataSource)))
                {
                    distributedDiscoveryRequired = true;
                    break;
                }
                if (item is ISequenceDefinition && item.Parent is IProcedure && item.Parent.Parent is IDataSource)
                {
                    distributedDiscoveryRequired = true;
                    break;
                }
            }

            if (distributedDiscoveryRequired && Parent != null && Parent.CurrentTypeVersion >= DataSourceHost.TypeVersionWithPublishedDataVaultInfo)
            {
                DataSourceAdapter.DataSourceService.PublishDiscoveryInfo();
            }
        }

        /// <inheritdoc/>
        internal override void OnCommitted()
        {
            base.OnCommitted();
            // After a commit the adapter's copy is synced again with the configured settings. This
            // is what lets the next audit-trail comparison start from equal values.
            DataSourceAdapter.Settings = ConfiguredSettings.Clone() as DataVaultSettings;
        }

        /// <inheritdoc/>
        internal override DataItem CopyItemNoVersions(IParentItem parent, string name, Predicate<IDataItem> copyChild, CopyProgressCallback progressCallback, CopyAborted copyAborted)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc/>
        protected override IDataItem CopyVersion(Guid id, IParentItem parent, string name, IDataItemVersionInfo versionInfo)
        {
            throw new NotSupportedException("Copying a data vault is not supported.");
        }

        /// <inheritdoc/>
        protected override IDataItem CopyVersion(long versionTransactionNumber, IParentItem parent)
        {
            throw new NotSupportedException("Copying a data vault is not supported.");
        }

        /// <inheritdoc/>
        protected override ISequence SequenceInternal
        {
            get { return null; }
        }

        /// <inheritdoc/>
        protected override string GetUpdateAuditTrailEntryDescription(ItemPropertyCategories categories)
        {
            // Mount info and data vault settings are described separately below
            ItemPropertyCategories updatedCategories = categories & ~(ItemPropertyCategories.MountInfo | ItemPropertyCategories.DataVaultSetting);
            string message = base.GetUpdateAuditTrailEntryDescription(updatedCategories);

            string mountMessage = null;
            if ((categories & ItemPropertyCategories.MountInfo) != 0)
            {
                string serverName = MountingDataVaultServer.ServerName;
                if (string.IsNullOrEmpty(serverName))
                {
                    //Turn unmounted
                    mountMessage = Resources.DataVaultDismounted;
                }
                else
                {
                    mountMessage = string.Format(CultureInfo.CurrentCulture, Resources.DataVaultMounted, serverName);
                }
            }

            string versioningMessage = null;
            string commentRequiredMessage = null;
            if ((categories & ItemPropertyCategories.DataVaultSetting) != 0)
            {
                // ConfiguredSettings holds the newly set value and EffectiveSettings still holds
                // the adapter's copy from before the commit. So "original" here is the pending
                // value and "new" is the old one, which is why the messages look reversed.
                var originalSetting = ConfiguredSettings as Chromeleon7DataVaultSettings;
                var newSetting = EffectiveSettings as Chromeleon7DataVaultSettings;
                // Versioning enabled/disabled
                if (originalSetting.VersioningEnabled && !newSetting.VersioningEnabled)
                {
                    versioningMessage = Resources.VersioningOn;
                }
                if (!originalSetting.VersioningEnabled && newSetting.VersioningEnabled)
                {
                    versioningMessage = Resources.VersioningOff;
                }

                if (originalSetting.PrivilegedActionsEnabled && !newSetting.PrivilegedActionsEnabled)
                {
                    // When the user management server has no "Privileged Actions" feature, the
                    // same flag is reported with the older comment-required wording.
                    commentRequiredMessage = IsFeatureSupportedByServer("Privileged Actions")
                        ? Resources.PrivilegedActionsEnabled
                        : Resources.CommentRequiredOn;
                }

                if (!originalSetting.PrivilegedActionsEnabled && newSetting.PrivilegedActionsEnabled)
                {
                    commentRequiredMessage = IsFeatureSupportedByServer("Privileged Actions")
                        ? Resources.PrivilegedActionsDisabled
                        : Resources.CommentRequiredOff;
                }
            }

            if (!string.IsNullOrEmpty(mountMessage))
            {
                if (!string.IsNullOrEmpty(message))
                {
                    message = string.Format(CultureInfo.CurrentCulture, Resources.DataAuditTrailMessageConcat, message, mountMessage);
                }
                else
                {
                    message = mountMessage;
                }
            }

            if (!string.IsNullOrEmpty(versioningMessage))
            {
                if (!string.IsNullOrEmpty(message))
                {
                    message = string.Format(CultureInfo.CurrentCulture, Resources.DataAuditTrailMessageConcat, message, versioningMessage);
                }
                else
                {
                    message = versioningMessage;
                }
            }

            if (!string.IsNullOrEmpty(commentRequiredMessage))
            {
                if (!string.IsNullOrEmpty(message))
                {
                    message = string.Format(CultureInfo.CurrentCulture, Resources.DataAuditTrailMessageConcat, message, commentRequiredMessage);
                }
                else
                {
                    message = commentRequiredMessage;
                }
            }

            return message;
        }

        private static bool IsFeatureSupportedByServer(string featureId)
        {
            bool ret = true;
            // In unit tests the user management server isn't asked, and every feature counts as
            // supported.
            if (!ItemCache.Current.IsUnitTestInternal)
            {
                ret = LogonData.IsFeatureSupportedByUserManagementServer(featureId);
            }

            return ret;
        }

        /// <inheritdoc/>
        protected override DetailsPair CreateAuditTrailDetails()
        {
            // The check is for equality, not a flag test. Details are skipped only when mount info
            // is the sole change, and any other change together with it still produces details.
            if (ItemStatus.ChangedPropertiesCategories == ItemPropertyCategories.MountInfo)
            {
                // We will not add details to audit trail when the servername with data vault got changed.
                return null;
            }

            var details = new DetailsPair
            {
                OriginalVersion = FormattedExportUtils.GetFormattedExport(this, true),
                ChangedVersion = FormattedExportUtils.GetFormattedExport(this, false)
            };
            return details;
        }

        /// <inheritdoc/>
        protected override void KeepOriginalData()
        {
            base.KeepOriginalData();

            Data.OriginalData = FormattedExportUtils.GetFormattedDataVaultDataExport(this);
        }

        #endregion

        internal override ItemPropertyCategories GetNestedPropertyCategory(string changedProperty, object innerObject,
                                                                            EventArgs innerArgs)
        {
            // Only these three settings flags map to the DataVaultSetting category, which the
            // audit trail describes separately. Other settings changes use the base category.
            if (changedProperty == ConfiguredSettingsProperty)
            {
                var e = innerArgs as PropertyChangedEventArgs;
                if (e != null)
                {
                    if (e.PropertyName == "ItemAuditTrailEnabled" ||
                        e.PropertyName == "VersioningEnabled" ||
                        e.PropertyName == "PrivilegedActionsEnabled")
                    {
                        return ItemPropertyCategories.DataVaultSetting;
                    }
                }
            }

            return base.GetNestedPropertyCategory(changedProperty, innerObject, innerArgs);
        }

        #region SqlQueryable

        IEnumerable<ISqlQueryProperty> ISupportDataBaseQuery.GetProperties(QueryableType type) //of this datasource
        {
            var queryable = ConnectionAdapter as ISupportDataBaseQuery;
            if (queryable != null)
            {
                return queryable.GetProperties(type);
            }

            return new List<SqlQueryProperty>();
        }

        IEnumerable<ICustomFieldInfo> ISupportDataBaseQuery.GetCustomFieldInfos(QueryableType type) //of this datasource
        {
            IEnumerable<ICustomFieldInfo> result = new List<ICustomFieldInfo>();
            var queryable = ConnectionAdapter as ISupportDataBaseQuery;
            if (queryable != null)
            {
                result = queryable.GetCustomFieldInfos(type);
            }
            return result;
        }

        IEnumerable<KeyValuePair<string, ValueTypeId>> ISupportDataBaseQuery.GetCustomFields(QueryableType type)
        {
            IEnumerable<KeyValuePair<string, ValueTypeId>> result = new List<KeyValuePair<string, ValueTypeId>>();
            var queryable = ConnectionAdapter as ISupportDataBaseQuery;
            if (queryable != null)
            {
                result = queryable.GetCustomFields(type);
            }
            return result;
        }

        IEnumerable<ICustomFieldValueInfo> ISupportDataBaseQuery.GetCustomFieldValueInfos(QueryableType type, string shortName, ValueTypeId dataType)
        {
            IEnumerable<ICustomFieldValueInfo> result = new List<ICustomFieldValueInfo>();
            var queryable = ConnectionAdapter as ISupportDataBaseQuery;
            if (queryable != null)
            {
                result = queryable.GetCustomFieldValueInfos(type, shortName, dataType);
            }
            return result;
        }

        IEnumerable<Object> ISupportDataBaseQuery.GetPropertyValues(ISqlQueryProperty property, QueryableType type, bool distinct)
        {
            var queryable = ConnectionAdapter as ISupportDataBaseQuery;
            // Values are fetched only for a property that the adapter knows for this type. An
            // unknown property gives an empty array instead of reaching the query.
            if (queryable != null && queryable.GetProperty(property.Identifier, type) != null)
            {
                return queryable.GetPropertyValues(property, type, distinct);
            }

            return new Object[0];
        }

        ISqlQueryProperty ISupportDataBaseQuery.GetProperty(string propertyId, QueryableType type) //of this datasource
        {
            var queryable = ConnectionAdapter as ISupportDataBaseQuery;
            if (queryable != null)
            {
                return queryable.GetProperty(propertyId, type);
            }

            return null;
        }

        IType ISupportDataBaseQuery.GetPropertyType(string propertyId)
        {
            var queryable = ConnectionAdapter as ISupportDataBaseQuery;
            if (queryable != null)
            {
                return queryable.GetPropertyType(propertyId);
            }

            return null;
        }

        IEnumerable<IDataItem> ISupportDataBaseQuery.ExecuteQuery(IInjectionQueryDataItem dataItem)
        {
            IEnumerable<IDataItem> result = new List<IDataItem>();
            var queryClient = ConnectionAdapter as ISupportDataBaseQuery;
            if (queryClient != null)
            {
                result = queryClient.ExecuteQuery(dataItem);
            }
            return result;
        }

        ICustomField ISupportDataBaseQuery.GetCustomField(ICustomFieldInfo info)
        {
            ICustomField field = null;
            var queryable = ConnectionAdapter as ISupportDataBaseQuery;
            if (queryable != null)
            {
                field = queryable.GetCustomField(info);
            }
            return field;
        }

        ICustomField ISupportDataBaseQuery.GetCustomField(QueryableType itemType, string shortName, ValueTypeId dataType)
        {
            ICustomField field = null;
            var queryable = ConnectionAdapter as ISupportDataBaseQuery;
            if (queryable != null)
            {
                field = queryable.GetCustomField(itemType, shortName, dataType);
            }
            return field;
        }

        #endregion


        /// <summary>
        /// Called when any variable of the DataVaultConnectionParameters changes.
        /// </summary>
        private void ConnectionParametersPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any change to the cached parameter clone is refused. The handler detaches and drops
            // the cache first, so the next read of ConnectionParameters builds a fresh clone from
            // the adapter, and then it throws. Changes must go through SetConnectionParameters.
            m_ConnectionParameters.PropertyChanged -= ConnectionParametersPropertyChanged;
            m_ConnectionParameters = null;
            throw new InvalidOperationException();
        }

        private void InitializeLastTransactionNumber()
        {
            var number = DataSourceAdapter.GetLastTransactionNumber(this);
            LastTransactionNumber = number;
            LastReloadTransactionNumber = number;

            // The common transaction number never moves backwards. It is raised only when this
            // data source is ahead.
            if (LastTransactionNumber > LastCommonTransactionNumber)
            {
                LastCommonTransactionNumber = LastTransactionNumber;
            }
        }

        private void DataSourceConnected(object sender, EventArgs e)
        {
            // The numbers are initialized on connect only when they were never set: the last
            // number is still -1 or the common number is still 0.
            if (LastTransactionNumber == -1L || LastCommonTransactionNumber == 0)
            {
                InitializeLastTransactionNumber();
            }
        }

        #region ICustomFormulaSource Support
        public bool AddCustomFormula(ICustomFormula formula)
        {
            // Formula names must be unique, ignoring case. Adding "Area" when "area" exists
            // returns false and changes nothing.
            if (!Data.ExtensibleDataSourceData.CustomFormulas.Any(f => string.Equals(f.Name, formula.Name, StringComparison.OrdinalIgnoreCase)))
            {
                Data.ExtensibleDataSourceData.CustomFormulas.Add(new CustomFormula(formula));
                SetChanged();
                OnSourceChanged("add");
                return true;
            }

            return false;
        }

        public ICustomFormula GetCustomFormula(string name)
        {
            return Data.ExtensibleDataSourceData.CustomFormulas.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerable<ICustomFormula> GetCustomFormulas()
        {
            return Data.ExtensibleDataSourceData.CustomFormulas; // CustomFormula implements ICustomFormula
        }

        public bool RemoveCustomFormula(string name)
        {
            var cf = GetCustomFormula(name);
            if (cf != null)
            {
                // Every entry that matches the name, ignoring case, is removed, so any duplicates
                // go too.
                Data.ExtensibleDataSourceData.CustomFormulas.RemoveAll(f => string.Equals(f.Name, cf.Name, StringComparison.OrdinalIgnoreCase));
                SetChanged();
                OnSourceChanged("remove");
                return true;
            }

            return false;
        }

        public string SourceExtension
        {
            get { return Extension; }
        }

        public string SourceName
        {
            get { return Name; }
        }

        public bool UpdateCustomFormula(ICustomFormula formula)
        {
            var cf = GetCustomFormula(formula.Name);
            if (cf != null)
            {
                // Only the first entry that matches, ignoring case, is replaced. The new formula's
                // name spelling takes over.
                var index = Data.ExtensibleDataSourceData.CustomFormulas.FindIndex(f => string.Equals(f.Name, cf.Name, StringComparison.OrdinalIgnoreCase));
                Data.ExtensibleDataSourceData.CustomFormulas[index] = new CustomFormula(formula);
                SetChanged();
                OnSourceChanged("update");
                return true;
            }

            return false;
        }

        public event CustomFormulaSourceChangedEventHandler SourceChanged = null;
        private void OnSourceChanged(string action)
        {
            var handler = SourceChanged;
            if (handler != null)
            {
                handler(this, new CustomFormulaSourceChangedEventArgs(action));
            }
        }
        #endregion

        /// <summary>
        /// Trigger the distributed discovery update, if there are changes to DataSource type information
        /// (Custom Formulas altering the behavior of the datasource)
        /// </summary>
        public bool TriggerDiscoveryUpdate()
        {
            // False means no service is available to publish to. Note that reading
            // DataSourceAdapter creates the adapter when none exists.
            if (DataSourceAdapter == null || DataSourceAdapter.DataSourceService == null)
            {
                return false;
            }

            DataSourceAdapter.DataSourceService.PublishDiscoveryInfo();
            return true;
        }
    }
}
