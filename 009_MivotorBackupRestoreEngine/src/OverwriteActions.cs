namespace Mivotor.BackupRestore.Engine
{
    /// <summary>
    /// What a restore does with an item that exists already at the destination.
    /// </summary>
    public enum OverwriteActions
    {
        /// <summary>The existing item is replaced.</summary>
        Yes,
        /// <summary>The existing item is kept and the archived one skipped.</summary>
        No,
        /// <summary>The restore stops.</summary>
        Cancel,
        /// <summary>The user is asked for each item.</summary>
        Ask,
    }
}
