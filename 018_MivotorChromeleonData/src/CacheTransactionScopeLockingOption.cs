namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// The locking option when accessing data within a transaction
    /// </summary>
    public enum CacheTransactionScopeLockingOption
    {
        /// <summary>
        /// No locking is required for the scope
        /// </summary>
        None,

        /// <summary>
        /// Immediately acquire all required locks upon entering the cache transaction scope
        /// </summary>
        /// <remarks>
        /// If the cache transaction scope transitions to a read-only transaction, locks will be released upon transaction end
        /// </remarks>
        Immediate,

        /// <summary>
        /// Acquire locks on an as-needed basis
        /// </summary>
        /// <remarks>
        /// Locks will be held until end of the top-level transaction
        /// </remarks>
        Late,

        /// <summary>
        /// Synchronous access; no locks are acquired for the scope
        /// </summary>
        Sync,

        /// <summary>
        /// The scope neither locks nor validates items shared with other transactions
        /// </summary>
        DisableSharedValidation
    }
}
