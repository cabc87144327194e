namespace Mivotor.Chromeleon.UserInterface.CommonControls.ClipboardManager
{
    /// <summary>
    /// What a clipboard operation reports on one item while it runs. Written from the callers in 015.
    /// </summary>
    public enum ProgressCallbackType
    {
        /// <summary>The item was copied into the target (the URI is the copy's).</summary>
        ItemCopied,

        /// <summary>The item was moved into the target (the URI is the item's former one).</summary>
        ItemMoved,

        /// <summary>The item was deleted.</summary>
        ItemDeleted,

        /// <summary>Pasting the item failed.</summary>
        PasteFailure,

        /// <summary>Pasting was cancelled at the item.</summary>
        PasteCancel
    }
}
