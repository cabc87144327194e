/*
 * Turns a data vault URI into ConnectionManagerParams. It fetches discovery data through the
 * service cache when one is registered, otherwise straight from the discovery service. It then
 * converts that data into guest-level remote connection parameters and wraps them with the schema
 * and vault name. Both services are fetched from ServiceLocator on first access and memoized in
 * fields. When a required discovery field is missing, the extracted parameters are null, and the
 * ConnectionManagerParams constructor then throws ArgumentNullException.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common.Replication;
using Mivotor.Chromeleon.Data.Common.Replication.DataAccess;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Common.Utilities;

using log4net;

namespace Mivotor.Chromeleon.Data.Common.DbAccess.Replication
{
  [SuppressMessage( "Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix",
    Justification = "Class DataVaultUriConnectionResolver does not provide access to a collection of a specific type." )]
  internal sealed class DataVaultUriConnectionResolver
  {
    public ConnectionManagerParams GetConnectionManagerParameters( Uri dataVaultUri )
    {
      s_Log.DebugFormat( "[{0}] GetConnectionManagerParameters", dataVaultUri );

      DataVaultDiscoveryData dataVaultMetadata;
      // If no cache is registered, m_ServiceCache stays null, so ServiceLocator is asked again on
      // every call.
      if ( ServiceCache != null )
      {
        dataVaultMetadata = ServiceCache.GetOrAddDataVaultDiscoveryData( dataVaultUri );
      }
      else
      {
        dataVaultMetadata = DataVaultUriDiscovery.GetDataVaultDiscoveryData( dataVaultUri );
      }

      Chromeleon7DataVaultConnectionParameters connectionParameters = ExtractConnectionParametersFromDiscoveryData( dataVaultMetadata );

      var parameters = new ConnectionManagerParams( connectionParameters, dataVaultMetadata.SchemaName, dataVaultMetadata.Name );

      return parameters;
    }


    IDataVaultUriDiscovery DataVaultUriDiscovery
    {
      get
      {
        // The assignment inside ?? stores the located service, so later accesses skip the lookup
        // unless the result was null.
        return m_DataVaultUriDiscovery
               ?? ( m_DataVaultUriDiscovery = ServiceLocator.GetService< IDataVaultUriDiscovery >() );
      }
    }

    ITxpServiceCache ServiceCache
    {
      get
      {
        return m_ServiceCache
               ?? ( m_ServiceCache = ServiceLocator.GetService< ITxpServiceCache >() );
      }
    }


    static Chromeleon7DataVaultConnectionParameters ExtractConnectionParametersFromDiscoveryData( DataVaultDiscoveryData dataVaultDiscoveryData )
    {
      // Without a provider or a connection string no connection can be built, so null is returned.
      if ( string.IsNullOrEmpty( dataVaultDiscoveryData.AdoProvider ) || string.IsNullOrEmpty( dataVaultDiscoveryData.ConnectionString ) )
      {
        return null;
      }

      // Checking IsConnectionStringEncrypted for null here is what lets the initializer below read
      // .Value without throwing.
      if ( dataVaultDiscoveryData.IsConnectionStringEncrypted == null || dataVaultDiscoveryData.SchemaName == null || dataVaultDiscoveryData.FileServers == null )
      {
        return null;
      }

      // User level Guest and RemoteConnections true are fixed here and do not depend on the
      // discovery data.
      var result = new Chromeleon7DataVaultConnectionParameters
                   {
                     UserLevel = DataSourceUserLevel.Guest,
                     RemoteConnections = true,
                     IsControllerVault = dataVaultDiscoveryData.IsControllerVault,
                     AdoProvider = dataVaultDiscoveryData.AdoProvider,
                     ConnectionString = dataVaultDiscoveryData.ConnectionString,
                     Encrypted = dataVaultDiscoveryData.IsConnectionStringEncrypted.Value,
                     SchemaName = dataVaultDiscoveryData.SchemaName
                   };


      result.FileServers.AddMany( dataVaultDiscoveryData.FileServers );

      result.OrgUnit = dataVaultDiscoveryData.OrgUnit;
      return result;
    }


    ITxpServiceCache m_ServiceCache;

    private IDataVaultUriDiscovery m_DataVaultUriDiscovery;
    static readonly ILog s_Log = LogManager.GetLogger( LogNames.ShortName( typeof( DataVaultUriConnectionResolver ) ) );
  }
}
