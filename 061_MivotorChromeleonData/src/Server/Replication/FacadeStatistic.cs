/*
 * Keeps replication statistics per instance. Each started download or upload is stored under its
 * task id with a start time and a description. The entry is later enriched with engine information
 * and redirect-removal times, then closed as succeeded or failed; closing updates the running
 * counters, logs the entry and drops it. Every public method takes one static lock, so all
 * instances serialize against each other while each keeps its own counters and entry table. Calls
 * for a task id are expected in this order: an Increment for download or upload, then any Track
 * calls, then IncrementSuccessful or IncrementFailed. Calls for an id not in the table are
 * ignored.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Common.Replication;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using Mivotor.Chromeleon.Data.Common.Replication.Server;
using JetBrains.Annotations;
using log4net;

namespace Mivotor.Chromeleon.Data.Server.Replication
{
    internal sealed class FacadeStatistic : IFacadeStatistic
    {
        /// <summary>
        /// The lock is static, so every instance of the class shares it even though the counters
        /// and entries it guards belong to each instance.
        /// </summary>
        [NotNull] private static readonly object s_LockObject = new object();
        [NotNull] private static readonly ILog s_Log = LogManager.GetLogger( typeof(FacadeStatistic) );

        /// <summary>
        /// The id is random per instance and is printed in every log line, so counters from
        /// different instances can be told apart.
        /// </summary>
        [NotNull] private readonly Guid m_InstanceId = Guid.NewGuid();
        /// <summary>
        /// Holds open tasks only. Entries are added when a transfer starts and removed once it is
        /// marked succeeded or failed.
        /// </summary>
        [NotNull] private readonly IDictionary<Guid, StatisticEntry> m_StatisticEntries = new Dictionary<Guid, StatisticEntry>();

        /// <summary>
        /// These are running totals for the lifetime of the instance and are never reset or
        /// decremented. They are logged as Downloads [succeeded/failed/all] and Uploads
        /// [succeeded/failed/cancelled/all].
        /// </summary>
        private long m_DownloadsAll;
        private long m_DownloadFailed;
        private long m_DownloadSucceed;
        private long m_UploadAll;
        private long m_UploadCancelled;
        private long m_UploadFailed;
        private long m_UploadSucceed;

        #region Implementation of IFacadeStatistic

        public void IncrementDownload( Guid taskid, DownloadOperationParams downloadOperationParams )
        {
            lock ( s_LockObject )
                {
                    // The total is counted before the Add below. A duplicate task id makes
                    // Dictionary.Add throw ArgumentException, so that call still raises the total
                    // without creating an entry.
                    m_DownloadsAll++;

                    var information = downloadOperationParams != null ?
                        $"XVault URL:'{downloadOperationParams.ControllerVaultItem}';Original URL:'{downloadOperationParams.RemoteItem}';InstrumentName:'{downloadOperationParams.InstrumentName}';UsesMsDevice:'{downloadOperationParams.UsesMSDevice}';DownloadMode:'{downloadOperationParams.Mode}'" :
                        "no details provided";

                    m_StatisticEntries.Add( taskid, new StatisticEntry( StatEntryType.Download, DateTime.Now, information ) );

                    // Example: with 3 downloads started, 2 succeeded, none failed and no uploads,
                    // this logs "Downloads [2/0/3]; Uploads [0/0/0/0]".
                    s_Log.InfoFormat( "Stat ID {7}; Downloads [{0}/{1}/{2}]; Uploads [{3}/{4}/{5}/{6}]",
                                      m_DownloadSucceed,
                                      m_DownloadFailed,
                                      m_DownloadsAll,
                                      m_UploadSucceed,
                                      m_UploadFailed,
                                      m_UploadCancelled,
                                      m_UploadAll,
                                      m_InstanceId );
                }
        }

        public void IncrementUpload( Guid taskid, TxpItemId txpItemId )
        {
            lock ( s_LockObject )
                {
                    m_UploadAll++;

                    var information = txpItemId != null ? txpItemId.ToString() : "no details provided";

                    m_StatisticEntries.Add( taskid, new StatisticEntry( StatEntryType.Upload, DateTime.Now, information ) );

                    s_Log.InfoFormat( "Stat ID {7}; Downloads [{0}/{1}/{2}]; Uploads [{3}/{4}/{5}/{6}]",
                                      m_DownloadSucceed,
                                      m_DownloadFailed,
                                      m_DownloadsAll,
                                      m_UploadSucceed,
                                      m_UploadFailed,
                                      m_UploadCancelled,
                                      m_UploadAll,
                                      m_InstanceId );
                }
        }

        /// <summary>
        /// A cancellation is counted only for a task still in the table, and the entry is left in
        /// place. A later IncrementSuccessful or IncrementFailed for the same key therefore still
        /// closes it and also adds to succeeded or failed.
        /// </summary>
        public void IncrementCancelUpload( Guid key )
        {
            lock ( s_LockObject )
                {
                    if ( !m_StatisticEntries.ContainsKey( key ) )
                        return;

                    m_UploadCancelled++;

                    s_Log.InfoFormat( "Stat ID {7}; Downloads [{0}/{1}/{2}]; Uploads [{3}/{4}/{5}/{6}]",
                                      m_DownloadSucceed,
                                      m_DownloadFailed,
                                      m_DownloadsAll,
                                      m_UploadSucceed,
                                      m_UploadFailed,
                                      m_UploadCancelled,
                                      m_UploadAll,
                                      m_InstanceId );
                }
        }

        /// <summary>
        /// Unknown task ids are ignored. Otherwise the entry is stamped failed with the message,
        /// counted, logged and removed.
        /// </summary>
        public void IncrementFailed( Guid taskId, string errorMessage )
        {
            LogAndCleanStatEntry( taskId, false, errorMessage );
        }

        public void IncrementSuccessful( Guid taskId )
        {
            LogAndCleanStatEntry( taskId, true, string.Empty );
        }

        /// <summary>
        /// Attaches engine details to an open entry. Information for a task that was never started
        /// or is already closed is dropped.
        /// </summary>
        public void Track( Guid taskId, EngineInformation information )
        {
            lock ( s_LockObject )
                {
                    if ( !m_StatisticEntries.ContainsKey( taskId ) )
                        return;

                    var entry = m_StatisticEntries[taskId];

                    UpdateStat( entry, information );
                }
        }

        private void UpdateStat( StatisticEntry entry, EngineInformation information )
        {
            entry.SetInformation( information );
        }

        /// <summary>
        /// Records the current time as a redirect-removal point on the open entry. The retry
        /// variant below records it through the same entry method.
        /// </summary>
        public void TrackTimeRemoveRedirectInfo( Guid taskId )
        {
            lock ( s_LockObject )
                {
                    if ( !m_StatisticEntries.ContainsKey( taskId ) )
                        return;

                    var entry = m_StatisticEntries[taskId];

                    entry.TrackRemoveRedirectInfo( DateTime.Now );
                }
        }

        public void TrackTimeRetryRemoveRedirectInfo( Guid taskId )
        {
            lock ( s_LockObject )
                {
                    if ( !m_StatisticEntries.ContainsKey( taskId ) )
                        return;

                    var entry = m_StatisticEntries[taskId];

                    entry.TrackRemoveRedirectInfo( DateTime.Now );
                }
        }

        #endregion

        /// <summary>
        /// The order matters. The entry is stamped and counted before LogStat so the logged totals
        /// include this task. It is removed last, so a second completion call for the same id finds
        /// nothing and is ignored rather than counted twice.
        /// </summary>
        private void LogAndCleanStatEntry( Guid taskId, bool succeed, string errorMessage )
        {
            lock ( s_LockObject )
                {
                    if ( !m_StatisticEntries.ContainsKey( taskId ) )
                        return;

                    var entry = m_StatisticEntries[taskId];

                    UpdateStat( succeed, entry, errorMessage );

                    LogStat( entry );

                    m_StatisticEntries.Remove( taskId );
                }
        }

        private void UpdateStat( bool succeed, StatisticEntry entry, string errorMessage )
        {
            UpdateEntry( succeed, entry, errorMessage );

            UpdateStatCounter( succeed, entry );
        }

        /// <summary>
        /// Both outcomes use the local clock time of this call as the end timestamp.
        /// </summary>
        private static void UpdateEntry( bool succeed, StatisticEntry entry, string errorMessage )
        {
            if ( succeed )
            {
                entry.SetSucceed( DateTime.Now );
            }
            else
            {
                entry.SetFailed( DateTime.Now, errorMessage );
            }
        }

        /// <summary>
        /// The counter pair is chosen by the entry type recorded at start. An entry type other than
        /// Download or Upload changes no counter.
        /// </summary>
        private void UpdateStatCounter( bool succeed, StatisticEntry entry )
        {
            switch ( entry.EntryType )
            {
            case StatEntryType.Download:
                if ( succeed )
                    m_DownloadSucceed++;
                else
                    m_DownloadFailed++;
                break;
            case StatEntryType.Upload:
                if ( succeed )
                    m_UploadSucceed++;
                else
                    m_UploadFailed++;
                break;
            }
        }

        /// <summary>
        /// Writes two lines: the entry itself through its ToString, then the totals in the same
        /// layout as the Increment methods, here with the instance id in brackets.
        /// </summary>
        private void LogStat( StatisticEntry entry )
        {
            s_Log.InfoFormat( "Stat ID [{0}]; {1}", m_InstanceId, entry );

            s_Log.InfoFormat( "Stat ID [{7}]; Downloads [{0}/{1}/{2}]; Uploads [{3}/{4}/{5}/{6}]",
                              m_DownloadSucceed,
                              m_DownloadFailed,
                              m_DownloadsAll,
                              m_UploadSucceed,
                              m_UploadFailed,
                              m_UploadCancelled,
                              m_UploadAll,
                              m_InstanceId );
        }
    }
}
