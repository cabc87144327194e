/*
 * Carries a point-in-time copy of one final sequence upload's item id, status and error message,
 * in the form FinalUploadEngine.GetInformation returns to callers.
 */
using Mivotor.Chromeleon.Data.Common.Replication;
using JetBrains.Annotations;

namespace Mivotor.Chromeleon.Data.Server.Replication
{
    public class FinalSequenceUploadInformation
    {
        [NotNull] private readonly TxpItemId m_TxpItemId;

        /// <summary>
        /// This constructor sets ErrorMessage to an empty string rather than null.
        /// </summary>
        public FinalSequenceUploadInformation( [NotNull] TxpItemId txpItemId, FinalSequenceUploadStatus status )
            : this( txpItemId, status, string.Empty )
        {
        }

        public FinalSequenceUploadInformation( [NotNull] TxpItemId txpItemId, FinalSequenceUploadStatus status, string errorMessage )
        {
            m_TxpItemId = txpItemId;
            Status = status;
            ErrorMessage = errorMessage;
        }

        public FinalSequenceUploadStatus Status { get; private set; }

        public TxpItemId TxpItemId
        {
            get { return m_TxpItemId; }
        }

        public string ErrorMessage { get; private set; }
    }
}
