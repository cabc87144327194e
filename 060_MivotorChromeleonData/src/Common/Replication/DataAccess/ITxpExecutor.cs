/*
 * Single-method contract that runs one transaction package and returns its execution result.
 */
using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;

namespace Mivotor.Chromeleon.Data.Common.Replication.DataAccess
{
    /// <summary>
    /// Executes <see cref="TransactionPackage"/>ss.
    /// </summary>
    public interface ITxpExecutor
    {
        TxpExecutionResult Execute(TransactionPackage txp);
    }
}
