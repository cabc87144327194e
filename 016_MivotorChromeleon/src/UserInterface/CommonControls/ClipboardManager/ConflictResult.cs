namespace Mivotor.Chromeleon.UserInterface.CommonControls.ClipboardManager
{
    /// <summary>
    /// The user's answer to an item that exists already at the destination.
    /// </summary>
    public enum ConflictResult
    {
        /// <summary>The item is copied over the existing one.</summary>
        Copy,
        /// <summary>The item is left out.</summary>
        Skip,
        /// <summary>The whole operation stops.</summary>
        Cancel,
    }
}
