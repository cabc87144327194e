namespace Mivotor.BackupRestore.Engine
{
    /// <summary>
    /// What a restore does when an item cannot be restored.
    /// </summary>
    public enum ErrorActions
    {
        /// <summary>The user is asked for each item.</summary>
        Ask,
        /// <summary>The item is left out and the restore goes on.</summary>
        Skip,
        /// <summary>The restore stops with the error.</summary>
        Abort,
    }
}
