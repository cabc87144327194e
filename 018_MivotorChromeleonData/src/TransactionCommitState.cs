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
        UpdatingCache = 3
    }
}
