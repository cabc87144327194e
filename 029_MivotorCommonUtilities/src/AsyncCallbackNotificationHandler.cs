/*
 * Lets a caller start an asynchronous operation with AsyncCallback as its completion callback,
 * then block on NotificationReceived until that callback runs or Timeout runs out. The callback
 * records each operation's AsyncState in order, sets Success from the result and signals an
 * auto-reset event. Each wait consumes that signal, so one callback releases one wait. A single
 * lock guards the callback and the disposed flag. After Dispose, callbacks are ignored and waits
 * throw.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Globalization;

namespace Mivotor.Common.Utilities
{
    public class AsyncCallbackNotificationHandler : IDisposable
    {
        bool m_TraceEnabled;
        bool m_Disposed;
        /// <summary>
        /// Auto-reset: a successful wait clears the signal, so a second NotificationReceived blocks
        /// until the next callback.
        /// </summary>
        AutoResetEvent m_SubscribeEvent = new AutoResetEvent(false);
        Guid m_Guid = Guid.NewGuid();
        /// <summary>
        /// Five seconds, used until Timeout is set.
        /// </summary>
        static readonly TimeSpan m_DefaultTimeout = new TimeSpan(0, 0, 5);
        TimeSpan m_Timeout = m_DefaultTimeout;
        object m_LockObject = new object();

        // not thread safe
        List<object> m_AsyncStates = new List<object>();

        public AsyncCallbackNotificationHandler()
        {
            
        }

        public object AsyncState
        {
            get
            {
                // Gives the state of the most recent callback, or null when none has arrived yet.
                return AsyncStates.LastOrDefault();
            }
        }

        public IList<object> AsyncStates
        {
            get { return m_AsyncStates; }
        }

        public bool Success { get; private set; }

        public TimeSpan Timeout
        {
            get { return m_Timeout; }
            set { m_Timeout = value; }
        }

        public bool TraceEnabled
        {
            get { return m_TraceEnabled; }
            set
            {
                if (value != m_TraceEnabled)
                {
                    m_TraceEnabled = value;

                    if (m_TraceEnabled)
                    {
                        // The listener is named "System.Console", so enabling tracing again, on
                        // this or any other instance, adds at most one such listener. Disabling
                        // tracing leaves it registered.
                        var name = typeof(Console).ToString();
                        if (!Trace.Listeners.Cast<TraceListener>().Any(listener => listener.Name == name))
                        {
                            Trace.Listeners.Add(new TextWriterTraceListener(Console.OpenStandardOutput(), name));
                        }
                    }
                }
            }
        }

        protected Guid Guid
        {
            get
            {
                // Tags each trace line so the output of several handlers can be told apart.
                return m_Guid;
            }
        }

        public void AsyncCallback(IAsyncResult asyncResult)
        {
            lock (m_LockObject)
            {
                // Callbacks that arrive after Dispose are dropped, because the event has been
                // closed by then.
                if (!Disposed)
                {
                    Trace.WriteLineIf(TraceEnabled, String.Format(CultureInfo.InvariantCulture, "AsyncCallbackNotificationHandler {0} resetting event", Guid));

                    m_SubscribeEvent.Reset();

                    Trace.WriteLineIf(TraceEnabled, String.Format(CultureInfo.InvariantCulture, "AsyncCallbackNotificationHandler {0} reset event", Guid));

                    // States are appended in callback order and never cleared, so the list grows
                    // with every callback.
                    AsyncStates.Add(asyncResult.AsyncState);

                    // Success becomes true or false depending on which of the two delegates
                    // CheckAsyncResult runs; the exception itself is discarded.
                    asyncResult.CheckAsyncResult(() =>
                    {
                        Success = true;
                    },
                    exception =>
                    {
                        Success = false;
                    });

                    Trace.WriteLineIf(TraceEnabled, String.Format(CultureInfo.InvariantCulture, "AsyncCallbackNotificationHandler {0} setting event", Guid));

                    // The event is set only after AsyncStates and Success are updated, so a
                    // released waiter sees both.
                    m_SubscribeEvent.Set();

                    Trace.WriteLineIf(TraceEnabled, String.Format(CultureInfo.InvariantCulture, "AsyncCallbackNotificationHandler {0} set event", Guid));
                }
            }
        }

        public bool NotificationReceived
        {
            get
            {
                CheckDisposed();

                Trace.WriteLineIf(TraceEnabled, String.Format(CultureInfo.InvariantCulture, "AsyncCallbackNotificationHandler {0} waiting...", Guid));

                // Blocks for up to Timeout, which is 5 seconds by default; false means no callback
                // signalled within that time.
                var result = m_SubscribeEvent.WaitOne(Timeout);

                Trace.WriteLineIf(TraceEnabled, String.Format(CultureInfo.InvariantCulture, "AsyncCallbackNotificationHandler {0} wait result {1}", Guid, result));

                return result;
            }
        }

        protected bool Disposed
        {
            [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            get
            {
                lock (m_LockObject)
                {
                    return m_Disposed;
                }
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "Cant compile if fxCop satisfied")]
        public void Dispose()
        {
            lock (m_LockObject)
            {
                if (!m_Disposed)
                {
                    Dispose(true);
                    m_Disposed = true;
                    GC.SuppressFinalize(this);
                }
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_SubscribeEvent.Close();
            }
        }

        ~AsyncCallbackNotificationHandler()
        {
            // Passes false, so nothing is released here; only an explicit Dispose closes the
            // event.
            Dispose(false);
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        protected void CheckDisposed()
        {
            if (Disposed)
            {
                throw new ObjectDisposedException(ToString());
            }
        }
    }
}
