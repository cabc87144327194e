/*
 * Tracks an attempt to subscribe to the Discovery service and reports its outcome through the
 * ConnectionCompleted event. ConnectAsync and OpenConnection set the state to Started and call
 * SubscribeAsync. Only the subscribe callback, a cancel or the watchdog timeout then reaches
 * HandleConnectionSucceeded or HandleConnectionFailed. Both handlers act only while the state is
 * Started and are synchronized on the instance, so the first outcome wins and later ones only
 * unsubscribe. Each outcome sets m_TimoutEvent, which releases the watchdog. ConnectAsync drops
 * the subscription after success, while OpenConnection keeps it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Common.Utilities;
using System.Diagnostics;
using System.ComponentModel;

namespace Mivotor.Chromeleon.UserInterface.DiscoveryControls
{
	// http://msdn.microsoft.com/en-us/library/hh404082.aspx - AsyncCompletedEventArgs
	public partial class DiscoveryConnectionManager : Component
	{
		#region Constructors

		public DiscoveryConnectionManager()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Adding to the container means disposing the container disposes this manager too.
		/// </summary>
		public DiscoveryConnectionManager(System.ComponentModel.IContainer container) : this()
		{
			if (container == null)
			{
				throw new ArgumentNullException("container");
			}

			container.Add(this);
		}

		#endregion
		#region Methods

		/// <summary>
		/// The cancel reports a cancelled completion only if an attempt is in progress. The state
		/// is then forced to NotStarted even after a success, so Success becomes false.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void Disconnect()
		{			
			CancelConnect();
			m_Connection = Progress.NotStarted;
		}

		/// <summary>
		/// Cancelled args with a null error lead HandleConnectionFailed to return to NotStarted
		/// rather than Failed. The subscription is dropped whatever the state.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void CancelConnect()
		{
			// This causes the connection to "fail" and throws away the connection.
			// Once we're properly subscribed we should only disconnect via 
			// Discovery (e.g. when the service stops notifying subscribers.
			HandleConnectionFailed(new AsyncCompletedEventArgs(null, true, null));
 		}

        public bool Success
        {
            get
            {
                return Progress.Completed == m_Connection; 
            }
        }

		/// <summary>
		/// On first read with nothing assigned, uses the ambient access and initializes it. A value
		/// assigned beforehand is used as is, without Initialize.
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

		public void ConnectAsync()
		{
			try
			{
				// Clears any signal left by an earlier attempt so a new watchdog waits the full
				// timeout.
				m_TimoutEvent.Reset();
                m_Connection = Progress.Started;
				DiscoveryAccess.SubscribeAsync(m_ConnectionServiceType, OnDiscoveryUpdated, OnSubscribeComplete);
			}
			catch (Exception exception)
			{
				// A synchronous throw from SubscribeAsync is reported through the same failure
				// path as an asynchronous one, and it also sets the event the watchdog waits on.
				HandleConnectionFailed(exception);
			}
		}

		public void OpenConnection()
		{
			try
			{
				m_TimoutEvent.Reset();
                m_Connection = Progress.Started;
				// OnSubscribeReady reports success without unsubscribing, so the subscription
				// stays open after connecting.
				DiscoveryAccess.SubscribeAsync(m_ConnectionServiceType, OnDiscoveryUpdated, OnSubscribeReady);
			}			
			catch (Exception exception)
			{
                HandleConnectionFailed(exception);
			}
		}

		public void CheckConnection()
		{
			// Sets the state directly: no event is raised and the watchdog event is not touched.
			m_Connection = DiscoveryAccess.IsNotifyingSubscribers ? Progress.Completed : Progress.Failed;
		}

		public void ConnectAsync(TimeSpan timeout)
		{
			ConnectAsync();

			// Watchdog timer
			BackgroundWorker checkTimeout = new BackgroundWorker();
			checkTimeout.DoWork += OnCheckTimeout;
			checkTimeout.RunWorkerAsync(timeout);
		}

		public void OpenConnection(TimeSpan timeout)
		{
			OpenConnection();

			// Watchdog timer
			BackgroundWorker checkTimeout = new BackgroundWorker();
			checkTimeout.DoWork += OnCheckTimeout;
			checkTimeout.RunWorkerAsync(timeout);
		}

		private void OnDiscoveryUpdated(object sender, Mivotor.Chromeleon.Discovery.Interfaces.DiscoveryEventArgs args)
		{

		}

		/// <summary>Ends the subscription the connection attempt made.</summary>
		private void UnhookEvents()
		{
			// Reads the field rather than the property, so unhooking never creates or initializes
			// the ambient access.
			if (m_DiscoveryAccess != null)
			{
				m_DiscoveryAccess.UnsubscribeAsync(m_ConnectionServiceType, OnDiscoveryUpdated, m_DiscoveryAccess.SilentAsyncCallback);
			}
		}

		private void OnSubscribeComplete(IAsyncResult asyncResult)
		{
			// The true argument makes a successful ConnectAsync unsubscribe straight away.
			AsyncResultHelper.CheckAsyncResult(asyncResult, () => HandleConnectionSucceeded(true), HandleConnectionFailed);
		}

		private void OnSubscribeReady(IAsyncResult asyncResult)
		{
			AsyncResultHelper.CheckAsyncResult(asyncResult, () => HandleConnectionSucceeded(false), HandleConnectionFailed);
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		private void HandleConnectionSucceeded(bool unhook)
		{
		    // A success that arrives after a cancel or timeout does not change the state or raise
		    // the event, though unhooking still runs.
		    if ( m_Connection == Progress.Started )
		    {
			    m_Connection = Progress.Completed;					
				m_TimoutEvent.Set();

                AsyncCompletedManager.RaiseEvent(new AsyncCompletedEventArgs(null, false, null), this);
		    }

            if (unhook)
            {
                UnhookEvents();
            }
		}

		private void HandleConnectionFailed(Exception exception)
		{
			HandleConnectionFailed(new AsyncCompletedEventArgs(exception, false, null));
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		private void HandleConnectionFailed(AsyncCompletedEventArgs args)
		{
		    if ( m_Connection == Progress.Started )
		    {
				// A null error marks a cancellation, which returns to NotStarted. An error or
				// timeout becomes Failed, so the state tells a user cancel apart from a failure.
				m_Connection = args.Error == null ? Progress.NotStarted : Progress.Failed;
				m_TimoutEvent.Set();

                AsyncCompletedManager.RaiseEvent(args, this);
		    }

	        UnhookEvents();
		}

		[Conditional("DEBUG")]
		private void TraceFailure(Exception exception)
		{
			if (exception != null)
			{
				String.Format(CultureInfo.InvariantCulture, "Failed to connect to Discovery Server.  Reason:{0}", exception.Message);
			}
		}

		[Conditional("DEBUG")]
		private void TraceMessage(string message)
		{
			String.Format(
				CultureInfo.InvariantCulture,
				"DiscoveryConnectionManager({0}): {1}",
				m_Id,
				message);
		}

		private void OnCheckTimeout(object sender, DoWorkEventArgs args)
		{
		    // Dispose closes the event, and a worker that starts afterwards then skips the wait.
		    if (m_TimoutEvent.SafeWaitHandle.IsClosed == false)
		    {
                TimeSpan timeout = (TimeSpan)args.Argument;
                // WaitOne returns false only when the timeout elapsed before any outcome set the
                // event.
                if (!m_TimoutEvent.WaitOne(timeout, false))
                {
                    HandleConnectionFailed(new TimeoutException());
                }
		    }
		}

		#endregion
		#region Events

		private AsyncCompletedManager AsyncCompletedManager
		{
			get
			{
				if (m_AsyncCompletedManager == null)
				{
                    // Created on first use with RaiseMostRecentEventForNewSubscribers set. Both
                    // add and remove of ConnectionCompleted go through this one instance.
                    m_AsyncCompletedManager = new AsyncCompletedManager {RaiseMostRecentEventForNewSubscribers = true};
				}

				return m_AsyncCompletedManager;
			}
		}

		public event AsyncCompletedEventHandler ConnectionCompleted
		{
			add
			{
				AsyncCompletedManager.Add(value);
			}
			remove
			{
				AsyncCompletedManager.Remove(value);
			}
		}

		#endregion

		protected override void Dispose( bool disposing )
		{
			try
			{
				if( disposing )
				{
					if( components != null )
					{
						components.Dispose();
					}

					// Drops any subscription and closes the watchdog handle; the finally block
					// lets base disposal run even if unhooking throws.
					UnhookEvents();
                    m_TimoutEvent.Close();
				}
			}
			finally
			{
				base.Dispose( disposing );
			}
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion

		/// <summary>
		/// NotStarted after construction, a cancel or Disconnect; Started during an attempt;
		/// Completed after success; Failed after an error, a timeout, or a CheckConnection that
		/// finds the access not notifying subscribers.
		/// </summary>
		public enum Progress
		{
			[ResourceDescription("ProgressNotStarted", typeof(Properties.Resources))]
			NotStarted,
			[ResourceDescription("ProgressStarted", typeof(Properties.Resources))]
			Started,
			[ResourceDescription("ProgressCompleted", typeof(Properties.Resources))]
			Completed,
			[ResourceDescription("ProgressFailed", typeof(Properties.Resources))]
			Failed,
		}

		private static readonly ServiceType m_ConnectionServiceType = ServiceType.Discovery;
        /// <summary>
        /// An AutoResetEvent, so one successful watchdog wait consumes the signal; ConnectAsync and
        /// OpenConnection reset it before each attempt.
        /// </summary>
        private readonly System.Threading.AutoResetEvent m_TimoutEvent = new System.Threading.AutoResetEvent(false);
		private AsyncCompletedManager m_AsyncCompletedManager;

		private Progress m_Connection = Progress.NotStarted;		
		private IDiscoveryAccess m_DiscoveryAccess;		        
		private System.ComponentModel.IContainer components;
		private readonly Guid m_Id = Guid.NewGuid();
	}
}
