namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Enumeration of reasons for a Dispose of a Data Item.
  /// </summary>
  public enum DisposeReason
  {
    /// <summary>
    /// Enumeration value to identify a Dispose initiated by a Reload of a Data Item.
    /// </summary>
    Reload,
    /// <summary>
    /// Enumeration value to identify a Dispose initiated by a TransactionRollback 
    /// of a Data Item.
    /// </summary>
    Rollback,
    /// <summary>
    /// Enumeration value to identify a Dispose initiated by a RevertTransaction
    /// of a Data Item.
    /// </summary>
    Revert,
    /// <summary>
    /// Enumeration value to identify a Dispose initiated by shutdown of Chromeleon.
    /// </summary>
    Shutdown,
    /// <summary>
    /// A Dispose after the item's changes were saved.
    /// </summary>
    Saved,
    /// <summary>
    /// A Dispose because another client changed the item.
    /// </summary>
    ExternalChange,
    /// <summary>
    /// A Dispose because the item was deleted.
    /// </summary>
    Deleted,
    /// <summary>
    /// A Dispose because the stored data of the item changed.
    /// </summary>
    PermanentDataModified,
    /// <summary>
    /// A Dispose because the owner of the item (the item holding it) was disposed.
    /// </summary>
    DataOwnerDisposed,
    DataReload = Reload,
    Recached = Reload,
    SwitchVersion = Revert,
    Discarded = Rollback,
    Logoff = Shutdown,
    DeleteCommand = Deleted,
    ModificationRepealed = Rollback,

    // A Dispose because the transaction the item's data changed in ended (committed or aborted), and one because every instance of the item is replaced.
    CommitOrAbort = 8,
    ReplaceAllInstances = 9,
    // A Dispose because the item's parent was disposed.
    ParentDisposed = 10,
    // A Dispose because the item moved to another parent (the sequence's custom variables keep
    // their data then).
    Move = 11
  }
}
