using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Threading;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Common.Utilities;
using log4net;

namespace Mivotor.Chromeleon.Discovery.Client
{
  /// <summary>
  /// Encapsulates IDiscoveryAccess's asynchronous interface to make it synchronous. Normal IDiscoveryAccess usage requires handling the
  /// service fault condition. This class just immediately invokes the supplied handler, if any, upon any service failure and
  /// returns.
  /// </summary>
  public class BlockingPublisher : IDisposable
  {
    /// <summary>
    /// A null argument is accepted. The DiscoveryAccess getter then falls back to the ambient
    /// instance on first use.
    /// </summary>
    public BlockingPublisher(IDiscoveryAccess discoveryAccess)
    {
      DiscoveryAccess = discoveryAccess;
    }

    /// <summary>
    /// The discovery access
    /// </summary>
    public IDiscoveryAccess DiscoveryAccess
    {
      get
      {
        if (m_DiscoveryAccess == null)
        {
          // This fallback is used when no instance was supplied or null was assigned. It is
          // initialized here once and then kept.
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
      // The wait below uses this value. When it runs out, the fail handler gets a TimeoutException
      // instead of the call throwing.
      get { return m_Timeout; }
      set { m_Timeout = value; }
    }

    private void EmptySuccessHandler()
    {
      // Do nothing.
    }

    /// <summary>
    /// Never returns null, so callers can invoke it without a check.
    /// </summary>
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

    public void Publish(ServiceConnectionInfo info)
    {
      Publish(info, null, null);
    }

    public void Publish(ServiceConnectionInfo info, Action successHandler, Action<Exception> failHandler)
    {
      // Handlers live in instance fields, so an instance serves one operation at a time. An
      // overlapping call replaces the handlers the earlier call reports to.
      int operationId = BeginOperation(successHandler, failHandler);
      // The callback may fire before the wait below starts. The AutoResetEvent stays signalled
      // until it is consumed, so that completion is not lost.
      DiscoveryAccess.PublishAsync(info, asyncResult => Callback(asyncResult, operationId));
      // If we fail to complete within the timeout, take error action
      if (!m_CompletionEvent.WaitOne(Timeout))
      {
        // But we would also like to prevent a race, in case we return from PublishAsync very close to the timeout.
        lock (m_CompletionEventSyncLock)
        {
          // If the event got set after all, dont emit fail event.
          if (!m_CompletionEvent.WaitOne(0))
          {
            // Reached only when no callback has signalled in time. The Set leaves the event
            // signalled, so a late callback consumes it with its WaitOne(0) and skips the
            // handlers. Either way the handlers run once per operation.
            FailHandler.Invoke(new TimeoutException());
            // In either case, set the event so we dont wait around forever.
            m_CompletionEvent.Set();
          }
        }
      }
    }

    public void PublishExternal(ServiceConnectionInfo info, DiscoveryLocation location, Action successHandler, Action<Exception> failHandler)
    {
      int operationId = BeginOperation(successHandler, failHandler);
      DiscoveryAccess.PublishExternalAsync(info, location, asyncResult => Callback(asyncResult, operationId));
      // If we fail to complete within the timeout, take error action
      if (!m_CompletionEvent.WaitOne(Timeout))
      {
        // But we would also like to prevent a race, in case we return from PublishAsync very close to the timeout.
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

    public void Unpublish(ServiceConnectionInfo info)
    {
      Unpublish(info, null, null);
    }

    public void Unpublish(ServiceConnectionInfo info, Action successHandler, Action<Exception> failHandler)
    {
      int operationId = BeginOperation(successHandler, failHandler);
      DiscoveryAccess.UnpublishAsync(info, asyncResult => Callback(asyncResult, operationId));
      // If we fail to complete within the timeout, take error action
      if (!m_CompletionEvent.WaitOne(Timeout))
      {
        // But we would also like to prevent a race, in case we return from UnpublishAsync very close to the timeout.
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

    public void UnpublishExternal(ServiceConnectionInfo info, DiscoveryLocation location, Action successHandler, Action<Exception> failHandler)
    {
      int operationId = BeginOperation(successHandler, failHandler);
      DiscoveryAccess.UnpublishExternalAsync(info, location, asyncResult => Callback(asyncResult, operationId));
      // If we fail to complete within the timeout, take error action
      if (!m_CompletionEvent.WaitOne(Timeout))
      {
        // But we would also like to prevent a race, in case we return from UnpublishAsync very close to the timeout.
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

    /// <summary>
    /// Locks are taken in the order this, then m_CompletionEventSyncLock. The timeout path takes
    /// only the second lock, so keep this order if more locking is added. After Dispose this does
    /// nothing: no handler runs and the closed event is not touched.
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
            // WaitOne(0) both tests and clears the signal. A signal here means the timeout path
            // has already reported failure.
            if (!m_CompletionEvent.WaitOne(0))
            {
              // The handlers passed here are the ones stored by the latest call on this instance.
              AsyncResultHelper.CheckAsyncResult(asyncResult, SuccessHandler, FailHandler);
              m_CompletionEvent.Set();
            }
          }
        }
      }
    }

    /// <summary>
    /// Starts an operation: clears a signal a timed-out operation left and numbers the operation,
    /// so a late callback of an earlier one is ignored.
    /// </summary>
    private int BeginOperation(Action successHandler, Action<Exception> failHandler)
    {
      lock (m_CompletionEventSyncLock)
      {
        m_CompletionEvent.Reset();
        SuccessHandler = successHandler;
        FailHandler = failHandler;
        return ++m_OperationId;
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

    public static void UpdateLocalRecentChanges(IEnumerable<ServiceConnectionInfo> updates)
    {
      LocalBackupHelper.SetLocalData(updates, true);
    }

    public static void UpdateLocalRecentChanges(ServiceConnectionInfo info)
    {
      LocalBackupHelper.SetLocalData(info, true);
    }

    public static void PublishLocal(ServiceConnectionInfo info)
    {
      LocalBackupHelper.PublishLocal(info);
    }

    public static void UnpublishLocal(ServiceConnectionInfo info)
    {
      LocalBackupHelper.UnpublishLocal(info);
    }

    public static void UpdateLocal(string hostName, IEnumerable<ServiceConnectionInfo> updates)
    {
      // A null or empty host name is treated as coming from this host.
      if (string.IsNullOrEmpty(hostName) || DiscoveryAccessHelper.GetSource().HostName.IsHostMatch(hostName))
      {
      
        // The predicate is true only when a persist service exists and does not guarantee
        // availability, the service runs on this host, and its type is listed in s_LocalServices.
        // With no persist service, nothing matches.
        LocalBackupHelper.SetLocalData(updates,
          (service, type) =>
          (
            DiscoveryAccessHelper.PersistService != null && !DiscoveryAccessHelper.PersistService.GuaranteesAvailability &&
            service.Host.IsHostLocal() &&
            Array.Exists(s_LocalServices, t => t == type)
            ));
      }
      else
      {
        // Updates from other hosts are only logged. Local data is not changed.
        string msg = String.Format(CultureInfo.InvariantCulture,
                                   "Received (and ignored) update from unexpected source '{0}'", hostName);
        s_Log.Warn(msg);
      }

    }

    public static void UpdateLocal(string hostName, ServiceConnectionInfo info)
    {
      UpdateLocal(hostName, new []{info});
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
        // Makes repeated Dispose calls no-ops. Holding this lock keeps a running Callback from
        // using the event while it is being closed.
        if (!m_Disposed)
        {
          Dispose(true);
          m_Disposed = true;
          GC.SuppressFinalize(this);
        }
      }
    }

    /// <summary>
    /// With disposing false (the finalizer path) the event is left alone, since it may already have
    /// been finalized.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        m_CompletionEvent.Close();
      }
    }

    ~BlockingPublisher()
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

    private IDiscoveryAccess m_DiscoveryAccess ;
    TimeSpan m_Timeout = new TimeSpan(0, 0, 20);
    private Action m_SuccessHandler ;
    private Action<Exception> m_FailHandler ;
    private bool m_Disposed;
    private AutoResetEvent m_CompletionEvent = new AutoResetEvent(false);
    private readonly object  m_CompletionEventSyncLock = new object();
    private int m_OperationId;
    private static readonly ServiceType[] s_LocalServices =
      new[]
        {
          ServiceType.Job,
          ServiceType.HPLCSystemSynchronizationService,
          ServiceType.Curves,
          ServiceType.Store,
          default(ServiceType),
          ServiceType.Solver,
          ServiceType.Log,
        };
    /// <summary>
    /// The logger is named after DiscoveryAccessHelper, so these warnings appear under that name.
    /// </summary>
    static readonly ILog s_Log = LogManager.GetLogger(typeof(DiscoveryAccessHelper));


  }
}
