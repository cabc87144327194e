namespace Mivotor.Chromeleon.UserInterface.CommonControls.ClipboardManager
{
    /// <summary>
    /// How a clipboard operation (paste, delete) ended. Written from the callers in 015.
    /// </summary>
    public enum ClipboardOperationResult
    {
        /// <summary>Every item was done.</summary>
        Success,

        /// <summary>The user cancelled the operation; nothing was changed.</summary>
        Cancelled,

        /// <summary>The operation failed; its changes were rolled back.</summary>
        Failure,

        /// <summary>The item was moved (not copied) to its target in another data vault.</summary>
        MoveInX
    }
}
