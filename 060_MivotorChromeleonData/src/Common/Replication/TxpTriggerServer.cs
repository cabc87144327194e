using System;
using System.ServiceModel;

using Mivotor.Chromeleon.Data.Exceptions;

using log4net;

namespace Mivotor.Chromeleon.Data.Common.Replication
{
  /// <summary>
  /// TxpTriggerServer is a lightweight IPC mechanism that allows to trigger a txp save event.
  /// </summary>
  internal class TxpTriggerServer : IDisposable
  {
    private readonly TriggerService m_Service = new TriggerService();
    private readonly ServiceHost m_Host;
    private static readonly ILog s_Log = LogManager.GetLogger(typeof(TxpTriggerServer));

    private bool m_Disposed;

    /// <summary>
    /// Triggers when a save was triggered.
    /// </summary>
    public event EventHandler<TxpTriggeredArgs> SaveTriggered;

    /// <summary>
    /// Initializes a new instance of the <see cref="TxpTriggerServer"/> class.
    /// </summary>
    /// <param name="serverAddress">The server's service address (named-pipe).</param>
    /// <exception cref="StringArgumentNullOrEmptyException"><paramref name="serverAddress"/> is null or empty.</exception>
    public TxpTriggerServer(string serverAddress)
    {
      if (string.IsNullOrEmpty(serverAddress))
        throw new StringArgumentNullOrEmptyException("serverAddress");

      // The service's event is subscribed before the host opens, so a request arriving right after
      // Open is still forwarded.
      m_Service.SaveTriggered += ServiceOnSaveTriggered;

      // Hosting a given instance needs the service marked InstanceContextMode.Single. Every
      // request therefore runs on this one object and raises this server's event.
      m_Host = new ServiceHost(m_Service);

      NetNamedPipeBinding endpointBinding = new NetNamedPipeBinding();
      // An idle pipe session is closed after ten minutes without a message.
      endpointBinding.ReceiveTimeout = TimeSpan.FromMinutes(10);

      m_Host.AddServiceEndpoint(typeof(ITxpTrigger), endpointBinding, new Uri(serverAddress));

      // Opening here means the server listens as soon as it is constructed. Open throws if the
      // address cannot be served.
      m_Host.Open();
    }

    /// <summary>
    /// Called when the save is triggered.
    /// </summary>
    /// <param name="args">The <see cref="TxpTriggeredArgs"/> instance containing the event data.</param>
    protected virtual void RaiseSaveTriggered(TxpTriggeredArgs args)
    {
      // The handler is copied before the null check, so a subscriber leaving on another thread
      // cannot cause a null call.
      EventHandler<TxpTriggeredArgs> handler = SaveTriggered;
      if (handler != null)
    	handler(this, args);
    }

    private void ServiceOnSaveTriggered(object sender, TxpTriggeredArgs txpTriggeredArgs)
    {
      RaiseSaveTriggered(txpTriggeredArgs);
    }

    #region IDisposable Members

    /// <summary>
    /// Performs the application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Disposes the object.
    /// </summary>
    /// <param name="disposing"></param>
    protected virtual void Dispose(bool disposing)
    {
      if (m_Disposed)
        return;

      if (disposing)
      {
        try
        {
          // Close waits for the host to shut down gracefully. If that fails, Abort tears it down
          // immediately so the pipe is still freed.
          m_Host.Close();
        }
        catch (Exception e)
        {
          s_Log.Warn(e);
          m_Host.Abort();
        }
      }

      m_Disposed = true;
    }

    #endregion

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    private sealed class TriggerService : ITxpTrigger
    {
      /// <summary>
      /// Triggers when a save was triggered.
      /// </summary>
      public event EventHandler<TxpTriggeredArgs> SaveTriggered;

      /// <summary>
      /// Called when the save is triggered.
      /// </summary>
      /// <param name="args">The <see cref="TxpTriggeredArgs"/> instance containing the event data.</param>
      private void RaiseSaveTriggered(TxpTriggeredArgs args)
      {
        EventHandler<TxpTriggeredArgs> handler = SaveTriggered;
        if (handler != null)
          handler(this, args);
      }

      /// <summary>
      /// Registers the specified item id.
      /// </summary>
      /// <param name="itemId">The item id.</param>
      public void Register(TxpItemId itemId)
      {
        // Handlers run on the thread serving the request, before the caller's call returns.
        RaiseSaveTriggered(new TxpTriggeredArgs(itemId));
      }
    }

  }
}
