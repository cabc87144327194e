/*
 * Builds the service description that announces one data vault to discovery, and publishes or
 * withdraws it. For a registered publish, it first reads the unavailability schedule through the
 * controller. It then reads the root-folder ACL, the procedure list with associated instruments,
 * the raw-file schema version and the versioning and comment settings from the vault database,
 * when database access is allowed. Whatever the database could not supply is taken from the
 * matching discovery entry. The results are held in instance fields, which CreateDiscoveryUserData
 * turns into the XML user data of a ServiceInfo, so the reads must run first. Publish and
 * Unpublish go through a lazily created DataServiceHostInfoProvider.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using Mivotor.Chromeleon.Common.DataVaultUnavailability;
using Mivotor.Chromeleon.Common.UserManagement.AccessControl;
using Mivotor.Chromeleon.Common.UserManagement.AuditTrail;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.Interfaces.Configuration;
using Mivotor.Chromeleon.Data.Server.Properties;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Common.Serialization;
using log4net;
using DataVaultTypeId = Mivotor.Chromeleon.Data.Common.ItemTypeId;
using Addressing = Mivotor.Chromeleon.Data.Common.Addressing;

namespace Mivotor.Chromeleon.Data.Server
{
  /// <summary>
  /// Keeps the last values read from the database or discovery in its fields, so an unregistered
  /// CreateDiscoveryServiceInfo call reuses whatever an earlier call left there.
  /// </summary>
  internal class DataVaultServiceInfoProvider: IDataVaultServiceInfoProvider
  {
    /// <summary>
    /// The logger is named with the short type name, and the static Log property exposes it to the
    /// static helpers below.
    /// </summary>
    private static readonly ILog s_Log = LogManager.GetLogger(typeof(DataVaultServiceInfoProvider).ShortName());
    readonly string m_BaseAddress;
    readonly IDataVaultServerHostsExtensions m_Controller;
    private readonly IDataItemInfo m_DataItemInfo;
    readonly DataVaultConfiguration m_DataVaultConfiguration;
    readonly string m_RelativeAddress;
    /// <summary>
    /// Null means the setting is unknown, either because database access was not allowed or because
    /// loading the settings failed; it is emitted as the CommentRequired element.
    /// </summary>
    private bool? m_PrivilegedActionsEnabled;
    /// <summary>
    /// Refilled in place by Clear and AddRange from the database or discovery, so the same list
    /// instance is serialized by CreateDiscoveryUserData.
    /// </summary>
    readonly List<IAccessControlEntry> m_Acl = new List<IAccessControlEntry>();
    /// <summary>
    /// Created on first use by InternalDataServiceHostInfoProvider.
    /// </summary>
    DataServiceHostInfoProvider m_DiscoveryHostInfoProvider;
    readonly List<DiscoveryProcedureInfo> m_ProcedureInfos = new List<DiscoveryProcedureInfo>();
    private DiscoveryRawFileInfo m_RawFileInfo;
    /// <summary>
    /// Set from the controller or from discovery; it can stay null when neither source supplies a
    /// schedule.
    /// </summary>
    private UnavailabilitySchedule m_UnavailabilityInfo;
    /// <summary>
    /// Same null rule as m_PrivilegedActionsEnabled; emitted as the VersioningEnabled element.
    /// </summary>
    private bool? m_VersioningEnabled;

    /// <summary>
    /// Copies the addressing and discovery values out of the parameter object, so later changes to
    /// that object do not reach this provider.
    /// </summary>
    public DataVaultServiceInfoProvider(DataServiceInfoProviderParams dataServiceInfoParams,
                                        IDataVaultServerHostsExtensions controller,
                                        DataVaultConfiguration dataVaultConfiguration)
    {
      m_BaseAddress = dataServiceInfoParams.BaseAddress;
      m_RelativeAddress = dataServiceInfoParams.RelativeAddress;
      DiscoveryAccess = dataServiceInfoParams.DiscoveryAccess;
      PublishedName = dataServiceInfoParams.PublishedName;
      DiscoveryServiceType = dataServiceInfoParams.DiscoveryServiceType;
      m_DataItemInfo = dataServiceInfoParams.DataItemInfo;
      m_Controller = controller;
      m_DataVaultConfiguration = dataVaultConfiguration;
    }

    public string Address
    {
      // Combined on every read from the two stored address parts.
      get { return Addressing.CreateFullAddress(BaseAddress, RelativeAddress); }
    }

    public IDiscoveryAccess DiscoveryAccess { get; private set; }
    public string PublishedName { get; private set; }
    public ServiceType DiscoveryServiceType { get; private set; }
    public IDataVaultServerHostsExtensions Controller { get { return m_Controller; } }

    public DiscoveryRawFileInfo RawFileInfo 
    {
      get { return m_RawFileInfo; }
    }

    protected static ILog Log { get { return s_Log; } }

    /// <summary>
    /// Only builds the manager from the connection parameters and the vault name; GetCommandManager
    /// opens the connection.
    /// </summary>
    private static ConnectionManager CreateConnectionManager(Chromeleon7DataVaultConnectionParameters chromeleon7DataVaultConnectionParameters, string dataVaultName)
    {
      var adoProvideName = chromeleon7DataVaultConnectionParameters.AdoProvider;
      var connectionString = chromeleon7DataVaultConnectionParameters.ConnectionString;
      var encrypted = chromeleon7DataVaultConnectionParameters.Encrypted;
      var schemaName = chromeleon7DataVaultConnectionParameters.SchemaName;

      return new ConnectionManager(adoProvideName, connectionString, dataVaultName, encrypted, schemaName);
    }

    /// <summary>
    /// Tolerates a null command manager or a null connection manager, so it can run from a finally
    /// block after a failed connect.
    /// </summary>
    private static void CloseOpenConnection(CommandManager commandManager)
    {
      if (commandManager == null)
      {
        return;
      }

      var connectionManager = commandManager.ConnectionManager;
      if (connectionManager == null)
      {
        return;
      }

      connectionManager.Close();
    }

    /// <summary>
    /// On failure it logs, writes one error entry to the station audit trail and returns null
    /// instead of throwing. RetrieveDataVaultSettings turns that null into unknown settings.
    /// </summary>
    private static Chromeleon7DataVaultSettingsAndConfiguration GetChromeleon7DataVaultSettingsAndConfiguration(CommandManager manager, Guid id)
    {
      Chromeleon7DataVaultSettingsAndConfiguration dataVaultSettingsAndConfiguration = null;
      try
      {
        dataVaultSettingsAndConfiguration = DataSourceMapperHelper.LoadConfigurationSettings(manager, id);
      }
      catch (Exception exc)
      {
        Log.Error(String.Format("Error loading data vault configuration settings of data vault configuration ID: {0}. Please check your local data vault service configuration file.", id), exc);

        //write one event in the station audit trail 
        var auditMessage = String.Format(Resource.ErrorMessageLoadingDataVaultConfigurationFailed, id, Environment.MachineName);

        StationAuditTrailHelper.AddStationAudit(auditMessage, "StationAuditError", System.Diagnostics.EventLogEntryType.Error);
      }
      return dataVaultSettingsAndConfiguration;
    }

    /// <summary>
    /// Retrieves the instrument server names and instrument names
    /// of the instruments associated with a specific Procedure.
    /// </summary>
    /// <param name="commandManager">The data vault connection.</param>
    /// <param name="procedureId">The unique id of the procedure.</param>
    private static IEnumerable<KeyValuePair<string, string>> ReadProcedureAssociatedInstruments(CommandManager commandManager, Guid procedureId)
    {
      var syntaxHelper = commandManager.SyntaxHelper;
      var list = new List<KeyValuePair<string, string>>();

      // Fully qualified table names.
      object versionTable = syntaxHelper.GetQualifiedTableName(DatabaseSchema.VersionTable);
      object associatedInstrumentTable = syntaxHelper.GetQualifiedTableName(DatabaseSchema.AssociatedInstrumentTable);

      // Quoted aliases used on table names.
      object versionAlias = syntaxHelper.GetQuotedIdentifier("DEFVER");
      object associatedInstrumentAlias = syntaxHelper.GetQuotedIdentifier("INSTRVER");
      object instrumentAlias = syntaxHelper.GetQuotedIdentifier("INSTR");

      // Quoted AssociatedInstrument column names used in HostVarDefinition version table records.
      object associatedInstrumentInstrumentNameColumn = syntaxHelper.GetQuotedColumnName(DatabaseSchema.AssociatedInstrumentInstrumentNameColumn);
      object associatedInstrumentInstrumentServerNameColumn = syntaxHelper.GetQuotedColumnName(DatabaseSchema.AssociatedInstrumentInstrumentServerNameColumn);

      // Quoted Version column names used in associated HostVarDefinition AssociatedInstrument version table records.
      object definitionVersionItemIdColumn = syntaxHelper.GetQuotedColumnName(DatabaseSchema.VersionItemIdColumn); 
      object definitionVersionParentIdColumn = syntaxHelper.GetQuotedColumnName(DatabaseSchema.VersionParentIdColumn);

      // Quoted Version column names used in Instrument version table records.
      object instrumentVersionIdColumn = syntaxHelper.GetQuotedColumnName(DatabaseSchema.VersionIdColumn);
      object associatedInstrumentVersionTypeColumn = syntaxHelper.GetQuotedColumnName(DatabaseSchema.VersionTypeColumn);

      // Joins the version table with itself and with the associated-instrument table. DEFVER rows
      // have the procedure as parent, INSTRVER rows have DEFVER's item id as parent, and INSTR
      // rows match INSTRVER's id. The doubled braces survive String.Format as {0}, {1} and {2}
      // placeholders, which Select fills from the query expressions with the same index.
      string sql = String.Format(
        "SELECT {4}.{5}, {4}.{6} FROM {0} {2} JOIN {0} {3} ON {2}.{7} = {3}.{8} JOIN {1} {4} ON {3}.{9} = {4}.ID WHERE {2}.{8} = {{0}} AND {2}.{10} = {{1}} AND {3}.{10} = {{2}}",
            versionTable, // {0} VERSION
            associatedInstrumentTable, // {1} AssociatedInstrument
            versionAlias, // {2} DEFVER
            associatedInstrumentAlias, // {3} INSTRVER
            instrumentAlias, // {4} INSTR
            associatedInstrumentInstrumentNameColumn, // {5} NAME
            associatedInstrumentInstrumentServerNameColumn, // {6} NODENAME
            definitionVersionItemIdColumn, // {7} ITEMID
            definitionVersionParentIdColumn, // {8} PARENTID
            instrumentVersionIdColumn, // {9} ID
            associatedInstrumentVersionTypeColumn); // {10} TYPE

      // Create a list of query expressions to be passed into the command manager.
      var queryExpressions = new List<QueryExpression> { new ColumnEqualsValueExpression(commandManager.ConnectionMetadata, DatabaseSchema.VersionParentIdColumn, procedureId, 0), new ColumnEqualsValueExpression(commandManager.ConnectionMetadata, DatabaseSchema.VersionTypeColumn, DataVaultTypeId.AssociatedInstrument, 1), new ColumnEqualsValueExpression(commandManager.ConnectionMetadata, DatabaseSchema.VersionTypeColumn, DataVaultTypeId.Instrument, 2) };

      // Names the result columns that Select returns in each row dictionary. The expressions above
      // bind index 0 to the procedure id, index 1 to the AssociatedInstrument type for DEFVER and
      // index 2 to the Instrument type for INSTRVER.
      var columns = new List<DataColumn>();
      columns.Add(DatabaseSchema.AssociatedInstrumentInstrumentNameColumn);
      columns.Add(DatabaseSchema.AssociatedInstrumentInstrumentServerNameColumn);

      // Each row becomes a pair keyed by instrument server name with the instrument name as value.
      // A list is used, so duplicate rows are kept, and a non-string column value yields null.
      foreach (var dictionary in commandManager.Select(sql, queryExpressions, columns))
      {
        var name = dictionary[DatabaseSchema.AssociatedInstrumentInstrumentNameColumn] as string;
        var nodeName = dictionary[DatabaseSchema.AssociatedInstrumentInstrumentServerNameColumn] as string;
        list.Add(new KeyValuePair<string, string>(nodeName, name));
      }
      return list;
    }

    /// <summary>
    /// Reads the Discovery raw file info.
    /// </summary>
    /// <param name="commandManager">The command manager.</param>
    private static DiscoveryRawFileInfo ReadRawFileServerInfo(CommandManager commandManager)
    {
      // The schema version is the only raw-file field filled from the database.
      var schemaVersion = DataSourceMapperHelper.LoadSchemaVersion(commandManager);
      var rawFileInfo = new DiscoveryRawFileInfo { SchemaVersion = schemaVersion };
      return rawFileInfo;
    }

    /// <summary>
    /// The list is written as an XML document string; AddConnectionTags places it as escaped text
    /// inside its own FileServers element.
    /// </summary>
    private static string SerializeFileServers(IList<FileServerConfiguration> fileServers)
    {
      var writer = new CmDataWriter();
      writer.Target.WriteObject("FileServers", fileServers);
      return writer.XmlDocument.OuterXml;
    }

    /// <summary>
    /// Handles a null result separately so the debug line still names the calling step.
    /// </summary>
    private static void LogDebugRawFileInfo(DiscoveryRawFileInfo rawFileInfo, string publishedName, string methodName)
    {
      if (rawFileInfo == null)
      {
        Log.DebugFormat("[{0}] {1}:RawFileInfo is null", publishedName, methodName);
        return;
      }
      Log.DebugFormat("[{0} {2}:RawFileInfo schemaversion={1}]", publishedName, rawFileInfo.SchemaVersion, methodName);
    }
 
    /// <summary>
    /// Returns early when debug logging is off, so the list is not walked for nothing; the message
    /// prefix names CreateDiscoveryServiceInfo whatever the caller is.
    /// </summary>
    private static void LogDebugProcedureInfoList(System.Collections.Generic.IReadOnlyList<DiscoveryProcedureInfo> procedureInfos, string publishedName)
    {
      if (!Log.IsDebugEnabled)
      {
        return;
      }

      if (procedureInfos.Count == 0)
      {
        Log.DebugFormat("[{0}] CreateDiscoveryServiceInfo:eWorkflows Empty", publishedName);
        return;
      }

      foreach (var procedureInfo in procedureInfos)
      {
        Log.DebugFormat("[{0}] CreateDiscoveryServiceInfo:eWorkflows URL=\"{1}\"", publishedName, procedureInfo.ProcedureUri);
      }
    }

    /// <summary>
    /// Same early return as the procedure log. An entry with a null Identity or Role would throw
    /// here when debug logging is on.
    /// </summary>
    private static void LogDebugAclInfo(ICollection<IAccessControlEntry> acl, string publishedName)
    {
      if (!Log.IsDebugEnabled)
      {
        return;
      }

      if (acl.Count == 0)
      {
        Log.DebugFormat("[{0}] CreateDiscoveryServiceInfo:Acl Empty", publishedName);
        return;
      }

      foreach (var entry in acl)
      {
        Log.DebugFormat("[{0}] CreateDiscoveryServiceInfo:Acl Identity=\"{1}\" Role=\"{2}\" Type=\"{3}\"", publishedName, entry.Identity.Name, entry.Role.Name, entry.EntryType);
      }
    }

    private IDataItemInfo DataItemInfo
    {
      get { return m_DataItemInfo; }
    }

    /// <summary>
    /// Gets the discovery host info provider.
    /// </summary>
    /// <value>The discovery host info provider.</value>
    private DataServiceHostInfoProvider InternalDataServiceHostInfoProvider
    {
      get
      {
        // The host provider is built once, from this provider's item info, addresses, discovery
        // access and published name as they are at first use.
        return m_DiscoveryHostInfoProvider
               ?? (m_DiscoveryHostInfoProvider =
                   new DataServiceHostInfoProvider(new DataServiceInfoProviderParams(DataItemInfo, BaseAddress, RelativeAddress, DiscoveryAccess, DiscoveryServiceType, PublishedName)));
      }
    }

    /// <summary>
    ///   reads in the ACL, the procedure info and raw file info from the database (not from discovery)
    /// </summary>
    private void ReadInFromDatabase(DataServiceHost.AccessDb accessDb, Chromeleon7DataVaultConnectionParameters chromeleon7DataVaultConnectionParameters, string dataVaultName)
    {
      // Each flag becomes true only after its read finished. Parts whose flag is still false are
      // refreshed from discovery afterwards, on success and on failure alike.
      CommandManager manager = null;
      var aclAvailable = false;
      var procedureInfoAvailable = false;
      var rawFileInfoAvailable = false;
      try
      {
        if (accessDb == DataServiceHost.AccessDb.Allowed)
        {
          // GetCommandManager returns null when it could not connect; the check below turns that
          // into an exception so the catch block falls back to discovery.
          manager = GetCommandManager(chromeleon7DataVaultConnectionParameters, dataVaultName);

          if (manager != null && manager.ConnectionManager != null && !string.IsNullOrEmpty(manager.ConnectionManager.ConnectionId))
          {
            // Order matters for the fallback: if a later read throws, the earlier parts keep their
            // database values. For example, a successful ReadAcl followed by a failing
            // ReadProcedureInfoList keeps the ACL and takes the procedures and the raw-file info
            // from discovery.
            aclAvailable = ReadAcl(manager);

            procedureInfoAvailable = ReadProcedureInfoList(manager);

            rawFileInfoAvailable = ReadRawFileInfo(manager);

            // Not tracked by a flag, because it swallows its own load errors and sets both
            // settings to null instead.
            RetrieveDataVaultSettings(manager, DataItemInfo.Id);
          }
          else
          {
            throw new ArgumentException(String.Format(Resource.ErrorDatabaseConnection, PublishedName));
          }
        }
        else
        {
          // Without database access the settings are unknown, and all three flags stay false, so
          // the ACL, procedures and raw-file info all come from discovery.
          m_VersioningEnabled = null;
          m_PrivilegedActionsEnabled = null;
        }

        // After a full database read all three arguments are false, so discovery is still queried
        // but nothing is overwritten; the unavailability schedule is never overwritten here.
        GetDiscoveryServiceInfoFromDiscovery(!aclAvailable, !procedureInfoAvailable, !rawFileInfoAvailable, false);
      }
      catch (Exception exc)
      {
        Log.ErrorFormat("[{0}] CreateDiscoveryServiceConnectionInfo\r\n{1}", PublishedName, exc.ExtendedMessage(Environment.StackTrace));
        // The flags reflect how far the database reads got before the exception.
        GetDiscoveryServiceInfoFromDiscovery(!aclAvailable, !procedureInfoAvailable, !rawFileInfoAvailable, false);
      }
      finally
      {
        // Runs on success and after any failure. It accepts a null manager for the cases where
        // no connection was made.
        CloseOpenConnection(manager);
      }
    }
    /// <summary>
    ///   Reads the unavailability schedule.
    /// </summary>
    /// <remarks>May throw an exception.</remarks>
    private void ReadInUnavailabilitySchedule()
    {
      try
      {
        // A DataItemInfo that is not the concrete Common.DataItemInfo type becomes null here and
        // throws in ReadUnavailabilitySchedule, which leads into the discovery fallback below.
        m_UnavailabilityInfo = ReadUnavailabilitySchedule(DataItemInfo as DataItemInfo);
        Log.DebugFormat("[{0} CreateDiscoveryServiceInfo:UnavailabilityInfo={1}]", PublishedName, m_UnavailabilityInfo);
      }
      catch (Exception exc)
      {
        Log.ErrorFormat("[{0}] CreateDiscoveryServiceConnectionInfo\r\n{1}", PublishedName, exc.ExtendedMessage(Environment.StackTrace));
        // Only the unavailability schedule is taken from discovery; the other fields are left as
        // they are.
        GetDiscoveryServiceInfoFromDiscovery(false, false, false, true);
      }
    }

    #region AppServer to Discovery

    /// <summary>
    /// Serializes the current field values, so it must run after the reads in
    /// CreateDiscoveryServiceInfo. Child order is Guid, eWorkflows, the connection tags,
    /// VersioningEnabled, CommentRequired, the optional RawFileServer and Unavailability.
    /// </summary>
    private XElement CreateDiscoveryUserData(DataServiceHost.PublishAction registered, Chromeleon7DataVaultConnectionParameters connectionParameters)
    {
      var userData = ServiceInfo.CreateServiceDataNode(DataServiceHostInfoProvider.IsRegistered(registered), String.Empty, m_Acl);

      userData.Add(new XElement("Guid", DataItemInfo.Id));
      userData.Add(new XElement("eWorkflows", DataAccessDiscoveryHelper.ProcedureInfoCollectionToString(m_ProcedureInfos)));

      AddConnectionTags(userData, connectionParameters);

      // A null flag yields an empty element rather than a missing one.
      userData.Add(new XElement("VersioningEnabled", m_VersioningEnabled));
      userData.Add(new XElement("CommentRequired", m_PrivilegedActionsEnabled));

      // The RawFileServer element is left out entirely when no raw-file info is known.
      if (m_RawFileInfo != null)
      {
        userData.Add(new XElement("RawFileServer", DataAccessDiscoveryHelper.RawFileInfoToString(m_RawFileInfo)));
      }

      // The element is attached before its content is added; an XElement is referenced rather than
      // copied, so the content still appears in userData.
      var unavailability = new XElement("Unavailability");
      userData.Add(unavailability); //we will also send the element in, if we have no schedule
      unavailability.Add(DataAccessDiscoveryHelper.UnavailabilityScheduleToString(m_UnavailabilityInfo));

      return userData;
    }

    /// <summary>
    /// Boolean parameters are written through DataAccessDiscoveryHelper.BooleanToString, and the
    /// file servers as serialized XML text.
    /// </summary>
    private void AddConnectionTags(XContainer userData, Chromeleon7DataVaultConnectionParameters connectionParameters)
    {
      userData.Add(new XElement("IsControllerVault", DataAccessDiscoveryHelper.BooleanToString(connectionParameters.IsControllerVault)));
      userData.Add(new XElement("AdoProvider", connectionParameters.AdoProvider));
      userData.Add(new XElement("ConnectionString", connectionParameters.ConnectionString));
      userData.Add(new XElement("Encrypted", DataAccessDiscoveryHelper.BooleanToString(connectionParameters.Encrypted)));
      userData.Add(new XElement("SchemaName", connectionParameters.SchemaName));
      userData.Add(new XElement("FileServers", SerializeFileServers(connectionParameters.FileServers)));
    }

    /// <summary>
    /// Returns true to mark success for ReadInFromDatabase; a failure surfaces as an exception,
    /// which leaves the caller's flag false.
    /// </summary>
    private bool ReadRawFileInfo(CommandManager manager)
    {
      m_RawFileInfo = ReadRawFileServerInfo(manager);
      LogDebugRawFileInfo(m_RawFileInfo, PublishedName, "CreateDiscoveryServiceInfo");

      return true;
    }

    private bool ReadProcedureInfoList(CommandManager manager)
    {
      // The list is cleared before the read runs, so a throwing read leaves it empty until the
      // discovery fallback refills it, if a discovery entry exists.
      m_ProcedureInfos.Clear();
      m_ProcedureInfos.AddRange(ReadProcedureInfos(manager));
      LogDebugProcedureInfoList(m_ProcedureInfos, PublishedName);

      return true;
    }

    private bool ReadAcl(CommandManager manager)
    {
      // Same pattern as the procedure list: the ACL is cleared before the database read is
      // evaluated.
      m_Acl.Clear();
      m_Acl.AddRange(ReadAclOfRootFolder(manager));
      LogDebugAclInfo(m_Acl, PublishedName);

      return true;
    }

    /// <summary>
    /// Looks up the entry whose id equals this vault's item id. When none is found, no field is
    /// changed, even where an overwrite was requested.
    /// </summary>
    private void GetDiscoveryServiceInfoFromDiscovery(bool overwriteAcl, bool overwriteProcedureInfo, bool overwriteRawFileInfo, bool overwriteUnavailabilityInfo)
    {
      var serviceInfos = DiscoveryAccess.GetServices(DiscoveryServiceType);
      var discoveryServiceInfo = serviceInfos.FirstOrDefault(item => item.Id() == DataItemInfo.Id);

      if (discoveryServiceInfo != null)
      {
        if (overwriteAcl)
        {
          m_Acl.Clear();
          // A missing ACL string is parsed as empty, which gives an empty list.
          m_Acl.AddRange(AccessControlHelper.StringToAcl(discoveryServiceInfo.Acl ?? string.Empty));
        }

        if (overwriteProcedureInfo)
        {
          m_ProcedureInfos.Clear();
          m_ProcedureInfos.AddRange(discoveryServiceInfo.ProcedureInfoCollection());
        }

        if (overwriteRawFileInfo)
        {
          m_RawFileInfo = discoveryServiceInfo.RawFileInfo();
          LogDebugRawFileInfo(m_RawFileInfo, PublishedName, "GetDiscoveryServiceInfoFromDiscovery");
        }

        if (overwriteUnavailabilityInfo)
        {
          m_UnavailabilityInfo = discoveryServiceInfo.GetUnavailabilityInfo();
          Log.DebugFormat("[{0} GetDiscoveryServiceInfoFromDiscovery:UnavailabilityInfo={1}]", PublishedName, m_UnavailabilityInfo == null ? "not set" : m_UnavailabilityInfo.ToString());
        }
      }
    }

    /// <summary>
    /// On success the connection stays open and is owned by the caller; ReadInFromDatabase closes
    /// it in its finally block. On failure it closes any manager already created and returns null.
    /// </summary>
    private CommandManager GetCommandManager(Chromeleon7DataVaultConnectionParameters chromeleon7DataVaultConnectionParameters, string dataVaultName)
    {
      var connectionManager = default(ConnectionManager);
      var dereferencePerformanceMetadata = false;
      try
      {
        connectionManager = CreateConnectionManager(chromeleon7DataVaultConnectionParameters, dataVaultName);
        connectionManager.Open();

        // Connection metadata comes from the shared ConnectionMetadataCache rather than being
        // built here.
        var connectionMetadata = ConnectionMetadataCache.Instance.GetOrCreateMetadata(connectionManager);
        return new CommandManager(connectionManager, connectionMetadata);
      }
      catch (Exception exc)
      {
        // dereferencePerformanceMetadata is set only on this path, so the finally block closes the
        // connection only after an error.
        dereferencePerformanceMetadata = true;
        Log.ErrorFormat("[{0}] CreateDiscoveryServiceConnectionInfo\r\n{1}", PublishedName, exc.ExtendedMessage(Environment.StackTrace));
      }
      finally
      {
        if (dereferencePerformanceMetadata && (connectionManager != null))
        {
          connectionManager.Close();
        }
      }

      return null;
    }

    private void RetrieveDataVaultSettings(CommandManager manager, Guid id)
    {
      var dataVaultConfiguration = GetChromeleon7DataVaultSettingsAndConfiguration(manager, id);
      // A null result from a failed load sets both settings to unknown, and does not keep the
      // earlier values.
      if (dataVaultConfiguration != null)
      {
        m_VersioningEnabled = dataVaultConfiguration.VersioningEnabled;
        m_PrivilegedActionsEnabled = dataVaultConfiguration.PrivilegedActionsEnabled;
      }
      else
      {
        m_VersioningEnabled = null;
        m_PrivilegedActionsEnabled = null;
      }
    }

    private IEnumerable<IAccessControlEntry> ReadAclOfRootFolder(CommandManager commandManager)
    {
      AccessControlMapper accessControlMapper = new AccessControlMapper(commandManager);
      return accessControlMapper.Load(DataItemInfo.Id);
    }

    private IEnumerable<DiscoveryProcedureInfo> ReadProcedureInfos(CommandManager commandManager)
    {
      var procedureInfos = new List<DiscoveryProcedureInfo>();
      foreach (var procedureValues in ReadProcedures(commandManager))
      {
        var procedureInfo = new DiscoveryProcedureInfo();

        var procedureName = procedureValues.Name;
        var procedureUriBuilder = new UriBuilder("chrom", Controller.HostName);
        procedureUriBuilder.Path = Uri.EscapeDataString(DataItemInfo.Name) + "/" + Uri.EscapeDataString(procedureName) + ".proc";
        procedureInfo.ProcedureUri = procedureUriBuilder.Uri;

        procedureInfo.State = procedureValues.State.ToString();
        procedureInfo.Type = procedureValues.Type;
        procedureInfo.Tags = procedureValues.Tags;

        Guid procedureId = procedureValues.Guid;
        foreach (var pair in ReadProcedureAssociatedInstruments(commandManager, procedureId))
        {
          var instrumentServerName = pair.Key;
          var instrumentName = pair.Value;
          // Each server and instrument name pair from the join query becomes one instrument URI on
          // the procedure.
          var uri = InstrumentUri.ApplicationUriFromNames(instrumentServerName, instrumentName);
          procedureInfo.InstrumentUris.Add(uri);
        }

        procedureInfos.Add(procedureInfo);
      }

      return procedureInfos;
    }

    /// <summary>
    /// Selects the version rows whose parent is this vault's item and whose type is Procedure. The
    /// two expressions take indexes 0 and 1 through the post-increment. The order list is empty, so
    /// rows come back in database order.
    /// </summary>
    private IEnumerable<ProcedureValues> ReadProcedures(CommandManager commandManager)
    {
      var queryExpressions = new List<QueryExpression>();
      var index = 0;
      queryExpressions.Add(new ColumnEqualsValueExpression(commandManager.ConnectionMetadata, DatabaseSchema.VersionParentIdColumn, DataItemInfo.Id, index++));
      queryExpressions.Add(new ColumnEqualsValueExpression(commandManager.ConnectionMetadata, DatabaseSchema.VersionTypeColumn, DataVaultTypeId.Procedure, index));

      var columns = new List<DataColumn>();
      columns.Add(DatabaseSchema.VersionNameColumn);
      columns.Add(DatabaseSchema.VersionItemIdColumn);
      columns.Add(DatabaseSchema.ProcedureStateColumn);
      columns.Add(DatabaseSchema.ProcedureTypeColumn);
      columns.Add(DatabaseSchema.VersionExtensionDataColumn);

      var orderColumns = new List<OrderColumn>();

      var result = new List<ProcedureValues>();
      foreach (var dictionary in commandManager.Select(queryExpressions, columns, orderColumns))
      {
        var name = dictionary[DatabaseSchema.VersionNameColumn] as string;
        // The id, state and type are hard casts, so a missing value in one of those columns throws
        // and ends the whole procedure read.
        var guid = (Guid)dictionary[DatabaseSchema.VersionItemIdColumn];
        var state = (ProcedureState)dictionary[DatabaseSchema.ProcedureStateColumn];
        var type = (string)dictionary[DatabaseSchema.ProcedureTypeColumn];
        var extensionData = dictionary[DatabaseSchema.VersionExtensionDataColumn] as byte[];
        // Tags are decoded from the extension data blob of the version row.
        var extensibleData = new ProcedureExtensibleData(extensionData);
        var tags = extensibleData.Tags;

        result.Add(new ProcedureValues(guid, name, state, type, tags));
      }

      return result;
    }

    /// <summary>
    ///   reads the unavailability schedule from the database
    /// </summary>
    private UnavailabilitySchedule ReadUnavailabilitySchedule(Common.DataItemInfo info)
    {
      if (info == null)
      {
        throw new ArgumentNullException("info");
      }

      // A null result from the controller yields an empty schedule, so a successful read never
      // leaves m_UnavailabilityInfo null.
      DataVaultUnavailability unavailability = Controller.ReadUnavailability(info);
      if (unavailability != null)
      {
        return unavailability.Schedule;
      }

      return UnavailabilitySchedule.CreateEmptySchedule();
    }

    #endregion
    #region IDataVaultServiceInfoProvider Members

    public DataVaultConfiguration DataVaultConfiguration
    {
      get { return m_DataVaultConfiguration; }
    }

    /// <summary>
    /// Reads fresh data only for a registered publish. The schedule is read first and the database
    /// second; both only write the fields, and CreateDiscoveryUserData then serializes them.
    /// OrgUnit falls back to the discovery source default when the configured one is null or empty.
    /// </summary>
    public ServiceInfo CreateDiscoveryServiceInfo(DataServiceHost.PublishAction registered, DataServiceHost.AccessDb accessDb)
    {
      var connectionParameters = DataVaultConfiguration.ConnectionParameters as Chromeleon7DataVaultConnectionParameters;

      var isRegistered = DataServiceHostInfoProvider.IsRegistered(registered);
      if (isRegistered)
      {
        ReadInUnavailabilitySchedule();

        ReadInFromDatabase(accessDb, connectionParameters, DataItemInfo.Name);
      }

      var userData = CreateDiscoveryUserData(registered, connectionParameters);
      var serviceInfo = new ServiceInfo(PublishedName, Address, userData) { Registered = isRegistered, OrgUnit = string.IsNullOrEmpty(connectionParameters.OrgUnit) ? DiscoveryAccess.Source.DefaultOrgUnit : connectionParameters.OrgUnit };
      return serviceInfo;
    }

    public string BaseAddress
    {
      get { return m_BaseAddress; }
    }

    public string RelativeAddress
    {
      get { return m_RelativeAddress; }
    }

    public void Publish(DataServiceHost.PublishAction registered, DataServiceHost.AccessDb accessDb, DataServiceHost.PublishSync synchronous)
    {
      // Passes this provider along with the publish options to the lazily created host provider.
      InternalDataServiceHostInfoProvider.Publish(registered, accessDb, synchronous, this);
    }

    public void Unpublish()
    {
      InternalDataServiceHostInfoProvider.Unpublish();
    }

    #endregion
  }
}
