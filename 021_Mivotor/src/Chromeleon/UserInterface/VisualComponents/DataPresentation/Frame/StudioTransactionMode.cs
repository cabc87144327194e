namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
    /// <summary>
    /// Defines, whether the presence of a transaction must be ensured by the caller, or the transactions must
    /// be started manually.
    /// </summary>
    public enum StudioTransactionMode
    {
        /// <summary>
        /// Indicates, that the presence of a transaction must be ensured by the caller.
        /// </summary>
        NoTransactionContext,

        /// <summary>
        /// Indicates, that the transactions must be started manually.
        /// </summary>
        CreateIfNecessary
    }
}
