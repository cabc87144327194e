/*
 * Provides a legacy data source service that keeps only what it inherits from
 * DataSourceServiceBase. It overrides child listing, lock acquisition, release and revocation,
 * heartbeat, client log-off, bulk command execution and info queries so that each throws
 * NotSupportedException. Callers on this path must expect that exception instead of an empty or
 * default result.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Commands;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.Server
{
    internal class LegacyDataSourceService : DataSourceServiceBase
    {
        public LegacyDataSourceService()
        {
        }

        public LegacyDataSourceService(IDataServerServiceCompatibleServiceHost compatibleServiceHost)
            : base(compatibleServiceHost)
        {
        }

        public override ICollection<DataItemInfo> GetChildren(Guid parentId)
        {
            // The request is logged with the instance id before it is refused, so unsupported
            // child queries still show up in the debug log.
            Log.DebugFormat("[{0}] GetChildren ParentId=\"{1}\"", InstanceId, parentId);

            throw new NotSupportedException();
        }

        /// <summary>
        /// Locking is not offered by this service, so acquire, release and revoke commands are all
        /// rejected.
        /// </summary>
        public override XmlSerializationAdapter<AcquireLocksResult> AcquireLocks
            (XmlSerializationAdapter<AcquireLocksCommand> command)
        {
            throw new NotSupportedException();
        }

        public override XmlSerializationAdapter<ReleaseLocksResult> ReleaseLocks
            (XmlSerializationAdapter<ReleaseLocksCommand> command)
        {
            throw new NotSupportedException();
        }

        public override XmlSerializationAdapter<HeartBeatResult> DoHeartBeat(XmlSerializationAdapter<HeartBeatCommand> command)
        {
            throw new NotSupportedException();
        }

		public override void LogOffClient(XmlSerializationAdapter<LogOffCommand> command)
		{
			throw new NotSupportedException();
		}

        /// <summary>
        /// Bulk execution is refused as a whole; none of the batched commands is attempted.
        /// </summary>
        public override XmlSerializationAdapter<BulkResult> ExecuteCommandBulk(
            XmlSerializationAdapter<BulkCommand> commands)
        {
            throw new NotSupportedException();
        }

        public override XmlSerializationAdapter<RevokeLocksResult> RevokeLocks(XmlSerializationAdapter<RevokeLocksCommand> command)
        {
            throw new NotSupportedException();
        }

        public override XmlSerializationAdapter<GetInfoResult> GetInfo(XmlSerializationAdapter<GetInfoCommand> command)
        {
            throw new NotSupportedException();
        }
    }
}
