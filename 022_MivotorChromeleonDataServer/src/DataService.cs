/*
 * Base for per-call WCF data services, which answer child listings and data set loads through the
 * abstract GetChildren and LoadData. Each instance resolves its service host either from the
 * constructor argument or from the current operation context. From the host's DataItemInfo name it
 * derives a numbered instance id, which prefixes its log lines. The numbering state lives in a
 * static dictionary shared by every subclass in the process and guarded by a lock, so ids for one
 * service name are unique across concurrent calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.ServiceModel;
using log4net;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
  /// <summary>
  /// PerCall creates one instance per operation, so the instance id is derived afresh for each
  /// call; only the static counter dictionary links the instances.
  /// </summary>
  [ServiceBehavior( InstanceContextMode = InstanceContextMode.PerCall, UseSynchronizationContext = false, IncludeExceptionDetailInFaults = true )]
  internal abstract class DataService: IDisposable, IDataService
  {
    private static readonly ILog s_Log = LogManager.GetLogger( LogNames.ShortName(typeof( DataService )) );
    /// <summary>
    /// Keyed by DataItemInfo.Name. It holds the last number handed out for that name and is never
    /// reset or pruned.
    /// </summary>
    private static readonly Dictionary< string, int > s_InstanceCounters = new Dictionary< string, int >();

    private readonly IDataServerServiceCompatibleServiceHost m_CompatibleServiceHost;

    private string m_InstanceId;

    #region Construction & Destruction

    /// <summary>
    /// Needs an active OperationContext. The log line already reads InstanceId, which resolves the
    /// host from that same context.
    /// </summary>
    protected DataService()
    {
      OperationContext context = OperationContext.Current;
      Log.DebugFormat( "[{0}] Constructor LocalAddress=\"{1}\" SessionId=\"{2}\"", InstanceId, context.Channel.LocalAddress.Uri, context.SessionId );
    }

    /// <summary>
    /// Throws ArgumentNullException on a null host; with a host given here, CompatibleServiceHost
    /// never consults the operation context.
    /// </summary>
    protected DataService( IDataServerServiceCompatibleServiceHost compatibleServiceHost )
    {
      if( compatibleServiceHost == null )
        throw new ArgumentNullException( "compatibleServiceHost" );

      m_CompatibleServiceHost = compatibleServiceHost;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Without a host from the constructor, the host of the current operation is used. A host that
    /// does not implement the interface is logged and wrapped in a new
    /// UnknownSourceCompatibleServiceHostWrapper on every read.
    /// </summary>
    protected IDataServerServiceCompatibleServiceHost CompatibleServiceHost
    {
      get
      {
        if( m_CompatibleServiceHost != null )
          return m_CompatibleServiceHost;

        OperationContext context = OperationContext.Current;
        ServiceHostBase host = context.Host;
        
        var dataServerServiceCompatibleServiceHost = host as IDataServerServiceCompatibleServiceHost;

        if( dataServerServiceCompatibleServiceHost == null )
        {
          Log.Warn( host.Description );
          string message = string.Format( "Change service host type - requested is {0} but found {1}",
            typeof( IDataServerServiceCompatibleServiceHost ).FullName, host.GetType().FullName );
          Log.Debug( message );
          dataServerServiceCompatibleServiceHost = new UnknownSourceCompatibleServiceHostWrapper( host );
        }

        return dataServerServiceCompatibleServiceHost;
      }
    }

    /// <summary>
    /// Computed once per instance on first read. Example: the first read for name "A" adds A→0,
    /// increments it to 1 and yields "A:1"; the next instance for "A" gets "A:2".
    /// </summary>
    protected string InstanceId
    {
      get
      {
        if( m_InstanceId == null )
        {
          string serviceName = CompatibleServiceHost.DataItemInfo.Name;

          // Generate instance id
          int id;
          lock( InstanceCounters )
          {
            if( !InstanceCounters.TryGetValue( serviceName, out id ) )
            {
              InstanceCounters.Add( serviceName, 0 );
            }

            id++;
            InstanceCounters[ serviceName ] = id;
          }

          m_InstanceId = string.Format( "{0}:{1}", serviceName, id );
        }

        return m_InstanceId;
      }
    }

    protected static ILog Log
    {
      get
      {
        return s_Log;
      }
    }

    private static Dictionary< string, int > InstanceCounters
    {
      get
      {
        return s_InstanceCounters;
      }
    }

    #endregion

    #region IDataService Members

    public abstract ICollection<DataItemInfo> GetChildren( Guid parentId );

    public abstract DataSet LoadData( Guid id, ItemTypeId itemTypeId );

    #endregion

    #region IDisposable Members

    /// <summary>
    /// Reading InstanceId here assigns a number if the instance never logged before.
    /// </summary>
    public void Dispose()
    {
      Log.DebugFormat( "[{0}] Dispose", InstanceId );
      GC.SuppressFinalize( this );
    }

    #endregion
  }
}
