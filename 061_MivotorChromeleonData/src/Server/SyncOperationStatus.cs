/*
 * Builds a sync status from an existing OperationStatusResponse, passing it to the base
 * constructor.
 */
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;

namespace Mivotor.Chromeleon.Data.Server
{
    internal sealed class SyncOperationStatus : OperationStatusResponse
    {
        public SyncOperationStatus(OperationStatusResponse currentStatus) : base(currentStatus) { }
    }
}
