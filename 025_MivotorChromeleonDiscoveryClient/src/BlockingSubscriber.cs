using Mivotor.Chromeleon.Discovery.Interfaces;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Discovery.Client
{
  /// <summary>
  /// Encapsulates IDiscoveryAccess's asynchronous interface to make it synchronous. Normal IDiscoveryAccess usage requires handling the
  /// service fault condition. This class just immediately invokes the supplied handler, if any, upon any service failure and
  /// returns.
  /// </summary>
  public class BlockingSubscriber : IDisposable
  {
    private IDiscoveryAccess m_DiscoveryAccess = null;
    TimeSpan m_Timeout = new TimeSpan(0, 0, 20);
    private Action m_SuccessHandler = null;
    private Action<Exception> m_FailHandler = null;
    private bool m_Disposed = false;
    private AutoResetEvent m_CompletionEvent = new AutoResetEvent(false);
    private readonly object m_CompletionEventSyncLock = new object();
    private int m_OperationId = 0;

    public BlockingSubscriber(IDiscoveryAccess discoveryAccess)
    {
      DiscoveryAccess = discoveryAccess;
    }

    /// <summary>
    /// The discovery client
    /// </summary>
    public IDiscoveryAccess DiscoveryAccess
    {
      get
      {
        if (m_DiscoveryAccess == null)
        {
          m_DiscoveryAccess = Mivotor.Chromeleon.Discovery.Client.DiscoveryAccess.Ambient;
          m_DiscoveryAccess.Initialize(true);
        }
        return m_DiscoveryAccess;
      }
      set
      {
        m_DiscoveryAccess = value;
      }
    }

    /// <summary>
    /// Timeout which applies to the operation, in case the service is hung. Default (if left untouched) is 20 seconds.
    /// </summary>
    public TimeSpan Timeout
    {
      get { return m_Timeout; }
      set { m_Timeout = value; }
    }

    private void EmptySuccessHandler()
    {
      // Do nothing.
    }

    private Action SuccessHandler
    {
      get
      {
        if (m_SuccessHandler == null)
          return EmptySuccessHandler;
        else
          return m_SuccessHandler;
      }
      set
      {
        m_SuccessHandler = value;
      }
    }

    private void EmptyFailHandler(Exception exception)
    {
      // Do nothing.
    }

    private Action<Exception> FailHandler
    {
      get
      {
        if (m_FailHandler == null)
          return EmptyFailHandler;
        else
          return m_FailHandler;
      }
      set
      {
        m_FailHandler = value;
      }
    }

    /// <summary>
    /// Probes by subscribing to Store with a no-op handler and, on success, unsubscribing at once
    /// so no subscription is left behind. Returns false on a service failure or a timeout, and
    /// blocks for up to Timeout.
    /// </summary>
    public bool CanSubscribe()
    {
      bool canSubscribe=true;
      ServiceType type = ServiceType.Store;
      // canSubscribe is read only after Subscribe returns. By then the fail handler has run,
      // either in Callback before the event is set or on the timeout path.
      Subscribe(type, OnServicesChanged, () =>
      {
        // The success handler is passed to CheckAsyncResult inside Callback, which holds both
        // locks and has not yet set the completion event. That is why the fire-and-forget call is
        // used here: the blocking Unsubscribe would wait on that same event.
        DiscoveryAccess.UnsubscribeAsync(type, OnServicesChanged, DiscoveryAccess.SilentAsyncCallback);
      }, Exception => canSubscribe = false);
      return canSubscribe;
    }

    // Verifies that a subscription can be made; throws if it cannot.
    public void CheckSubscription()
    {
      if (!CanSubscribe())
        throw new DiscoveryException();
    }

    /// <summary>
    /// This is the no-op target for the probe. Passing the same method group to subscribe and
    /// unsubscribe gives delegates that compare equal, so the unsubscribe matches the subscription.
    /// </summary>
    private void OnServicesChanged(object sender, DiscoveryEventArgs args)
    {
      return;
    }

    public void Subscribe(ServiceType type, EventHandler<DiscoveryEventArgs> handler)
    {
      Subscribe(type, handler, null, null);
    }

    public void Subscribe(ServiceType type, EventHandler<DiscoveryEventArgs> handler, Action successHandler, Action<Exception> failHandler)
    {
      // Handlers live in instance fields, so only one operation at a time may run on this
      // instance.
      int operationId;
      lock (m_CompletionEventSyncLock)
      {
        operationId = ++m_OperationId;
        m_CompletionEvent.Reset();
        SuccessHandler = successHandler;
        FailHandler = failHandler;
      }
      // A completion that arrives before the wait starts stays signalled on the AutoResetEvent and
      // is not lost.
      DiscoveryAccess.SubscribeAsync(type, handler, asyncResult => Callback(asyncResult, operationId));
      // If we fail to complete within the timeout, take error action
      if (!m_CompletionEvent.WaitOne(Timeout))
      {
        // But we would also like to prevent a race, in case we return from SubscribeAsync very close to the timeout.
        lock (m_CompletionEventSyncLock)
        {
          // If the event got set after all, dont emit fail event.
          if (!m_CompletionEvent.WaitOne(0))
          {
            FailHandler.Invoke(new TimeoutException());
            // In either case, set the event so we dont wait around forever.
            m_CompletionEvent.Set();
          }
        }
      }
    }

    public void Unsubscribe(ServiceType type, EventHandler<DiscoveryEventArgs> handler)
    {
      Unsubscribe(type, handler, null, null);
    }
    public void Unsubscribe(ServiceType type, EventHandler<DiscoveryEventArgs> handler, Action successHandler, Action<Exception> failHandler)
    {
      int operationId;
      lock (m_CompletionEventSyncLock)
      {
        operationId = ++m_OperationId;
        m_CompletionEvent.Reset();
        SuccessHandler = successHandler;
        FailHandler = failHandler;
      }
      DiscoveryAccess.UnsubscribeAsync(type, handler, asyncResult => Callback(asyncResult, operationId));
      // If we fail to complete within the timeout, take error action
      if (!m_CompletionEvent.WaitOne(Timeout))
      {
        // But we would also like to prevent a race, in case we return from UnsubscribeAsync very close to the timeout.
        lock (m_CompletionEventSyncLock)
        {
          // If the event got set after all, dont emit fail event.
          if (!m_CompletionEvent.WaitOne(0))
          {
            // The Set leaves the event signalled so a late callback consumes it and skips the
            // handlers.
            FailHandler.Invoke(new TimeoutException());
            // In either case, set the event so we dont wait around forever.
            m_CompletionEvent.Set();
          }
        }
      }
    }

    /// <summary>
    /// Locks are taken in the order this, then m_CompletionEventSyncLock. Once disposed, no handler
    /// runs and the closed event is not touched.
    /// </summary>
    private void Callback(IAsyncResult asyncResult)
    {
      // Make sure we're not disposed
      lock (this)
      {
        if (!Disposed)
        {
          lock (m_CompletionEventSyncLock)
          {
            // WaitOne(0) both tests and clears the signal. A signal means the timeout path already
            // reported failure.
            if (!m_CompletionEvent.WaitOne(0))
            {
              AsyncResultHelper.CheckAsyncResult(asyncResult, SuccessHandler, FailHandler);
              m_CompletionEvent.Set();
            }
          }
        }
      }
    }

    private void Callback(IAsyncResult asyncResult, int operationId)
    {
      lock (this)
      {
        lock (m_CompletionEventSyncLock)
        {
          if (operationId == m_OperationId)
            Callback(asyncResult);
        }
      }
    }

    protected bool Disposed
    {
      get { lock (this) { return m_Disposed; } }
    }

    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "Cant compile if fxCop satisfied")]
    public void Dispose()
    {
      lock (this)
      {
        if (!m_Disposed)
        {
          Dispose(true);
          m_Disposed = true;
          GC.SuppressFinalize(this);
        }
      }
    }

    /// <summary>
    /// The finalizer path leaves the event alone, since it may already have been finalized.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        m_CompletionEvent.Close();
      }
    }

    ~BlockingSubscriber()
    {
      Dispose(false);
    }

    protected void CheckDisposed()
    {
      if (Disposed)
      {
        throw new System.ObjectDisposedException(ToString());
      }
    }
  }
}
