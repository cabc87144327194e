/*
 * Creates data vault service facades for a data vault URI. Both overloads first return the shared
 * local facade when its URI text equals the requested one; otherwise they build a new
 * DataVaultService and wrap it in a DataVaultServiceFacade. The one-argument overload resolves
 * connection settings from the URI, logs any failure while building the service and returns null.
 * The two-argument overload takes its settings and name from the given data source, and its
 * exceptions reach the caller.
 */
namespace Mivotor.Chromeleon.Data.Server.Replication
{
  using System;
  using Mivotor.Chromeleon.Data.Common;
  using Mivotor.Chromeleon.Data.Common.DbAccess.Replication;
  using Mivotor.Chromeleon.Data.Common.Replication.DataAccess;
  using log4net;

  public class DataVaultServiceFacadeFactory : IDataVaultServiceFacadeFactory
  {
    #region Constructor

    public DataVaultServiceFacadeFactory()
      : this(null)
    {
    }

    /// <summary>
    /// Passing null turns off the local shortcut, so each call then builds a new facade or fails.
    /// </summary>
    public DataVaultServiceFacadeFactory(IDataVaultServiceFacade localDataVaultServiceFacadeInstance)
    {
      m_DataVaultUriConnectionResolver = new DataVaultUriConnectionResolver();
      m_LocalDataVaultServiceInstance = localDataVaultServiceFacadeInstance;
    }

    #endregion

    #region Private Fields

    private static readonly ILog s_Log = LogManager.GetLogger(typeof(DataVaultServiceFacadeFactory));

    #endregion

    #region IDataVaultServiceFacadeFactory Members

    public IDataVaultServiceFacade CreateDataVaultServiceFacadeInstance(Uri dataVaultUri)
    {
      if (m_LocalDataVaultServiceInstance != null)
      {
        // This is an ordinal comparison of the full URI strings, so any textual difference, such
        // as in the path or a trailing slash, produces a new facade instead of the shared one.
        if (string.Compare(dataVaultUri.ToString(), m_LocalDataVaultServiceInstance.DataVaultUri.ToString(), StringComparison.Ordinal) == 0)
        {
          return m_LocalDataVaultServiceInstance;
        }
      }

      if (dataVaultUri == null)
      {
        throw new System.Data.NoNullAllowedException("DataVaultUri must be set.");
      }

      // The resolver maps the URI to connection manager parameters; a null result means no
      // settings are known for this URL.
      var connectionManagerParams = m_DataVaultUriConnectionResolver.GetConnectionManagerParameters(dataVaultUri);
      if (connectionManagerParams == null)
      {
        throw new InvalidOperationException(string.Format("Connection settings could not be resolved for URL '{0}'", dataVaultUri));
      }

      // Only Chromeleon7DataVaultConnectionParameters can be used to build the service; without
      // them this throws before any connection is attempted.
      if (connectionManagerParams.Chromeleon7DataVaultConnectionParameters == null)
      {
        throw new System.Data.NoNullAllowedException("CM7 data vault connection parameters must be set.");
      }
      
      try
      {
        var chromeleon7DataVaultConnectionParameters = connectionManagerParams.Chromeleon7DataVaultConnectionParameters;

        // The data vault name comes from the resolved parameters, and the host comes from the
        // URI's DnsSafeHost.
        var dataVaultService = new DataVaultService(
          chromeleon7DataVaultConnectionParameters.AdoProvider,
          chromeleon7DataVaultConnectionParameters.ConnectionString,
          chromeleon7DataVaultConnectionParameters.Encrypted,
          chromeleon7DataVaultConnectionParameters.SchemaName,
          connectionManagerParams.DataVaultName,
          dataVaultUri.DnsSafeHost,
          ApplicationHint.General);

        return new DataVaultServiceFacade(dataVaultService, dataVaultUri);
      }
      catch (Exception ex)
      {
        // The exception is logged and not rethrown, so this overload returns null when the service
        // cannot be built, and callers must check the result.
        s_Log.Error(string.Format(ErrorMessages.Failed_to_initialize_a_data_vault_service_instance_for___0__, dataVaultUri), ex);
      }

      return null;
    }

    public IDataVaultServiceFacade CreateDataVaultServiceFacadeInstance(Uri dataVaultUri, IDataSource dataSource)
    {
      if (m_LocalDataVaultServiceInstance != null)
      {
        if (string.Compare(dataVaultUri.ToString(), m_LocalDataVaultServiceInstance.DataVaultUri.ToString(), StringComparison.Ordinal) == 0)
        {
          return m_LocalDataVaultServiceInstance;
        }
      }

      if (dataVaultUri == null)
      {
        throw new System.Data.NoNullAllowedException("DataVaultUri must be set.");
      }

      // The data source must hold Chromeleon7DataVaultConnectionParameters, and its Name becomes
      // the data vault name; this overload has no try block.
      var cm7DataVaultConnectionParameters = dataSource.ConnectionParameters as Configuration.Chromeleon7DataVaultConnectionParameters;
      var dataVaultService = new DataVaultService(
          cm7DataVaultConnectionParameters.AdoProvider,
          cm7DataVaultConnectionParameters.ConnectionString,
          cm7DataVaultConnectionParameters.Encrypted,
          cm7DataVaultConnectionParameters.SchemaName,
          dataSource.Name,
          dataVaultUri.DnsSafeHost,
          ApplicationHint.General);

      return new DataVaultServiceFacade(dataVaultService, dataVaultUri);
    }

    #endregion

    /// <summary>
    /// An optional shared facade that is handed back for its own URI; it may be null.
    /// </summary>
    private readonly IDataVaultServiceFacade m_LocalDataVaultServiceInstance;
    private readonly DataVaultUriConnectionResolver m_DataVaultUriConnectionResolver;
  }
}
