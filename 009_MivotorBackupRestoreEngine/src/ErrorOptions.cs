namespace Mivotor.BackupRestore.Engine
{
    /// <summary>
    /// Defines a set of error handling options
    /// </summary>
    public class ErrorOptions
    {
        /// <summary>
        /// Both values stay settable after construction, so a handler can write back the user's
        /// chosen action and whether it applies to every later error.
        /// </summary>
        public ErrorOptions(ErrorActions defaultAction, bool applyForAll)
        {
            DefaultAction = defaultAction;
            ApplyForAll = applyForAll;
        }

        /// <summary>
        /// The default option to be applied
        /// </summary>
        public ErrorActions DefaultAction { get; set; }

        /// <summary>
        /// A flag to apply the default action for all regardless
        /// of it being selected in the dialog
        /// </summary>
        public bool ApplyForAll { get; set; }
    }
}
