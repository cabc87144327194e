/*
 * Pairs a ReplicateResult with a TxpExecutionServiceFault in one object, so a bulk replication run
 * can hand back both at once; both values are set only in the constructor and read through
 * get-only properties.
 */
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands;

namespace Mivotor.Chromeleon.Data.Server.Replication
{
    internal class ExtendedReplicateResult
    {
        readonly ReplicateResult m_Result;
        readonly TxpExecutionServiceFault m_TxpExecutionServiceFault;

        /// <summary>
        /// There are no null checks: either argument may be null, and it is returned as passed.
        /// </summary>
        public ExtendedReplicateResult(ReplicateResult result, TxpExecutionServiceFault txpExecutionServiceFault)
        {
            m_Result = result;
            m_TxpExecutionServiceFault = txpExecutionServiceFault;
        }

        public ReplicateResult ReplicateResult
        {
            get { return m_Result; }
        }

        public TxpExecutionServiceFault ServiceFault
        {
            get { return m_TxpExecutionServiceFault; }
        }
    }
}
