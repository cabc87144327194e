/*
 * Tracks final sequence uploads by XVault item id, with one FinalSequenceUploadEngine per item,
 * and forwards status queries, cleanup, cancel and retry requests to it. Add starts the engine's
 * Start on a thread-pool task and returns at once. Cleanup runs the engine's Finish and then
 * forgets the item. The dictionary is touched only under the lock, while the engine calls run
 * outside it, so a long Finish does not hold the lock.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Mivotor.Chromeleon.Data.Common.Replication;
using Mivotor.Chromeleon.Data.RawFileServer.Properties;
using JetBrains.Annotations;

namespace Mivotor.Chromeleon.Data.Server.Replication
{
    public class FinalUploadEngine : IFinalUploadEngine
    {
        /// <summary>
        /// The lock is static, so all instances share it even though each instance owns its own
        /// dictionary.
        /// </summary>
        private static readonly object s_OperationQueueLock = new object();
        /// <summary>
        /// Keyed by XVaultItemId, so two TxpItemIds with the same XVault id count as the same
        /// upload.
        /// </summary>
        private readonly Dictionary<Guid, IFinalSequenceUploadEngine> m_OperationList;

        public FinalUploadEngine()
        {
            lock ( s_OperationQueueLock )
                {
                    m_OperationList = new Dictionary<Guid, IFinalSequenceUploadEngine>();
                }
        }

        public void Add( [NotNull] TxpItemId txpItemId )
        {
            // The engine is created before the lock is taken. If the id is already present, the
            // new engine is discarded unused and the exception goes to the caller.
            var sequenceUploadEngine = new FinalSequenceUploadEngine( txpItemId );

            lock ( s_OperationQueueLock )
                {
                    if ( m_OperationList.ContainsKey( txpItemId.XVaultItemId ) )
                        {
                            throw new InvalidOperationException( string.Format( Resources.FinalUploadEngine_Add_Final_upload_is_already_initiated_for__0__, txpItemId ) );
                        }
                    m_OperationList.Add( txpItemId.XVaultItemId, sequenceUploadEngine );
                }

            // The engine is started only after it is registered, so GetInformation can find it
            // while Start is still running.
            Task.Run( () => { sequenceUploadEngine.Start(); } );
        }

        public FinalSequenceUploadInformation GetInformation( [NotNull] TxpItemId txpItemId )
        {
            IFinalSequenceUploadEngine sequenceUploadEngine = null;

            lock ( s_OperationQueueLock )
                {
                    if ( m_OperationList.ContainsKey( txpItemId.XVaultItemId ) )
                        {
                            sequenceUploadEngine = m_OperationList[txpItemId.XVaultItemId];
                        }
                }

            if ( sequenceUploadEngine != null )
                return GetInformation( sequenceUploadEngine );

            // Unknown ids, including ones already cleaned up, throw instead of returning a status.
            throw new InvalidOperationException( $"No final upload request initiated for {txpItemId}" );
        }

        private static FinalSequenceUploadInformation GetInformation( [NotNull] IFinalSequenceUploadEngine sequenceUploadEngine )
        {
            if ( sequenceUploadEngine == null )
                throw new ArgumentNullException( "sequenceUploadEngine" );

            var finalSequenceUploadInformation = new FinalSequenceUploadInformation( sequenceUploadEngine.TxpItemId, sequenceUploadEngine.Status,
                                                                                     sequenceUploadEngine.ErrorMessage );
            return finalSequenceUploadInformation;
        }

        public bool CanOperate( [NotNull] TxpItemId txpItemId )
        {
            lock ( s_OperationQueueLock )
                {
                    return m_OperationList.ContainsKey( txpItemId.XVaultItemId );
                }
        }

        /// <summary>
        /// Unknown ids are ignored. If Finish throws, as it does while redirect removal is pending,
        /// the entry stays registered and can be cleaned up later.
        /// </summary>
        public void Cleanup( [NotNull] TxpItemId txpItemId )
        {
            IFinalSequenceUploadEngine finalSequenceUploadEngine = null;

            lock ( s_OperationQueueLock )
                {
                    if ( m_OperationList.ContainsKey( txpItemId.XVaultItemId ) )
                        {
                            finalSequenceUploadEngine = m_OperationList[txpItemId.XVaultItemId];
                        }
                }

            if ( finalSequenceUploadEngine != null )
            {
                finalSequenceUploadEngine.Finish();

                lock ( s_OperationQueueLock )
                    {
                        m_OperationList.Remove( txpItemId.XVaultItemId );
                    }
            }
        }

        public bool Cancel( [NotNull] TxpItemId txpItemId )
        {
            IFinalSequenceUploadEngine finalSequenceUploadEngine = null;

            lock ( s_OperationQueueLock )
                {
                    if ( m_OperationList.ContainsKey( txpItemId.XVaultItemId ) )
                        {
                            finalSequenceUploadEngine = m_OperationList[txpItemId.XVaultItemId];
                        }
                }

            // Unknown ids return false, the same answer as an engine that refuses to cancel.
            return ( finalSequenceUploadEngine != null ) && finalSequenceUploadEngine.Cancel();
        }

        /// <summary>
        /// Unknown ids are ignored. Otherwise the engine decides from its status whether to retry,
        /// and a retry runs on the calling thread.
        /// </summary>
        public void RetryIfStopped( [NotNull] TxpItemId txpItemId )
        {
            IFinalSequenceUploadEngine finalSequenceUploadEngine = null;

            lock ( s_OperationQueueLock )
                {
                    if ( m_OperationList.ContainsKey( txpItemId.XVaultItemId ) )
                        {
                            finalSequenceUploadEngine = m_OperationList[txpItemId.XVaultItemId];
                        }
                }

            if ( finalSequenceUploadEngine != null )
                finalSequenceUploadEngine.Retry();
        }
    }
}
