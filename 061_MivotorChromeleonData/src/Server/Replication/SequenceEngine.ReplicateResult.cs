/*
 * Holds one replication call's outcome: the committed package ids in upload order, and the pending
 * count, which the uploader lowers per chunk without going below zero.
 */
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data.Server.Replication
{
    internal class SequenceEngineReplicateResult
    {
        public List<Guid> ReplicatePackages { get; set; }
        public int PendingPackagesCount { get; set; }

        internal SequenceEngineReplicateResult(int pendingPackagesCount)
        {
            ReplicatePackages = new List<Guid>();
            PendingPackagesCount = pendingPackagesCount;
        }
    }
}
