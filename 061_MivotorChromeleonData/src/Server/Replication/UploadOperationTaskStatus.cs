/*
 * Tracks the status of one upload replication task. The constructor keeps the upload parameters
 * and seeds a status response in the Pending state, with Current and Max set to -1 and an empty
 * error message. It copies the remote and local vault URLs and ids plus the task id into that
 * response. The properties read their values back from the stored parameters rather than from the
 * status.
 */
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;

namespace Mivotor.Chromeleon.Data.Server.Replication
    {
    public class UploadOperationTaskStatus : OperationTaskStatusBase
        {
        private readonly UploadOperationParams m_UploadOperationParams;

        /// <summary>
        /// Status of operation
        /// </summary>
        public UploadOperationTaskStatus(UploadOperationParams uploadOperationParams, OperationTaskId opTaskid)
            {
            m_UploadOperationParams = uploadOperationParams;
            // Current and Max of -1 appear before any progress has been reported; the URLs and ids
            // are copied now, so later changes to the parameters do not reach this response.
            Status = new OperationStatusResponse
                {
                Current = -1,
                Max = -1,
                ErrorMessage = string.Empty,
                OperationStatus = OperationStatus.Pending,
                OriginalUrl = uploadOperationParams.RemoteItem,
                XVaultUrl = uploadOperationParams.ControllerVaultItem,
                XVaultItemItemId = uploadOperationParams.ControllerVaultItemItemId,
                RemoteVaultItemId = uploadOperationParams.RemoteVaultItemId,
                TaskIdentifier = opTaskid
                };
            }

        /// <summary>
        /// URL of remote (= original) data set.
        /// </summary>
        public System.Uri RemoteSequenceUrl
            {
            get
            {
                // Reads from the stored parameters, so this returns the same value that was copied
                // into Status.OriginalUrl at construction.
                return m_UploadOperationParams.RemoteItem;
                }
            }


        /// <summary>
        /// GUID of current sequence in local vault.
        /// </summary>
        public System.Guid ControllerVaultItemItemId
            {
            get
            {
                return m_UploadOperationParams.ControllerVaultItemItemId;
                }
            }


        /// <summary>
        /// URL of current sequence in local vault.
        /// </summary>
        public System.Uri ControllerVaultSequenceUrl
            {
            get
            {
                return m_UploadOperationParams.ControllerVaultItem;
                }
            }

        /// <summary>
        /// GUID of remote vault
        /// </summary>
        public System.Guid RemoteVaultItemId
            {
            get
            {
                return m_UploadOperationParams.RemoteVaultItemId;
                }
            }
        }
    }
