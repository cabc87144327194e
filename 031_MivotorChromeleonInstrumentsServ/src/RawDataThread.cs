using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Exceptions;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.InstrumentServerInterfaces;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using log4net;

namespace Mivotor.Chromeleon.Instruments.Server
{
	/// <summary>
	/// The raw data storage thread management class.
	/// </summary>
	///
	/// <remarks>
	/// The raw data storage thread owns the raw data recorders. It dispatches the messages of the
	/// command pipe, the raw data pipe and the online data pipe, periodically flushes the raw data
	/// recorders, saves finished raw data and keeps finished recorders in memory for a limited time.
	/// </remarks>
	internal class RawDataThread : MainThread
	{
		/// <summary>
		/// The time the thread is waiting before beginning with the next execution cycle.
		/// </summary>
		private const int ExecuteSleepDuration = 11;

		/// <summary>
		/// Flush the raw data storages after this number of raw data thread loops.
		/// </summary>
		private const int FlushAfterMainLoopCount = 10;

		/// <summary>
		/// Time span the raw data storage thread keeps a finished recorder in memory. This
		/// provides instruments the time to access raw data upon acquisition completion.
		/// The value is given in milliseconds.
		/// </summary>
		private const int FinishedRecorderStorageTime = 60000;

		/// <summary>
		/// The interval for online results cleanup. The unit is milliseconds.
		/// </summary>
		private const int OnlineResultsCleanUpInterval = 3600000;

		/// <summary>
		/// The online results are supposed to be cleaned up only an hour after the acquisition.
		/// The unit is milliseconds.
		/// </summary>
		private const int MaximumOnlineResultsAge = 3600000;

		/// <summary>
		/// The millisecond timeout for the first pipe connection after creation.
		/// </summary>
		private const int InitialPipeConnectTimeout = 2500;

		/// <summary>
		/// The name of this thread for debugging.
		/// </summary>
		private const string ThreadName = "Raw Data Storage Thread";

		/// <summary>
		/// The intervall for checking the computer specific "Global Policies" in InstrumentPolicies.
		/// </summary>
		private readonly TimeSpan InstrumentPoliciesCheckInterval = TimeSpan.FromMinutes( 5 );

		/// <summary>
		/// The variable <see langword="true"/> when the raw data thread may stop the instrument
		/// controller service (which hosts the raw data thread).
		/// </summary>
		/// <value><see langword="true"/> when the controller may be stopped</value>
		private bool m_MayStopInstrumentController;

		/// <summary>
		/// The variable <see langword="true"/> when the raw data thread has decided to stop the instrument
		/// controller service (which hosts the raw data thread).
		/// </summary>
		/// <value><see langword="true"/> when the controller should be stopped</value>
		private bool m_StopInstrumentController;

		/// <summary>
		/// The variable <see langword="true"/> when the stop message has already been logged.
		/// </summary>
		/// <value><see langword="true"/> when the stop message has been logged</value>
		private bool m_LoggedStopMessage;

		/// <summary>
		/// The instance of the Windows NT service class, or <see langword="null"/> when the
		/// instrument controller is not running in a service.
		/// </summary>
		private InstrumentServerServiceWorker m_ServiceWorker;

		/// <summary>
		/// This collection stores all raw data recorders. Only add or remove via command.
		/// </summary>
		private RawDataRecorderCollection m_RawDataRecorders;

		/// <summary>
		/// This list has the message dispatchers in message processing order.
		/// </summary>
		private List<PipeMessageDispatcher> m_Dispatchers;

		/// <summary>
		/// The message dispatcher for the main pipe that handles the creation and closing of raw data recorders
		/// and raw data.
		/// </summary>
		private RawDataThreadDispatcher m_MainDispatcher;

		/// <summary>
		/// The message dispatcher for the command pipe that handles all raw data recorder life cycles.
		/// </summary>
		private RawDataStorageCommandDispatcher m_CommandDispatcher;

		/// <summary>
		/// The message dispatcher for the online data.
		/// </summary>
		private OnlineDataDispatcher m_OnlineDataDispatcher;

		/// <summary>
		/// The pipe id for main pipe that handles the creation and closing of raw data recorders and raw data.
		/// </summary>
		private string m_RawDataPipeId;

		/// <summary>
		/// The pipe id for the command pipe that handles all raw data recorder life cycles.
		/// </summary>
		private string m_CommandPipeId;

		/// <summary>
		/// The pipe id for the online data pipe.
		/// </summary>
		private string m_OnlinePipeId;

		/// <summary>
		/// Time stamp (Environment.TickCount) of the last check of
		/// machine specific instrument policies.
		/// </summary>
		/// <value>The time of the last check.</value>
		private int m_LastInstrumentPoliciesCheck;

		/// <summary>
		/// Global policies that are already known.
		/// </summary>
		/// <value>Known global policies for computer.</value>
		private GlobalPolicies m_KnownPolicies;

		/// <summary>
		/// This timer is used to periodically execute a clean up of the online results.
		/// </summary>
		private Timer m_CleanUpTimer;

		/// <summary>
		/// The logger of this class.
		/// </summary>
		private static readonly ILog sm_Log = LogManager.GetLogger( LogNames.ShortName( typeof( RawDataThread ) ) );

		/// <summary>
		/// Create a new raw data thread.
		/// </summary>
		///
		/// <param name="service">the instrument controller service</param>
		///
		/// <exception cref="ArgumentNullException">service must not be null</exception>
		///
		public RawDataThread( InstrumentServerServiceWorker service )
			: this( "RawData", "ExecToRawDataStorage", "OnlineData" )
		{
			if ( service == null )
				throw new ArgumentNullException( "service" );

			//
			// Remember the reference to the service so that the service can be stopped
			// if the thread has an anormal termination.
			//
			m_MayStopInstrumentController = true;
			// Setting the flag here is what allows RequestInstrumentControllerStop to take effect,
			// so only a thread created with a service worker can end up stopping the service.
			m_ServiceWorker = service;
		}

		/// <summary>
		/// Create a new raw data thread.
		/// </summary>
		///
		/// <param name="rawDataPipeId">the pipe id for the instrument data storage pipe</param>
		/// <param name="commandPipeId">the pipe id for the instrument command storage pipe</param>
		/// <param name="onlineDataPipeId">the pipe id for the online data pipe</param>
		/// <exception cref="StringArgumentNullOrEmptyException">rawDataPipeId must not be null or empty</exception>
		/// <exception cref="StringArgumentNullOrEmptyException">commandPipeId must not be null or empty</exception>
		/// <exception cref="StringArgumentNullOrEmptyException">onlineDataPipeId must not be null or empty</exception>
		public RawDataThread( string rawDataPipeId, string commandPipeId, string onlineDataPipeId )
			: base ( ThreadName )
		{
			if ( string.IsNullOrEmpty ( rawDataPipeId ) )
				throw new StringArgumentNullOrEmptyException ( "rawDataPipeId" );

			if ( string.IsNullOrEmpty ( commandPipeId ) )
				throw new StringArgumentNullOrEmptyException ( "commandPipeId" );

			if ( string.IsNullOrEmpty ( onlineDataPipeId ) )
				throw new StringArgumentNullOrEmptyException ( "onlineDataPipeId" );

			m_RawDataPipeId = rawDataPipeId;
			m_CommandPipeId = commandPipeId;
			m_OnlinePipeId = onlineDataPipeId;
			// The thread starts as the last step of construction, so every pipe id has to be
			// checked and stored above this line, because Execute reads them from the new thread.
			// In the service constructor, the caller's body runs after this line, so the thread
			// can already be running before the service worker is assigned.
			Thread.Start();
		}

		/// <summary>
		/// The variable <see langword="true"/> when the raw data thread may stop the instrument
		/// controller service (which hosts the raw data thread).
		/// </summary>
		/// <value><see langword="true"/> when the controller may be stopped</value>
		internal bool MayStopInstrumentController
		{
			get
			{
				return m_MayStopInstrumentController;
			}
			set
			{
				m_MayStopInstrumentController = value;
			}
		}

		/// <summary>
		/// The variable <see langword="true"/> when the raw data thread has decided to stop the instrument
		/// controller service (which hosts the raw data thread).
		/// </summary>
		/// <value><see langword="true"/> when the controller should be stopped</value>
		public bool StopInstrumentController
		{
			get
			{
				return m_StopInstrumentController;
			}
		}

		/// <summary>
		/// The raw data recorders of the thread.
		/// </summary>
		/// <value>A <see cref="RawDataRecorderCollection"/> for the <see cref="RawDataThread"/>.</value>
		public RawDataRecorderCollection Recorders
		{
			get
			{
				return m_RawDataRecorders;
			}
		}

		/// <summary>
		/// The finished raw data recorders of the thread.
		/// </summary>
		public RawDataRecorderCollection FinishedRecorders
		{
			get
			{
				return m_MainDispatcher.FinishedRecorders;
			}
		}

		/// <summary>
		/// Time stamp of the last instrument policies check.
		/// </summary>
		private int LastInstrumentPoliciesCheck
		{
			get
			{
				return m_LastInstrumentPoliciesCheck;
			}
		}

		#region class interface. Method used by other classes

		/// <summary>
		/// Causes the raw data thread to stop the instrument controller service as soon as
		/// the raw data has been processed. This is necessary to stop a running instrument control.
		///
		/// Caller must hold the class lock when calling this method.
		/// </summary>
		internal void RequestInstrumentControllerStop()
		{
			if ( MayStopInstrumentController )
			{
				// Both flags are set together. StopThread ends the main loop, and the second flag
				// makes the finally block in Execute stop the service once Terminate has closed
				// the recorders. If the controller may not be stopped, the request is ignored
				// completely and the thread keeps running.
				StopThread = true;
				m_StopInstrumentController = true;
			}
		}

		#endregion class interface. Method used by other classes

		#region Thread execution interface

		/// <summary>
		/// Execute the raw data storage thread.
		/// </summary>
		///
		/// <remarks>
		/// The raw data storage thread creates the pipe server endpoints, waits until the real time
		/// kernel connects and then processes messages until the thread is terminated.
		/// </remarks>
		protected override void Execute()
		{
			try
			{
				try
				{
					Initialise();

					// The counter is a long, so it does not overflow during a long run. At 10
					// loops per flush and a sleep of about 11 ms, flushing and saving happen
					// roughly every 110 ms plus the dispatch time. They also run on the very first
					// loop, because 0 % 10 == 0.
					long i = 0;

					while ( !StopThread )
					{
						// StopThread is checked again after each dispatcher because a dispatched
						// message can request a stop. This keeps later dispatchers from handling
						// more data after a stop has been requested.
						m_CommandDispatcher.DispatchMessages();
						if ( !StopThread )
						{
							m_MainDispatcher.DispatchMessages();
						}

						if ( !StopThread )
						{
							m_OnlineDataDispatcher.DispatchMessages ();
						}
						else
						{
							// When a stop is detected here, the stop message goes to the audit
							// trails at once, while the recorders still exist. Terminate then sees
							// m_LoggedStopMessage and does not log it a second time.
							LogStopMessage();
						}

						// The saving of the raw data can be the most time consuming task
						// and might be aborted by a stop request.
						if ( !StopThread && i % FlushAfterMainLoopCount == 0 )
						{
							FlushRawDataRecorderIfReasonable();
							SaveAndRemoveFinishedRawData();
						}

						if ( !StopThread )
						{
							ExecutePeriodicOperations();
							Thread.Sleep( ExecuteSleepDuration );
						}

						++i;
					}
				}
				catch ( ThreadAbortException threadAbortException )
				{
					// The abort is recorded before logging, so Terminate and
					// FinallyCloseAllRawDataRecorders know the thread is going down. Terminate
					// also skips the stop message because of this flag.
					ThreadHasTerminated = true;
					sm_Log.Error( threadAbortException.Message, threadAbortException );
				}
				catch ( Exception exception )
				{
					sm_Log.Error ( Properties.Resources.ErrorAbortedRawDataThread, exception );

					// An exception that happens after a stop request is only logged. Any other
					// exception is rethrown after the finally block has closed the recorders.
					if ( !StopThread )
						throw;
				}
			}
			finally
			{
				//
				// This method is called from the finally block to ensure that the results are
				// handled even when a thread abort is injected.
				//
				Terminate();

				// Both flags are checked again at this point because MayStopInstrumentController
				// can be cleared through its setter after a stop was requested.
				if ( StopInstrumentController && MayStopInstrumentController )
					StopInstrumentControllerNow();
			}
		}

		#endregion Thread execution interface

		#region Private execution helpers

		/// <summary>
		/// Initialise the raw data thread.
		/// </summary>
		///
		/// <remarks>
		/// Creates the raw data recorder collection and the message dispatchers with their pipes.
		/// Uses the initial pipe connect timeout.
		/// </remarks>
		private void Initialise()
		{
			// Logon and cache creation must come before the dispatchers are built. Pipe messages
			// are processed only after Initialise returns.
			LogonData.DoInstrumentControllerLogon ( true );
			InstrumentAcquisitionInfo.ClearInstrumentsHomeFolder();

			InstrumentDataItemUtilities.CreateItemCache ( InstrumentAcquisitionInfo.ExecutingUnitTests );

			//
			// Raw data recorder collection and pipe servers
			//
			m_RawDataRecorders = new RawDataRecorderCollection();
			m_Dispatchers = new List<PipeMessageDispatcher>();

			m_MainDispatcher = new RawDataThreadDispatcher( m_RawDataRecorders, this, m_RawDataPipeId );
			m_CommandDispatcher = new RawDataStorageCommandDispatcher( m_RawDataRecorders, m_CommandPipeId, m_MainDispatcher );
			// The collection refers back to the command dispatcher, so the command dispatcher must
			// exist before any recorder is added.
			m_RawDataRecorders.ExecToRawDataStorageThreadDispatcher = m_CommandDispatcher;

			// The order of this list sets the order in which the dispatchers are disposed in
			// PerformCleanup: command first, then main, then online data.
			m_Dispatchers.Add( m_CommandDispatcher );
			m_Dispatchers.Add( m_MainDispatcher );

			m_OnlineDataDispatcher = new OnlineDataDispatcher( m_RawDataRecorders, m_OnlinePipeId, m_MainDispatcher );
			m_Dispatchers.Add( m_OnlineDataDispatcher );

			//
			// Set timeout for the first pipe connection after creation.
			//
			m_CommandDispatcher.CreatePipe();
			m_OnlineDataDispatcher.CreatePipe();
			// Only the main pipe waits for a connection, and only for up to
			// InitialPipeConnectTimeout (2500 ms). The other two pipes are created without
			// waiting.
			m_MainDispatcher.ConnectPipe( InitialPipeConnectTimeout );

			// The ids are only needed to create the pipes. Clearing them here means the
			// constructor values are not used again after Initialise.
			m_RawDataPipeId = null;
			m_CommandPipeId = null;
			m_OnlinePipeId = null;

			// InstrumentPolicies
			m_LastInstrumentPoliciesCheck = Environment.TickCount;

			// interval for online results cleanup
			m_CleanUpTimer = new Timer ( PerformOnlineResultsCleanup, null, OnlineResultsCleanUpInterval, OnlineResultsCleanUpInterval );

			// This is set only after every dispatcher and the timer exist. If Initialise throws
			// earlier, PerformCleanup has to handle fields that are still null.
			IsInitialised = true;
		}

		/// <summary>
		/// Flush raw data storages if reasonable.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
			Justification = "Saving raw data can lead to an unknown exception. But this should not terminate the raw data storage thread. Instead the error is sent to the real time kernel." )]
		private void FlushRawDataRecorderIfReasonable()
		{
			foreach ( RawDataRecorder recorder in m_RawDataRecorders )
			{
				try
				{
					// Errors are caught for each recorder, so one failing recorder does not stop
					// the others from being flushed. The error is reported for that recorder's
					// instrument.
					recorder.FlushIfReasonable();
				}
				catch ( Exception exception )
				{
					Trace.TraceError( @"RawDataThread.FlushRawDataRecorderIfReasonable Exception:" + "\r\n" + InstrumentServerException.AllErrorMessages( exception ) );
					m_MainDispatcher.LogAbortError( recorder.Instrument, exception );
				}
			}
		}

		/// <summary>
		/// Save and remove finished and aborted raw data.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
			Justification = "Saving raw data can lead to an unknown exception. But this should not terminate the raw data storage thread. Instead the error is sent to the real time kernel." )]
		private void SaveAndRemoveFinishedRawData()
		{
			string allErrorMessages;

			foreach ( RawDataRecorder recorder in m_RawDataRecorders )
			{
				try
				{
					// Only recorders in the Finished state are saved. Recorders that are still
					// recording are left for a later pass.
					if ( recorder.State == RawDataRecorderState.Finished )
						recorder.CloseAndSave();
				}
				catch ( Exception exception )
				{
					// the businness logic requires not open the Brimerel EventLog and/or the task for tasklog entry
					if ( recorder is AuditTrailRecorder )
					{
						allErrorMessages = InstrumentServerException.AllErrorMessages( exception );
						sm_Log.Error ( exception.Message, exception );

						m_MainDispatcher.LogAuditTrailMessage ( null,
							allErrorMessages,
							AuditLevel.Warning );
					}
					else
					{
						m_MainDispatcher.LogAbortError( recorder.Instrument, exception );
					}

					// The failed recorder is aborted, so the removal step below moves it to the
					// finished list as Aborted instead of trying to save it again on every pass.
					recorder.AbortSafe();
				}
			}

			// Saving must come before removal, because only FinishedAndSaved or Aborted recorders
			// are moved out of the active collection.
			RemoveCompletedRawDataReferences();
			RemoveOldFinishedRecorders();
		}

		/// <summary>
		/// Remove completed raw data references from the recorder lists.
		/// </summary>
		private void RemoveCompletedRawDataReferences()
		{
			List<RawDataRecorder> removeRecorders = new List<RawDataRecorder>();

			//
			// Find the recorders that should be shifted to the finished recorders list.
			//
			foreach ( RawDataRecorder recorder in m_RawDataRecorders )
			{
				// These are collected into a separate list first, because removing from
				// m_RawDataRecorders while looping over it would break the loop.
				if ( recorder.State == RawDataRecorderState.FinishedAndSaved ||
					recorder.State == RawDataRecorderState.Aborted )
				{
					removeRecorders.Add( recorder );
				}
			}

			//
			// Sort recorders into the correct list.
			//
			foreach ( RawDataRecorder recorder in removeRecorders )
			{
				// Remove previous ones
				m_RawDataRecorders.Remove( recorder );

				string storeName = recorder.Name;
				string instrumentName = recorder.Instrument;

				SignalRecorder signalRecorder = recorder as SignalRecorder;
				if ( signalRecorder != null )
				{
					// Only one finished recorder is kept per store name and instrument. An older
					// one with the same key is replaced, so lookups find the most recent data.
					var oldRecorder = FinishedRecorders.GetSignalRecorder ( null, storeName, instrumentName );
					if ( oldRecorder != null )
						FinishedRecorders.Remove ( oldRecorder );

					FinishedRecorders.Add( recorder );
					continue;
				}

				SpectralFieldRecorder fieldRecorder = recorder as SpectralFieldRecorder;
				if ( fieldRecorder != null )
				{
					var oldRecorder = FinishedRecorders.GetSpectralFieldRecorder ( null, storeName, instrumentName );
					if ( oldRecorder != null )
						FinishedRecorders.Remove ( oldRecorder );

					FinishedRecorders.Add( recorder );
					continue;
				}
			}
		}

		/// <summary>
		/// Remove old finished recorders that are kept in memory for a limited time.
		/// </summary>
		///
		/// <remarks>
		/// The raw data storage thread keeps references to the finished recorders for the time given in
		/// <see cref="FinishedRecorderStorageTime"/>. This allows client instruments to access the data
		/// in memory while the changes are sent to them. After that time the raw data is assumed to be
		/// loaded from disk.
		/// </remarks>
		private void RemoveOldFinishedRecorders()
		{
			int tickCount = Environment.TickCount;
			List<RawDataRecorder> removeRecorders = null;

			//
			// Find the recorders that should be released.
			//
			foreach ( RawDataRecorder recorder in FinishedRecorders )
			{
				// The storage time is measured from the recorder's last flush, not from when it
				// was moved to the finished list. For example, a recorder last flushed 70000 ms
				// ago is released on the next pass, because 70000 > 60000. Subtracting TickCount
				// values still gives the right elapsed time when the counter wraps around.
				if ( tickCount - recorder.LastFlushTickCount > FinishedRecorderStorageTime )
				{
					// The list is only created when something has expired, so most passes allocate
					// nothing.
					if ( removeRecorders == null )
						removeRecorders = new List<RawDataRecorder>();
					removeRecorders.Add( recorder );
				}
			}

			//
			// Release the references to the recorders.
			//
			if ( removeRecorders != null )
			{
				foreach ( RawDataRecorder recorder in removeRecorders )
					FinishedRecorders.Remove( recorder );
			}
		}

		/// <summary>
		/// Finally close all raw data recorders.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
			Justification = "Saving raw data can lead to an unknown exception. But this should not terminate the raw data storage thread. Instead the error is sent to the real time kernel." )]
		private void FinallyCloseAllRawDataRecorders()
		{
			foreach ( RawDataRecorder recorder in m_RawDataRecorders )
			{
				try
				{
					AuditTrailRecorder auditTrailRecorder = recorder as AuditTrailRecorder;
					if ( auditTrailRecorder != null )
					{
						InstrumentAcquisitionInfo acquisitionInfo = auditTrailRecorder.AcquisitionInfo;
						// When shutting down, the audit trail task is told not to upload source
						// items or remove the finished task.
						CustomizedSyncParameters parameters = acquisitionInfo.InstrumentAuditTrailTaskParameters;
						if ( parameters != null )
							parameters.UploadSourceItemsAndRemoveFinishedTask = false;
					}

					if ( recorder.State != RawDataRecorderState.FinishedAndSaved &&
						recorder.State != RawDataRecorderState.Aborted )
					{
						// A live thread saves unfinished recorders. Otherwise they are only
						// aborted. Recorders that are already saved or aborted are left alone.
						if ( IsAlive )
							recorder.CloseAndSave();
						else
							recorder.Abort();
					}
				}
				catch ( ThreadAbortException )
				{
					// An abort during the final close cancels only the current recorder. The loop
					// goes on to the next one.
					ThreadHasTerminated = true;
					// cancel close
				}
				catch ( Exception exception )
				{
					sm_Log.Error( exception.Message, exception );
					Trace.TraceError ( @"RawDataThread.FinallyCloseAllRawDataRecorders Exception:" + "\r\n" + InstrumentServerException.AllErrorMessages ( exception ) );
					recorder.AbortSafe();
				}
			}
		}

		/// <summary>
		/// Execute the periodic RawDataThread tasks.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
			Justification = "An unexpected exception should not terminate the raw data storage thread." )]
		private void ExecutePeriodicOperations()
		{
			// Policy checks are skipped completely while unit tests are running.
			if ( InstrumentAcquisitionInfo.ExecutingUnitTests )
				return;

			try
			{
				CheckForInstrumentPoliciesChange();
			}
			catch ( Exception exception )
			{
				sm_Log.Error( exception.Message, exception );
				if ( IsAlive )
				{
					string allErrorMessages = InstrumentServerException.AllErrorMessages( exception );
					// Errors are sent to the audit trail only while the thread is alive. In every
					// other case they are only logged.
					m_MainDispatcher.LogAuditTrailMessage( string.Empty,
						allErrorMessages,
						AuditLevel.Warning );
				}
			}
		}

		/// <summary>
		/// Check global policies specific to this computer for changes.
		/// </summary>
		private void CheckForInstrumentPoliciesChange()
		{
			// check if minimum time since last check is elapsed
			if ( Environment.TickCount - LastInstrumentPoliciesCheck >= InstrumentPoliciesCheckInterval.TotalMilliseconds )
			{
				try
				{
					//
					// For the first call the known policies are initialised.
					if ( m_KnownPolicies == null )
					{
						// The first baseline is taken before the refresh below, so a change made
						// since logon is found on the first check.
						m_KnownPolicies = new GlobalPolicies( LogonData.GlobalPolicies );
					}

					LogonData.RefreshGlobalPolicies(); // needed when changed in Chromeleon client

					// check settings
					GlobalPolicies newPolicies = LogonData.GlobalPoliciesOfComputer;

					if ( newPolicies != null &&
						 m_KnownPolicies != null )
					{
						// check if parameters are different
						if ( newPolicies.ArchiveAuditTrails != m_KnownPolicies.ArchiveAuditTrails  ||
							 newPolicies.ArchiveAuditTrailsLocation!= m_KnownPolicies.ArchiveAuditTrailsLocation  ||
							 newPolicies.DeleteAuditTrails != m_KnownPolicies.DeleteAuditTrails  ||
							 !newPolicies.AuditTrailPersistTime.Equals( m_KnownPolicies.AuditTrailPersistTime ))
						{
							//
							//  get all raw data recorders that could change the "audit trail task" because
							//  - "UpdateAt" and
							//  - "RemoveAt" are comparable relative timestamps, therefore the timestamp with current time has to be updated
							//
							var recorders = m_RawDataRecorders.GetAuditTrailRecorders();

							foreach ( AuditTrailRecorder recorder in recorders )
							{
								// "UpdateAt" and "RemoveAt" have to be updated (e.g. Update at 0:00 means "immediately" and Keep for 0:00 means "forever"(instead of about at the same time))
								recorder.AcquisitionInfo.UpdatedInstrumentAuditTrailTasks = false;

								//
								// Update Tasks if changed.
								//
								try
								{
									// A failure for one recorder is logged against its instrument,
									// and the rest of the recorders are still updated.
									recorder.UpdateSchedulerTasks( newPolicies );
								}
								catch ( InstrumentServerException ex )
								{
									m_MainDispatcher.LogAuditTrailMessage( recorder.Instrument, ex.AllMessages, AuditLevel.Warning );
								}
							}

							// A copy is stored as the new baseline, so later changes to the shared
							// policies object are still detected.
							m_KnownPolicies = new GlobalPolicies( newPolicies );
						}
					}
				}
				finally
				{
					// The timestamp is set in a finally block, so a failing check is retried after
					// the full interval and not on every loop.
					m_LastInstrumentPoliciesCheck = Environment.TickCount;
				}
			}
		}

		private void PerformOnlineResultsCleanup ( object state )
		{
			// Online results older than MaximumOnlineResultsAge (3600000 ms, one hour) are
			// removed.
			WcfInstrument.SharedData.RemoveItemsOlderThan( MaximumOnlineResultsAge );
		}

		/// <summary>
		/// Terminate the raw data thread.
		/// </summary>
		///
		/// <remarks>
		/// All recorded but not yet created raw data items are created, the pipe server endpoints
		/// are closed and all the references to the raw data recorders are removed.
		/// </remarks>
		private void Terminate()
		{
			try
			{
				// The stop message is not logged here if the loop already logged it, or if the
				// thread was aborted. Without recorders (initialisation failed before it created
				// them) there is nothing to log to or close.
				if ( m_RawDataRecorders != null )
				{
					if ( !m_LoggedStopMessage && !ThreadHasTerminated )
						LogStopMessage();

					FinallyCloseAllRawDataRecorders();
				}
			}
			catch ( ThreadAbortException threadAbortException )
			{
				ThreadHasTerminated = true;
				sm_Log.Error( threadAbortException.Message, threadAbortException );
			}
			catch ( Exception exception )
			{
				sm_Log.Error( exception.Message, exception );
				throw;
			}
			finally
			{
				// Cleanup runs even when closing fails or is aborted, so the pipes, the timer and
				// the shared data are always released.
				PerformCleanup();
				ThreadHasTerminated = true;
			}
		}

		/// <summary>
		/// Cleanup the raw data thread.
		/// </summary>
		///
		/// <remarks>
		/// The cleanup timer is disposed, the pipe server endpoints are closed and
		/// the shared online data and the item cache are released.
		/// </remarks>
		protected override void PerformCleanup()
		{
			try
			{
				if ( m_CleanUpTimer != null )
				{
					// The timer is disposed first so that no cleanup callback runs while the
					// shared data is being cleared below.
					m_CleanUpTimer.Dispose ();
					m_CleanUpTimer = null;
				}

				if ( m_Dispatchers != null )
				{
					foreach ( PipeMessageDispatcher dispatcher in m_Dispatchers )
						dispatcher.Dispose();

					m_Dispatchers.Clear();
				}

				// After cleanup, FinishedRecorders throws because the main dispatcher is null.
				m_MainDispatcher = null;
				m_CommandDispatcher = null;
				m_OnlineDataDispatcher = null;

				WcfInstrument.SharedData.Clear ();
				InstrumentAcquisitionInfo.ClearStaticMembers();

				if ( ItemCache.Current != null )
				{
					ItemCache.Current.Dispose ();
					ItemCache.Current = null;
				}
			}
			catch ( ThreadAbortException threadAbortException )
			{
				ThreadHasTerminated = true;
				sm_Log.Error( threadAbortException.Message, threadAbortException );
			}
			catch ( Exception exception )
			{
				sm_Log.Error( exception.Message, exception );
				throw;
			}
			finally
			{
				if ( !InstrumentAcquisitionInfo.ExecutingUnitTests )
					sm_Log.Info( "Terminated the raw data storage thread." );
			}
		}

		/// <summary>
		/// Log a message that the thread is stopping.
		/// </summary>
		private void LogStopMessage()
		{
			string message = Properties.Resources.MessageStoppingServer;

			IList<AuditTrailRecorder> recorders = m_RawDataRecorders.GetAuditTrailRecorders();

			foreach ( AuditTrailRecorder recorder in recorders )
			{
				recorder.Log (
					message,
					AuditLevel.Information,
					AuditTrailMessageCategory.Information );
			}

			m_LoggedStopMessage = true;
		}

		/// <summary>
		/// Stop the instrument controller at the end of the execution cycle.
		/// </summary>
		///
		/// <exception cref="Exception">Exception occurred while stopping service</exception>
		private void StopInstrumentControllerNow()
		{
			try
			{
				// When running as a service, the service is stopped through the Windows service
				// controller, and only if it is currently Running. Otherwise the worker given to
				// the constructor is stopped, if there is one.
				if ( InstrumentServerServiceWorker.IsRunningAsService )
				{
					string serviceName = "ChromeleonInstrumentServer";

					using ( ServiceController serviceController = Mivotor.Chromeleon.Common.Services.ServiceControllerUtil.GetLocalServiceController( serviceName ) )
					{
						if ( serviceController.Status == ServiceControllerStatus.Running )
							serviceController.Stop();
					}
				}
				else if ( m_ServiceWorker != null )
				{
					m_ServiceWorker.Stop();
				}
			}
			catch ( Exception exception )
			{
				sm_Log.Fatal( "The instrument controller service cannot be stopped.", exception );
				// The error is rethrown after logging, so it leaves the finally block in Execute.
				throw;
			}
		}

		#endregion Private execution helpers
	}
}
