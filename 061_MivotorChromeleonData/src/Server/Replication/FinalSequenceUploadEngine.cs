/*
 * Runs the final step of a sequence upload for one item as a small state machine. Start removes
 * the redirect info of the original sequence, retrying every second while the worker reports a
 * retryable failure. Finish then removes the XVault copy and drops the cached item-id map entry.
 * Cancel, Retry and the Status and ErrorMessage pair let other threads steer and observe the run;
 * status, error text and the cancel flag are written under one static lock shared by all
 * instances. A caller starts the engine, waits for RedirectInfoOriginalSequenceRemoved, and only
 * then calls Finish, which throws while redirect removal is still pending.
 */
using System;
using System.Globalization;
using System.Threading;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common.Replication;
using Mivotor.Chromeleon.Data.Common.Replication.DataAccess;
using Mivotor.Chromeleon.Data.RawFileServer.Properties;
using JetBrains.Annotations;
using log4net;

namespace Mivotor.Chromeleon.Data.Server.Replication
{
    internal sealed class FinalSequenceUploadEngine : IFinalSequenceUploadEngine
    {
        [NotNull] private static readonly ILog s_Log = LogManager.GetLogger( typeof(FinalSequenceUploadEngine) );
        /// <summary>
        /// The lock is static, so every engine instance serializes its status changes on the same
        /// lock.
        /// </summary>
        private static readonly object s_StatusLock = new object();

        /// <summary>
        /// Set by Cancel and acted on only at the checkpoints inside Start. SetRetryStatus clears
        /// it.
        /// </summary>
        private bool m_CancelRequested;
        private string m_ErrorMessage;
        private FinalSequenceUploadStatus m_Status;
        private ITxpServiceCache m_ServiceCache;

        public FinalSequenceUploadEngine( [NotNull] TxpItemId txpItemId )
        {
            TxpItemId = txpItemId;

            // The initial status must be Instantiated, because Start refuses to run from any state
            // except Instantiated or TemporaryError.
            lock ( s_StatusLock )
                {
                    m_Status = FinalSequenceUploadStatus.Instantiated;
                    m_ErrorMessage = string.Empty;
                }
        }

        #region Implementation of IFinalSequenceUploadEngine

        public TxpItemId TxpItemId { get; private set; }

        public FinalSequenceUploadStatus Status
        {
            get { return m_Status; }
        }

        public string ErrorMessage
        {
            get { return m_ErrorMessage; }
        }

        /// <summary>
        /// Runs on the calling thread until the redirect removal succeeds, fails without a retry,
        /// or is cancelled. FinalUploadEngine.Add calls it on a Task.Run task.
        /// </summary>
        public void Start()
        {
            lock ( s_StatusLock )
                {
                    // A cancel requested before the run began ends it at once as Cancelled,
                    // without running the worker.
                    if ( m_CancelRequested )
                        {
                            m_Status = FinalSequenceUploadStatus.Cancelled;
                            m_ErrorMessage = string.Format( CultureInfo.CurrentCulture, Resources.FinalSequenceUploadEngine_Start_Upload_was_cancelled_by_user_ );
                            return;
                        }

                    // Blocks a repeated Start. Only a fresh engine, or one left in TemporaryError
                    // by a failed pass, may proceed.
                    if ( m_Status != FinalSequenceUploadStatus.Instantiated && m_Status != FinalSequenceUploadStatus.TemporaryError )
                        {
                            s_Log.DebugFormat( "IPC - Removal of redirect info task for {0} already launched ...", TxpItemId );
                            return;
                        }
                }


            // Each pass marks the status Removing, checks for a cancel, runs the worker, records
            // the outcome, then decides whether to loop. Example: a retryable failure gives
            // TemporaryError, which supports retry, so after one second the status is reset to
            // TemporaryError and the next pass starts. A success gives
            // RedirectInfoOriginalSequenceRemoved, which does not support retry, so the loop ends.
            while ( true )
            {
            s_Log.DebugFormat( "IPC - Launching remove redirect info task for {0}...", TxpItemId );

                lock ( s_StatusLock )
                    {
                        m_Status = FinalSequenceUploadStatus.RemovingRedirectInfoOriginalSequence;
                    }

                lock ( s_StatusLock )
                    {
                        if ( m_CancelRequested )
                            {
                                m_Status = FinalSequenceUploadStatus.Cancelled;
                                m_ErrorMessage = string.Format( CultureInfo.CurrentCulture, Resources.FinalSequenceUploadEngine_Start_Upload_was_cancelled_by_user_ );
                                return;
                            }
                    }

                var removeRemoteSequenceRedirectInfoWorker = new RemoveRemoteSequenceRedirectInfoWorker( TxpItemId, new ManualResetEvent( false ) );

                // Calls the worker's callback directly on this thread, so its outcome can be read
                // on the next line. The event passed in is not waited on here.
                removeRemoteSequenceRedirectInfoWorker.ThreadPoolCallback( null );

                s_Log.DebugFormat( "IPC - Removing RedirectInfo of ({0}) results in {1}. Error message: {2}",
                                   removeRemoteSequenceRedirectInfoWorker.TxpItemId,
                                   removeRemoteSequenceRedirectInfoWorker.Succeed,
                                   removeRemoteSequenceRedirectInfoWorker.Error );

                lock ( s_StatusLock )
                    {
                        // A failure after a cancel request is reported as Cancelled rather than as
                        // an error. A success wins even if a cancel was requested meanwhile.
                        if ( !removeRemoteSequenceRedirectInfoWorker.Succeed && m_CancelRequested )
                            {
                                m_Status = FinalSequenceUploadStatus.Cancelled;
                                m_ErrorMessage = string.Format( CultureInfo.CurrentCulture, Resources.FinalSequenceUploadEngine_Start_Upload_was_cancelled_by_user_ );
                                return;
                            }

                        // Success maps to RedirectInfoOriginalSequenceRemoved, a retryable failure
                        // to TemporaryError and any other failure to FatalError. The worker's
                        // error text is kept in every case.
                        m_Status = removeRemoteSequenceRedirectInfoWorker.Succeed ? FinalSequenceUploadStatus.RedirectInfoOriginalSequenceRemoved :
                                   removeRemoteSequenceRedirectInfoWorker.RetryPossible ? FinalSequenceUploadStatus.TemporaryError :
                                       FinalSequenceUploadStatus.FatalError;
                        m_ErrorMessage = removeRemoteSequenceRedirectInfoWorker.Error;
                    }

                // Outcomes without a retry end the loop here, and this includes every FatalError.
                if ( !removeRemoteSequenceRedirectInfoWorker.RetryPossible )
                    break;

                // At this point the status is either RedirectInfoOriginalSequenceRemoved, which
                // ends the loop, or TemporaryError, which continues it.
                if ( !CurrentStatusSupportsRetry() )
                    break;

                // A fixed one-second pause separates attempts. A cancel that arrives during the
                // pause is caught by the check below.
                Thread.Sleep( 1000 );
                if ( !removeRemoteSequenceRedirectInfoWorker.Succeed && m_CancelRequested )
                {
                    m_Status = FinalSequenceUploadStatus.Cancelled;
                    m_ErrorMessage = string.Format( CultureInfo.CurrentCulture, Resources.FinalSequenceUploadEngine_Start_Upload_was_cancelled_by_user_ );
                    return;
                }
                SetRetryStatus();
            }
        }

        /// <summary>
        /// Runs the XVault cleanup only after the redirect info is gone, or again after an earlier
        /// cleanup failed. It blocks the caller while the worker runs. Statuses not listed, such as
        /// TemporaryError, leave the method without doing anything.
        /// </summary>
        public void Finish()
        {
            switch ( Status )
                {
                case FinalSequenceUploadStatus.Instantiated:
                case FinalSequenceUploadStatus.RemovingRedirectInfoOriginalSequence:
                    throw new InvalidOperationException( Resources.FinalSequenceUploadEngine_Cleanup_A_cleanup_of_a_sequence_which_is_still_redirected_is_not_supported );

                case FinalSequenceUploadStatus.RedirectInfoOriginalSequenceRemoved:
                case FinalSequenceUploadStatus.CleanupError:
                    RemoveXVaultSequence();
                    break;
                case FinalSequenceUploadStatus.RunningCleanupOfXVaultSequence:
                case FinalSequenceUploadStatus.Completed:
                case FinalSequenceUploadStatus.FatalError:
                case FinalSequenceUploadStatus.Cancelled:
                    break;
                }
        }

        /// <summary>
        /// Returns false once the redirect info has been removed, since the run can no longer be
        /// stopped. For the early states it only sets the flag that Start checks, so the cancel
        /// takes effect at Start's next checkpoint. FatalError and Cancelled return true without
        /// changing anything.
        /// </summary>
        public bool Cancel()
        {
            switch ( Status )
                {
                case FinalSequenceUploadStatus.RedirectInfoOriginalSequenceRemoved:
                case FinalSequenceUploadStatus.RunningCleanupOfXVaultSequence:
                case FinalSequenceUploadStatus.Completed:
                case FinalSequenceUploadStatus.CleanupError:
                    return false;

                case FinalSequenceUploadStatus.Instantiated:
                case FinalSequenceUploadStatus.RemovingRedirectInfoOriginalSequence:
                case FinalSequenceUploadStatus.TemporaryError:
                    return CancelOperation();

                default:
                    return true;
                }
        }

        /// <summary>
        /// Allowed for statuses not excluded by CurrentStatusSupportsRetry, such as TemporaryError,
        /// FatalError, CleanupError and Cancelled. The reset to TemporaryError lets Start pass its
        /// entry guard, and the redirect removal then runs again on the calling thread.
        /// </summary>
        public void Retry()
        {
            if ( CurrentStatusSupportsRetry() == false )
                return;

            SetRetryStatus();
            Start();
        }

        #endregion

        private void SetRetryStatus()
        {
            lock ( s_StatusLock )
                {
                    m_Status = FinalSequenceUploadStatus.TemporaryError;
                    m_CancelRequested = false;
                    m_ErrorMessage = Resources.FinalSequenceUploadEngine_Retry_Retrying_upload____;
                }
        }

        /// <summary>
        /// Returns true for the failure and cancel states and false while work is pending, running
        /// or done.
        /// </summary>
        private bool CurrentStatusSupportsRetry()
        {
            switch ( Status )
                {
                case FinalSequenceUploadStatus.Instantiated:
                case FinalSequenceUploadStatus.RemovingRedirectInfoOriginalSequence:
                case FinalSequenceUploadStatus.RedirectInfoOriginalSequenceRemoved:
                case FinalSequenceUploadStatus.RunningCleanupOfXVaultSequence:
                case FinalSequenceUploadStatus.Completed:
                    return false;
                default:
                    return true;
                }
        }

        private bool CancelOperation()
        {
            lock ( s_StatusLock )
                {
                    m_CancelRequested = true;
                }

            return true;
        }

        /// <summary>
        /// Uses the worker fan-out pattern with a single worker. Each worker gets its own
        /// ManualResetEvent and is kept in holderArray so its result can be read after the wait.
        /// </summary>
        private void RemoveXVaultSequence()
        {
            const int numberOfThreads = 1;
            var doneEvents = new ManualResetEvent[numberOfThreads];
            var holderArray = new RemoveXVaultSequenceWorker[numberOfThreads];

            s_Log.DebugFormat( "launching {0} tasks...", numberOfThreads );

            lock ( s_StatusLock )
                {
                    m_Status = FinalSequenceUploadStatus.RunningCleanupOfXVaultSequence;
                }

            for ( int index = 0; index < numberOfThreads; index++ )
                {
                    doneEvents[index] = new ManualResetEvent( false );
                    var removeXVaultSequenceWorker = new RemoveXVaultSequenceWorker( TxpItemId, doneEvents[index], false );
                    holderArray[index] = removeXVaultSequenceWorker;

                    ThreadPool.QueueUserWorkItem( removeXVaultSequenceWorker.ThreadPoolCallback, index );
                }

            //All clear - wait for all to finish
            //Max 3 minutes
            WaitHandle.WaitAll( doneEvents, new TimeSpan( 0, 0, 3, 0 ) ); //simply block the calling task until all threadpool task ends 

            s_Log.DebugFormat( "All removals are complete." ); //is reached if all worker events got set or timeout reached

            //Check the results.
            for ( int index = 0; index < numberOfThreads; index++ )
                {
                    // The return value of WaitAll is not checked. After a timeout, the status is
                    // decided by whatever Succeed and Error the worker holds at that moment.
                    RemoveXVaultSequenceWorker removeXvault = holderArray[index];

                    s_Log.DebugFormat( "Removing XVault sequence of ({0}) results in {1}. Error message: {2}",
                                       removeXvault.TxpItemId,
                                       removeXvault.Succeed,
                                       removeXvault.Error );

                    lock ( s_StatusLock )
                        {
                            m_Status = removeXvault.Succeed ? FinalSequenceUploadStatus.Completed : FinalSequenceUploadStatus.CleanupError;
                            m_ErrorMessage = removeXvault.Error;
                        }

                    // The cached map entry is dropped only after a successful removal. A failure
                    // leaves the status at CleanupError, from which Finish can run the cleanup
                    // again.
                    if ( !removeXvault.Succeed )
                        continue;

                    try
                        {
                            // A failure here is only logged as a warning, and the status stays
                            // Completed.
                            TxpServiceCache.RemoveCachedItemIdItemIdMap( TxpItemId.XVaultItemId );
                        }
                    catch ( Exception ex )
                        {
                            s_Log.Warn( $"Cleanup of cached item id item id map entry  '{TxpItemId.XVaultItemId}' failed.", ex );
                        }
                }
        }

        /// <summary>
        /// Resolved from the ServiceLocator on first use and reused afterwards.
        /// </summary>
        [NotNull] private ITxpServiceCache TxpServiceCache
        {
            get
            {
                return m_ServiceCache ?? ( m_ServiceCache = ServiceLocator.GetService<ITxpServiceCache>() );
            }
        }
    }
}
