namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Values are explicit, so renumbering them changes any stored or transferred value.
    /// </summary>
    public enum TransactionCommitState
    {
        Saving = 0,
        WaitingForReplication = 1,
        Committed = 2,
        UpdatingCache = 3,
        // The differences of the changed items are worked out before they are saved; no commit
        // state has been reported yet.
        CalculatingDifferences = 4,
        Unknown = 5
    }
}
