/*
 * Adds no members of its own; its constructor passes an existing response to the base response
 * type's constructor.
 */
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using Mivotor.Chromeleon.Data.RawFileServer.Properties;

namespace Mivotor.Chromeleon.Data.Server.Replication
{
    internal sealed class UploadOperationStatus : OperationStatusResponse
    {
        public UploadOperationStatus(OperationStatusResponse currentStatus)
            : base(currentStatus)
        {
        }
    }
}
