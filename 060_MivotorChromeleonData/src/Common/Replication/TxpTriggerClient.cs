using System;
using System.ServiceModel;

using Mivotor.Chromeleon.Data.Exceptions;

using log4net;

namespace Mivotor.Chromeleon.Data.Common.Replication
{
  /// <summary>
  /// TxpTriggerClient is a lightweight IPC mechanism that allows to trigger a txp save event.
  /// </summary>
  public class TxpTriggerClient : IDisposable
  {
    /// <summary>
    /// Service helper wrapping the client side of the named-pipe channel. It is released in Dispose
    /// and not used after that.
    /// </summary>
    private readonly ServiceHelper<ITxpTrigger> m_Service;
    private static readonly ILog s_Log = LogManager.GetLogger(typeof(TxpTriggerServer));

    private bool m_Disposed;


    /// <summary>
    /// Initializes a new instance of the <see cref="TxpTriggerClient"/> class.
    /// </summary>
    /// <param name="serverAddress">The server's service address (named-pipe).</param>
    /// <exception cref="StringArgumentNullOrEmptyException"><paramref name="serverAddress"/> is null or empty.</exception>
    public TxpTriggerClient(string serverAddress)
    {
      if (string.IsNullOrEmpty(serverAddress))
        throw new StringArgumentNullOrEmptyException("serverAddress");

      m_Service = new ServiceHelper<ITxpTrigger>(new NetNamedPipeBinding(),
        new EndpointAddress(serverAddress));
    }

    /// <summary>
    /// Registers the item.
    /// </summary>
    /// <param name="itemId">The item id.</param>
    public void RegisterTxp(TxpItemId itemId)
    {
      // Send failures are logged and swallowed. The caller gets no signal that the save was not
      // triggered, so this call never throws for a broken or missing server.
      try
      {
        m_Service.Use(txpTrigger => txpTrigger.Register(itemId));
      }
      catch (Exception e)
      {
        s_Log.Error("Failed to trigger txp save", e);
      }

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
      // A second Dispose call does nothing.
      if (m_Disposed)
        return;

      // The channel is managed state, so it is only released on an explicit Dispose.
      if (disposing)
      {
        m_Service.Dispose();
      }

      m_Disposed = true;
    }

    #endregion
  }
}
