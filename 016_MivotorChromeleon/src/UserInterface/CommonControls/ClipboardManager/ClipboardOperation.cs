namespace Mivotor.Chromeleon.UserInterface.CommonControls.ClipboardManager
{
    /// <summary>
    /// What a clipboard or drag and drop operation does with its items. Written from the callers in 038.
    /// </summary>
    public enum ClipboardOperation
    {
        /// <summary>The items are copied.</summary>
        Copy,

        /// <summary>The items are cut: they move when pasted.</summary>
        Cut,

        /// <summary>The items move (dragged).</summary>
        Move,

        /// <summary>The items are copied as new items of their own (dragged with the copy key).</summary>
        Clone,

        /// <summary>The items are taken over from another vault.</summary>
        Transfer,

        /// <summary>A reference (shortcut) to the items is made.</summary>
        Reference,

        /// <summary>The items are restored from the recycle bin.</summary>
        Restore
    }
}
