namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Possible values for transaction lock states.
    /// </summary>
    public enum TransactionLockStates
    {
        /// <summary>
        /// First member, so a default value of this type means the lock is missing.
        /// </summary>
        LockMissing,
        Locked,
        LockedByOtherInstance,
        StaleData,
        InternalError,
        Error = InternalError
    };
}
