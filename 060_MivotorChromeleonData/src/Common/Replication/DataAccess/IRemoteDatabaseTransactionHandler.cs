namespace Mivotor.Chromeleon.Data.Common.Replication.DataAccess
{
    using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data;
    using Mivotor.Chromeleon.Data.Common.Replication.Contracts.Data.Commands;

    /// <summary>
    /// Interface that declares methods used to completes the processing of the database transaction with commit or rollback.
    /// </summary>
    internal interface IRemoteDatabaseTransactionHandler
    {
        /// <summary>
        /// Rolling back a database transaction identified by its <paramref name="dbTransactionId"/>.
        /// </summary>
        /// <param name="dbTransactionId">The database transaction id to roll back.</param>
        DatabaseTransactionRollbackResult Rollback(DatabaseTransactionInstanceId dbTransactionId);

        /// <summary>
        /// Committing the transaction identified by its <paramref name="dbTransactionId"/>.
        /// </summary>
        /// <param name="dbTransactionId">The database transaction id to commit.</param>
        DatabaseTransactionCommitResult Commit(DatabaseTransactionInstanceId dbTransactionId);
    }
}
